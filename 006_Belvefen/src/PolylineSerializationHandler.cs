/*
 * Supplies a new Polyline when reading; points and closedness are handled by the base handler.
 */
using Belvefen.Drawing;

internal sealed class PolylineSerializationHandler : SimpleMultiPointShapeSerializationHandler
{

	public PolylineSerializationHandler()
	{
	}

	public override object Create(Belvefen.Serialization.Reader reader)
	{
		return new Polyline();
	}
}
