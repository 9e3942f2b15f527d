namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Defines an expandable <see cref="System.ComponentModel.TypeConverter"/> for <see cref="Radii"/>.
	/// </summary>
	public class RadiiConverter : FloatPairConverter
	{
		/// <summary>
		/// X and Y become the names of the two expanded parts, in that order.
		/// </summary>
		public RadiiConverter()
			: base(typeof(Radii), "X", "Y")
		{
		}

		internal override object Create(float first, float second)
		{
			return new Radii(first, second);
		}

		/// <summary>
		/// Any value that is not a Radii, null included, gives false with both parts zero.
		/// </summary>
		internal override bool TryGetParts(object value, out float first, out float second)
		{
			if (value is Radii)
			{
				Radii radii = (Radii)value;
				first = radii.X;
				second = radii.Y;
				return true;
			}
			first = second = 0f;
			return false;
		}
	}
}
