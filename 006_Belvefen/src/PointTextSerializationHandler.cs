/*
 * Serialises point text: the base element properties, then the text when it is non-empty and the
 * text appearance when the object asks for it. Each property is restored by its name.
 */
using Belvefen.Drawing;
using Belvefen.Drawing.Serialization;
using Belvefen.Drawing.Styles;
using Belvefen.Serialization;

internal sealed class PointTextSerializationHandler : ElementSerializationHandler
{
	public PointTextSerializationHandler()
	{
	}

	#region ElementSerializationHandler overrides

	/// <summary>
	/// Location is written for every point text, whatever the serializer.
	/// </summary>
	internal sealed override bool ShouldSerializeLocation(Element element, Belvefen.Serialization.Serializer serializer)
	{
		return true;
	}

	public override void SaveOptionalProperties(
		Belvefen.Serialization.OptionalWriter writer, object instance)
	{
		base.SaveOptionalProperties(writer, instance);

		PointText obj = (PointText)instance;

		if(!string.IsNullOrEmpty(obj.Text))
			writer.Write("Text", obj.Text);

		if (obj.ShouldSerializeTextAppearance())
			writer.WriteObject("TextAppearance", obj.TextAppearance);
	}

	public override object Create(Reader reader)
	{
		return new PointText();
	}

	public override bool RestoreOptionalProperty(
		Reader reader, object instance, string name)
	{
		if(base.RestoreOptionalProperty(reader, instance, name))
			return true;

		PointText pointText = (PointText)instance;

		// Names the base handler did not take are matched here. Any other name returns false so
		// the caller can handle it.
		switch(name)
		{
			case "Text":
				pointText.Text = reader.ReadString();
				return true;

			case "TextAppearance":
				pointText.TextAppearance = (TextAppearance)reader.ReadObject();
				return true;
		}

		return false;
	}

	#endregion
}
