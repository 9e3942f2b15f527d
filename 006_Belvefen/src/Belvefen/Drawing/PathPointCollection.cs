using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Belvefen.Serialization;

namespace Belvefen.Drawing
{
	/// <summary>
	/// The points of a path: figure starts, line ends and the three points of each Bezier curve
	/// (Control1, Control2, EndBezier). <see cref="Segments"/> shows the same points as segments.
	/// </summary>
	/// <remarks>
	/// The public methods that change the points tell the owner (a <see cref="Path"/> or a
	/// <see cref="Styles.PathGradientFill"/>). The internal Add, Insert, RemoveAt and Replace do
	/// not: <see cref="SegmentCollection"/> uses them for several points in a row and then calls
	/// <see cref="Validate"/> once. Add, Insert and RemoveAt still mark the segment index stale,
	/// because they change the number of points.
	/// </remarks>
	public sealed class PathPointCollection : ListBase
	{
		/// <summary>
		/// The change reported for every change of the points.
		/// </summary>
		private const ChangeKind PointsChange = ChangeKind.Bounds | ChangeKind.CursorPath;

		private PathPoint[] items;
		private readonly IPathOwner owner;
		private SegmentCollection segments;

		/// <summary>
		/// Initializes an empty collection without an owner.
		/// </summary>
		public PathPointCollection()
			: this(null, 0)
		{
		}

		/// <summary>
		/// Initializes an empty collection without an owner, with room for capacity points.
		/// </summary>
		public PathPointCollection(int capacity)
			: this(null, capacity)
		{
		}

		internal PathPointCollection(IPathOwner owner)
			: this(owner, 0)
		{
		}

		internal PathPointCollection(IPathOwner owner, int capacity)
		{
			Check.Argument(capacity >= 0, "capacity", "Capacity cannot be negative.");
			this.owner = owner;
			this.items = new PathPoint[capacity];
		}

		/// <summary>
		/// Gets the point at the specified index.
		/// </summary>
		public PathPoint this[int index]
		{
			get
			{
				if (index < 0 || index >= Count)
					throw new ArgumentOutOfRangeException("index", index, "Index cannot be negative and must be smaller than Count.");
				return items[index];
			}
		}

		/// <summary>
		/// Gets the first point. The collection must not be empty.
		/// </summary>
		public PathPoint First
		{
			get
			{
				CheckNotEmpty();
				return items[0];
			}
		}

		/// <summary>
		/// Gets or sets the last point. The collection must not be empty.
		/// </summary>
		public PathPoint Last
		{
			get
			{
				CheckNotEmpty();
				return items[Count - 1];
			}
			set
			{
				CheckNotEmpty();
				items[Count - 1] = value;
				Validate(PointsChange);
			}
		}

		/// <summary>
		/// Gets the points of this collection as segments. Changes through either collection show
		/// in the other.
		/// </summary>
		public SegmentCollection Segments
		{
			get
			{
				if (segments == null)
					segments = new SegmentCollection(this);
				return segments;
			}
		}

		private void CheckNotEmpty()
		{
			if (Count == 0)
				throw new InvalidOperationException("PathPointCollection is empty.");
		}

		#region Changes

		/// <summary>
		/// Appends the points.
		/// </summary>
		/// <remarks>
		/// An EndLine point that follows a Control2 point is stored as EndBezier: designer code
		/// writes both kinds of end point with the same two-argument constructor (see
		/// <see cref="Design.PathPointConverter"/>), and a curve's end point always follows its
		/// Control2.
		/// </remarks>
		/// <param name="pathPoints">The points to append.</param>
		public void AddRange(PathPoint[] pathPoints)
		{
			Check.ArgumentNotNull(pathPoints, "pathPoints");
			if (pathPoints.Length == 0)
				return;
			// AppendArray may adopt the array as storage, so the caller's array is copied.
			PathPoint[] added = (PathPoint[])pathPoints.Clone();
			PointType previous = Count > 0 ? items[Count - 1].Type : PointType.Start;
			for (int i = 0; i < added.Length; i++)
			{
				if (added[i].Type == PointType.EndLine && previous == PointType.Control2)
					added[i] = new PathPoint(added[i].Point, PointType.EndBezier, added[i].Closed);
				previous = added[i].Type;
			}
			AppendArray(added);
			Validate(PointsChange);
		}

		/// <summary>
		/// Removes all points.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			Validate(PointsChange);
		}

		/// <summary>
		/// Replaces the points of the destination with the points of this collection.
		/// </summary>
		/// <param name="destination">The collection that receives the points.</param>
		public void CopyTo(PathPointCollection destination)
		{
			Check.ArgumentNotNull(destination, "destination");
			if (destination == this)
				return;
			CopyStateTo(destination);
			destination.Validate(PointsChange);
		}

		/// <summary>
		/// Returns true when both collections hold the same points, with the same types and
		/// closed flags, in the same order.
		/// </summary>
		public bool Equivalent(PathPointCollection other)
		{
			if (other == null || other.Count != Count)
				return false;
			for (int i = 0; i < Count; i++)
			{
				PathPoint a = items[i];
				PathPoint b = other.items[i];
				if (a.Point != b.Point || a.Type != b.Type || a.Closed != b.Closed)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Replaces the points with the points of a GraphicsPath.
		/// </summary>
		/// <param name="path">The path to copy.</param>
		public void CopyFrom(GraphicsPath path)
		{
			Check.ArgumentNotNull(path, "path");
			base.Clear();
			int count = path.PointCount;
			if (count > 0)
			{
				PointF[] points = path.PathPoints;
				byte[] types = path.PathTypes;
				if (Capacity < count)
					Capacity = count;
				// The position of a Bezier point in its group of three gives its role.
				int bezierPosition = 0;
				for (int i = 0; i < count; i++)
				{
					int kind = types[i] & (int)PathPointType.PathTypeMask;
					PointType type;
					if (kind == (int)PathPointType.Bezier)
					{
						type = bezierPosition == 0 ? PointType.Control1
							: bezierPosition == 1 ? PointType.Control2 : PointType.EndBezier;
						bezierPosition = (bezierPosition + 1) % 3;
					}
					else
					{
						type = kind == (int)PathPointType.Start ? PointType.Start : PointType.EndLine;
						bezierPosition = 0;
					}
					// Only an end point can close a figure.
					bool closed = (types[i] & (int)PathPointType.CloseSubpath) != 0
						&& (type == PointType.EndLine || type == PointType.EndBezier);
					int slot = AppendSlot();
					items[slot] = new PathPoint(points[i], type, closed);
				}
			}
			Validate(PointsChange);
		}

		/// <summary>
		/// Moves all points by the offset.
		/// </summary>
		public void Translate(Vector offset)
		{
			for (int i = 0; i < Count; i++)
				items[i] = new PathPoint(items[i].Point + offset, items[i].Type, items[i].Closed);
			Validate(PointsChange);
		}

		/// <summary>
		/// Scales and moves all points.
		/// </summary>
		public void Scale(ScalingTranslation scalingTranslation)
		{
			for (int i = 0; i < Count; i++)
				items[i] = new PathPoint(scalingTranslation.TransformPoint(items[i].Point), items[i].Type, items[i].Closed);
			Validate(PointsChange);
		}

		/// <summary>
		/// Transforms all points by the matrix.
		/// </summary>
		public void Transform(FMatrix matrix)
		{
			for (int i = 0; i < Count; i++)
				items[i] = new PathPoint(matrix.TransformPoint(items[i].Point), items[i].Type, items[i].Closed);
			Validate(PointsChange);
		}

		/// <summary>
		/// Reverses the path: the figures come in reverse order and each figure runs backwards,
		/// from its last point to its first. Each curve keeps its shape, with its control points
		/// swapped, and a closed figure stays closed.
		/// </summary>
		public void Reverse()
		{
			int count = Count;
			if (count < 2)
				return;
			List<PathPoint[]> figures = new List<PathPoint[]>();
			int start = 0;
			while (start < count)
			{
				// A figure runs to the point before the next Start, or to a point that closes it.
				int end = start;
				while (end < count - 1 && !items[end].Closed && items[end + 1].Type != PointType.Start)
					end++;
				figures.Add(ReverseFigure(start, end));
				start = end + 1;
			}
			int index = 0;
			for (int f = figures.Count - 1; f >= 0; f--)
			{
				PathPoint[] figure = figures[f];
				Array.Copy(figure, 0, items, index, figure.Length);
				index += figure.Length;
			}
			Validate(PointsChange);
		}

		/// <summary>
		/// Returns the points from start to end, run backwards: the last point becomes the Start,
		/// and every segment ends at the point it started from, with its own type.
		/// </summary>
		private PathPoint[] ReverseFigure(int start, int end)
		{
			PathPoint[] result = new PathPoint[end - start + 1];
			bool closed = items[end].Closed;
			int k = 0;
			result[k++] = new PathPoint(items[end].Point, PointType.Start);
			int j = end;
			while (j > start)
			{
				if (items[j].Type == PointType.EndBezier && j - 3 >= start
					&& items[j - 1].Type == PointType.Control2 && items[j - 2].Type == PointType.Control1)
				{
					result[k++] = new PathPoint(items[j - 1].Point, PointType.Control1);
					result[k++] = new PathPoint(items[j - 2].Point, PointType.Control2);
					result[k++] = new PathPoint(items[j - 3].Point, PointType.EndBezier);
					j -= 3;
				}
				else
				{
					result[k++] = new PathPoint(items[j - 1].Point, PointType.EndLine);
					j--;
				}
			}
			if (closed && result.Length > 1)
				result[result.Length - 1].Closed = true;
			return result;
		}

		/// <summary>
		/// Reports a change of the points: the segment view rebuilds its index, and the owner is
		/// told.
		/// </summary>
		internal void Validate(ChangeKind change)
		{
			InvalidateSegmentIndex();
			if (owner != null)
				owner.ProcessPathPointChange(change);
		}

		private void InvalidateSegmentIndex()
		{
			if (segments != null)
				segments.InvalidateIndex();
		}

		/// <summary>
		/// Appends a point without reporting the change.
		/// </summary>
		internal int Add(PathPoint point)
		{
			int index = AppendSlot();
			items[index] = point;
			InvalidateSegmentIndex();
			return index;
		}

		/// <summary>
		/// Inserts a point without reporting the change.
		/// </summary>
		internal void Insert(int index, PathPoint point)
		{
			InsertSlot(index);
			items[index] = point;
			InvalidateSegmentIndex();
		}

		/// <summary>
		/// Removes a point without reporting the change.
		/// </summary>
		internal void RemoveAt(int index)
		{
			RemoveSlot(index);
			items[Count] = new PathPoint();
			InvalidateSegmentIndex();
		}

		/// <summary>
		/// Replaces a point without reporting the change.
		/// </summary>
		internal void Replace(int index, PathPoint point)
		{
			if (index < 0 || index >= Count)
				throw new ArgumentOutOfRangeException("index", index, "Index cannot be negative and must be smaller than Count.");
			items[index] = point;
		}

		#endregion

		#region Geometry

		/// <summary>
		/// Returns a new GraphicsPath with the figures of this collection.
		/// </summary>
		/// <remarks>
		/// A point that begins a figure (the first point, or one after a closing point) starts it
		/// whatever its type. A curve without a point before it starts at its Control1. Control
		/// points that are not followed by the rest of their curve are drawn as line points.
		/// </remarks>
		public GraphicsPath ToGraphicsPath()
		{
			int count = Count;
			if (count == 0)
				return new GraphicsPath();
			List<PointF> points = new List<PointF>(count + 1);
			List<byte> types = new List<byte>(count + 1);
			const byte start = (byte)PathPointType.Start;
			const byte line = (byte)PathPointType.Line;
			const byte bezier = (byte)PathPointType.Bezier;
			const byte close = (byte)PathPointType.CloseSubpath;
			bool inFigure = false;
			for (int i = 0; i < count; i++)
			{
				PathPoint point = items[i];
				if (IsCurveAt(i))
				{
					if (!inFigure)
					{
						points.Add(point.Point);
						types.Add(start);
					}
					PathPoint end = items[i + 2];
					points.Add(point.Point);
					types.Add(bezier);
					points.Add(items[i + 1].Point);
					types.Add(bezier);
					points.Add(end.Point);
					types.Add(end.Closed ? (byte)(bezier | close) : bezier);
					inFigure = !end.Closed;
					i += 2;
					continue;
				}
				points.Add(point.Point);
				if (point.Type == PointType.Start || !inFigure)
				{
					types.Add(start);
					inFigure = true;
				}
				else
				{
					types.Add(point.Closed ? (byte)(line | close) : line);
					inFigure = !point.Closed;
				}
			}
			return new GraphicsPath(points.ToArray(), types.ToArray());
		}

		/// <summary>
		/// True when a whole curve (Control1, Control2, EndBezier) starts at index.
		/// </summary>
		private bool IsCurveAt(int index)
		{
			return items[index].Type == PointType.Control1 && index + 2 < Count
				&& items[index + 1].Type == PointType.Control2 && items[index + 2].Type == PointType.EndBezier;
		}

		/// <summary>
		/// Returns the smallest rectangle that holds the path as drawn: all its line points and
		/// the curves, which can lie inside their control points.
		/// </summary>
		public FRectangle GetBounds()
		{
			int count = Count;
			if (count == 0)
				return FRectangle.Empty;
			Vector first = items[0].Point;
			float left = first.X, top = first.Y, right = first.X, bottom = first.Y;
			bool inFigure = false;
			Vector current = first;
			for (int i = 0; i < count; i++)
			{
				PathPoint point = items[i];
				if (IsCurveAt(i))
				{
					Vector from = inFigure ? current : point.Point;
					Vector end = items[i + 2].Point;
					AddCurveExtremes(from, point.Point, items[i + 1].Point, end, ref left, ref top, ref right, ref bottom);
					Include(from, ref left, ref top, ref right, ref bottom);
					Include(end, ref left, ref top, ref right, ref bottom);
					current = end;
					inFigure = !items[i + 2].Closed;
					i += 2;
					continue;
				}
				Include(point.Point, ref left, ref top, ref right, ref bottom);
				current = point.Point;
				inFigure = point.Type == PointType.Start || !inFigure || !point.Closed;
			}
			return FRectangle.FromLTRB(left, top, right, bottom);
		}

		private static void Include(Vector point, ref float left, ref float top, ref float right, ref float bottom)
		{
			if (point.X < left) left = point.X;
			if (point.X > right) right = point.X;
			if (point.Y < top) top = point.Y;
			if (point.Y > bottom) bottom = point.Y;
		}

		/// <summary>
		/// Adds the points where the cubic curve p0..p3 turns in x or in y: the roots in (0, 1)
		/// of the derivative a t² + b t + c of each coordinate.
		/// </summary>
		private static void AddCurveExtremes(Vector p0, Vector p1, Vector p2, Vector p3,
			ref float left, ref float top, ref float right, ref float bottom)
		{
			double[] roots = new double[4];
			int found = 0;
			found = AddRoots(p0.X, p1.X, p2.X, p3.X, roots, found);
			found = AddRoots(p0.Y, p1.Y, p2.Y, p3.Y, roots, found);
			for (int i = 0; i < found; i++)
			{
				double t = roots[i];
				double u = 1d - t;
				double w0 = u * u * u, w1 = 3d * u * u * t, w2 = 3d * u * t * t, w3 = t * t * t;
				Vector p = new Vector(w0 * p0.X + w1 * p1.X + w2 * p2.X + w3 * p3.X,
					w0 * p0.Y + w1 * p1.Y + w2 * p2.Y + w3 * p3.Y);
				Include(p, ref left, ref top, ref right, ref bottom);
			}
		}

		private static int AddRoots(double v0, double v1, double v2, double v3, double[] roots, int found)
		{
			double a = 3d * (-v0 + 3d * v1 - 3d * v2 + v3);
			double b = 6d * (v0 - 2d * v1 + v2);
			double c = 3d * (v1 - v0);
			const double epsilon = 1e-12;
			if (Math.Abs(a) < epsilon)
			{
				if (Math.Abs(b) >= epsilon)
					found = AddRoot(-c / b, roots, found);
				return found;
			}
			double discriminant = b * b - 4d * a * c;
			if (discriminant < 0d)
				return found;
			double root = Math.Sqrt(discriminant);
			found = AddRoot((-b + root) / (2d * a), roots, found);
			return AddRoot((-b - root) / (2d * a), roots, found);
		}

		private static int AddRoot(double t, double[] roots, int found)
		{
			if (t > 0d && t < 1d)
				roots[found++] = t;
			return found;
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Writes the count and then each point.
		/// </summary>
		/// <param name="writer">The writer for the serialization process.</param>
		public void Save(Writer writer)
		{
			Check.ArgumentNotNull(writer, "writer");
			if (!writer.WriteCollectionCount((uint)Count))
				return;
			for (int i = 0; i < Count; i++)
				writer.Write(items[i]);
		}

		/// <summary>
		/// Reads points written by <see cref="Save"/> and appends them.
		/// </summary>
		/// <param name="reader">The reader for the deserialization process.</param>
		public void Restore(Reader reader)
		{
			Check.ArgumentNotNull(reader, "reader");
			uint count = reader.ReadCollectionCount();
			if (count == 0)
				return;
			PathPoint[] read = new PathPoint[count];
			for (int i = 0; i < read.Length; i++)
				read[i] = reader.ReadPathPoint();
			AppendArray(read);
			Validate(PointsChange);
		}

		#endregion

		#region ListBase

		internal override Array GetItemsArray()
		{
			return items;
		}

		internal override void SetItemsArray(Array array)
		{
			items = (PathPoint[])array;
		}

		internal override Array CreateArray(int length)
		{
			return new PathPoint[length];
		}

		internal override IEnumerator GetEnumeratorCore()
		{
			for (int i = 0; i < Count; i++)
				yield return items[i];
		}

		#endregion
	}
}
