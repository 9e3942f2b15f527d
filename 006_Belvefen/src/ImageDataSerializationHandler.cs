/*
 * Writes and restores an ImageData's name, load type, location and system image by property name,
 * and creates an empty ImageData for the reader to fill.
 */
using Belvefen.Drawing;
using Belvefen.Drawing.Serialization;
using Belvefen.Serialization;
internal sealed class ImageDataSerializationHandler:ObjectSerializationHandler
{
	public ImageDataSerializationHandler()
	{
	}
	public override void SaveOptionalProperties(OptionalWriter writer,object value)
	{
		ImageData imageData=(ImageData)value;
		if(!string.IsNullOrEmpty(imageData.Name))
		{
			writer.Write("Name",imageData.Name);
		}
		// LoadType is written on every save as a byte, and it is read back by casting that byte to
		// ImageLoadType.
		writer.Write("LoadType",(byte)imageData.LoadType);
		if(imageData.ShouldSerializeLocation())
		{
			writer.Write("Location",imageData.Location);
		}
		if(imageData.ShouldSerializeSystemImage())
		{
			writer.WriteObject("SystemImage",imageData.SystemImage);
		}
	}
	public override object Create(Reader reader)
	{
		return new ImageData();
	}
	/// <summary>
	/// No base handler is consulted here. A null or unknown property name returns false, and a read
	/// object that is not a System.Drawing.Image makes the cast throw.
	/// </summary>
	public override bool RestoreOptionalProperty(Belvefen.Serialization.Reader reader,object value,string propertyName)
	{
		ImageData imageData=(ImageData)value;
		if(propertyName!=null)
		{
			switch(propertyName)
			{
			case "Name":
				imageData.Name=reader.ReadString();
				return true;
			case "Location":
				imageData.Location=reader.ReadString();
				return true;
			case "LoadType":
				imageData.LoadType=(ImageLoadType)reader.ReadByte();
				return true;
			case "SystemImage":
				imageData.SystemImage=(System.Drawing.Image)reader.ReadObject();
				return true;
			}
		}
		return false;
	}
}
