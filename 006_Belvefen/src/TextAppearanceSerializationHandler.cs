/*
 * Saves and restores a TextAppearance's text settings as named optional properties on top of
 * FillParentSerializer, which writes and reads the fill-related properties first. Each property is
 * written only when it differs from its default, found through a ShouldSerialize check or a direct
 * comparison, and restore matches on the same names. Booleans are stored as booleans, sizes and
 * paddings as floats, the face name as a string, enums as single bytes, and the text stroke as a
 * nested object.
 */
using System.Drawing;
using System.Drawing.Text;
using Belvefen.Drawing.Styles;
using Belvefen.Serialization;

internal sealed class TextAppearanceSerializationHandler : FillParentSerializer
{
	public override void SaveOptionalProperties(OptionalWriter writer, object value)
	{
		// The base properties come first, so this class's properties follow them in the output.
		base.SaveOptionalProperties(writer, value);
		TextAppearance t = (TextAppearance)value;
		if (t.ShouldSerializeFillVisible()) writer.Write("FillVisible", t.FillVisible);
		if (t.ShouldSerializeStrokeVisible()) writer.Write("StrokeVisible", t.StrokeVisible);
		if (t.ShouldSerializeStroke()) writer.WriteObject("Stroke", t.Stroke);
		if (t.ShouldSerializeFaceName()) writer.Write("FaceName", t.FaceName);
		if (t.ShouldSerializeSize()) writer.Write("Size", t.Size);
		// Compared directly against GraphicsUnit.Point, so a Point unit is never written and a
		// reader keeps whatever unit the constructor set.
		if (t.SizeUnit != GraphicsUnit.Point) writer.Write("SizeUnit", (byte)t.SizeUnit);
		if (t.ShouldSerializeHorizontalAlignment()) writer.Write("HorizontalAlignment", (byte)t.HorizontalAlignment);
		if (t.ShouldSerializeVerticalAlignment()) writer.Write("VerticalAlignment", (byte)t.VerticalAlignment);
		// FontStyle is a flag set: Bold with Italic is 1 | 2 = 3, which fits in the one byte
		// written.
		if (t.FontStyle != System.Drawing.FontStyle.Regular) writer.Write("FontStyle", (byte)t.FontStyle);
		if (t.ShouldSerializeLeftPadding()) writer.Write("LeftPadding", t.LeftPadding);
		if (t.ShouldSerializeTopPadding()) writer.Write("TopPadding", t.TopPadding);
		if (t.ShouldSerializeRightPadding()) writer.Write("RightPadding", t.RightPadding);
		if (t.ShouldSerializeBottomPadding()) writer.Write("BottomPadding", t.BottomPadding);
		// Enum byte casts need values between 0 and 255 to round-trip unchanged.
		if (t.ShouldSerializeRenderingHint()) writer.Write("RenderingHint", (byte)t.RenderingHint);
		if (t.ShouldSerializeTrimming()) writer.Write("Trimming", (byte)t.Trimming);
		if (t.ShouldSerializeRightToLeft()) writer.Write("RightToLeft", t.RightToLeft);
		if (t.ShouldSerializeVertical()) writer.Write("Vertical", t.Vertical);
		if (t.ShouldSerializeIncludeTrailingSpaces()) writer.Write("IncludeTrailingSpaces", t.IncludeTrailingSpaces);
		if (t.ShouldSerializeWrap()) writer.Write("Wrap", t.Wrap);
		if (t.ShouldSerializeClipToBounds()) writer.Write("ClipToBounds", t.ClipToBounds);
		if (t.ShouldSerializeWholeLines()) writer.Write("WholeLines", t.WholeLines);
		if (t.ShouldSerializeAllowGlyphOverhang()) writer.Write("AllowGlyphOverhang", t.AllowGlyphOverhang);
		if (t.ShouldSerializeHotkeyDisplay()) writer.Write("HotkeyDisplay", (byte)t.HotkeyDisplay);
	}

	public override object Create(Belvefen.Serialization.Reader reader)
	{
		return new TextAppearance();
	}

	public override bool RestoreOptionalProperty(Belvefen.Serialization.Reader reader, object value, string name)
	{
		// Names the base class accepts are consumed there and never reach the switch.
		if (base.RestoreOptionalProperty(reader, value, name)) return true;
		TextAppearance t = (TextAppearance)value;
		switch (name)
		{
			case "FillVisible": t.FillVisible = reader.ReadBoolean(); return true;
			case "StrokeVisible": t.StrokeVisible = reader.ReadBoolean(); return true;
			// ReadObject's result is cast to Stroke, so a nested object of another type throws
			// InvalidCastException.
			case "Stroke": t.Stroke = (Stroke)reader.ReadObject(); return true;
			case "FaceName": t.FaceName = reader.ReadString(); return true;
			case "Size": t.Size = reader.ReadSingle(); return true;
			// This case is read only when the property is present, and the save side writes it
			// only for units other than Point.
			case "SizeUnit": t.SizeUnit = (GraphicsUnit)reader.ReadByte(); return true;
			case "HorizontalAlignment": t.HorizontalAlignment = (StringAlignment)reader.ReadByte(); return true;
			case "VerticalAlignment": t.VerticalAlignment = (StringAlignment)reader.ReadByte(); return true;
			// The byte read back is cast straight to FontStyle flags, so 3 restores Bold | Italic.
			case "FontStyle": t.FontStyle = (System.Drawing.FontStyle)reader.ReadByte(); return true;
			case "LeftPadding": t.LeftPadding = reader.ReadSingle(); return true;
			case "TopPadding": t.TopPadding = reader.ReadSingle(); return true;
			case "RightPadding": t.RightPadding = reader.ReadSingle(); return true;
			case "BottomPadding": t.BottomPadding = reader.ReadSingle(); return true;
			case "RenderingHint": t.RenderingHint = (TextRenderingHint)reader.ReadByte(); return true;
			case "Trimming": t.Trimming = (StringTrimming)reader.ReadByte(); return true;
			case "RightToLeft": t.RightToLeft = reader.ReadBoolean(); return true;
			case "Vertical": t.Vertical = reader.ReadBoolean(); return true;
			case "IncludeTrailingSpaces": t.IncludeTrailingSpaces = reader.ReadBoolean(); return true;
			case "Wrap": t.Wrap = reader.ReadBoolean(); return true;
			case "ClipToBounds": t.ClipToBounds = reader.ReadBoolean(); return true;
			case "WholeLines": t.WholeLines = reader.ReadBoolean(); return true;
			case "AllowGlyphOverhang": t.AllowGlyphOverhang = reader.ReadBoolean(); return true;
			case "HotkeyDisplay": t.HotkeyDisplay = (HotkeyDisplay)reader.ReadByte(); return true;
			// Unknown names return false so the caller can deal with them.
			default: return false;
		}
	}
}
