using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belvefen.Drawing
{
	/// <summary>
	/// Measures the outline of a <see cref="Shape"/> and finds the point at a given distance
	/// along it, in the shape's own coordinates (before its transformation).
	/// </summary>
	/// <remarks>
	/// The outline is flattened into lines once and kept until <see cref="Invalidate"/> is
	/// called. Closed figures include their closing line. The figures follow one another: the
	/// jump from one figure to the next adds no length.
	/// </remarks>
	public sealed class PathInterpolator
	{
		private readonly Shape shape;
		/// <summary>
		/// The start and end of each flattened line, in outline order; null when not measured.
		/// </summary>
		private Vector[] starts;
		private Vector[] ends;
		/// <summary>
		/// The outline length up to the end of each line.
		/// </summary>
		private float[] lengths;
		private float length;
		/// <summary>
		/// The first point of the outline, used when it has no lines.
		/// </summary>
		private Vector origin;

		/// <summary>
		/// Initializes an interpolator for the outline of the shape.
		/// </summary>
		public PathInterpolator(Shape shape)
		{
			Check.ArgumentNotNull(shape, "shape");
			this.shape = shape;
		}

		/// <summary>
		/// Gets the length of the outline.
		/// </summary>
		public float Length
		{
			get
			{
				EnsureMeasured();
				return length;
			}
		}

		/// <summary>
		/// Drops the measured outline, so the next use measures the shape again.
		/// </summary>
		public void Invalidate()
		{
			starts = null;
			ends = null;
			lengths = null;
			length = 0f;
			origin = Vector.Empty;
		}

		/// <summary>
		/// Returns the point at the given distance along the outline, and the direction there.
		/// Distances below 0 give the start and distances beyond <see cref="Length"/> the end.
		/// </summary>
		public PathPosition PositionAtLength(float distance)
		{
			EnsureMeasured();
			int count = lengths.Length;
			if (count == 0)
				return new PathPosition(origin, Vector.Empty);
			if (distance <= 0f)
				return new PathPosition(starts[0], Direction(0));
			if (distance >= length)
				return new PathPosition(ends[count - 1], Direction(count - 1));
			// The first line whose end lies at or beyond the distance holds the point.
			int index = Array.BinarySearch(lengths, distance);
			if (index < 0)
				index = ~index;
			float lineStart = index == 0 ? 0f : lengths[index - 1];
			float lineLength = lengths[index] - lineStart;
			float fraction = lineLength > 0f ? (distance - lineStart) / lineLength : 0f;
			Vector point = starts[index] + (ends[index] - starts[index]) * fraction;
			return new PathPosition(point, Direction(index));
		}

		/// <summary>
		/// The unit direction of a line, or Vector.Empty for a line without length.
		/// </summary>
		private Vector Direction(int index)
		{
			Vector delta = ends[index] - starts[index];
			double size = delta.Length;
			if (size == 0d)
				return Vector.Empty;
			return new Vector(delta.X / size, delta.Y / size);
		}

		private void EnsureMeasured()
		{
			if (lengths != null)
				return;
			List<Vector> lineStarts = new List<Vector>();
			List<Vector> lineEnds = new List<Vector>();
			List<float> totals = new List<float>();
			double total = 0d;
			Vector first = Vector.Empty;
			using (GraphicsPath path = shape.GetGraphicsPath())
			{
				if (path.PointCount > 0)
				{
					path.Flatten();
					PointF[] points = path.PathPoints;
					byte[] types = path.PathTypes;
					first = points[0];
					Vector figureStart = points[0];
					Vector previous = points[0];
					for (int i = 0; i < points.Length; i++)
					{
						Vector point = points[i];
						int kind = types[i] & (int)PathPointType.PathTypeMask;
						if (kind == (int)PathPointType.Start)
						{
							figureStart = point;
						}
						else
						{
							total = AddLine(previous, point, total, lineStarts, lineEnds, totals);
							if ((types[i] & (int)PathPointType.CloseSubpath) != 0)
							{
								total = AddLine(point, figureStart, total, lineStarts, lineEnds, totals);
								point = figureStart;
							}
						}
						previous = point;
					}
				}
			}
			starts = lineStarts.ToArray();
			ends = lineEnds.ToArray();
			lengths = totals.ToArray();
			length = (float)total;
			origin = first;
		}

		private static double AddLine(Vector from, Vector to, double total,
			List<Vector> lineStarts, List<Vector> lineEnds, List<float> totals)
		{
			double size = (to - from).Length;
			if (size == 0d)
				return total;
			total += size;
			lineStarts.Add(from);
			lineEnds.Add(to);
			totals.Add((float)total);
			return total;
		}
	}
}
