/*
 * Holds an outline path and an area path for hit testing, plus an integer offset that Translate
 * accumulates; both hit tests subtract the offset from the point first. Draw installs this region
 * as the context's hit path and Render clears it. Dispose disposes whichever paths are set at that
 * moment.
 */
using System.Drawing.Drawing2D;
using Belvefen.Drawing;

internal sealed class PathHitRegion : LinkedNode
{
	private GraphicsPath m_outlinePath;
	private GraphicsPath m_areaPath;
	private int m_offsetX;
	private int m_offsetY;

	/// <summary>
	/// One Region is shared by every instance and is emptied and refilled from the area path on
	/// each HitsArea call.
	/// </summary>
	private static readonly System.Drawing.Region m_region = new System.Drawing.Region();
	public override void Dispose()
	{
		if (m_outlinePath != null)
		{
			m_outlinePath.Dispose();
			m_outlinePath = null;
		}
		if (m_areaPath != null)
		{
			m_areaPath.Dispose();
			m_areaPath = null;
		}
		ResetOffset();
	}
	protected internal override int GetKind()
	{
		return 5;
	}
	public GraphicsPath GetOutlinePath()
	{
		return m_outlinePath;
	}
	public void SetOutlinePath(GraphicsPath path)
	{
		m_outlinePath = path;
	}
	public GraphicsPath GetAreaPath()
	{
		return m_areaPath;
	}
	public void SetAreaPath(GraphicsPath path)
	{
		m_areaPath = path;
	}
	public int GetOffsetX()
	{
		return m_offsetX;
	}
	public int GetOffsetY()
	{
		return m_offsetY;
	}

	private Vector GetOffset()
	{
		return new Vector(m_offsetX, m_offsetY);
	}

	public void Translate(int x, int y)
	{
		m_offsetX += x;
		m_offsetY += y;
	}
	public void ResetOffset()
	{
		m_offsetX = 0;
		m_offsetY = 0;
	}
	public bool HitsOutline(Vector point)
	{
		return m_outlinePath != null && m_outlinePath.IsVisible((System.Drawing.PointF)(point - GetOffset()));
	}
	public bool HitsArea(Vector point)
	{
		if (m_areaPath == null) return false;
		m_region.MakeEmpty();
		m_region.Union(m_areaPath);
		point -= GetOffset();
		// A 2 by 2 square centred on the point, so a point within one unit of the area still
		// counts as a hit.
		FRectangle r = new FRectangle(point.X - 1, point.Y - 1, 2, 2);
		return m_region.IsVisible((System.Drawing.RectangleF)r);
	}
	public override LinkedNode Duplicate()
	{
		return new PathHitRegion();
	}
	protected override void Draw(DrawContext context)
	{
		context.SetHitPath(this);
	}
	protected override void Render(DrawContext context)
	{
		context.SetHitPath(null);
	}
}
