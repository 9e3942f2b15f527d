using System;
using System.ComponentModel;
using System.Globalization;
using Belvefen.Drawing.Design;

namespace Belvefen.Drawing
{
	/// <summary>
	/// The horizontal and vertical corner radii of a rounded rectangle.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(RadiiConverter))]
	public struct Radii
	{
		private float x;
		private float y;

		/// <summary>
		/// Initializes new radii.
		/// </summary>
		public Radii(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Gets or sets the horizontal radius.
		/// </summary>
		public float X
		{
			get { return x; }
			set { x = value; }
		}

		/// <summary>
		/// Gets or sets the vertical radius.
		/// </summary>
		public float Y
		{
			get { return y; }
			set { y = value; }
		}

		public override string ToString()
		{
			return FloatPairConverter.FormatPair(CultureInfo.CurrentCulture, x, y);
		}

		/// <summary>
		/// Scales each radius by the matching factor. A negative factor, which flips the shape,
		/// leaves the radius positive.
		/// </summary>
		public static Radii operator *(Radii radii, Scaling scaling)
		{
			return new Radii(Math.Abs(radii.x * scaling.X), Math.Abs(radii.y * scaling.Y));
		}
	}
}
