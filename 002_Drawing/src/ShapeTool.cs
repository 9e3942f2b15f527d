using Belvefen.Drawing;
using Belvefen.Drawing.Design;

/// <summary>
/// Base of the selection states that change the bounds of selected elements (layout commands,
/// align and size to grid).
/// </summary>
internal abstract class ShapeTool : ElementTool
{
	protected ShapeTool(RootDesigner designer) : base(designer)
	{
	}

	/// <summary>
	/// Gives an element new bounds relative to the picture, through its designer when it has one so
	/// the change is recorded for undo. Returns false when the bounds are unchanged.
	/// </summary>
	protected bool UpdateElementBounds(Element element, FRectangle oldBounds, FRectangle newBounds)
	{
		if (newBounds == oldBounds)
		{
			return false;
		}

		ElementDesigner elementDesigner = designer.GetDesignerHost().GetDesigner(element) as ElementDesigner;
		if (elementDesigner != null)
		{
			elementDesigner.SetRelativeBounds_(newBounds);
		}
		else
		{
			designer.NotifyComponentChanging(element, null);
			element.SetRelativeBounds(newBounds, designer.Picture);
			designer.NotifyComponentModified(element, null);
		}
		return true;
	}
}
