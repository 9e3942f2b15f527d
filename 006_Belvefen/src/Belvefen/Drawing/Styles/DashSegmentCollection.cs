using System;
using System.Collections;
using Belvefen.Serialization;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// The custom dash pattern of a <see cref="Stroke"/>, used when its DashStyle is Custom. Every
	/// change is reported to the owning stroke.
	/// </summary>
	[Serializable]
	public sealed class DashSegmentCollection : ListBase
	{
		private DashSegment[] items = new DashSegment[0];
		private readonly Stroke owner;

		internal DashSegmentCollection(Stroke owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Adds the specified dash segments to the end of the pattern.
		/// </summary>
		/// <param name="dashSegments">The dash segments to add.</param>
		public void AddRange(params DashSegment[] dashSegments)
		{
			if (dashSegments == null)
				throw new ArgumentNullException("dashSegments");
			if (dashSegments.Length == 0)
				return;
			// AppendArray may adopt the array as storage, so a copy keeps the caller's array apart.
			AppendArray((DashSegment[])dashSegments.Clone());
			OnChanged();
		}

		/// <summary>
		/// Removes all dash segments.
		/// </summary>
		public override void Clear()
		{
			if (Count == 0)
				return;
			base.Clear();
			OnChanged();
		}

		/// <summary>
		/// Replaces the contents of the destination with the dash segments of this pattern.
		/// </summary>
		internal void CopyTo(DashSegmentCollection destination)
		{
			if (destination == this)
				return;
			CopyStateTo(destination);
			destination.OnChanged();
		}

		/// <summary>
		/// Returns true when both patterns hold the same segments in the same order.
		/// </summary>
		internal bool Equivalent(DashSegmentCollection other)
		{
			if (other == null || other.Count != Count)
				return false;
			for (int i = 0; i < Count; i++)
			{
				if (items[i].Dash != other.items[i].Dash || items[i].Space != other.items[i].Space)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the pattern as the dash and space lengths in turn, the form that
		/// <see cref="System.Drawing.Pen.DashPattern"/> takes.
		/// </summary>
		public float[] ToArray()
		{
			float[] pattern = new float[Count * 2];
			for (int i = 0; i < Count; i++)
			{
				pattern[2 * i] = items[i].Dash;
				pattern[2 * i + 1] = items[i].Space;
			}
			return pattern;
		}

		/// <summary>
		/// Writes the count and then each segment.
		/// </summary>
		internal void Serialize(Writer writer)
		{
			if (!writer.WriteCollectionCount((uint)Count))
				return;
			for (int i = 0; i < Count; i++)
				writer.Write(items[i]);
		}

		/// <summary>
		/// Reads segments written by <see cref="Serialize"/> and appends them.
		/// </summary>
		internal void Restore(Reader reader)
		{
			uint count = reader.ReadCollectionCount();
			if (count == 0)
				return;
			DashSegment[] read = new DashSegment[count];
			for (int i = 0; i < read.Length; i++)
			{
				float dash = reader.ReadSingle();
				read[i] = new DashSegment(dash, reader.ReadSingle());
			}
			AppendArray(read);
			OnChanged();
		}

		private void OnChanged()
		{
			if (owner != null)
				owner.InvalidateDashing();
		}

		internal override Array GetItemsArray()
		{
			return items;
		}

		internal override void SetItemsArray(Array array)
		{
			items = (DashSegment[])array;
		}

		internal override Array CreateArray(int length)
		{
			return new DashSegment[length];
		}

		internal override IEnumerator GetEnumeratorCore()
		{
			for (int i = 0; i < Count; i++)
				yield return items[i];
		}
	}
}
