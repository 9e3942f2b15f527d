/*
 * Saves and restores a SolidFill's color and opacity as named optional properties, writing each
 * only when its ShouldSerialize check passes; the color goes through the writer's RGB form and the
 * opacity as a single-precision float.
 */
using Belvefen.Drawing.Styles;
using Belvefen.Serialization;

internal sealed class SolidFillSerializationHandler : Belvefen.Serialization.ObjectSerializationHandler
{
	public override void SaveOptionalProperties(Belvefen.Serialization.OptionalWriter writer, object value)
	{
		SolidFill fill = (SolidFill)value;
		if (fill.ShouldSerializeColor()) writer.WriteRGB("Color", fill.Color);
		if (fill.ShouldSerializeOpacity()) writer.Write("Opacity", fill.Opacity);
	}

	public override object Create(Belvefen.Serialization.Reader reader)
	{
		return new SolidFill();
	}

	public override bool RestoreOptionalProperty(Belvefen.Serialization.Reader reader, object value, string name)
	{
		SolidFill fill = (SolidFill)value;
		switch (name)
		{
			case "Color": fill.Color = reader.ReadRGB(); return true;
			case "Opacity": fill.Opacity = reader.ReadSingle(); return true;
			// Unknown names return false.
			default: return false;
		}
	}
}
