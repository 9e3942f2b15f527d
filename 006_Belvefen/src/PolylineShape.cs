/*
 * Point-based geometry over a vertex array obtained from the point collection's GetSharedItems.
 * The array is copied once, before the first transform writes to it. The shape appends a polygon,
 * a run of lines or a single line to a path, and it matches another polyline when bounds, vertex
 * count and every vertex agree within half a unit.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Belvefen.Drawing;

// Defines a point-based geometry (poly-line, poly-gon, spline)
internal class PolylineShape: ShapeGeometry
{
	/// <summary>
	/// Only the first VertexCount items are read as vertices.
	/// </summary>
	protected Vector[] Vertices;
	protected int VertexCount;
	bool m_PointsUnshared;
	protected readonly bool IsClosed;

	public PolylineShape(PointCollection points, FRectangle bounds, bool closed)
		: base(bounds)
	{
		points.GetSharedItems(out Vertices, out VertexCount);
		IsClosed = closed;
	}

	public override byte Kind
	{
		get{return 5;}
	}


	/// <summary>
	/// Applies a transformation to the geometry.
	/// </summary>
	/// <param name="m">The transformation.</param>
	public sealed override void Transform(ScalingTranslation m)
	{
		base.Transform(m);

		EnsureUnshared();

		// After EnsureUnshared the array length equals VertexCount, so this loop covers exactly
		// the vertices.
		for (int i=0; i<Vertices.Length; i++)
		{
			Vertices[i] = m.TransformPoint(Vertices[i]);
		}
	}

	/// <summary>
	/// Makes sure that the geometry has it's own set of 
	/// points that can be transformed without affecting
	/// other geometries.
	/// </summary>
	public sealed override void EnsureUnshared()
	{
		if (m_PointsUnshared)
			return;
		Vector[] points = new Vector[VertexCount];
		if (VertexCount > 0)
			Array.Copy(Vertices, points, VertexCount);
		Vertices = points;
		m_PointsUnshared = true;
	}

	public override void AppendTo(GraphicsPath path)
	{
		// Three or more vertices become a polygon or a run of lines, two become a single line, and
		// zero or one add nothing.
		if (VertexCount > 2)
		{
			PointF[] points = GetBounds();
			if (IsClosed)
				path.AddPolygon(points);
			else
				path.AddLines(points);
		}
		else if (VertexCount == 2)
			path.AddLine(Vertices[0], Vertices[1]);
	}

	/// <summary>
	/// Hides the base GetBounds and returns the vertices as PointF values, not a rectangle.
	/// </summary>
	protected new PointF[] GetBounds()
	{
		PointF[] points = new PointF[VertexCount];
		for (int i = 0; i<points.Length; i++)
		{
			points[i] = Vertices[i];
		}
		return points;
	}

	public override bool IsFillable
	{
		get{return VertexCount > 2;}
	}

	public override bool MatchesShape(ShapeGeometry g)
	{
		PolylineShape p = g as PolylineShape;

		if (p == null || !base.MatchesShape(g))
			return false;

		if (VertexCount != p.VertexCount)
			return false;

		Vector[] points = p.Vertices;
		for (int i=0; i<VertexCount; i++)
		{
			if (!AreClose(Vertices[i], points[i]))
				return false;
		}

		return true;
	}
}
