/*
 * Elliptical arc geometry: it keeps a bounding rectangle with start and sweep angles, adds the arc
 * to a GraphicsPath through Arc.AddArcPath, and matches another arc when the bounds agree within
 * the base tolerance and both angles are exactly equal.
 */
using System.Drawing.Drawing2D;
using Belvefen.Drawing;

internal sealed class ArcShape: ShapeGeometry
{
	readonly float m_StartAngle;
	readonly float m_SweepAngle;

	public ArcShape(FRectangle bounds, float startAngle, float sweepAngle)
		: base(bounds)
	{
		m_StartAngle = startAngle;
		m_SweepAngle = sweepAngle;
	}

	public override byte Kind
	{
		get{return 1;}
	}

	public override void AppendTo(GraphicsPath path)
	{
		// A box with zero width or zero height adds nothing to the path.
		if (Bounds.Width == 0 || Bounds.Height == 0)
			return;

		Arc.AddArcPath(path, m_StartAngle, m_SweepAngle, Bounds);
	}

	public override bool MatchesShape(ShapeGeometry g)
	{
		ArcShape arcShape = g as ArcShape;

		if (arcShape == null || !base.MatchesShape(g))
			return false;

		return m_StartAngle == arcShape.m_StartAngle
			&& m_SweepAngle == arcShape.m_SweepAngle;
	}
}
