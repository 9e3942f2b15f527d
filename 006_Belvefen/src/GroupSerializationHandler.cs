/*
 * Creates Group instances on load; all other handling comes from the composite base handler.
 */
using Belvefen.Drawing;
using Belvefen.Drawing.Serialization;
using Belvefen.Serialization;
internal sealed class GroupSerializationHandler:CompositeSerializationHandler
{
	public GroupSerializationHandler()
	{
	}
	public override object Create(Reader reader)=>new Group();
}
