/*
 * Creates Ellipse instances on load and leaves all property handling to the bounded-shape base
 * handler.
 */
using Belvefen.Drawing;
using Belvefen.Drawing.Serialization;
using Belvefen.Serialization;
internal sealed class EllipseSerializationHandler:BoundedShapeSerializationHandler
{
	public EllipseSerializationHandler()
	{
	}
	public override object Create(Reader reader)=>new Ellipse();
}
