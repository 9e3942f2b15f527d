using System.ComponentModel;

namespace Belvefen.Drawing
{
	/// <summary>
	/// Specifies where the image of an <see cref="ImageData"/> comes from.
	/// The value is stored in one byte when image data is serialized.
	/// </summary>
	public enum ImageLoadType
	{
		/// <summary>
		/// The image is held in memory and saved with the picture.
		/// </summary>
		Embedded = 0,
		/// <summary>
		/// The image is loaded from the file named by Location.
		/// </summary>
		File = 1,
		/// <summary>
		/// The image is supplied at run time through the SystemImage property.
		/// </summary>
		Dynamic = 2,

		// Other names that callers use for the same values.

		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Static = Embedded,
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Extern = File,
	}
}
