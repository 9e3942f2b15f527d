using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// Base class for picture importer plug-ins. A plug-in DLL in the PlugIns folder derives a
	/// public class with a public parameterless constructor from this class, and names it in the
	/// XML descriptor beside the DLL.
	/// </summary>
	public abstract class PictureImporter
	{
		/// <summary>
		/// Initializes a new instance of the PictureImporter class.
		/// </summary>
		protected PictureImporter()
		{
		}

		/// <summary>
		/// Gets the Win32 clipboard format whose data this importer converts.
		/// </summary>
		public abstract int Win32ClipboardFormat { get; }

		/// <summary>
		/// Converts the file to a new Picture, or returns null when it cannot be read.
		/// </summary>
		public abstract Picture ConvertToPicture(string fileName);

		/// <summary>
		/// Converts the clipboard data behind the handle, in Win32ClipboardFormat, to a new
		/// Picture, or returns null when it cannot be read.
		/// </summary>
		public abstract Picture ConvertToPicture(IntPtr handle);
	}
}
