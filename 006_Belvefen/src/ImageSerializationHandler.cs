/*
 * Serialises an image as a length-prefixed block of bytes in its own encoded format, and rebuilds
 * the image from those bytes when reading.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using Belvefen.Serialization;
using Belvefen.Drawing;

/// <summary>
/// ImageSerializationHandler is a specialized ObjectSerializationHandler that saves System.Drawing.Image objects
/// in their raw format, or in PNG format for in-memory bitmaps.
/// </summary>
internal sealed class ImageSerializationHandler: ObjectSerializationHandler
{
	public ImageSerializationHandler()
	{
	}

	public override void SaveMandatoryProperties(Writer writer, object instance)
	{
		System.Drawing.Image image = (System.Drawing.Image)instance;

		MemoryStream buffer = new MemoryStream();

		try
		{
			ImageFormat fm = image.RawFormat;

			// An in-memory bitmap has no file encoding to save in, so it is written as PNG
			// instead.
			if (fm.Guid == ImageFormat.MemoryBmp.Guid)
			{
				fm = ImageFormat.Png;
			}

			image.Save(buffer, fm);

			byte[] data = buffer.ToArray();
			writer.WriteCollectionCount((uint)data.Length);
			writer.Write(data);
		}
		finally
		{
			buffer.Dispose();
		}
	}

	public override object Create(Reader reader)
	{
		uint len = reader.ReadCollectionCount();

		Check.Operation(len != 0, "Byte buffer for System.Drawing.Bitmap appears to be 0 length.");

		MemoryStream buffer = new MemoryStream(reader.ReadBytes(len));

		// The stream stays open because GDI+ reads from it for as long as the image lives.
		return System.Drawing.Image.FromStream(buffer, false, false);
	}
}
