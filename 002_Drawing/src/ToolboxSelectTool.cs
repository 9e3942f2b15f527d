/*
 * Waits for a click while a toolbox item is selected, then hands over to the multi-point or shape
 * creation state. OnEnter marks the item used and falls back to selection when none remains.
 */
using System.Windows.Forms;
using Belvefen.Drawing.Design;
using Point = System.Drawing.Point;

sealed class ToolboxSelectTool : ElementCreationTool
{
	
	public ToolboxSelectTool( RootDesigner designer ) : base( designer ) {}

	protected override void OnActivate()
	{
		designer.SelectRootComponent();
		designer.GetDesignSurface().Cursor = Cursors.Cross;
		
		designer.GetDesignerHost().Activate();
		designer.GetDesignSurface().Focus();
	}
	

	public override void OnMouseDown( Point mouseLocation ) 
	{
		designer.SetLastMousePosition( mouseLocation );

		// No creation toolbox item means there is nothing to place, so the tool leaves through
		// OnEnter.
		ElementToolboxItem toolboxItem = designer.GetSelectedElementToolboxItem();
		if( toolboxItem == null )
		{
			OnEnter();
			return;
		}
		
		// The item's MultiPoint flag chooses the creation state.
		if( toolboxItem.MultiPoint )
			SwitchTo( CreateMultiPointStateId );
		else
			SwitchTo( CreateShapeStateId );
	}
	
	public override void OnEnter()
	{
		designer.GetToolboxService().SelectedToolboxItemUsed();
		
		if( designer.GetToolboxService().GetSelectedToolboxItem() == null )
			SwitchTo( SelectStateId );
	}
}
