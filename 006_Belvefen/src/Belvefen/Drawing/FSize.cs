using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using Belvefen.Drawing.Design;

namespace Belvefen.Drawing
{
	/// <summary>
	/// A width and a height in floating-point drawing coordinates.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(FSizeConverter))]
	public struct FSize
	{
		private float width;
		private float height;

		/// <summary>
		/// The size (0, 0).
		/// </summary>
		public static readonly FSize Empty = new FSize(0f, 0f);

		/// <summary>
		/// Initializes a new size.
		/// </summary>
		public FSize(float width, float height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		public float Width
		{
			get { return width; }
			set { width = value; }
		}

		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		public float Height
		{
			get { return height; }
			set { height = value; }
		}

		/// <summary>
		/// True when width and height are both zero.
		/// </summary>
		[Browsable(false)]
		public bool IsEmpty
		{
			get { return width == 0f && height == 0f; }
		}

		public static FSize operator *(FSize size, double factor)
		{
			return new FSize((float)(size.width * factor), (float)(size.height * factor));
		}

		public static FSize operator /(FSize size, double divisor)
		{
			return new FSize((float)(size.width / divisor), (float)(size.height / divisor));
		}

		public static bool operator ==(FSize a, FSize b)
		{
			return a.width == b.width && a.height == b.height;
		}

		public static bool operator !=(FSize a, FSize b)
		{
			return !(a == b);
		}

		public static implicit operator SizeF(FSize s)
		{
			return new SizeF(s.width, s.height);
		}

		public static implicit operator FSize(SizeF s)
		{
			return new FSize(s.Width, s.Height);
		}

		public static implicit operator FSize(Size s)
		{
			return new FSize((float)s.Width, (float)s.Height);
		}

		public override bool Equals(object obj)
		{
			return obj is FSize && this == (FSize)obj;
		}

		public override int GetHashCode()
		{
			return width.GetHashCode() ^ (height.GetHashCode() << 1);
		}

		public override string ToString()
		{
			return FloatPairConverter.FormatPair(CultureInfo.CurrentCulture, width, height);
		}
	}
}
