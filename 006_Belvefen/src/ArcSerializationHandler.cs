/*
 * Creates Arc instances on load and adds the Closed flag on top of the angles handled by the base
 * class.
 */
using Belvefen.Drawing;
using Belvefen.Serialization;
internal sealed class ArcSerializationHandler:ArcPieSerializationHandler
{
	public ArcSerializationHandler()
	{
	}
	public override void SaveOptionalProperties(OptionalWriter writer,object value)
	{
		base.SaveOptionalProperties(writer,value);
		Arc arc=(Arc)value;
		// Only a true value is written, so a restored arc keeps its constructor's Closed value
		// when the property is absent.
		if(arc.Closed)
		{
			writer.Write("Closed",arc.Closed);
		}
	}
	public override object Create(Reader reader)=>new Arc();
	public override bool RestoreOptionalProperty(Reader reader,object value,string propertyName)
	{
		if(base.RestoreOptionalProperty(reader,value,propertyName))
		{
			return true;
		}
		if(propertyName=="Closed")
		{
			((Arc)value).Closed=reader.ReadBoolean();
			return true;
		}
		return false;
	}
}
