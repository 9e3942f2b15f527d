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

		/// <summary>
		/// Creates an instance of the type handled by this SerializationHandler.
		/// </summary>
		/// <param name="reader">The Reader used to restore the object.</param>
		/// <returns>The created object instance.</returns>
		public override object Create(Reader reader)
		{
			return new Theme();
		}
	}
}
