/*
 * Keeps a stack of ElementFlags whose top is the current state, and reports DefaultState while the
 * stack is empty. The transforming push methods combine the incoming flags with the current top
 * before pushing the result.
 */
using System;
internal sealed class ElementStateStack
{
	private ElementFlags current;
	private ElementFlags[] stack;
	private int count;
	public ElementStateStack()
	{
		stack=new ElementFlags[16];
		current=ElementFlags.DefaultState;
	}
	public ElementFlags GetCurrent()=>current;
	public ElementFlags PushTransformed(ElementFlags flags)
	{
		ElementFlags combined=flags.Blend(GetCurrent());
		Push(combined);
		return combined;
	}
	public ElementFlags PushMerged(ElementFlags flags)
	{
		ElementFlags combined=flags.BlendLight(GetCurrent());
		Push(combined);
		return combined;
	}
	public void PushStampedState()
	{
		Push(ElementFlags.StampedState);
	}
	public void PushPendingState()
	{
		Push(ElementFlags.PendingState);
	}
	private void Push(ElementFlags flags)
	{
		// Capacity starts at 16 and doubles whenever the stack is full.
		if(count==stack.Length)
		{
			ElementFlags[] array=new ElementFlags[2*stack.Length];
			Array.Copy(stack,0,array,0,count);
			stack=array;
		}
		stack[count++]=flags;
		current=flags;
	}
	/// <summary>
	/// On an empty stack Pop changes nothing except resetting current to DefaultState. A popped
	/// slot is reset to EmptyState.
	/// </summary>
	public void Pop()
	{
		if(count>0)
		{
			stack[--count]=ElementFlags.EmptyState;
		}
		current=((count>0)?stack[count-1]:ElementFlags.DefaultState);
	}
	public void Clear()
	{
		if(count>0)
		{
			Array.Clear(stack,0,count);
		}
		count=0;
		current=ElementFlags.DefaultState;
	}
}
