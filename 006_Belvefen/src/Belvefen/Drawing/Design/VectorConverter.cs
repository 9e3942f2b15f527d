using System.Globalization;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Defines an expandable <see cref="System.ComponentModel.TypeConverter"/> for <see cref="Vector"/>.
	/// </summary>
	public class VectorConverter : FloatPairConverter
	{
		public VectorConverter()
			: base(typeof(Vector), "X", "Y")
		{
		}

		/// <summary>
		/// Formats the vector as "X, Y" with the culture's list separator and number format.
		/// A null culture means the invariant culture.
		/// </summary>
		public static string ToString(CultureInfo culture, Vector value)
		{
			return FormatPair(culture, value.X, value.Y);
		}

		internal override object Create(float first, float second)
		{
			return new Vector(first, second);
		}

		internal override bool TryGetParts(object value, out float first, out float second)
		{
			if (value is Vector)
			{
				Vector vector = (Vector)value;
				first = vector.X;
				second = vector.Y;
				return true;
			}
			first = second = 0f;
			return false;
		}
	}
}
