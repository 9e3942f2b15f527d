using System;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;
using Belvefen.Serialization;
using Belvefen.Drawing.Serialization;

namespace Belvefen.Drawing.Serialization
{
	/// <summary>
	/// Serializes the properties declared on Element.
	/// Picture has its own serialization handler to account for certain special behaviors.
	/// </summary>
	public abstract class ElementSerializationHandler : ObjectSerializationHandler
	{
		/// <summary>
		/// Initializes a new instance of the ElementSerializationHandler class.
		/// </summary>
		protected ElementSerializationHandler()
		{
		}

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
			// Property names written here must match the case labels in RestoreOptionalProperty
			// exactly; a renamed string silently drops the value on load.
			Element element = (Element) value;
			Serializer ser = writer.Serializer;

			if ((element.Name != null) && (element.Name.Length > 0))
				writer.Write("Name", element.Name);

			// A non-string Tag with no registered serialization handler is skipped, so it comes
			// back null after a round trip.
			if (element.Tag != null)
			{
				string tagString = element.Tag as string;
				// String tags use their own property name so they restore with ReadString rather
				// than through an object handler.
				if (tagString != null) // string tags are written directly
					writer.Write("TagString", tagString);
				else if (SerializationManager.ContainsHandler(element.Tag))
				{
					writer.WriteObject("Tag", element.Tag);
				}
			}

			// Only the non-default false is written; a missing entry leaves the element at its
			// constructor default.
			if (!element.Enabled)
				writer.Write("Enabled", element.Enabled);

			if (!element.Visible)
				writer.Write("Visible", element.Visible);

			// Location, Size and Bounds are off by default; a subclass handler opts into whichever
			// one defines its geometry.
			if (ShouldSerializeLocation(element, ser))
				writer.Write("Location", element.Location);

			if (ShouldSerializeSize(element, ser))
				writer.Write("Size", element.Size);

			if (ShouldSerializeBounds(element, ser))
				writer.Write("Bounds", element.Bounds);

			// Subclasses can suppress the whole transformation group, as top-level Pictures do.
			if (ShouldSerializeTransformationProperties(element, ser))
			{
				if (element.ShouldSerializeTransformationReference())
					writer.Write("TransformationReference", element.TransformationReference);

				if (element.ShouldSerializeTranslation())
					writer.Write("Translation", element.Translation);

				if (element.ShouldSerializeScaling())
					writer.Write("Scaling", element.Scaling);

				// Rotation and Shearing are compared to exactly zero, so any tiny nonzero float is
				// still written.
				if (element.Rotation != 0)
					writer.Write("Rotation", element.Rotation);

				if (element.Shearing != 0)
					writer.Write("Shearing", element.Shearing);
			}

			if (ShouldSerializeStyle(element, ser))
				writer.Write("Style", element.Style);

			if (element.ShouldSerializeRenderAppearance())
				writer.WriteObject("RenderAppearance", element.RenderAppearance);

			// The enum is stored as one byte, so its values must stay within 0 to 255 for the file
			// format.
			if (element.WindowOperation != WindowOperation.None)
				writer.Write("WindowOperation", (byte) element.WindowOperation);
		}

		internal virtual bool ShouldSerializeLocation(Element element, Serializer serializer)
		{
			return false;
		}

		internal virtual bool ShouldSerializeSize(Element element, Serializer serializer)
		{
			return false;
		}

		internal virtual bool ShouldSerializeBounds(Element element, Serializer serializer)
		{
			return false;
		}

		/// <summary>
		/// Returning true here means every element saves its transformation unless a subclass
		/// overrides it.
		/// </summary>
		internal virtual bool ShouldSerializeTransformationProperties(Element element, Serializer serializer)
		{
			return true;
		}

		internal virtual bool ShouldSerializeStyle(Element element, Serializer serializer)
		{
			return !String.IsNullOrEmpty(element.Style);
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
			Element element = (Element) value;

			// Returning false for an unknown name lets a derived handler try it after this base
			// call.
			switch (name)
			{
				case "Name":
					element.Name = reader.ReadString();
					return true;

				case "TagString":
					element.Tag = reader.ReadString();
					return true;

				// Tag and TagString are alternative encodings of the same property; whichever was
				// written is the one read back.
				case "Tag":
					element.Tag = reader.ReadObject();
					return true;

				case "Enabled":
					element.Enabled = reader.ReadBoolean();
					return true;

				case "Visible":
					element.Visible = reader.ReadBoolean();
					return true;

				case "Location":
					element.Location = reader.ReadVector();
					return true;

				case "Size":
					element.Size = reader.ReadFSize();
					return true;

				case "Bounds":
					element.Bounds = reader.ReadFRectangle();
					return true;

				case "TransformationReference":
					element.TransformationReference = reader.ReadTransformationReference();
					return true;

				case "Translation":
					element.Translation = reader.ReadVector();
					return true;

				case "Scaling":
					element.Scaling = reader.ReadScaling();
					return true;

				case "Rotation":
					element.Rotation = reader.ReadSingle();
					return true;

				case "Shearing":
					element.Shearing = reader.ReadSingle();
					return true;

				case "Style":
					element.Style = reader.ReadString();
					return true;

				case "RenderAppearance":
					element.RenderAppearance = (RenderAppearance) reader.ReadObject();
					return true;

				case "WindowOperation":
					element.WindowOperation = (WindowOperation) reader.ReadByte();
					return true;
			}

			return false;
		}
	}
}
