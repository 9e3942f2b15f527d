using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// A place on a shape's outline, as found by <see cref="PathInterpolator.PositionAtLength"/>.
	/// </summary>
	public struct PathPosition
	{
		private readonly Vector point;
		private readonly Vector tangent;

		/// <summary>
		/// Initializes a position from its point and the direction of the outline there.
		/// </summary>
		public PathPosition(Vector point, Vector tangent)
		{
			this.point = point;
			this.tangent = tangent;
		}

		/// <summary>
		/// Gets the point on the outline.
		/// </summary>
		public Vector Point
		{
			get { return point; }
		}

		/// <summary>
		/// Gets the direction of the outline at the point, as a vector of length 1, or
		/// Vector.Empty where the outline has no length.
		/// </summary>
		public Vector Tangent
		{
			get { return tangent; }
		}
	}
}
