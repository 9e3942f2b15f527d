/*
 * Supplies a new Pie to fill when reading; saving and restoring come from the base handler.
 */
using Belvefen.Serialization;
using Belvefen.Drawing;

internal sealed class PieSerializationHandler : ArcPieSerializationHandler
{
	public PieSerializationHandler()
	{
	}

	public override object Create(Reader reader)
	{
		return new Pie();
	}
}
