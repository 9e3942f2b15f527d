using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using Belvefen.Serialization;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// The colour stops of a multiple-colour <see cref="GradientFill"/>. Every change other than an
	/// opacity assignment is reported to the owning fill.
	/// </summary>
	[Serializable]
	public sealed class GradientColorCollection : ListBase
	{
		private GradientColor[] items = new GradientColor[0];
		private readonly GradientFill owner;

		internal GradientColorCollection(GradientFill owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Adds the specified gradient colours to the end of the collection.
		/// </summary>
		/// <param name="gradientColors">The gradient colours to add.</param>
		public void AddRange(params GradientColor[] gradientColors)
		{
			if (gradientColors == null)
				throw new ArgumentNullException("gradientColors");
			if (gradientColors.Length == 0)
				return;
			// AppendArray may adopt the array as storage, and the opacity methods write to the
			// stored items, so a copy keeps the caller's array unchanged.
			AppendArray((GradientColor[])gradientColors.Clone());
			OnChanged();
		}

		/// <summary>
		/// Removes all gradient colours.
		/// </summary>
		public override void Clear()
		{
			if (Count == 0)
				return;
			base.Clear();
			OnChanged();
		}

		/// <summary>
		/// Replaces the contents of the destination with the gradient colours of this collection.
		/// </summary>
		internal void CopyTo(GradientColorCollection destination)
		{
			if (destination == this)
				return;
			CopyStateTo(destination);
			destination.OnChanged();
		}

		/// <summary>
		/// Returns true when both collections hold the same positions and colours, alpha
		/// included, in the same order.
		/// </summary>
		internal bool Equivalent(GradientColorCollection other)
		{
			if (other == null || other.Count != Count)
				return false;
			for (int i = 0; i < Count; i++)
			{
				if (items[i].Position != other.items[i].Position ||
					items[i].Color.ToArgb() != other.items[i].Color.ToArgb())
					return false;
			}
			return true;
		}

		/// <summary>
		/// Gets the opacity of the strongest colour, from 0 to 1; 1 when the collection is empty.
		/// </summary>
		internal float GetOpacity()
		{
			if (Count == 0)
				return 1f;
			int alpha = 0;
			for (int i = 0; i < Count; i++)
			{
				if (items[i].Color.A > alpha)
					alpha = items[i].Color.A;
			}
			return alpha / 255f;
		}

		/// <summary>
		/// Scales the alpha of every colour so that the strongest one gets the specified opacity
		/// and the others keep their proportion to it. When all colours are fully transparent each
		/// gets the opacity. Raises no change notification; the owning fill does that. Returns
		/// true when a colour changed.
		/// </summary>
		internal bool SetOpacity(float opacity)
		{
			float strongest = GetOpacity();
			bool changed = false;
			for (int i = 0; i < Count; i++)
			{
				Color color = items[i].Color;
				float alpha = strongest == 0 ? opacity : color.A / 255f * (opacity / strongest);
				int value = (int)(alpha * 255f + 0.5f);
				if (value < 0)
					value = 0;
				else if (value > 255)
					value = 255;
				if (value != color.A)
				{
					items[i].Color = Color.FromArgb(value, color);
					changed = true;
				}
			}
			return changed;
		}

		/// <summary>
		/// Makes every colour fully opaque, keeping its red, green and blue.
		/// </summary>
		internal void ResetOpacity()
		{
			bool changed = false;
			for (int i = 0; i < Count; i++)
			{
				Color color = items[i].Color;
				if (color.A != 255)
				{
					items[i].Color = Color.FromArgb(255, color);
					changed = true;
				}
			}
			if (changed)
				OnChanged();
		}

		/// <summary>
		/// Creates a GDI+ <see cref="ColorBlend"/> from the gradient colours, ordered by position.
		/// GDI+ needs the positions to run from 0 to 1, so when the first or last colour lies
		/// inside that range it is repeated at 0 or 1.
		/// </summary>
		internal ColorBlend ToColorBlend()
		{
			GradientColor[] sorted = GetSortedItems<GradientColor>(color => color.Position);
			// An empty collection gives a plain blend from the fill's default start to end colour.
			if (sorted.Length == 0)
				sorted = new GradientColor[] { new GradientColor(0, GradientFill.DefaultStartColor), new GradientColor(1, GradientFill.DefaultEndColor) };
			int first = sorted[0].Position > 0 ? 1 : 0;
			int last = sorted[sorted.Length - 1].Position < 1 ? 1 : 0;
			int length = sorted.Length + first + last;
			ColorBlend blend = new ColorBlend(length);
			if (first != 0)
			{
				blend.Positions[0] = 0;
				blend.Colors[0] = sorted[0].Color;
			}
			for (int i = 0; i < sorted.Length; i++)
			{
				blend.Positions[i + first] = sorted[i].Position;
				blend.Colors[i + first] = sorted[i].Color;
			}
			if (last != 0)
			{
				blend.Positions[length - 1] = 1;
				blend.Colors[length - 1] = sorted[sorted.Length - 1].Color;
			}
			return blend;
		}

		/// <summary>
		/// Same as <see cref="ToColorBlend"/>.
		/// </summary>
		internal ColorBlend Convert()
		{
			return ToColorBlend();
		}

		/// <summary>
		/// Writes the count and then each gradient colour.
		/// </summary>
		internal void Serialize(Writer writer)
		{
			if (!writer.WriteCollectionCount((uint)Count))
				return;
			for (int i = 0; i < Count; i++)
				writer.Write(items[i]);
		}

		/// <summary>
		/// Reads gradient colours written by <see cref="Serialize(Writer)"/> and appends them.
		/// </summary>
		internal void Restore(Reader reader)
		{
			uint count = reader.ReadCollectionCount();
			if (count == 0)
				return;
			GradientColor[] read = new GradientColor[count];
			for (int i = 0; i < read.Length; i++)
				read[i] = GradientColor.Deserialize(reader);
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
			items = (GradientColor[])array;
		}

		internal override Array CreateArray(int length)
		{
			return new GradientColor[length];
		}

		internal override IEnumerator GetEnumeratorCore()
		{
			for (int i = 0; i < Count; i++)
				yield return items[i];
		}
	}
}
