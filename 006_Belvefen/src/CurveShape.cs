/*
 * Cardinal spline geometry that reuses the polyline vertex storage and adds a tension. It appends
 * a closed or open curve to a GraphicsPath, and it matches other curves by their vertices,
 * closedness and tension.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Belvefen.Drawing;

/// <summary>
/// Defines a cardinal spline through a set of points.
/// </summary>
internal sealed class CurveShape: PolylineShape
{
	readonly float m_Tension;

	public CurveShape(PointCollection points, FRectangle bounds, bool closed,
		float tension)
		: base(points, bounds, closed)
	{
		m_Tension = tension;
	}

	public override byte Kind
	{
		get{return 7;}
	}

	public override void AppendTo(GraphicsPath path)
	{
		PointF[] points = GetBounds();

		// A closed curve needs at least three points. A closed set of two points falls through to
		// an open curve, and fewer than two points add nothing.
		if (IsClosed && points.Length > 2)
		{
			path.AddClosedCurve(points, m_Tension);
		}
		else if (points.Length > 1)
		{
			path.AddCurve(points, m_Tension);
		}
	}

	public override bool IsFillable
	{
		get{return base.IsFillable || (VertexCount == 2 && IsClosed);}
	}

	public override bool MatchesShape(ShapeGeometry g)
	{
		CurveShape curveShape = g as CurveShape;

		if (curveShape == null || !base.MatchesShape(g))
			return false;

		return IsClosed == curveShape.IsClosed
			&& m_Tension == curveShape.m_Tension;
	}
}
