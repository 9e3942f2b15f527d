using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// One segment of a <see cref="SegmentCollection"/>: a figure start, a straight line or a
	/// cubic Bezier curve that ends at <see cref="Point"/>.
	/// </summary>
	/// <remarks>
	/// The control points are used only by <see cref="SegmentType.Bezier"/> segments, and the
	/// closed flag is not used by <see cref="SegmentType.Start"/> segments.
	/// </remarks>
	[Serializable]
	public struct Segment
	{
		/// <summary>
		/// A segment of type <see cref="SegmentType.None"/> at (0, 0).
		/// </summary>
		public static readonly Segment Empty = new Segment();

		private Vector control1;
		private Vector control2;
		private Vector point;
		private SegmentType type;
		private bool closed;

		/// <summary>
		/// Initializes a <see cref="SegmentType.Start"/> segment.
		/// </summary>
		/// <param name="point">The point where the figure starts.</param>
		public Segment(Vector point)
		{
			this.control1 = Vector.Empty;
			this.control2 = Vector.Empty;
			this.point = point;
			this.type = SegmentType.Start;
			this.closed = false;
		}

		/// <summary>
		/// Initializes a <see cref="SegmentType.Line"/> segment.
		/// </summary>
		/// <param name="point">The end point of the line.</param>
		/// <param name="closed">True if the figure is closed after this segment.</param>
		public Segment(Vector point, bool closed)
		{
			this.control1 = Vector.Empty;
			this.control2 = Vector.Empty;
			this.point = point;
			this.type = SegmentType.Line;
			this.closed = closed;
		}

		/// <summary>
		/// Initializes a <see cref="SegmentType.Bezier"/> segment.
		/// </summary>
		/// <param name="control1">The control point next to the start of the curve.</param>
		/// <param name="control2">The control point next to the end of the curve.</param>
		/// <param name="point">The end point of the curve.</param>
		/// <param name="closed">True if the figure is closed after this segment.</param>
		public Segment(Vector control1, Vector control2, Vector point, bool closed)
		{
			this.control1 = control1;
			this.control2 = control2;
			this.point = point;
			this.type = SegmentType.Bezier;
			this.closed = closed;
		}

		/// <summary>
		/// Gets or sets the kind of the segment.
		/// </summary>
		public SegmentType Type
		{
			get { return type; }
			set { type = value; }
		}

		/// <summary>
		/// Gets or sets the end point of the segment.
		/// </summary>
		public Vector Point
		{
			get { return point; }
			set { point = value; }
		}

		/// <summary>
		/// Gets or sets the first control point of a Bezier segment.
		/// </summary>
		public Vector Control1
		{
			get { return control1; }
			set { control1 = value; }
		}

		/// <summary>
		/// Gets or sets the second control point of a Bezier segment.
		/// </summary>
		public Vector Control2
		{
			get { return control2; }
			set { control2 = value; }
		}

		/// <summary>
		/// Gets or sets whether the figure is closed after this segment.
		/// </summary>
		public bool Closed
		{
			get { return closed; }
			set { closed = value; }
		}

		/// <summary>
		/// Two segments are equal when they have the same type and point, and also the same
		/// values where their type uses them: the closed flag except for Start, the control points
		/// for Bezier.
		/// </summary>
		public static bool operator ==(Segment a, Segment b)
		{
			if (a.type != b.type || a.point != b.point)
				return false;
			if (a.type != SegmentType.Start && a.closed != b.closed)
				return false;
			if (a.type == SegmentType.Bezier)
				return a.control1 == b.control1 && a.control2 == b.control2;
			return true;
		}

		public static bool operator !=(Segment a, Segment b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is Segment && this == (Segment)obj;
		}

		public override int GetHashCode()
		{
			return point.GetHashCode() ^ ((int)type << 28);
		}
	}
}
