using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Toolbox item for a Picture class. The root designer adds one, linked to the document, for
	/// the Picture it designs, so the picture can be dropped on a Canvas or into another Picture.
	/// The private constructor is the deserialization path required by [Serializable].
	/// </summary>
	[Serializable]
	public sealed class PictureToolboxItem : ElementToolboxItem
	{
		private PictureToolboxItem(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Builds an item from a type name alone, for a class that may not be built yet. Lock()
		/// freezes the properties, so they are all assigned before it.
		/// </summary>
		public PictureToolboxItem(string className)
		{
			TypeName = className;
			DisplayName = RootDesigner.GetShortTypeName(className);
			Bitmap = EmbeddedResourceLoader.LoadBitmap(typeof(Picture), "Picture.bmp");
			Lock();
		}

		/// <summary>
		/// Builds an item for a Picture type, as the toolbox does from Picture's ToolboxItem
		/// attribute.
		/// </summary>
		public PictureToolboxItem(Type type)
			: base(type, type == null ? "" : type.Name)
		{
		}
	}
}
