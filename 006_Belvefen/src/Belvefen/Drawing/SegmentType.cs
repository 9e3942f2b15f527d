using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// The kind of a <see cref="Segment"/>.
	/// </summary>
	public enum SegmentType
	{
		/// <summary>
		/// No segment leads to the point: another name for <see cref="Start"/>, and the type of
		/// <see cref="Segment.Empty"/>.
		/// </summary>
		None = 0,
		/// <summary>
		/// Starts a new figure at the segment's point.
		/// </summary>
		Start = None,
		/// <summary>
		/// A straight line from the previous point to the segment's point.
		/// </summary>
		Line = 2,
		/// <summary>
		/// A cubic Bezier curve from the previous point to the segment's point.
		/// </summary>
		Bezier = 3,
		/// <summary>
		/// Another name for <see cref="Start"/>.
		/// </summary>
		Move = Start,
		/// <summary>
		/// Another name for <see cref="Bezier"/>.
		/// </summary>
		Curve = Bezier,
	}
}
