using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// The result of hit-testing the children of a Composite at a device point.
	/// </summary>
	public struct HitTestResult
	{
		private readonly Element element;
		private readonly System.Drawing.Point point;

		/// <summary>
		/// Initializes a new instance of the HitTestResult structure.
		/// </summary>
		/// <param name="element">The child that was hit, or null.</param>
		/// <param name="point">The point that was tested, in device coordinates.</param>
		public HitTestResult(Element element, System.Drawing.Point point)
		{
			this.element = element;
			this.point = point;
		}

		/// <summary>
		/// Gets the child that was hit, or null when nothing was hit.
		/// </summary>
		public Element Element
		{
			get { return element; }
		}

		/// <summary>
		/// Gets the point that was tested, in device coordinates.
		/// </summary>
		public System.Drawing.Point Point
		{
			get { return point; }
		}
	}
}
