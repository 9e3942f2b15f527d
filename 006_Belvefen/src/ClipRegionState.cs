/*
 * Tracks which parts of an offscreen drawing surface are dirty and paints them to a control. Dirty
 * areas arrive through AddClipRect and its wrappers; each goes into a GraphicsPath, turned lazily
 * into m_clip by UpdateClip, and into a 16-entry list of merged boxes that IntersectsClip tests. A
 * frame runs BeginDraw, which sizes the Bitmap or DIBSection, binds this state to the DrawContext
 * and applies pending scroll, then drawing, then PaintTo or PaintTranslucent, whose FinishDraw
 * undoes the translation and clears the dirty set. Flush marks the whole surface dirty through an
 * infinite clip.
 */
using System;
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Security;
using System.Windows.Forms;
using Belvefen.Drawing;

internal sealed class ClipRegionState : LinkedNode
{
	[System.ThreadStatic, SecurityCritical]
	private static SafeNativeHandle scrollRegion;
	[System.ThreadStatic]
	private static int[] myByteBuffer;
	/// <summary>
	/// Not thread-static, so once any thread finds the native region calls missing, every thread
	/// skips the window scroll.
	/// </summary>
	private static bool noWindowScroll;

	private Rectangle m_clipBounds;
	private GraphicsPath m_path;
	/// <summary>
	/// Rectangles added to m_path, capped at 1024; zero means the path holds nothing.
	/// </summary>
	private int m_rectangleCount;
	/// <summary>
	/// True while m_clip matches the path; AddClipRect clears it so UpdateClip rebuilds the region.
	/// </summary>
	private bool m_convertPath;
	private bool m_infiniteClip;
	private Region m_clip;
	/// <summary>
	/// Set once the 1024-rectangle cap is passed; the clip then falls back to the m_clipBounds box.
	/// </summary>
	private bool m_whole;
	/// <summary>
	/// Logical surface size; m_bmpSz is the allocated size, which may be larger.
	/// </summary>
	private Size m_finalSz;
	/// <summary>
	/// m_rc1 limits ClipTo, m_rc2 limits ClipToOuter, and m_rcp is the box IntersectsClip tests
	/// against.
	/// </summary>
	private Rectangle m_rc1;
	private Rectangle m_rc2;
	private Rectangle m_rcp;
	private Bitmap m_bmp;
	private Size m_bmpSz;
	private Graphics m_graphics;
	private bool m_activeGraphics;
	private DIBSection m_dibSection;
	private int m_scrollX;
	private int m_scrollY;
	private byte m_haX;
	private byte m_haY;
	/// <summary>
	/// Set when the bitmap was scrolled and the window still needs the matching scroll in PaintTo.
	/// </summary>
	private bool m_noScroll;
	private ShapeOverlay m_overlay;
	private ushort m_id;
	[System.ThreadStatic]
	private static int[] swapBuffer;
	private int m_pruneCount;
	/// <summary>
	/// Up to 16 rectangles stored as left, top, right, bottom, four ints each; m_pruneCount says
	/// how many are live.
	/// </summary>
	private readonly int[] m_pdl = new int[4 * 16];

	public ClipRegionState()
	{
		Setup();
	}

	/// <summary>
	/// Exceptions from Dispose are swallowed and true is returned for any non-null object, so
	/// callers null the field even when disposal throws.
	/// </summary>
	private static bool DoDispose(IDisposable disposable)
	{
		if (disposable != null)
		{
			try
			{
				disposable.Dispose();
			}
			catch
			{
			}
			return true;
		}
		return false;
	}

	private void Setup()
	{
		m_path = new GraphicsPath();
		ResetPath();
		m_infiniteClip = false;
		m_clip = new Region();
		m_clip.MakeEmpty();
		m_activeGraphics = false;
		m_convertPath = false;
	}

	#region DisposeThisInstance
	public override void Dispose()
	{
		DisposePath();
		DisposeClip();
		DisposeBitmap();
		DisposeDIBSection();
		DisposeGraphics();

		if (m_overlay != null)
		{
			m_overlay.Dispose();
			m_overlay = null;
		}
	}

	private void DisposePath()
	{
		if (DoDispose(m_path))
		{
			m_path = null;
		}
	}

	private void DisposeGraphics()
	{
		if (DoDispose(m_graphics))
		{
			m_graphics = null;
		}
	}

	private void DisposeClip()
	{
		if (DoDispose(m_clip))
		{
			m_clip = null;
		}
	}

	private void DisposeBitmap()
	{
		if (DoDispose(m_bmp))
		{
			m_bmp = null;
		}
	}

	private void DisposeDIBSection()
	{
		if (DoDispose(m_dibSection))
		{
			m_dibSection = null;
		}
	}
	#endregion // DisposeThisInstance

	public override void Reset()
	{
		// Only path and clip are rebuilt here; the bitmap and Graphics come back through
		// GraphicsUpdate.
		Dispose();
		Setup();
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected internal override int GetKind()
	{
		return 15;
	}

	public Rectangle GetClipBounds()
	{
		return m_clipBounds;
	}

	public bool IsInfinite()
	{
		return m_infiniteClip;
	}

	public bool IsClipEmpty()
	{
		return !m_infiniteClip && m_clipBounds.IsEmpty;
	}

	public Graphics GetGraphics()
	{
		UpdateGraphics();
		return m_graphics;
	}

	private void UpdateGraphics()
	{
		// The clip is assigned once per change; AddClipRect clears m_activeGraphics so the next
		// call assigns the rebuilt region.
		if (!m_activeGraphics)
		{
			m_activeGraphics = true;
			if (!m_infiniteClip)
			{
				UpdateClip();
				m_graphics.Clip = m_clip;
			}
		}
	}

	private void UpdateClip()
	{
		if (m_convertPath)
		{
			return;
		}
		m_convertPath = true;
		if (m_infiniteClip)
		{
			return;
		}
		FillClipRegion();
		// Past the 1024-rectangle cap the path no longer covers every rectangle, so the bounding
		// box stands in for the dirty area.
		if (m_whole)
		{
			m_clip.Union(m_clipBounds);
		}
		else
		{
			// Added scan by scan: libgdiplus clips to a path region with the fill rule of the last
			// path drawn, so overlapping rectangles of an alternate rule would cancel each other.
			using (Region pathRegion = new Region(m_path))
			using (Matrix identity = new Matrix())
			{
				foreach (RectangleF scan in pathRegion.GetRegionScans(identity))
					m_clip.Union(scan);
			}
		}
		ResetClipRectangles();
	}

	private void FillClipRegion()
	{
		// If MakeEmpty throws, the region is replaced by a fresh empty one.
		try
		{
			m_clip.MakeEmpty();
		}
		catch
		{
			ResetRegionEmpty();
		}
	}

	private void MakeClipRegionInfinite()
	{
		try
		{
			m_clip.MakeInfinite();
		}
		catch
		{
			ResetRegionEmpty();
		}
	}

	private void ResetRegionEmpty()
	{
		DisposeClip();
		m_clip = new Region();
		m_clip.MakeEmpty();
	}

	private void Clear()
	{
		ResetPath();
		m_infiniteClip = false;
		m_clipBounds = Rectangle.Empty;
		FillClipRegion();
		m_activeGraphics = false;
		m_convertPath = false;
		ResetPruneList();
	}

	private void Flush()
	{
		ResetPath();
		// An infinite clip makes the whole surface dirty: AddClipRect ignores further rectangles
		// and IntersectsClip passes anything inside the surface.
		m_infiniteClip = true;
		m_clipBounds = DSize();
		m_rcp = DSize();
		MakeClipRegionInfinite();
		m_graphics.ResetClip();
		m_activeGraphics = true;
		m_convertPath = true;
		ResetPruneList();
	}

	private void ResetPath()
	{
		m_path.Reset();
		m_path.FillMode = FillMode.Winding;
		m_rectangleCount = 0;
		m_whole = false;
	}

	public override LinkedNode Duplicate()
	{
		return new ClipRegionState();
	}

	internal void Translate(int dx, int dy)
	{
		// Scroll accumulates here until BeginDraw applies it or drops it.
		m_scrollX += dx;
		m_scrollY += dy;
		OffsetClipRectangles(dx, dy);
		if (m_rectangleCount > 0 && !m_whole)
		{
			using (Matrix transform = new Matrix(1, 0, 0, 1, dx, dy))
			{
				m_path.Transform(transform);
			}
		}
		if (!m_clipBounds.IsEmpty)
		{
			m_clipBounds.Offset(dx, dy);
			m_clipBounds = Rectangle.Intersect(m_clipBounds, DSize());
			// Bounds scrolled off the surface empty the dirty set; e.g. bounds (0,0,50,50) on a
			// 100x100 surface moved by dx -60 leave no intersection.
			if (m_clipBounds.Width == 0 || m_clipBounds.Height == 0)
			{
				ResetPath();
				m_clipBounds = Rectangle.Empty;
			}
		}
	}

	public void BeginDraw(DrawContext dc, Canvas canvas, Size canvasSize, bool skipInvalidation, bool cache,
		bool scrolledByPicture)
	{
		// preserveContent receives scrolledByPicture, which selects the DIBSection backing over
		// the Bitmap.
		GraphicsUpdate(canvasSize, skipInvalidation, scrolledByPicture);

		ResetClipRectangles();
		dc.SetClipRegionState(this);
		dc.PushGraphics(m_graphics);

		if (m_scrollX != 0 || m_scrollY != 0)
		{
			// Without a cache the pending scroll is discarded and the rendering origin returns to
			// zero.
			if (!cache)
			{
				m_scrollX = 0;
				m_scrollY = 0;
				if (m_haX != 0 || m_haY != 0)
				{
					m_haX = 0;
					m_haY = 0;
					m_graphics.RenderingOrigin = Point.Empty;
				}
				return;
			}
			m_haX = ComputeHaX(m_haX, m_scrollX);
			m_haY = ComputeHaX(m_haY, m_scrollY);
			dc.AddDeviceTranslation(m_scrollX, m_scrollY);
			// No bitmap scroll is done when the clip is infinite or the picture scrolled;
			// otherwise BitmapScroll shifts the pixels and dirties the exposed strips.
			if ((m_infiniteClip | scrolledByPicture))
			{
				m_noScroll = false;
			}
			else
			{
				BitmapScroll(canvas, canvasSize);
			}
		}
		m_graphics.RenderingOrigin = new Point(m_haX, m_haY);
	}

	private static byte ComputeHaX(byte prev, int deltaSum)
	{
		// Keeps the origin in 0..7 for negative sums too; e.g. prev 3 and delta -5 give -2, which
		// becomes 6.
		int remainder = (prev + deltaSum) % 8;
		if (remainder < 0)
		{
			remainder += 8;
		}
		return ((byte) remainder);
	}

	private void BitmapScroll(Canvas canvas, Size canvasSize)
	{
		m_noScroll = true;
		Rectangle scrollLimit;
		if (canvas != null)
		{
			scrollLimit = canvas.GetViewPortBounds();
		}
		else
		{
			scrollLimit = DSize();
		}
		Rectangle newArea1, newArea2;
		if (!BitmapUtility.Scroll(m_bmp, canvasSize, m_graphics, m_scrollX, m_scrollY, scrollLimit, out newArea1, out newArea2))
		{
			// A failed scroll falls back to repainting the whole surface, so no window scroll is
			// pending.
			Flush();
			m_noScroll = false;
		}
		else
		{
			if (!newArea1.IsEmpty)
			{
				AddClipRect(newArea1);
			}
			if (!newArea2.IsEmpty)
			{
				AddClipRect(newArea2);
			}
		}
	}

	[SecuritySafeCritical]
	private void GraphicsUpdate(Size sz, bool skipInvalidation, bool preserveContent)
	{
		// A Bitmap backs the surface unless content is preserved, then a DIBSection; needCache2
		// tells whether a buffer of the chosen kind already exists.
		bool needCache1 = !preserveContent;
		bool needCache2 = needCache1 ? m_bmp != null : m_dibSection != null;
		Size previousSize = m_finalSz;
		m_finalSz = sz;
		if (needCache2)
		{
			ShapeSizeChanged(previousSize, sz);
			// The buffer is kept while the new size fits and wastes under 128 columns; e.g. buffer
			// 800x600 and size 700x600 keep it, 600x600 reallocates.
			if (sz.Width <= m_bmpSz.Width && sz.Height <= m_bmpSz.Height && m_bmpSz.Width - sz.Width < 128)
			{
				return;
			}
		}
		// A zero-sized surface allocates nothing, though m_finalSz already records the new size.
		if (sz.Width == 0 || sz.Height == 0)
		{
			return;
		}
		Bitmap prevBitmap = m_bmp;
		DIBSection prevDIBSection = m_dibSection;
		bool usedBitmap = needCache1 ? prevBitmap != null : prevDIBSection != null;

		DisposeGraphics();
		m_bmpSz = sz;
		if (needCache1)
		{
			DisposeDIBSection();
			m_bmp = new Bitmap(sz.Width, sz.Height, PixelFormat.Format32bppPArgb);
			m_graphics = Graphics.FromImage(m_bmp);
		}
		else
		{
			DisposeBitmap();
			m_dibSection = new DIBSection(m_bmpSz);
			m_graphics = Graphics.FromHdc(m_dibSection.GetHdc().DangerousGetHandle());
		}
		// A new surface starts fully dirty through Flush.
		Flush();
		if (usedBitmap)
		{
			// With skipInvalidation the previous contents are drawn onto the new surface and Clear
			// drops the full-surface dirty state set by Flush.
			if (skipInvalidation)
			{
				if (!needCache1)
				{
					prevDIBSection.DrawImage(m_dibSection.GetHdc(), new Rectangle(0, 0, prevDIBSection.GetWidth(), prevDIBSection.GetHeight()));
				}
				else
				{
					m_graphics.DrawImageUnscaled(prevBitmap, 0, 0);
				}
				Clear();
			}
			try
			{
				if (prevDIBSection != null)
				{
					prevDIBSection.Dispose();
				}
				if (prevBitmap != null)
				{
					prevBitmap.Dispose();
				}
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Dirties only the grown strips; e.g. 100x80 to 120x90 adds (100,0,20,90) and (0,80,120,10).
	/// </summary>
	private void ShapeSizeChanged(Size oldSize, Size newSize)
	{
		if (newSize.Width > oldSize.Width)
		{
			AddClipRect(new Rectangle(oldSize.Width, 0, newSize.Width - oldSize.Width, newSize.Height));
		}
		if (newSize.Height > oldSize.Height)
		{
			AddClipRect(new Rectangle(0, oldSize.Height, newSize.Width, newSize.Height - oldSize.Height));
		}
	}

	public void SetClipRectangles(Rectangle clipRect, Rectangle invalRect)
	{
		// A zero-sized rectangle means no limit, so the whole surface is used.
		if (clipRect.Width == 0 || clipRect.Height == 0)
		{
			m_rc1 = DSize();
		}
		else
		{
			m_rc1 = clipRect;
		}
		if (invalRect.Width == 0 || invalRect.Height == 0)
		{
			m_rc2 = DSize();
		}
		else
		{
			m_rc2 = invalRect;
		}
		// Uses the resolved rectangle, so a zero-sized invalRect leaves the visible test unlimited.
		m_rcp = Rectangle.Intersect(m_rc2, m_clipBounds);
	}

	public void ResetClipRectangles()
	{
		m_rc1 = DSize();
		m_rc2 = DSize();
		m_rcp = m_clipBounds;
	}

	private Rectangle DSize()
	{
		return new Rectangle(0, 0, m_finalSz.Width, m_finalSz.Height);
	}

	public void ClipTo(Rectangle addRect)
	{
		AddClipRect(Rectangle.Intersect(addRect, m_rc1));
	}

	public void ClipToOuter(Rectangle addRect)
	{
		AddClipRect(Rectangle.Intersect(addRect, m_rc2));
	}

	internal void AddClipRect(Rectangle addRect)
	{
		// Ignored before any surface exists, and while the clip is infinite, since everything is
		// already dirty.
		if (m_bmp == null && m_dibSection == null)
		{
			return;
		}
		if (m_infiniteClip)
		{
			return;
		}
		// Rectangles are clipped to the surface, and empty results are dropped.
		addRect = Rectangle.Intersect(addRect, DSize());
		if (addRect.Width == 0 || addRect.Height == 0)
		{
			return;
		}

		// Any new rectangle invalidates the cached region and the Graphics clip.
		if (m_activeGraphics)
		{
			m_activeGraphics = false;
		}
		if (m_convertPath)
		{
			m_convertPath = false;
		}
		if (m_rectangleCount == 0)
		{
			m_clipBounds = addRect;
		}
		else
		{
			m_clipBounds = Rectangle.Union(m_clipBounds, addRect);
		}
		// Beyond 1024 rectangles only the bounds keep growing and m_whole switches the clip to the
		// bounding box.
		if (m_rectangleCount < 1024)
		{
			m_path.AddRectangle(addRect);
			m_rectangleCount++;
			Enqueue(addRect);
		}
		else if (!m_whole)
		{
			m_whole = true;
		}
	}

	public bool IntersectsClip(Rectangle rect)
	{
		// Rejects empty rectangles and anything outside m_rcp before the finer test against the
		// merged boxes.
		if (rect.Width == 0 || rect.Height == 0 || m_rcp.Width == 0 || m_rcp.Height == 0)
		{
			return false;
		}
		if (!m_rcp.IntersectsWith(rect))
		{
			return false;
		}
		if (m_infiniteClip || m_whole)
		{
			return true;
		}
		return Permit(rect);
	}

	internal void AttachContext(DrawContext dc)
	{
		if (m_overlay == null)
		{
			// The counter counts attaches without an overlay; value >> 9 is zero below 512, so the
			// overlay is created on the 512th call and used on every later one.
			ushort value = (ushort) (m_id + 1);
			m_id = value;
			if (value >> 9 == 0)
			{
				return;
			}
			m_overlay = new ShapeOverlay();
		}
		m_overlay.DrawClipped(dc, DSize());
	}

	internal void DetachContext(DrawContext dc)
	{
		if (m_overlay != null)
		{
			m_overlay.DrawIfVisible(dc);
		}
	}

	/// <summary>
	/// The window scroll uses Windows' region calls; where they are missing (Mono on X11) the
	/// scrolled bitmap is painted whole instead.
	/// </summary>
	private static bool WindowScrollAvailable()
	{
		if (scrollRegion == null && !noWindowScroll)
		{
			try { scrollRegion = Native.CreateRectRgn(0, 0, 0, 0); }
			catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException) { noWindowScroll = true; }
		}
		return !noWindowScroll;
	}

	[SecuritySafeCritical]
	public bool PaintTo(DrawContext dc, Control control, bool resetOperation)
	{
		System.Drawing.Graphics graphics = null;
		bool result = true;
		try
		{
			graphics = control.CreateGraphics();
			if (m_noScroll)
			{
				Canvas c = control as Canvas;
				// A reset, a control other than Canvas, an overlay or missing window-scroll calls
				// force a full repaint instead of scrolling the window.
				if (resetOperation || c == null || m_overlay != null || !WindowScrollAvailable())
				{
					Flush();
				}
				else
				{
					IntRect scrollRect = c.GetViewPortBounds();
					IntRect updateRect = default(IntRect);
					if (scrollRegion == null)
					{
						scrollRegion = Native.CreateRectRgn(0, 0, 0, 0);
					}
					if (Native.ScrollWindowEx(control.Handle, m_scrollX, m_scrollY, ref scrollRect, ref scrollRect,
						scrollRegion, out updateRect, ScrollWindowFlags.None) == 0)
					{
						// A failed ScrollWindowEx returns false, and the finally block still runs
						// FinishDraw.
						return false;
					}

					// The first call with a null buffer returns the byte size of the region data,
					// and the int buffer is sized from it.
					int blen = Native.GetRegionData(scrollRegion, 0, null);
					if (myByteBuffer == null || blen / 4 > myByteBuffer.Length)
					{
						myByteBuffer = new int[blen / 4];
					}
					if (Native.GetRegionData(scrollRegion, blen, myByteBuffer) != 0)
					{
						// Region data follows the Windows RGNDATA layout: an eight-int header with
						// the rectangle count in its third int, then left, top, right, bottom per
						// rectangle.
						for (int nCount = myByteBuffer[2], index = 0; index < nCount; ++index)
						{
							int rectIndex = 8 + index * 4;
							int left = myByteBuffer[rectIndex + 0];
							int top = myByteBuffer[rectIndex + 1];
							int right = myByteBuffer[rectIndex + 2];
							int bottom = myByteBuffer[rectIndex + 3];
							AddClipRect(new Rectangle(left, top, right - left, bottom - top));
						}
					}
				}
			}
			// Only the dirty region of the bitmap is copied to the control.
			UpdateClip();
			graphics.Clip = m_clip;
			graphics.DrawImageUnscaled(m_bmp, 0, 0);
		}
		#region catch
		catch
		{
			// Any failure reports false instead of throwing.
			result = false;
		}
		#endregion // catch
		finally
		{
			if (graphics != null)
			{
				try
				{
					graphics.Dispose();
				}
				catch
				{
				}
			}
			FinishDraw(dc);
		}
		return result;
	}

	public void PaintTranslucent(DrawContext dc, TranslucentForm translucentForm)
	{
		try
		{
			UpdateGraphics();
			m_dibSection.UpdateTranslucentForm(translucentForm, 1f);
		}
		#region catch
		catch
		{
		}
		#endregion // catch
		finally
		{
			FinishDraw(dc);
		}
	}

	private void FinishDraw(DrawContext dc)
	{
		// Undoes the device translation BeginDraw added, so the context returns to its unscrolled
		// state.
		if (m_scrollX != 0 || m_scrollY != 0)
		{
			if (m_noScroll) { m_noScroll = false; }
			dc.SubtractDeviceTranslation(m_scrollX, m_scrollY);
			m_scrollX = 0;
			m_scrollY = 0;
		}
		dc.SetClipRegionState(null);
		dc.PopPicture();
		// Empties the dirty set so the next frame starts with nothing to repaint.
		Clear();
	}

	private void ResetPruneList()
	{
		// Only the live entries are zeroed.
		Array.Clear(m_pdl, 0, m_pruneCount * 4);
		m_pruneCount = 0;
	}

	/// <summary>
	/// Records a dirty rectangle in the 16-entry list, dropping it when an entry already contains
	/// it. When the list is full, the entry whose merge with the new rectangle adds the least area
	/// is replaced by their bounding box.
	/// </summary>
	private void Enqueue(Rectangle addRect)
	{
		int[] q = m_pdl;
		int irLeft, irTop, irRight, irBottom;
		long bestScore = long.MaxValue;
		long addlArea = 0;
		int replaceSlot = -1;
		Rectangle mostVisibleRect = Rectangle.Empty;

		irLeft = addRect.Left;
		irTop = addRect.Top;
		irRight = addRect.Right;
		irBottom = addRect.Bottom;

		if (m_pruneCount > 0)
		{
			if (m_pruneCount == 16)
			{
				addlArea = (long) addRect.Width * addRect.Height;
			}

			for (int i = 0; i < m_pruneCount; ++i)
			{
				int irQIndex = i << 2;
				int qLeft = q[irQIndex], qTop = q[irQIndex + 1], qRight = q[irQIndex + 2], qBottom = q[irQIndex + 3];

				if (irLeft >= qLeft && irRight <= qRight && irTop >= qTop && irBottom <= qBottom)
				{
					return;
				}

				if (m_pruneCount == 16)
				{
					int mergedLeft; // the smaller of the two lefts;
					int qMergedLeft; // the greater of the two lefts;
					if (irLeft < qLeft) { mergedLeft = irLeft; qMergedLeft = qLeft; }
					else { mergedLeft = qLeft; qMergedLeft = irLeft; }
					int mergedRight;
					int qMergedRight;
					if (irRight > qRight) { mergedRight = irRight; qMergedRight = qRight; }
					else { mergedRight = qRight; qMergedRight = irRight; }
					int mergedTop;
					int qMergedTop;
					if (irTop < qTop) { mergedTop = irTop; qMergedTop = qTop; }
					else { mergedTop = qTop; qMergedTop = irTop; }
					int mergedBottom;
					int qMergedBottom;
					if (irBottom > qBottom) { mergedBottom = irBottom; qMergedBottom = qBottom; }
					else { mergedBottom = qBottom; qMergedBottom = irBottom; }

					long overlap;
					if (qMergedLeft < qMergedRight)
					{
						overlap = qMergedRight - qMergedLeft;
					}
					else
					{
						overlap = 0;
					}
					long yOverlap;
					if (qMergedTop < qMergedBottom)
					{
						yOverlap = qMergedBottom - qMergedTop;
					}
					else
					{
						yOverlap = 0;
					}
					// Score is merged area minus both areas plus their overlap; e.g. (0,0)-(10,10)
					// and new (10,0)-(20,10) give 200-100-100+0 = 0.
					long score = (mergedRight - mergedLeft) * (long) (mergedBottom - mergedTop) - addlArea
						- (qRight - qLeft) * (long) (qBottom - qTop) + overlap * yOverlap;
					if (score < bestScore)
					{
						bestScore = score;
						replaceSlot = irQIndex;
						mostVisibleRect = new Rectangle
							(mergedLeft, mergedTop, mergedRight - mergedLeft, mergedBottom - mergedTop);
					}
				}
			}
		}

		if (m_pruneCount < 16)
		{
			int insertAt = m_pruneCount << 2;
			q[insertAt] = irLeft;
			q[insertAt + 1] = irTop;
			q[insertAt + 2] = irRight;
			q[insertAt + 3] = irBottom;
			m_pruneCount++;
		}
		else
		{
			// replaceSlot is always set here, since a full list scores all 16 entries against
			// long.MaxValue.
			q[replaceSlot] = mostVisibleRect.Left;
			q[replaceSlot + 1] = mostVisibleRect.Top;
			q[replaceSlot + 2] = mostVisibleRect.Right;
			q[replaceSlot + 3] = mostVisibleRect.Bottom;
		}
	}

	private bool Permit(Rectangle addRect)
	{
		int[] q = m_pdl;
		int irLeft = addRect.Left;
		int irTop = addRect.Top;
		int irRight = addRect.Right;
		int irBottom = addRect.Bottom;

		for (int qIndex = 0; qIndex < m_pruneCount; ++qIndex)
		{
			int i = qIndex << 2;
			// Strict edge comparisons: rectangles that only touch, such as an entry with right 10
			// and a rect with left 10, do not intersect.
			if (q[i] < irRight && q[i + 1] < irBottom && irLeft < q[i + 2] && irTop < q[i + 3])
			{
				return true;
			}
		}
		return false;
	}

	private void OffsetClipRectangles(int dx, int dy)
	{
		if (m_pruneCount == 0)
		{
			return;
		}

		// The list is copied aside because Enqueue rewrites m_pdl while the old entries are
		// re-added.
		if (swapBuffer == null)
		{
			swapBuffer = new int[m_pdl.Length];
		}
		int[] swapQ = swapBuffer;

		Array.Copy(m_pdl, swapQ, m_pruneCount * 4);
		int q;
		Rectangle r;

		int usedQ_count = m_pruneCount;
		// Shifted entries are clipped to the surface and re-enqueued, so entries moved off the
		// surface drop out and the count can shrink.
		ResetPruneList();
		for (q = 0; q < usedQ_count; ++q)
		{
			int qIndex = q << 2;
			int left = swapQ[qIndex] + dx;
			int top = swapQ[qIndex + 1] + dy;
			int right = swapQ[qIndex + 2] + dx;
			int bottom = swapQ[qIndex + 3] + dy;
			r = Rectangle.FromLTRB(left, top, right, bottom);
			r = Rectangle.Intersect(r, DSize());
			if (r.Width != 0 && r.Height != 0)
			{
				Enqueue(r);
			}
		}
	}
}
