namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Defines an expandable <see cref="System.ComponentModel.TypeConverter"/> for <see cref="FSize"/>.
	/// </summary>
	public class FSizeConverter : FloatPairConverter
	{
		/// <summary>
		/// Width and Height become the names of the two expanded parts, in that order.
		/// </summary>
		public FSizeConverter()
			: base(typeof(FSize), "Width", "Height")
		{
		}

		internal override object Create(float first, float second)
		{
			return new FSize(first, second);
		}

		/// <summary>
		/// Any value that is not an FSize, null included, gives false with both parts zero.
		/// </summary>
		internal override bool TryGetParts(object value, out float first, out float second)
		{
			if (value is FSize)
			{
				FSize fSize = (FSize)value;
				first = fSize.Width;
				second = fSize.Height;
				return true;
			}
			first = second = 0f;
			return false;
		}
	}
}
