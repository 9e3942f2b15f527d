/*
 * Immutable chain of elements in which each Extend call returns a new node that points back to the
 * node it extended.
 */
using Belvefen.Drawing;
internal sealed class ElementChain
{
	public readonly Element Element;
	public readonly ElementChain Parent;
	public ElementChain(Element element)
		:this(element,null)
	{
	}
	private ElementChain(Element element,ElementChain parent)
	{
		Element=element;
		Parent=parent;
	}
	public ElementChain Extend(Element element)=>new ElementChain(element,this);
}
