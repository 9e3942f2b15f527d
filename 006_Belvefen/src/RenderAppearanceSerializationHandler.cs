/*
 * Saves and restores the four rendering-mode settings of a RenderAppearance as named optional
 * properties. Each is written only when its ShouldSerialize check passes and is stored as one
 * byte. The names must match in both methods for a value to round-trip.
 */
using System.Drawing.Drawing2D;
using Belvefen.Drawing.Styles;
using Belvefen.Serialization;

internal sealed class RenderAppearanceSerializationHandler : Belvefen.Serialization.ObjectSerializationHandler
{
	public override void SaveOptionalProperties(Belvefen.Serialization.OptionalWriter writer, object value)
	{
		RenderAppearance ra = (RenderAppearance)value;
		// The byte cast keeps an enum value unchanged only if it lies between 0 and 255.
		if (ra.ShouldSerializeSmoothingMode()) writer.Write("SmoothingMode", (byte)ra.SmoothingMode);
		if (ra.ShouldSerializePixelOffsetMode()) writer.Write("PixelOffsetMode", (byte)ra.PixelOffsetMode);
		if (ra.ShouldSerializeCompositingQuality()) writer.Write("CompositingQuality", (byte)ra.CompositingQuality);
		if (ra.ShouldSerializePixelSnapMode()) writer.Write("PixelSnapMode", (byte)ra.PixelSnapMode);
	}

	public override object Create(Belvefen.Serialization.Reader reader)
	{
		return new RenderAppearance();
	}

	public override bool RestoreOptionalProperty(Belvefen.Serialization.Reader reader, object value, string name)
	{
		RenderAppearance ra = (RenderAppearance)value;
		switch (name)
		{
			case "SmoothingMode": ra.SmoothingMode = (SmoothingMode)reader.ReadByte(); return true;
			case "PixelOffsetMode": ra.PixelOffsetMode = (PixelOffsetMode)reader.ReadByte(); return true;
			case "CompositingQuality": ra.CompositingQuality = (System.Drawing.Drawing2D.CompositingQuality)reader.ReadByte(); return true;
			case "PixelSnapMode": ra.PixelSnapMode = (PixelSnapMode)reader.ReadByte(); return true;
			// Returning false hands an unknown name back to the caller.
			default: return false;
		}
	}
}
