/*
 * Node holding one WindowOperation value, None by default; Duplicate copies that value through the
 * copy constructor.
 */
using Belvefen.Drawing;

/// <exclude/>
internal sealed class WindowOperationState : LinkedNode
{
	internal WindowOperation operation;

	public WindowOperationState()
	{
		operation = WindowOperation.None;
	}

	public WindowOperationState(WindowOperationState original)
	{
		operation = original.operation;
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected internal override int GetKind()
	{
		return 20;
	}

	public override LinkedNode Duplicate() { return new WindowOperationState(this); }
}
