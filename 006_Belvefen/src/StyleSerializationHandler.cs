/*
 * Saves and restores a Style. Its name is the one mandatory property: it is written first and read
 * back in Create to construct the Style. The base style name, the precedence and four nested
 * appearance objects follow as optional named properties.
 */
using Belvefen.Drawing.Styles;
using Belvefen.Serialization;

internal sealed class StyleSerializationHandler : ObjectSerializationHandler
{
	public override void SaveMandatoryProperties(Belvefen.Serialization.Writer writer, object value)
	{
		Style s = (Style)value;
		writer.Write(s.Name);
	}

	public override void SaveOptionalProperties(OptionalWriter writer, object value)
	{
		Style s = (Style)value;
		// BaseStyle is skipped when null or empty and Precedence when it is 0, so these properties
		// stay at the constructor's values when absent.
		if (!string.IsNullOrEmpty(s.BaseStyle)) writer.Write("BaseStyle", s.BaseStyle);
		// Precedence is written as one byte, so its value must lie between 0 and 255 to
		// round-trip.
		if (s.Precedence != 0) writer.Write("Precedence", (byte)s.Precedence);
		if (s.ShouldSerializeStroke()) writer.WriteObject("Stroke", s.Stroke);
		if (s.ShouldSerializeFill()) writer.WriteObject("Fill", s.Fill);
		if (s.ShouldSerializeTextAppearance()) writer.WriteObject("TextAppearance", s.TextAppearance);
		if (s.ShouldSerializeRenderAppearance()) writer.WriteObject("RenderAppearance", s.RenderAppearance);
	}

	public override object Create(Belvefen.Serialization.Reader reader)
	{
		return new Style(reader.ReadString());
	}

	public override bool RestoreOptionalProperty(Belvefen.Serialization.Reader reader, object value, string name)
	{
		Style s = (Style)value;
		switch (name)
		{
			case "BaseStyle": s.BaseStyle = reader.ReadString(); return true;
			case "Precedence": s.Precedence = (StylePrecedence)reader.ReadByte(); return true;
			case "Stroke": s.Stroke = (Stroke)reader.ReadObject(); return true;
			case "Fill": s.Fill = (Fill)reader.ReadObject(); return true;
			case "TextAppearance": s.TextAppearance = (TextAppearance)reader.ReadObject(); return true;
			case "RenderAppearance": s.RenderAppearance = (RenderAppearance)reader.ReadObject(); return true;
			default: return false;
		}
	}
}
