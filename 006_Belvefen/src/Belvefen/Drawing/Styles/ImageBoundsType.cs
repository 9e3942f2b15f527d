namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// Specifies what the Bounds of an <see cref="ImageFill"/> are measured against.
	/// The value is stored in one byte when a fill is serialized.
	/// </summary>
	public enum ImageBoundsType
	{
		/// <summary>
		/// The bounds are fractions of the image size; the default.
		/// </summary>
		RelativeToImage = 0,
		/// <summary>
		/// The bounds are fractions of the element's bounds.
		/// </summary>
		RelativeToElement = 1,
		/// <summary>
		/// The bounds are in the coordinate space of the element.
		/// </summary>
		Absolute = 2,
	}
}
