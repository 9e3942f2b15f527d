/*
 * Array-backed stack of ClipFrame values that starts with eight slots and doubles its array when
 * full, copying the live frames across.
 */
using System;

internal sealed class ClipFrameStack
{
	private ClipFrame[] m_drawContextStore;
	private int m_storeCount;

	public ClipFrameStack()
	{
		m_drawContextStore = new ClipFrame[8];
	}

	public int Count()
	{
		return m_storeCount;
	}

	public ClipFrame Peek()
	{
		// Requires Count() > 0; on an empty stack the index is -1 and the array access throws.
		return m_drawContextStore[m_storeCount - 1];
	}

	public void Push(System.Drawing.Region currentClip, System.Drawing.Rectangle currentClipRectangle,
		System.Drawing.Rectangle currentInvalidRectangle)
	{
		if (m_storeCount == m_drawContextStore.Length)
		{
			ClipFrame[] newStore = new ClipFrame[2 * m_drawContextStore.Length];
			Array.Copy(m_drawContextStore, 0, newStore, 0, m_storeCount);
			m_drawContextStore = newStore;
		}
		m_drawContextStore[m_storeCount++] = new ClipFrame(currentClip, currentClipRectangle, currentInvalidRectangle);
	}

	public ClipFrame Pop()
	{
		ClipFrame result = this.Peek();
		// The vacated slot is reset to Empty so the stack no longer holds the popped Region.
		m_drawContextStore[--m_storeCount] = ClipFrame.Empty;
		return result;
	}
}
