using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Belvefen.Drawing;

/// <summary>
/// The grid of a designer view: its spacing, colors and visibility, the view background it is
/// drawn on, and snapping of points and sizes to it. Spacing is in the root picture's
/// coordinates.
/// </summary>
internal sealed class GridSettings : IDisposable
{
	public static readonly FSize DefaultSpacing = new FSize(10f, 10f);
	public static readonly Color DefaultGridColor = Color.FromArgb(192, 192, 192);
	public static readonly Color DefaultBackColor = Color.White;

	/// <summary>
	/// Lines closer than this many device pixels are not drawn, so a zoomed-out view is not
	/// flooded with lines.
	/// </summary>
	private const float MinimumLineDistance = 4f;

	private const int RulerThickness = 16;

	private readonly DesignerView view;
	private FSize spacing = DefaultSpacing;
	private int minorLineCount = 10;
	private bool visible;
	private bool snapEnabled;
	private bool rulerVisible;
	private Color color = DefaultGridColor;
	private Color backColor = DefaultBackColor;
	private Pen majorPen;
	private Pen minorPen;
	private SolidBrush backBrush;

	public GridSettings(DesignerView view)
	{
		this.view = view;
	}

	public void Dispose()
	{
		DisposeResources();
	}

	/// <summary>
	/// Pens and brush are made on first use after a color change.
	/// </summary>
	private void DisposeResources()
	{
		if (majorPen != null)
		{
			majorPen.Dispose();
			majorPen = null;
		}
		if (minorPen != null)
		{
			minorPen.Dispose();
			minorPen = null;
		}
		if (backBrush != null)
		{
			backBrush.Dispose();
			backBrush = null;
		}
	}

	private void Changed()
	{
		DisposeResources();
		((Control)view).Invalidate();
	}

	public FSize GetSpacing()
	{
		return spacing;
	}

	public void SetSpacing(FSize value)
	{
		Check.Argument(value.Width > 0f && value.Height > 0f, "value", "Grid spacing must be positive.");
		if (spacing == value)
		{
			return;
		}
		spacing = value;
		Changed();
	}

	/// <summary>
	/// Every MinorLineCount-th line is a major line.
	/// </summary>
	public int GetMinorLineCount()
	{
		return minorLineCount;
	}

	public void SetMinorLineCount(int value)
	{
		Check.Argument(value > 0, "value", "The minor line count must be positive.");
		if (minorLineCount == value)
		{
			return;
		}
		minorLineCount = value;
		Changed();
	}

	public bool IsVisible()
	{
		return visible;
	}

	public void SetVisible(bool value)
	{
		if (visible == value)
		{
			return;
		}
		visible = value;
		Changed();
	}

	public Color GetColor()
	{
		return color;
	}

	public void SetColor(Color value)
	{
		if (color == value)
		{
			return;
		}
		color = value;
		Changed();
	}

	public Color GetBackColor()
	{
		return backColor;
	}

	public void SetBackColor(Color value)
	{
		if (backColor == value)
		{
			return;
		}
		backColor = value;
		Changed();
	}

	public bool IsSnapEnabled()
	{
		return snapEnabled;
	}

	public void SetSnapEnabled(bool value)
	{
		snapEnabled = value;
	}

	#region Rulers

	/// <summary>
	/// Rulers take a strip along the top and left edges of the view; they are hidden unless
	/// turned on.
	/// </summary>
	public bool IsRulerVisible()
	{
		return rulerVisible;
	}

	public int GetRulerThickness()
	{
		return RulerThickness;
	}

	/// <summary>
	/// The inset of the picture area from the top-left corner of the view: the ruler thickness
	/// when rulers are shown, otherwise 0.
	/// </summary>
	public int GetRulerInset()
	{
		return rulerVisible ? RulerThickness : 0;
	}

	/// <summary>
	/// After a pan the ruler strips show other coordinates, so they are repainted.
	/// </summary>
	public void ScrollRulers()
	{
		if (!rulerVisible)
		{
			return;
		}
		Size clientSize = ((Control)view).ClientSize;
		((Control)view).Invalidate(new System.Drawing.Rectangle(0, 0, clientSize.Width, RulerThickness));
		((Control)view).Invalidate(new System.Drawing.Rectangle(0, 0, RulerThickness, clientSize.Height));
	}

	#endregion

	#region Snapping

	/// <summary>
	/// True when mouse points are snapped to the grid, so they move in steps of
	/// GetSnappedPointsDistance.
	/// </summary>
	public bool HasSnappedPoints()
	{
		return snapEnabled;
	}

	public FSize GetSnappedPointsDistance()
	{
		return spacing;
	}

	/// <summary>
	/// The nearest grid point when snapping is on, otherwise the point itself.
	/// </summary>
	public Vector SnapToGrid(Vector point)
	{
		return snapEnabled ? AlignToGrid(point) : point;
	}

	/// <summary>
	/// The nearest grid point, whether snapping is on or not (for the align to grid commands).
	/// </summary>
	public Vector AlignToGrid(Vector point)
	{
		return new Vector(
			(float)(Math.Round(point.X / spacing.Width) * spacing.Width),
			(float)(Math.Round(point.Y / spacing.Height) * spacing.Height));
	}

	/// <summary>
	/// When snapping is on, a size is rounded to whole grid steps, at least one step on each side
	/// that is not zero.
	/// </summary>
	public FSize SnapSizeToGrid(FSize size)
	{
		if (!snapEnabled)
		{
			return size;
		}
		return new FSize(SnapLength(size.Width, spacing.Width), SnapLength(size.Height, spacing.Height));
	}

	private static float SnapLength(float length, float step)
	{
		if (length == 0f)
		{
			return 0f;
		}
		double steps = Math.Max(1.0, Math.Round(Math.Abs(length) / step));
		return (float)(Math.Sign(length) * steps * step);
	}

	#endregion

	#region Drawing

	/// <summary>
	/// Paints the view background and, when visible, the grid lines that fall in the clip
	/// rectangle, mapped from root picture coordinates to device pixels.
	/// </summary>
	public void DrawBackground(DrawEventArgs e)
	{
		if (backBrush == null)
		{
			backBrush = new SolidBrush(backColor);
			majorPen = new Pen(color);
			// Minor lines are halfway between the grid color and the background.
			minorPen = new Pen(Color.FromArgb(
				(color.R + backColor.R) / 2, (color.G + backColor.G) / 2, (color.B + backColor.B) / 2));
		}

		Graphics graphics = e.Graphics;
		GraphicsState state = graphics.Save();
		try
		{
			// The view draws its adornments in device pixels too.
			graphics.PageUnit = GraphicsUnit.Pixel;
			graphics.PageScale = 1f;
			RectangleF clip = graphics.VisibleClipBounds;
			graphics.FillRectangle(backBrush, clip);
			Picture root = view.GetRootPicture();
			if (visible && root != null && clip.Width > 0f && clip.Height > 0f)
			{
				DrawGrid(graphics, root, clip);
			}
		}
		finally
		{
			graphics.Restore(state);
		}
	}

	private void DrawGrid(Graphics graphics, Picture root, RectangleF clip)
	{
		Vector deviceStep = root.VectorChildToDevice(new Vector(spacing.Width, spacing.Height));
		float stepX = Math.Abs(deviceStep.X);
		float stepY = Math.Abs(deviceStep.Y);
		// Minor lines are left out when too dense; major lines as well when they are too.
		bool drawMinor = stepX >= MinimumLineDistance && stepY >= MinimumLineDistance;
		if (!drawMinor && (stepX * minorLineCount < MinimumLineDistance || stepY * minorLineCount < MinimumLineDistance))
		{
			return;
		}

		FRectangle area = root.RectangleDeviceToChild((FRectangle)clip);
		long firstX = (long)Math.Floor(area.Left / spacing.Width);
		long lastX = (long)Math.Ceiling(area.Right / spacing.Width);
		long firstY = (long)Math.Floor(area.Top / spacing.Height);
		long lastY = (long)Math.Ceiling(area.Bottom / spacing.Height);

		for (long i = firstX; i <= lastX; i++)
		{
			bool major = i % minorLineCount == 0;
			if (!major && !drawMinor)
			{
				continue;
			}
			int x = CoordMath.Round(root.PointChildToDevice(new Vector(i * spacing.Width, 0f)).X);
			graphics.DrawLine(major ? majorPen : minorPen, x, clip.Top, x, clip.Bottom);
		}
		for (long j = firstY; j <= lastY; j++)
		{
			bool major = j % minorLineCount == 0;
			if (!major && !drawMinor)
			{
				continue;
			}
			int y = CoordMath.Round(root.PointChildToDevice(new Vector(0f, j * spacing.Height)).Y);
			graphics.DrawLine(major ? majorPen : minorPen, clip.Left, y, clip.Right, y);
		}
	}

	#endregion
}
