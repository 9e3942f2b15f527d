using System.Drawing.Drawing2D;
using Belvefen.Drawing;

// Parameterizes a pie region formed by an elliptical arc
// and two line segments from the arc's center point.
internal sealed class PieShape: ShapeGeometry
{
	readonly float m_StartAngle;
	readonly float m_SweepAngle;

	public PieShape(FRectangle bounds, float startAngle, float sweepAngle)
		: base(bounds)
	{
		m_StartAngle = startAngle;
		m_SweepAngle = sweepAngle;
	}

	public override byte Kind
	{
		get{return 4;}
	}

	public override void AppendTo(GraphicsPath path)
	{
		// A zero width or height adds nothing to the path.
		if (Bounds.Width == 0 || Bounds.Height == 0)
			return;

		Pie.AddPiePath(path, m_StartAngle, m_SweepAngle, Bounds);
	}

	public override bool MatchesShape(ShapeGeometry g)
	{
		PieShape pieShape = g as PieShape;

		if (pieShape == null || !base.MatchesShape(g))
			return false;

		// Angles must match exactly; only the bounds get the half-unit tolerance.
		return m_StartAngle == pieShape.m_StartAngle
			&& m_SweepAngle == pieShape.m_SweepAngle;
	}
}
