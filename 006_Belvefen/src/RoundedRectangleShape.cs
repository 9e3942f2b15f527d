/*
 * Rectangle geometry with optional corner radii that scale along with the shape. It draws rounded
 * corners only when both radii are positive, and it matches another rounded rectangle when the
 * bounds and each radius agree within half a unit.
 */
using System.Drawing.Drawing2D;
using Belvefen.Drawing;

// Represents a rounded rectangle boundary.
internal sealed class RoundedRectangleShape: ShapeGeometry
{
	Radii m_Radii;
	
	public RoundedRectangleShape(FRectangle bounds, Radii radii)
		: base(bounds)
	{
		m_Radii = radii;
	}

	public RoundedRectangleShape(FRectangle bounds)
		: base(bounds)
	{
	}

	public override byte Kind
	{
		get{return 6;}
	}

	public override void Transform(ScalingTranslation m)
	{
		base.Transform(m);

		m_Radii *= m.Scaling;
	}

	public override void AppendTo(GraphicsPath path)
	{
		if (Bounds.Width == 0 || Bounds.Height == 0)
			return;

		// A zero radius on either axis gives a plain rectangle; for example, radii 4 and 0 draw
		// square corners.
		if (m_Radii.X > 0 && m_Radii.Y > 0)
		{
			Rectangle.AddRoundedRectanglePath(path, Bounds, m_Radii);
		}
		else
		{
			path.AddRectangle(Bounds);
		}
	}

	public override bool MatchesShape(ShapeGeometry g)
	{
		RoundedRectangleShape r = g as RoundedRectangleShape;

		if (r == null || !base.MatchesShape(g))
			return false;

		float dx = m_Radii.X - r.m_Radii.X;
		float dy = m_Radii.Y - r.m_Radii.Y;

		if (dx > 0.5f || dx < -0.5f
			|| dy > 0.5f || dy < -0.5f)
			return false;

		return true;
	}
}
