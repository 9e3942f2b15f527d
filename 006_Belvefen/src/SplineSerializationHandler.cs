/*
 * Serialises a spline: the multi-point properties from the base handler, plus the tension, which
 * is written only when the spline says it should be and is read back as a single.
 */
using Belvefen.Drawing;
using Belvefen.Serialization;

internal sealed class SplineSerializationHandler : SimpleMultiPointShapeSerializationHandler
{
	public SplineSerializationHandler()
	{
	}

	public override void SaveOptionalProperties(
		OptionalWriter writer, object instance)
	{
		base.SaveOptionalProperties(writer, instance);

		Spline obj = (Spline)instance;

		if (obj.ShouldSerializeTension())
			writer.Write("Tension", obj.Tension);
	}

	public override object Create(Reader reader)
	{
		return new Spline();
	}

	public override bool RestoreOptionalProperty(
		Reader reader, object instance, string name)
	{
		if (base.RestoreOptionalProperty(reader, instance, name))
			return true;

		// Checked only after the base handler declines the name.
		if (name == "Tension")
		{
			((Spline)instance).Tension = reader.ReadSingle();
			return true;
		}

		return false;
	}
}
