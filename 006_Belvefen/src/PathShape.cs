using System;
using System.Drawing.Drawing2D;
using Belvefen.Drawing;

// Defines a shape made of path points.
internal sealed class PathShape: ShapeGeometry
{
	PathPointCollection m_Points;
	bool m_PointsUnshared;

	/// <summary>
	/// The points may be shared with other shapes until EnsureUnshared copies them.
	/// </summary>
	public PathShape(PathPointCollection points, FRectangle bounds)
		: base(bounds)
	{
		m_Points = points;
	}

	public PathShape(PathPointCollection points, FRectangle bounds, bool pointsUnshared)
		: this(points, bounds)
	{
		m_PointsUnshared = pointsUnshared;
	}

	public override byte Kind
	{
		get{return 3;}
	}

	/// <summary>
	/// Applies a transformation to the geometry.
	/// </summary>
	/// <param name="m">The transformation.</param>
	public sealed override void Transform(ScalingTranslation m)
	{
		base.Transform(m);

		// Copying before transforming keeps other shapes that share the collection unchanged.
		EnsureUnshared();

		m_Points.Transform((FMatrix)m);
	}

	/// <summary>
	/// Makes sure that the shape has its own set of
	/// points that can be transformed without affecting
	/// other shapes.
	/// </summary>
	public override void EnsureUnshared()
	{
		// Once copied, later transforms work on the private copy without copying again.
		if (m_PointsUnshared)
			return;
		PathPointCollection points = new PathPointCollection(m_Points.Count);
		m_Points.CopyTo(points);
		m_Points = points;
		m_PointsUnshared = true;
	}

	public override void AppendTo(GraphicsPath path)
	{
		using (GraphicsPath pointsPath = m_Points.ToGraphicsPath())
		{
			path.AddPath(pointsPath, false);
		}
	}

	public override bool IsFillable
	{
		// Fewer than three points enclose no area.
		get{return m_Points.Count > 2;}
	}

	public override bool MatchesShape(ShapeGeometry g)
	{
		PathShape p = g as PathShape;

		if (p == null || !base.MatchesShape(g))
			return false;

		PathPointCollection points = p.m_Points;
		if (m_Points.Count != points.Count)
			return false;

		for (int i=0; i<m_Points.Count; i++)
		{
			PathPoint point = m_Points[i];
			PathPoint other = points[i];
			// Point types and closed flags must match exactly; only positions use the half-unit
			// tolerance.
			if (point.Type != other.Type || point.Closed != other.Closed
				|| !AreClose(point.Point, other.Point))
				return false;
		}

		return true;
	}
}
