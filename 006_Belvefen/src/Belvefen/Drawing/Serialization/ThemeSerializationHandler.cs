using Belvefen.Drawing;
using Belvefen.Serialization;

namespace Belvefen.Drawing.Serialization
{
	/// <summary>
	/// Serialization handler for Themes; it uses the behavior of PictureSerializationHandler.
	/// </summary>
	public class ThemeSerializationHandler : PictureSerializationHandler
	{
		/// <summary>
		/// Initializes a new instance of the ThemeSerializationHandler class.
		/// </summary>
		public ThemeSerializationHandler()
		{
		}
	}
}
