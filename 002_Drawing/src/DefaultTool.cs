/*
 * A design state built on a root designer that adds no behaviour of its own.
 */
using Belvefen.Drawing.Design;


internal sealed class DefaultTool : DesignState
{
	public DefaultTool(RootDesigner designer) : base (designer)
	{}
}
