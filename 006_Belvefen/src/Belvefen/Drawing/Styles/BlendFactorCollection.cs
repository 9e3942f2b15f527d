using System;
using System.Collections;
using System.Drawing.Drawing2D;
using Belvefen.Serialization;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// The blend factors of a two-colour <see cref="GradientFill"/>. Every change is reported to
	/// the owning fill.
	/// </summary>
	[Serializable]
	public sealed class BlendFactorCollection : ListBase
	{
		private BlendFactor[] items = new BlendFactor[0];
		private readonly GradientFill owner;

		internal BlendFactorCollection(GradientFill owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Adds the specified blend factors to the end of the collection.
		/// </summary>
		/// <param name="blendFactors">The blend factors to add.</param>
		public void AddRange(params BlendFactor[] blendFactors)
		{
			if (blendFactors == null)
				throw new ArgumentNullException("blendFactors");
			if (blendFactors.Length == 0)
				return;
			// AppendArray may adopt the array as storage, so a copy keeps the caller's array apart.
			AppendArray((BlendFactor[])blendFactors.Clone());
			OnChanged();
		}

		/// <summary>
		/// Removes all blend factors.
		/// </summary>
		public override void Clear()
		{
			if (Count == 0)
				return;
			base.Clear();
			OnChanged();
		}

		/// <summary>
		/// Replaces the contents of the destination with the blend factors of this collection.
		/// </summary>
		internal void CopyTo(BlendFactorCollection destination)
		{
			if (destination == this)
				return;
			CopyStateTo(destination);
			destination.OnChanged();
		}

		/// <summary>
		/// Returns true when both collections hold the same blend factors in the same order.
		/// </summary>
		internal bool Equivalent(BlendFactorCollection other)
		{
			if (other == null || other.Count != Count)
				return false;
			for (int i = 0; i < Count; i++)
			{
				if (items[i].Position != other.items[i].Position || items[i].Value != other.items[i].Value)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Creates a GDI+ <see cref="Blend"/> from the blend factors, ordered by position. GDI+
		/// needs the positions to run from 0 to 1, so when the first or last factor lies inside
		/// that range its value is repeated at 0 or 1.
		/// </summary>
		internal Blend ToBlend()
		{
			BlendFactor[] sorted = GetSortedItems<BlendFactor>(factor => factor.Position);
			// An empty collection gives the plain linear blend.
			if (sorted.Length == 0)
				sorted = new BlendFactor[] { new BlendFactor(0, 0), new BlendFactor(1, 1) };
			int first = sorted[0].Position > 0 ? 1 : 0;
			int last = sorted[sorted.Length - 1].Position < 1 ? 1 : 0;
			int length = sorted.Length + first + last;
			Blend blend = new Blend(length);
			if (first != 0)
			{
				blend.Positions[0] = 0;
				blend.Factors[0] = sorted[0].Value;
			}
			for (int i = 0; i < sorted.Length; i++)
			{
				blend.Positions[i + first] = sorted[i].Position;
				blend.Factors[i + first] = sorted[i].Value;
			}
			if (last != 0)
			{
				blend.Positions[length - 1] = 1;
				blend.Factors[length - 1] = sorted[sorted.Length - 1].Value;
			}
			return blend;
		}

		/// <summary>
		/// Same as <see cref="ToBlend"/>.
		/// </summary>
		internal Blend Convert()
		{
			return ToBlend();
		}

		/// <summary>
		/// Writes the count and then each blend factor.
		/// </summary>
		internal void Serialize(Writer writer)
		{
			if (!writer.WriteCollectionCount((uint)Count))
				return;
			for (int i = 0; i < Count; i++)
				writer.Write(items[i]);
		}

		/// <summary>
		/// Reads blend factors written by <see cref="Serialize(Writer)"/> and appends them.
		/// </summary>
		internal void Restore(Reader reader)
		{
			uint count = reader.ReadCollectionCount();
			if (count == 0)
				return;
			BlendFactor[] read = new BlendFactor[count];
			for (int i = 0; i < read.Length; i++)
			{
				float position = reader.ReadSingle();
				read[i] = new BlendFactor(position, reader.ReadSingle());
			}
			AppendArray(read);
			OnChanged();
		}

		private void OnChanged()
		{
			// GetParent raises the owning fill's change notification.
			if (owner != null)
				owner.GetParent();
		}

		internal override Array GetItemsArray()
		{
			return items;
		}

		internal override void SetItemsArray(Array array)
		{
			items = (BlendFactor[])array;
		}

		internal override Array CreateArray(int length)
		{
			return new BlendFactor[length];
		}

		internal override IEnumerator GetEnumeratorCore()
		{
			for (int i = 0; i < Count; i++)
				yield return items[i];
		}
	}
}
