/*
 * Saves and restores a Stroke's pen settings as named optional properties on top of
 * FillParentSerializer, which handles the fill-related properties first in both directions. Enum
 * settings are stored as single bytes, widths and offsets as floats, and custom caps as nested
 * objects.
 */
using System.Drawing.Drawing2D;
using Belvefen.Drawing.Styles;
using Belvefen.Serialization;

internal sealed class StrokeSerializationHandler : FillParentSerializer
{
	public override void SaveOptionalProperties(OptionalWriter writer, object value)
	{
		base.SaveOptionalProperties(writer, value);
		Stroke s = (Stroke)value;
		if (s.ShouldSerializeWidth()) writer.Write("Width", s.Width);
		if (s.ShouldSerializeTransformWidth()) writer.Write("TransformWidth", s.TransformWidth);
		// Each byte cast needs the enum value to lie between 0 and 255 to come back unchanged.
		if (s.ShouldSerializeAlignment()) writer.Write("Alignment", (byte)s.Alignment);
		if (s.ShouldSerializeDashStyle()) writer.Write("DashStyle", (byte)s.DashStyle);
		if (s.ShouldSerializeDashPattern())
		{
			// The dash pattern writes itself after the property name; on restore it is read into
			// the stroke's existing DashPattern object rather than replaced.
			writer.BeginProperty("DashPattern");
			s.DashPattern.Serialize(writer);
		}
		if (s.ShouldSerializeDashOffset()) writer.Write("DashOffset", s.DashOffset);
		if (s.ShouldSerializeStartCap()) writer.Write("StartCap", (byte)s.StartCap);
		if (s.ShouldSerializeEndCap()) writer.Write("EndCap", (byte)s.EndCap);
		if (s.ShouldSerializeDashCap()) writer.Write("DashCap", (byte)s.DashCap);
		if (s.ShouldSerializeLineJoin()) writer.Write("LineJoin", (byte)s.LineJoin);
		if (s.ShouldSerializeCustomStartCap()) writer.WriteObject("CustomStartCap", s.CustomStartCap);
		if (s.ShouldSerializeCustomEndCap()) writer.WriteObject("CustomEndCap", s.CustomEndCap);
	}

	public override object Create(Belvefen.Serialization.Reader reader)
	{
		return new Stroke();
	}

	public override bool RestoreOptionalProperty(Belvefen.Serialization.Reader reader, object value, string name)
	{
		// Names the base class accepts never reach the switch below.
		if (base.RestoreOptionalProperty(reader, value, name)) return true;
		Stroke s = (Stroke)value;
		switch (name)
		{
			case "Width": s.Width = reader.ReadSingle(); return true;
			case "TransformWidth": s.TransformWidth = reader.ReadBoolean(); return true;
			case "Alignment": s.Alignment = (PenAlignment)reader.ReadByte(); return true;
			case "DashStyle": s.DashStyle = (DashStyle)reader.ReadByte(); return true;
			case "DashPattern": s.DashPattern.Restore(reader); return true;
			case "DashOffset": s.DashOffset = reader.ReadSingle(); return true;
			case "StartCap": s.StartCap = (LineCap)reader.ReadByte(); return true;
			case "EndCap": s.EndCap = (LineCap)reader.ReadByte(); return true;
			case "DashCap": s.DashCap = (DashCap)reader.ReadByte(); return true;
			case "LineJoin": s.LineJoin = (LineJoin)reader.ReadByte(); return true;
			// ReadObject's result is cast to CustomCap, so a nested object of another type throws
			// InvalidCastException.
			case "CustomStartCap": s.CustomStartCap = (CustomCap)reader.ReadObject(); return true;
			case "CustomEndCap": s.CustomEndCap = (CustomCap)reader.ReadObject(); return true;
			default: return false;
		}
	}
}
