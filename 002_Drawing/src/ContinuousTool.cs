using Belvefen.Drawing.Design;

/// <summary>
/// Base of the states that change the selection over a whole mouse operation (drag, resize,
/// rotate, shear). While one is current the designer is locked: the changes it makes do not end
/// the designer's Transform edit mode, since the tool keeps the transformation anchor in step.
/// </summary>
internal abstract class ContinuousTool : ElementTool
{
	protected ContinuousTool(RootDesigner designer) : base(designer)
	{
	}

	public override bool IsLocked()
	{
		return true;
	}
}
