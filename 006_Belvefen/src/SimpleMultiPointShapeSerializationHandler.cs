/*
 * Shared serialisation for multi-point shapes. After the base shape properties it writes the
 * points when there are any and the closed flag only when it is set, and it restores both by name.
 */
using Belvefen.Drawing;
using Belvefen.Drawing.Serialization;
using Belvefen.Serialization;

internal abstract class SimpleMultiPointShapeSerializationHandler: ShapeSerializationHandler
{
	protected SimpleMultiPointShapeSerializationHandler()
	{
	}

	#region ObjectSerializationHandler overrides
	public override void SaveOptionalProperties(Belvefen.Serialization.OptionalWriter writer, object instance)
	{
		base.SaveOptionalProperties(writer, instance);

		SimpleMultiPointShape obj = (SimpleMultiPointShape)instance;

		if (obj.Points.Count > 0)
		{
			writer.BeginProperty("Points");
			obj.Points.Save(writer);
		}
		// Closed is written only when true, so a shape read back without it keeps whatever Closed
		// value the new instance starts with.
		if (obj.Closed)
			writer.Write("Closed", obj.Closed);
	}

	public override bool RestoreOptionalProperty(Reader reader, object instance, string name)
	{
		if(base.RestoreOptionalProperty(reader, instance, name))
			return true;

		switch(name)
		{
			case "Points":
				((SimpleMultiPointShape)instance).Points.Restore(reader);
				return true;
			case "Closed":
				((SimpleMultiPointShape)instance).Closed = reader.ReadBoolean();
				return true;
		}

		return false;
	}
	#endregion
}
