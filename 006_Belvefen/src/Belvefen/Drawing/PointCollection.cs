using System;
using System.Collections;
using System.Collections.Generic;
using Belvefen.Collections;
using Belvefen.Serialization;

namespace Belvefen.Drawing
{
	/// <summary>
	/// An ordered list of points, such as the vertices of a polyline or spline. When owned by a
	/// shape, every change is reported to it so its path and bounds are rebuilt.
	/// </summary>
	/// <remarks>
	/// The point array can be handed to geometry snapshots without copying; the collection then
	/// copies it before its next change, so the snapshots keep the points they were given.
	/// </remarks>
	[Serializable]
	public sealed class PointCollection : ListBase, IAnchorPointCollection
	{
		private Vector[] items;
		private bool itemsShared;
		[NonSerialized]
		private readonly MultiPointShape owner;

		/// <summary>
		/// Initializes a new empty collection that has no owner.
		/// </summary>
		public PointCollection()
		{
			items = new Vector[4];
		}

		/// <summary>
		/// Initializes a new empty collection whose changes are reported to the owner.
		/// </summary>
		internal PointCollection(MultiPointShape owner)
			: this()
		{
			this.owner = owner;
		}

		#region ListBase storage

		internal override Array GetItemsArray()
		{
			return items;
		}

		internal override void SetItemsArray(Array array)
		{
			// A new array from ListBase (after growing) belongs to this collection alone.
			items = (Vector[])array;
			itemsShared = false;
		}

		internal override Array CreateArray(int length)
		{
			return new Vector[length];
		}

		internal override IEnumerator GetEnumeratorCore()
		{
			return GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Copies the array before an in-place change when it has been handed out.
		/// </summary>
		private void EnsureUnshared()
		{
			if (!itemsShared)
				return;
			items = (Vector[])items.Clone();
			itemsShared = false;
		}

		private void OnChanged()
		{
			if (owner != null)
				owner.UpdateGraphicsPath(ChangeKind.Bounds);
		}

		/// <summary>
		/// Hands out the point array and the number of points in use, without copying. The
		/// array may be longer than the count.
		/// </summary>
		internal void GetSharedItems(out Vector[] points, out int count)
		{
			points = items;
			count = Count;
			itemsShared = true;
		}

		/// <summary>
		/// Gets or sets the point at the given index.
		/// </summary>
		public Vector this[int index]
		{
			get
			{
				CheckIndex(index);
				return items[index];
			}
			set
			{
				CheckIndex(index);
				if (items[index] == value)
					return;
				EnsureUnshared();
				items[index] = value;
				OnChanged();
			}
		}

		private void CheckIndex(int index)
		{
			if (index < 0 || index >= Count)
				throw new ArgumentOutOfRangeException("index", index, "The index must be at least 0 and less than Count.");
		}

		/// <summary>
		/// Gets or sets the first point.
		/// </summary>
		public Vector First
		{
			get { return this[0]; }
			set { this[0] = value; }
		}

		/// <summary>
		/// Gets or sets the last point.
		/// </summary>
		public Vector Last
		{
			get { return this[Count - 1]; }
			set { this[Count - 1] = value; }
		}

		/// <summary>
		/// Adds a point at the end and returns its index.
		/// </summary>
		public int Add(Vector point)
		{
			EnsureUnshared();
			int index = AppendSlot();
			items[index] = point;
			OnChanged();
			return index;
		}

		/// <summary>
		/// Adds the points at the end.
		/// </summary>
		public void AddRange(Vector[] points)
		{
			if (points == null)
				throw new ArgumentNullException("points");
			if (points.Length == 0)
				return;
			bool adopted = Count == 0;
			EnsureUnshared();
			AppendArray(points);
			// An empty collection takes the caller's array as its storage; it is copied before
			// the first change so the caller's array is never written.
			if (adopted)
				itemsShared = true;
			OnChanged();
		}

		/// <summary>
		/// Inserts a point at the given index; index may equal Count.
		/// </summary>
		public void Insert(int index, Vector point)
		{
			if (index < 0 || index > Count)
				throw new ArgumentOutOfRangeException("index", index, "The index must be at least 0 and at most Count.");
			EnsureUnshared();
			InsertSlot(index);
			items[index] = point;
			OnChanged();
		}

		/// <summary>
		/// Removes the point at the given index.
		/// </summary>
		public void RemoveAt(int index)
		{
			CheckIndex(index);
			EnsureUnshared();
			RemoveSlot(index);
			OnChanged();
		}

		/// <summary>
		/// Removes all points.
		/// </summary>
		public override void Clear()
		{
			if (Count == 0)
				return;
			if (itemsShared)
			{
				// The handed-out array is left as it is.
				items = new Vector[items.Length];
				itemsShared = false;
				SetCount(0);
			}
			else
				base.Clear();
			OnChanged();
		}

		/// <summary>
		/// Returns the points as a new array of Count entries.
		/// </summary>
		public Vector[] ToArray()
		{
			Vector[] result = new Vector[Count];
			Array.Copy(items, result, Count);
			return result;
		}

		/// <summary>
		/// Replaces the points of the destination with copies of this collection's points.
		/// </summary>
		public void CopyTo(PointCollection destination)
		{
			if (destination == null)
				throw new ArgumentNullException("destination");
			if (destination == this)
				return;
			Vector[] points = new Vector[Math.Max(Count, 4)];
			Array.Copy(items, points, Count);
			destination.items = points;
			destination.itemsShared = false;
			destination.SetCount(Count);
			destination.OnChanged();
		}

		/// <summary>
		/// Returns the smallest rectangle containing all the points, or FRectangle.Empty when
		/// there are none.
		/// </summary>
		public FRectangle GetBounds()
		{
			return Vector.GetBounds(ToArray());
		}

		/// <summary>
		/// Moves every point by the offset.
		/// </summary>
		public void Translate(Vector offset)
		{
			if (offset.IsEmpty || Count == 0)
				return;
			EnsureUnshared();
			for (int i = 0; i < Count; i++)
				items[i] += offset;
			OnChanged();
		}

		/// <summary>
		/// Maps every point through the scaling and translation.
		/// </summary>
		public void Scale(ScalingTranslation scalingTranslation)
		{
			if (scalingTranslation.IsIdentity || Count == 0)
				return;
			EnsureUnshared();
			for (int i = 0; i < Count; i++)
				items[i] = scalingTranslation.TransformPoint(items[i]);
			OnChanged();
		}

		/// <summary>
		/// Maps every point through the matrix.
		/// </summary>
		public void Transform(FMatrix matrix)
		{
			if (matrix.IsIdentity || Count == 0)
				return;
			EnsureUnshared();
			for (int i = 0; i < Count; i++)
				items[i] = matrix.TransformPoint(items[i]);
			OnChanged();
		}

		/// <summary>
		/// Replaces every point by the result of the operation on it.
		/// </summary>
		public void Apply(VectorOperation operation)
		{
			if (operation == null)
				throw new ArgumentNullException("operation");
			if (Count == 0)
				return;
			EnsureUnshared();
			for (int i = 0; i < Count; i++)
				items[i] = operation(items[i]);
			OnChanged();
		}

		/// <summary>
		/// Returns the index clamped to the valid range; 0 for an empty collection.
		/// </summary>
		public int CorrectedSelection(int selectedIndex)
		{
			if (Count == 0 || selectedIndex < 0)
				return 0;
			if (selectedIndex > Count - 1)
				return Count - 1;
			return selectedIndex;
		}

		/// <summary>
		/// Writes the count, then each point.
		/// </summary>
		public void Save(Writer writer)
		{
			if (!writer.WriteCollectionCount((uint)Count))
				return;
			for (int i = 0; i < Count; i++)
				writer.Write(items[i]);
		}

		/// <summary>
		/// Reads points written by <see cref="Save"/> and adds them after the current ones.
		/// </summary>
		public void Restore(Reader reader)
		{
			uint count = reader.ReadCollectionCount();
			if (count == 0)
				return;
			Vector[] points = new Vector[count];
			for (int i = 0; i < points.Length; i++)
				points[i] = reader.ReadVector();
			AddRange(points);
		}

		/// <summary>
		/// Enumerates the points.
		/// </summary>
		public IEnumerator<Vector> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return items[i];
		}
	}
}
