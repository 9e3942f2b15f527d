using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// The role of a <see cref="PathPoint"/> in a <see cref="PathPointCollection"/>.
	/// </summary>
	/// <remarks>
	/// A Bezier curve takes three points in a row: Control1, Control2 and EndBezier. It runs from
	/// the point before Control1.
	/// </remarks>
	public enum PointType
	{
		/// <summary>
		/// Starts a new figure; the pen moves here without drawing.
		/// </summary>
		Start = 0,
		/// <summary>
		/// Ends a straight line from the previous point.
		/// </summary>
		EndLine = 1,
		/// <summary>
		/// The first control point of a Bezier curve.
		/// </summary>
		Control1 = 2,
		/// <summary>
		/// The second control point of a Bezier curve.
		/// </summary>
		Control2 = 3,
		/// <summary>
		/// Ends a Bezier curve; the two points before it are its control points.
		/// </summary>
		EndBezier = 4,
		/// <summary>
		/// Another name for <see cref="Start"/>: the point a line figure starts from.
		/// </summary>
		Line = Start,
	}
}
