using System.Drawing;
using Belvefen.Drawing;
using Belvefen.Serialization;

namespace Belvefen.Drawing.Serialization
{
	/// <summary>
	/// Saves and restores elements of a Picture. Pictures have some different serialization properties
	/// than other composites owing to the ability to nest Pictures inside other Pictures, as well as
	/// having attributes that other composites don't have.
	/// </summary>
	public class PictureSerializationHandler : CompositeSerializationHandler
	{
		/// <summary>
		/// Initializes a new instance of the PictureSerializationHandler class.
		/// </summary>
		public PictureSerializationHandler()
		{
		}

		/// <summary>
		/// Set at the start of each SaveOptionalProperties call and read by the ShouldSerialize
		/// overrides during that same call, so one handler instance must not save two Pictures at
		/// once.
		/// </summary>
		bool isTopLevel;

		/// <summary>
		/// Writes the properties that are considered optional. Optional properties are
		/// elements in the object graph whose values are either null or the same as the
		/// default value of the corresponding property or field. Only elements with non-default
		/// values are saved to the file.
		/// </summary>
		/// <param name="writer">The OptionalWriter used to save optional properties.</param>
		/// <param name="value">The object to be saved.</param>
		/// <remarks>
		/// Writer.BeginProperty can be invoked multiple times, thereby saving multiple subproperties.
		/// </remarks>
		public override void SaveOptionalProperties(OptionalWriter writer, object value)
		{
			Serializer ser = writer.Serializer;
			Picture picture = (Picture) value;
			// This must run before the base call, because the base calls ShouldSerializeStyle,
			// ShouldSerializeBounds and ShouldSerializeTransformationProperties, which all read
			// isTopLevel.
			isTopLevel = IsTopLevel(picture, ser);

			base.SaveOptionalProperties(writer, value);

			if (isTopLevel)
			{
				// Page settings and the scrollable area only matter on the root Picture, so nested
				// Pictures never write them.
				if (picture.PageUnit != GraphicsUnit.Display)
					// this corresponds with GraphicsUnit.Display, which is what new Pictures default to
					writer.Write("PageUnit", (byte) picture.PageUnit);

				if (picture.PageScale != 1)
					writer.Write("PageScale", picture.PageScale);

				if (picture.ShouldSerializeScrollableArea())
					writer.Write("ScrollableArea", picture.ScrollableArea);
			}
			else
			{
				// Non-root pictures need to store their ClipRectangle
				if (picture.ShouldSerializeClipRectangle())
					writer.Write("ClipRectangle", picture.ClipRectangle);
			}

			// Styles, image data and theme references live only on the Picture that serializes its
			// children, so nested Pictures don't write copies of them.
			if (ShouldSerializeChildren(picture, ser))
			{
				if (picture.HasStyles)
				{
					writer.BeginProperty("Styles");
					// Styles.Save takes a Writer, so the OptionalWriter is cast here;
					// ImageDataObjects and ThemeReferences accept it directly.
					picture.Styles.Save((Writer) writer);
				}

				if (picture.HasImageDataObjects)
				{
					writer.BeginProperty("ImageDataObjects");
					picture.ImageDataObjects.Save(writer);
				}

				if (picture.HasThemeReferences)
				{
					writer.BeginProperty("ThemeReferences");
					picture.ThemeReferences.Save(writer);
				}
			}
		}

		/// <summary>
		/// Sealed, so subclasses change top-level behaviour only through IsTopLevel and the
		/// protected virtual methods below.
		/// </summary>
		internal sealed override bool ShouldSerializeStyle(Element element, Serializer serializer)
		{
			// top-level Pictures don't serialize this property
			return !isTopLevel && base.ShouldSerializeStyle(element, serializer);
		}

		internal sealed override bool ShouldSerializeTransformationProperties(Element element, Serializer serializer)
		{
			// top-level Pictures don't serialize transformation-related properties because they are effectively ignored when drawing
			return !isTopLevel;
		}

		internal sealed override bool ShouldSerializeBounds(Element element, Serializer serializer)
		{
			return ShouldSerializeBounds((Picture) element, serializer);
		}

		internal sealed override bool ShouldSerializeChildren(Composite composite, Serializer serializer)
		{
			return ShouldSerializeChildren((Picture) composite, serializer);
		}

		/// <summary>
		/// Gets a value indicating whether the specified Picture should be considered a top-level Picture.
		/// </summary>
		/// <param name="picture">The Picture to query</param>
		/// <param name="serializer">The Serializer used to save or restore this Picture</param>
		/// <returns>true if the specified Picture should be treated as a top-level Picture, false otherwise.</returns>
		/// <remarks>
		/// The default implementation checks if the specified Picture is the Serializer's Root element.
		/// </remarks>
		protected virtual bool IsTopLevel(Picture picture, Serializer serializer)
		{
			// Compared by reference: only the very object passed as the Serializer's root counts
			// as top level.
			return serializer.Root == picture;
		}

		/// <summary>
		/// Gets a value indicating whether the specified Picture should have its child elements serialized .
		/// </summary>
		/// <param name="picture">The Picture to query</param>
		/// <param name="serializer">The Serializer used to save or restore this Picture</param>
		/// <returns>true if the child elements should be serialized, false otherwise.</returns>
		/// <remarks>
		/// The default implementation returns the value of the IsTopLevel property.
		/// </remarks>
		protected virtual bool ShouldSerializeChildren(Picture picture, Serializer serializer)
		{
			// Child elements are only serialized for top-level pictures. Non-top-level pictures
			// are assumed to be contained elsewhere in the object graph, and should normally
			// be referenced through an ElementPath.
			return isTopLevel;
		}

		/// <summary>
		/// Gets a value indicating whether the specified Picture should have its bounds serialized .
		/// </summary>
		/// <param name="picture">The Picture to query</param>
		/// <param name="serializer">The Serializer used to save or restore this Picture</param>
		/// <returns>true if the bounds should be serialized, false otherwise.</returns>
		/// <remarks>
		/// The default implementation returns the negated IsTopLevel value.
		/// </remarks>
		protected virtual bool ShouldSerializeBounds(Picture picture, Serializer serializer)
		{
			return !isTopLevel;
		}

		/// <summary>
		/// Creates an instance of the type handled by this SerializationHandler.
		/// </summary>
		/// <param name="reader">The Reader used to restore the object.</param>
		/// <returns>The created object instance.</returns>
		public override object Create(Reader reader)
		{
			return new Picture();
		}

		/// <summary>
		/// Restores a property (attribute) of an object that was just loaded from a file.
		/// </summary>
		/// <param name="reader">The Reader to read the property from.</param>
		/// <param name="value">The object that the property should belong to.</param>
		/// <param name="name">The property name.</param>
		/// <returns>true if the subproperty is recognized, false otherwise.</returns>
		public override bool RestoreOptionalProperty(Reader reader, object value, string name)
		{
			// Element properties are tried first; the Picture-specific names are checked only when
			// the base does not recognize the name.
			if (base.RestoreOptionalProperty(reader, value, name))
				return true;

			Picture picture = (Picture) value;

			switch (name)
			{
				case "PageUnit":
					picture.PageUnit = (GraphicsUnit) reader.ReadByte();
					return true;

				case "PageScale":
					picture.PageScale = reader.ReadSingle();
					return true;

				case "ClipRectangle":
					picture.ClipRectangle = reader.ReadFRectangle();
					return true;

				case "ScrollableArea":
					picture.ScrollableArea = reader.ReadFRectangle();
					return true;

				// Restores into the Picture's existing collections instead of assigning new ones.
				case "Styles":
					picture.Styles.Restore(reader);
					return true;

				case "ImageDataObjects":
					picture.ImageDataObjects.Restore(reader);
					return true;

				case "ThemeReferences":
					picture.ThemeReferences.Restore(reader);
					return true;
			}

			return false;
		}
	}
}
