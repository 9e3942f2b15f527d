/*
 * Adds the start and sweep angles shared by arc and pie shapes on top of the bounded-shape
 * serialization. Each angle is written only when the shape asks for it, and is read back by
 * property name as a single-precision float.
 */
using Belvefen.Drawing;
using Belvefen.Drawing.Serialization;
using Belvefen.Serialization;
internal abstract class ArcPieSerializationHandler:BoundedShapeSerializationHandler
{
	protected ArcPieSerializationHandler()
	{
	}
	public override void SaveOptionalProperties(OptionalWriter writer,object value)
	{
		base.SaveOptionalProperties(writer,value);
		ArcPieBase shape=(ArcPieBase)value;
		if(shape.ShouldSerializeStartAngle())
		{
			writer.Write("StartAngle",shape.StartAngle);
		}
		if(shape.ShouldSerializeSweepAngle())
		{
			writer.Write("SweepAngle",shape.SweepAngle);
		}
	}
	public override bool RestoreOptionalProperty(Belvefen.Serialization.Reader reader,object value,string propertyName)
	{
		// The base handler gets the first chance at every name, so a name it claims never reaches
		// the angle cases below.
		if(base.RestoreOptionalProperty(reader,value,propertyName))
		{
			return true;
		}
		ArcPieBase shape=(ArcPieBase)value;
		if(propertyName!=null)
		{
			switch(propertyName)
			{
			case "StartAngle":
				shape.StartAngle=reader.ReadSingle();
				return true;
			case "SweepAngle":
				shape.SweepAngle=reader.ReadSingle();
				return true;
			}
		}
		return false;
	}
}
