using Belvefen.Serialization;

/// <summary>
/// Saves and loads an object[]: the length is mandatory, because Create needs it to construct the
/// array; the items are written as object references.
/// </summary>
internal sealed class ObjectArraySerializationHandler : ObjectSerializationHandler
{
	public override void SaveMandatoryProperties(Writer writer, object value)
	{
		writer.WriteCollectionCount((uint)((object[])value).Length);
	}

	public override void SaveOptionalProperties(OptionalWriter writer, object value)
	{
		object[] items = (object[])value;
		if (items.Length == 0)
			return;
		writer.BeginProperty("Items");
		for (int i = 0; i < items.Length; i++)
			writer.WriteObject(items[i]);
	}

	public override object Create(Reader reader)
	{
		return new object[reader.ReadCollectionCount()];
	}

	public override bool RestoreOptionalProperty(Reader reader, object value, string name)
	{
		if (name != "Items")
			return false;
		object[] items = (object[])value;
		for (int i = 0; i < items.Length; i++)
			items[i] = reader.ReadObject();
		return true;
	}
}
