using Belvefen.Drawing;
using Belvefen.Drawing.Serialization;
using Belvefen.Serialization;

/// <summary>
/// Saves and loads an Image element: its bounds, the name of its ImageData, its opacity, and a
/// directly assigned image when no ImageData name is set.
/// </summary>
internal sealed class ImageElementSerializationHandler : ElementSerializationHandler
{
	internal override bool ShouldSerializeBounds(Element element, Serializer serializer)
	{
		return true;
	}

	public override void SaveOptionalProperties(OptionalWriter writer, object value)
	{
		base.SaveOptionalProperties(writer, value);
		Image image = (Image)value;
		if (image.ImageData.Length > 0)
			writer.Write("ImageData", image.ImageData);
		// A named image is loaded again through the Picture's ImageDataObjects, so only an image
		// assigned directly is written itself.
		else if (image.SystemImage != null)
			writer.WriteObject("SystemImage", image.SystemImage);
		if (image.Opacity != 1f)
			writer.Write("Opacity", image.Opacity);
	}

	public override object Create(Reader reader)
	{
		return new Image();
	}

	public override bool RestoreOptionalProperty(Reader reader, object value, string name)
	{
		if (base.RestoreOptionalProperty(reader, value, name))
			return true;
		Image image = (Image)value;
		switch (name)
		{
			case "ImageData": image.ImageData = reader.ReadString(); return true;
			case "SystemImage": image.SystemImage = (System.Drawing.Image)reader.ReadObject(); return true;
			case "Opacity": image.Opacity = reader.ReadSingle(); return true;
			default: return false;
		}
	}
}
