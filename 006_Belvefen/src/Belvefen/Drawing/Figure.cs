using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// A view of one figure of a <see cref="SegmentCollection"/>: the run of segments from a
	/// figure start up to the segment that closes it or the segment before the next start.
	/// </summary>
	/// <remarks>
	/// The indices are taken when the figure is created, so a Figure describes the collection
	/// as it was then. In a closed figure the segments wrap around: the segment after the last
	/// is the first. When the last point of a closed figure lies on its first point the two are
	/// tied (<see cref="BoundEndPoint"/>), and the wrap skips the duplicate.
	/// </remarks>
	public struct Figure
	{
		private readonly SegmentCollection segments;
		private readonly int firstIndex;
		private readonly int lastIndex;

		internal Figure(SegmentCollection segments, int index)
		{
			this.segments = segments;
			int count = segments.Count;
			if (count == 0)
			{
				firstIndex = 0;
				lastIndex = -1;
				return;
			}
			// A figure starts at a Start segment or after a segment that closes the previous one.
			int first = index;
			while (first > 0 && segments[first].Type != SegmentType.Start && !segments[first - 1].Closed)
				first--;
			int last = index;
			while (last < count - 1 && !segments[last].Closed && segments[last + 1].Type != SegmentType.Start)
				last++;
			firstIndex = first;
			lastIndex = last;
		}

		/// <summary>
		/// Gets the index of the first segment of the figure.
		/// </summary>
		public int FirstIndex
		{
			get { return firstIndex; }
		}

		/// <summary>
		/// Gets the index of the last segment of the figure.
		/// </summary>
		public int LastIndex
		{
			get { return lastIndex; }
		}

		/// <summary>
		/// Gets the number of segments in the figure.
		/// </summary>
		public int SegmentCount
		{
			get { return lastIndex - firstIndex + 1; }
		}

		/// <summary>
		/// Gets or sets whether the figure is closed; the flag is stored on its last segment.
		/// </summary>
		public bool Closed
		{
			get { return lastIndex >= firstIndex && segments[lastIndex].Closed; }
			set
			{
				if (lastIndex < firstIndex || Closed == value)
					return;
				Segment last = segments[lastIndex];
				last.Closed = value;
				segments[lastIndex] = last;
			}
		}

		/// <summary>
		/// Gets whether the figure is closed and its last point lies on its first point, so that
		/// the two stand for one anchor.
		/// </summary>
		public bool BoundEndPoint
		{
			get
			{
				return lastIndex > firstIndex && Closed
					&& segments[firstIndex].Point == segments[lastIndex].Point;
			}
		}

		/// <summary>
		/// True when the figure wraps around: it is closed and has another anchor to wrap to.
		/// </summary>
		private bool Wraps
		{
			get
			{
				if (!Closed)
					return false;
				return BoundEndPoint ? SegmentCount > 2 : SegmentCount > 1;
			}
		}

		/// <summary>
		/// Returns true when there is a segment before the one at index in this figure.
		/// </summary>
		public bool HasSegmentBefore(int index)
		{
			return index > firstIndex || Wraps;
		}

		/// <summary>
		/// Returns true when there is a segment after the one at index in this figure.
		/// </summary>
		public bool HasSegmentAfter(int index)
		{
			return index < lastIndex || Wraps;
		}

		/// <summary>
		/// Returns the index of the segment before the one at index, wrapping in a closed figure.
		/// </summary>
		public int SegmentIndexBefore(int index)
		{
			if (index > firstIndex)
				return index - 1;
			if (!Wraps)
				throw new InvalidOperationException("The segment has no segment before it.");
			return BoundEndPoint ? lastIndex - 1 : lastIndex;
		}

		/// <summary>
		/// Returns the index of the segment after the one at index, wrapping in a closed figure.
		/// </summary>
		public int SegmentIndexAfter(int index)
		{
			if (index < lastIndex)
				return index + 1;
			if (!Wraps)
				throw new InvalidOperationException("The segment has no segment after it.");
			return BoundEndPoint ? firstIndex + 1 : firstIndex;
		}

		/// <summary>
		/// Returns the vector from the point of the segment before index to the point at index.
		/// </summary>
		public Vector VectorBefore(int index)
		{
			return segments[index].Point - segments[SegmentIndexBefore(index)].Point;
		}

		/// <summary>
		/// Returns the vector from the point at index to the point of the segment after it.
		/// </summary>
		public Vector VectorAfter(int index)
		{
			return segments[SegmentIndexAfter(index)].Point - segments[index].Point;
		}

		/// <summary>
		/// The segment whose Control2 is the handle before the anchor at index: the segment
		/// itself, or for the first point of a tied figure the last segment.
		/// </summary>
		private int IndexOfControlBefore(int index)
		{
			return (index == firstIndex && BoundEndPoint) ? lastIndex : index;
		}

		/// <summary>
		/// Returns true when a curve ends at the anchor at index, so it has a handle before it.
		/// </summary>
		public bool HasControlPointBefore(int index)
		{
			return segments[IndexOfControlBefore(index)].Type == SegmentType.Bezier;
		}

		/// <summary>
		/// Returns true when a curve starts at the anchor at index, so it has a handle after it.
		/// </summary>
		public bool HasControlPointAfter(int index)
		{
			return HasSegmentAfter(index) && segments[SegmentIndexAfter(index)].Type == SegmentType.Bezier;
		}

		/// <summary>
		/// Returns the handle before the anchor at index: Control2 of the curve that ends there.
		/// </summary>
		public Vector GetControlPointBefore(int index)
		{
			Segment segment = segments[IndexOfControlBefore(index)];
			if (segment.Type != SegmentType.Bezier)
				throw new InvalidOperationException("The anchor has no control point before it.");
			return segment.Control2;
		}

		/// <summary>
		/// Returns the handle after the anchor at index: Control1 of the curve that starts there.
		/// </summary>
		public Vector GetControlPointAfter(int index)
		{
			if (!HasControlPointAfter(index))
				throw new InvalidOperationException("The anchor has no control point after it.");
			return segments[SegmentIndexAfter(index)].Control1;
		}

		/// <summary>
		/// Sets the handle before the anchor at index.
		/// </summary>
		public void SetControlPointBefore(int index, Vector controlPoint)
		{
			int target = IndexOfControlBefore(index);
			Segment segment = segments[target];
			if (segment.Type != SegmentType.Bezier)
				throw new InvalidOperationException("The anchor has no control point before it.");
			segment.Control2 = controlPoint;
			segments[target] = segment;
		}

		/// <summary>
		/// Sets the handle after the anchor at index.
		/// </summary>
		public void SetControlPointAfter(int index, Vector controlPoint)
		{
			if (!HasControlPointAfter(index))
				throw new InvalidOperationException("The anchor has no control point after it.");
			int target = SegmentIndexAfter(index);
			Segment segment = segments[target];
			segment.Control1 = controlPoint;
			segments[target] = segment;
		}
	}
}
