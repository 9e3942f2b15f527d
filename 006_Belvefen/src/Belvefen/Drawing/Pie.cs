using System;using System.Drawing.Drawing2D;using System.ComponentModel;using Belvefen.Drawing.Styles;
 namespace Belvefen.Drawing{
/// <summary>
/// A pie: the region bounded by an elliptical arc from StartAngle clockwise through SweepAngle and
/// the two lines from the arc's end points to the centre of the ellipse.
/// </summary>
public sealed class Pie : ArcPieBase
{
	/// <summary>Returns a Pie whose Origin is (20, 20) and Size is (100, 100).</summary>
	public Pie(){}

	Pie(Pie original) : base(original){}

	protected override Element CloneCore()
	{
		return new Pie(this);
	}

	protected override bool AddToGraphicsPath(DrawContext context, GraphicsPath path, FRectangle bounds){
		Check.ArgumentNotNull(path, "path");
		if(context != null)
			context.SnapRectangle(ref bounds);

		// A snapped rectangle with zero width or height adds nothing and reports false to the
		// caller.
		if(bounds.Width == 0 || 
		   bounds.Height == 0)
			return false;

		AddPiePath(path, StartAngle, SweepAngle, bounds);
		return true;
	}

	/// <summary>
	/// Adds the pie as a closed figure; the same 90 degree substitution as Arc.AddArcPath is
	/// applied.
	/// </summary>
	internal static void AddPiePath(GraphicsPath path, float startAngle, float sweepAngle, FRectangle bounds){
		if(sweepAngle == 90f)
			if(startAngle == 270f || startAngle == 90f)
				sweepAngle = Belvefen.Drawing.Rectangle.QuarterSweep;

		path.AddPie(bounds.X, bounds.Y, bounds.Width, bounds.Height, startAngle, sweepAngle);
	}

	internal override ShapeGeometry CreateGeometry()
	{
		return new PieShape(Bounds, StartAngle, SweepAngle);
	}

	/// <summary>
	/// A pie is closed, so both arc end points are corners and get the join allowance.
	/// </summary>
	internal override FRectangle ComputeArcBounds(Vector p0, Vector p1, float lineWidth, bool miteredLines, float reductionX0, float reductionY0, float reductionXY)
	{
		return FRectangle.Union(p0.InflatePoint(reductionX0), p1.InflatePoint(reductionX0));
	}

	/// <summary>
	/// Adds the centre of the ellipse, the third corner of the pie, with the join allowance.
	/// </summary>
	internal override FRectangle ExpandBounds(FRectangle bounds, float lineWidth, bool miteredLines, float reductionX0)
	{
		return FRectangle.Union(bounds, Center.InflatePoint(reductionX0));
	}

	protected internal override void DrawFill(DrawContext context){
		FRectangle  drawRect;
		// Nothing is filled when the snapped bounds have zero width or height.
		if(this.IsBoundsEmpty(context, out drawRect))
			return;

		context.Graphics.FillPath(context.Brush, GetGraphicsPath(drawRect));
	}

	internal override void DrawArcEdge(DrawContext context, FRectangle drawRect){
		context.Graphics.DrawPath(context.Pen, GetGraphicsPath(drawRect));
	}

	/// <summary>
	/// Builds the pie in Shape.SharedGraphicsPath, which is reset on each call, so the result must
	/// be used before the next call.
	/// </summary>
	GraphicsPath GetGraphicsPath(FRectangle drawRect){
		Shape.SharedGraphicsPath.Reset();
		AddPiePath(Shape.SharedGraphicsPath, StartAngle, SweepAngle, drawRect);
		return Shape.SharedGraphicsPath;
	}
}}
