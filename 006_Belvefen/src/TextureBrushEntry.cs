/*
 * Owns a bitmap and a lazily built texture brush for one gradient cache entry, with a reference
 * count. Releasing the last reference detaches the owner, disposes the brush and hands the bitmap
 * back to the caller.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

// Holds a reference-counted bitmap and the texture brush built from it.
internal sealed class TextureBrushEntry : IDisposable
{
	private GradientCacheEntry m_Owner;
	private Bitmap m_Bitmap;
	private TextureBrush m_Brush;
	private uint m_RefCount;

	public TextureBrushEntry(GradientCacheEntry owner, Bitmap bitmap)
	{
		m_Owner = owner;
		m_Bitmap = bitmap;
	}

	public void Dispose()
	{
		if (m_Bitmap != null)
		{
			m_Bitmap.Dispose();
			m_Bitmap = null;
		}
		if (m_Brush != null)
		{
			m_Brush.Dispose();
			m_Brush = null;
		}
		m_Owner = null;
	}

	public GradientCacheEntry GetOwner()
	{
		return m_Owner;
	}

	public void AddRef()
	{
		// The count sticks at uint.MaxValue instead of wrapping to 0.
		if (m_RefCount < uint.MaxValue)
			m_RefCount++;
	}

	public void ReleaseBitmap()
	{
		Bitmap bitmap = Release();
		if (bitmap != null)
			bitmap.Dispose();
	}

	// Drops a reference; on the last one, detaches from the owner and hands back the bitmap.
	public Bitmap Release()
	{
		// Releasing with no references does nothing and returns null.
		if (m_RefCount == 0)
			return null;

		m_RefCount--;
		if (m_RefCount == 0)
		{
			m_Owner.Detach();
			m_Owner = null;
			if (m_Brush != null)
			{
				m_Brush.Dispose();
				m_Brush = null;
			}
			Bitmap bitmap = m_Bitmap;
			m_Bitmap = null;
			return bitmap;
		}

		return null;
	}

	public Bitmap GetBitmap()
	{
		return m_Bitmap;
	}

	public TextureBrush GetBrush(WrapMode wrapMode)
	{
		if (m_Brush == null)
		{
			if (wrapMode != WrapMode.Tile)
				m_Brush = new TextureBrush(m_Bitmap, wrapMode, (RectangleF)m_Owner.GetBounds());
			else
				m_Brush = new TextureBrush(m_Bitmap, (RectangleF)m_Owner.GetBounds(), null);
		}
		else
		{
			// A reused brush gets the requested wrap mode and an identity transform, so settings
			// from an earlier caller don't carry over.
			if (m_Brush.WrapMode != wrapMode)
				m_Brush.WrapMode = wrapMode;
			m_Brush.ResetTransform();
		}

		return m_Brush;
	}
}
