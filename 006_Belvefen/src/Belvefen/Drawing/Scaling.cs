using System;
using System.ComponentModel;
using System.Globalization;
using Belvefen.Drawing.Design;

namespace Belvefen.Drawing
{
	/// <summary>
	/// A pair of scale factors, one for each axis.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ScalingConverter))]
	public struct Scaling
	{
		private float x;
		private float y;

		/// <summary>
		/// The scaling (1, 1), which changes nothing.
		/// </summary>
		public static readonly Scaling Identity = new Scaling(1f, 1f);

		/// <summary>
		/// Initializes a new scaling with separate factors.
		/// </summary>
		public Scaling(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Initializes a new scaling with separate factors, rounded to float.
		/// </summary>
		public Scaling(double x, double y)
		{
			this.x = (float)x;
			this.y = (float)y;
		}

		/// <summary>
		/// Initializes a new scaling with the same factor on both axes.
		/// </summary>
		public Scaling(float factor)
		{
			this.x = factor;
			this.y = factor;
		}

		/// <summary>
		/// Initializes a new scaling with the coordinates of a vector as factors.
		/// </summary>
		public Scaling(Vector factors)
		{
			this.x = factors.X;
			this.y = factors.Y;
		}

		/// <summary>
		/// Gets or sets the horizontal factor.
		/// </summary>
		public float X
		{
			get { return x; }
			set { x = value; }
		}

		/// <summary>
		/// Gets or sets the vertical factor.
		/// </summary>
		public float Y
		{
			get { return y; }
			set { y = value; }
		}

		/// <summary>
		/// True when both factors are 1.
		/// </summary>
		[Browsable(false)]
		public bool IsIdentity
		{
			get { return x == 1f && y == 1f; }
		}

		/// <summary>
		/// Gets the scaling that undoes this one: (1/x, 1/y).
		/// </summary>
		[Browsable(false)]
		public Scaling Inverse
		{
			get { return new Scaling(1f / x, 1f / y); }
		}

		public static Scaling operator *(Scaling a, Scaling b)
		{
			return new Scaling(a.x * b.x, a.y * b.y);
		}

		public static Scaling operator /(Scaling a, Scaling b)
		{
			return new Scaling(a.x / b.x, a.y / b.y);
		}

		public static Scaling operator *(Scaling a, float factor)
		{
			return new Scaling(a.x * factor, a.y * factor);
		}

		public static Scaling operator *(Scaling a, double factor)
		{
			return new Scaling(a.x * factor, a.y * factor);
		}

		public static Scaling operator /(Scaling a, float divisor)
		{
			return new Scaling(a.x / divisor, a.y / divisor);
		}

		public static Scaling operator /(Scaling a, double divisor)
		{
			return new Scaling(a.x / divisor, a.y / divisor);
		}

		/// <summary>
		/// Scales each coordinate of the vector by the matching factor.
		/// </summary>
		public static Vector operator *(Scaling a, Vector v)
		{
			return new Vector(a.x * v.X, a.y * v.Y);
		}

		/// <summary>
		/// Scales the width and height of a size.
		/// </summary>
		public static FSize operator *(Scaling a, FSize size)
		{
			return new FSize(a.x * size.Width, a.y * size.Height);
		}

		public static FSize operator *(FSize size, Scaling a)
		{
			return new FSize(a.x * size.Width, a.y * size.Height);
		}

		public static FSize operator /(FSize size, Scaling a)
		{
			return new FSize(size.Width / a.x, size.Height / a.y);
		}

		/// <summary>
		/// Scales the location and the size of a rectangle.
		/// </summary>
		public static FRectangle operator *(FRectangle rectangle, Scaling a)
		{
			return new FRectangle(rectangle.X * a.x, rectangle.Y * a.y, rectangle.Width * a.x, rectangle.Height * a.y);
		}

		/// <summary>
		/// Divides the location and the size of a rectangle by the factors.
		/// </summary>
		public static FRectangle operator /(FRectangle rectangle, Scaling a)
		{
			return new FRectangle(rectangle.X / a.x, rectangle.Y / a.y, rectangle.Width / a.x, rectangle.Height / a.y);
		}

		public static bool operator ==(Scaling a, Scaling b)
		{
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(Scaling a, Scaling b)
		{
			return a.x != b.x || a.y != b.y;
		}

		public override bool Equals(object obj)
		{
			return obj is Scaling && this == (Scaling)obj;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 1);
		}

		public override string ToString()
		{
			return FloatPairConverter.FormatPair(CultureInfo.CurrentCulture, x, y);
		}
	}
}
