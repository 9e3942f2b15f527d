/*
 * Stack of rectangles whose top is cached in m_prevRectangle. Union grows only that cached top,
 * and Push writes it back into its slot before pushing, so grown bounds survive under a new entry;
 * Pop discards the top with its unions and restores the one below.
 */
using System;
using System.Drawing;

internal sealed class RectangleStack
{
	private Rectangle[] m_pruneDrawList;
	private Rectangle m_prevRectangle;
	private int m_count;

	public RectangleStack()
	{
		m_pruneDrawList = new Rectangle[16];
	}

	public Rectangle Peek()
	{
		return m_prevRectangle;
	}

	public void Push(Rectangle boundsX)
	{
		if (m_count == m_pruneDrawList.Length)
		{
			Rectangle[] newStore = new Rectangle[2 * m_pruneDrawList.Length];
			Array.Copy(m_pruneDrawList, 0, newStore, 0, m_count);
			m_pruneDrawList = newStore;
		}
		if (m_count > 0)
		{
			m_pruneDrawList[m_count - 1] = m_prevRectangle;
		}
		m_pruneDrawList[m_count++] = boundsX;
		m_prevRectangle = boundsX;
	}

	public void Pop()
	{
		if (m_count > 0)
		{
			this.m_pruneDrawList[--m_count] = Rectangle.Empty;

			if (m_count > 0)
			{
				m_prevRectangle = m_pruneDrawList[m_count - 1];
			}
			else
			{
				m_prevRectangle = Rectangle.Empty;
			}
		}
	}

	public void Clear()
	{
		if (m_count > 0)
		{
			Array.Clear(m_pruneDrawList, 0, m_count);
		}
		m_count = 0;
		m_prevRectangle = Rectangle.Empty;
	}

	public void Union(Rectangle rect)
	{
		if (rect.IsEmpty)
		{
			return;
		}
		// An empty top is replaced rather than unioned, since Rectangle.Union with an empty
		// rectangle at the origin would stretch the result to (0,0).
		if (m_prevRectangle.IsEmpty)
		{
			m_prevRectangle = rect;
			return;
		}
		m_prevRectangle = Rectangle.Union(m_prevRectangle, rect);
	}
}
