namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Defines an expandable <see cref="System.ComponentModel.TypeConverter"/> for <see cref="Scaling"/>.
	/// </summary>
	public class ScalingConverter : FloatPairConverter
	{
		public ScalingConverter()
			: base(typeof(Scaling), "X", "Y")
		{
		}

		internal override object Create(float first, float second)
		{
			return new Scaling(first, second);
		}

		/// <summary>
		/// Any value that is not a Scaling, null included, gives false with both parts zero, the
		/// same as the other pair converters.
		/// </summary>
		internal override bool TryGetParts(object value, out float first, out float second)
		{
			if (value is Scaling)
			{
				Scaling scaling = (Scaling)value;
				first = scaling.X;
				second = scaling.Y;
				return true;
			}
			first = second = 0f;
			return false;
		}
	}
}
