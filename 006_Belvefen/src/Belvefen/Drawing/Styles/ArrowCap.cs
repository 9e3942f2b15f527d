using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using Belvefen.Drawing.Styles.Design;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// An arrow-shaped <see cref="CustomCap"/>. Width and Height are in multiples of the stroke
	/// width.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ArrowCapConverter))]
	public sealed class ArrowCap : CustomCap
	{
		private float width;
		private float height;
		private bool filled;
		private float middleInset;

		/// <summary>
		/// Initializes a new filled arrow cap of width 1 and height 1.
		/// </summary>
		public ArrowCap() : this(1f, 1f)
		{
		}

		/// <summary>
		/// Initializes a new filled arrow cap.
		/// </summary>
		/// <param name="width">The width of the arrow.</param>
		/// <param name="height">The height of the arrow.</param>
		public ArrowCap(float width, float height) : this(width, height, true)
		{
		}

		/// <summary>
		/// Initializes a new arrow cap.
		/// </summary>
		/// <param name="width">The width of the arrow.</param>
		/// <param name="height">The height of the arrow.</param>
		/// <param name="filled">Whether the arrow is filled.</param>
		public ArrowCap(float width, float height, bool filled)
		{
			this.width = width;
			this.height = height;
			this.filled = filled;
		}

		/// <summary>
		/// Gets or sets the width of the arrow.
		/// </summary>
		public float Width
		{
			get { return width; }
			set
			{
				if (value == width)
					return;
				width = value;
				OnChanged();
			}
		}

		/// <summary>
		/// Gets or sets the height of the arrow.
		/// </summary>
		public float Height
		{
			get { return height; }
			set
			{
				if (value == height)
					return;
				height = value;
				OnChanged();
			}
		}

		/// <summary>
		/// Gets or sets whether the arrow is filled. Default is true.
		/// </summary>
		public bool Filled
		{
			get { return filled; }
			set
			{
				if (value == filled)
					return;
				filled = value;
				OnChanged();
			}
		}

		/// <summary>
		/// Gets or sets how far the middle of the arrow's base is moved toward its tip.
		/// Default is 0.
		/// </summary>
		public float MiddleInset
		{
			get { return middleInset; }
			set
			{
				if (value == middleInset)
					return;
				middleInset = value;
				OnChanged();
			}
		}

		internal bool ShouldSerializeMiddleInset()
		{
			return middleInset != 0f;
		}

		/// <summary>
		/// Determines whether the specified cap is an arrow cap with the same settings.
		/// </summary>
		public override bool Equivalent(CustomCap cap)
		{
			ArrowCap arrow = cap as ArrowCap;
			return arrow != null && base.Equivalent(cap) &&
				arrow.width == width && arrow.height == height &&
				arrow.filled == filled && arrow.middleInset == middleInset;
		}

		internal override CustomLineCap CreateLineCap()
		{
			AdjustableArrowCap cap = new AdjustableArrowCap(width, height, filled);
			cap.MiddleInset = middleInset;
			return cap;
		}
	}
}
