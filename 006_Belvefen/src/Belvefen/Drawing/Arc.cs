using System;using System.Drawing.Drawing2D;using System.ComponentModel;using Belvefen.Drawing.Styles;
 namespace Belvefen.Drawing{
/// <include file="../Common/Element/ArcPieBase.doc" path="ArcPieBase/Summary1/node()" />
/// <include file="Ellipse.doc" path="Summary1/node()" />
/// <seealso cref="ClosureType" />
public sealed class Arc : ArcPieBase, ICloseable
{
	/// <summary>
	/// Outline for the current Bounds, reused by the fill and the closed edge until
	/// graphicsPathInvalid is set.
	/// </summary>
	private GraphicsPath graphicsPath;
	private bool          graphicsPathInvalid = true;

	/// <summary>Returns a Arc whose Origin is (20, 20) and Size is (100, 100).</summary>
	public Arc(){}

	/// <summary>Returns an Arc object having the specified Bounds from StartAngle clockwise to EndAngle.</summary>
	/// <param name="bounds">An EllipseFRectangle structure representing the size and location of the arc.</param>
	/// <param name="startAngle">The clockwise angle, in degrees, from the x-axis to the beginning of the arc.</param>
	/// <param name="sweepAngle">The clockwise angle, in degrees, from StartAngle to the end of the arc.</param>
	public Arc(FRectangle bounds, float startAngle, float sweepAngle) : base(bounds, startAngle, sweepAngle){}

	Arc(Arc original) : base(original){}

	public override void Dispose()
	{
		Dispose_GraphicsPath();
		base.Dispose();
	}

	/// <summary>
	/// Also marks the path invalid, so a later GetBoundsPath rebuilds it instead of reusing a
	/// disposed object.
	/// </summary>
	void Dispose_GraphicsPath()
	{
		if(graphicsPath != null){
			graphicsPath.Dispose();
			graphicsPath = null;
		}
		graphicsPathInvalid = true;
	}

	/// <summary>True if the end points of the curve are connected.</summary>
	/// <seealso cref="ClosureType" />
	/// <seealso cref="ICloseable" />
	[DefaultValue(false), Category("Geometry"), Description("If true, the two end points of the Arc are connected.")]
	public bool Closed{
		get{return elementState.IsSecondaryModeChecked();}
		set{
			if(value == Closed)
				return;

			elementState.SetSecondaryModeChecked(value);

			// The cached path is only invalidated when HasFinitePen is true; the same gate is used
			// by every change handler below.
			if(HasFinitePen())
				graphicsPathInvalid = true;
			base.NotifyChange(ChangeKind.Geometry);
		}
	}
	internal override bool AllowsTextRendering(){return Closed;}
	
	GraphicsPath GetBoundsPath(){
		// A new path starts out invalid so that it is filled before its first use.
		if(graphicsPath == null){
			graphicsPath = new GraphicsPath();
			graphicsPathInvalid = true;
		}
		if(graphicsPathInvalid){
			// The flag is cleared before the rebuild, so a failing DrawArc leaves a partly built
			// path marked valid.
			graphicsPathInvalid = false;
			graphicsPath.Reset();
			DrawArc(graphicsPath, Bounds);
		}
		return graphicsPath;
	}

	bool HasFinitePen(){return Closed || elementState.IsTertiaryMode();}

	internal override void NotifyChange(ChangeKind change)
	{
		if(change == ChangeKind.BoundsResized || change == ChangeKind.BoundsOriginMoved)
			if(HasFinitePen())
				graphicsPathInvalid = true;
		base.NotifyChange(change);
	}
	internal override void OnAngleChanged()
	{
		if(HasFinitePen())
			graphicsPathInvalid = true;
		base.OnAngleChanged();
	}
	internal override void OnDrawActionChanged()
	{
		if(HasFinitePen())
			graphicsPathInvalid = true;
		base.OnDrawActionChanged();
	}

	protected override Element CloneCore()
	{
		return new Arc(this);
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

		if(Closed){
			// Only the element's own bounds can use the cached path; any other rectangle is built
			// fresh.
			if(bounds == Bounds)
				path.AddPath(GetBoundsPath(), false);
			else
				DrawArc(path, bounds);
		}
		else
			AddArcPath(path, StartAngle, SweepAngle, bounds);
		return true;
	}

	void DrawArc(GraphicsPath path, FRectangle bounds){AddArcPath(path, StartAngle, SweepAngle, bounds);path.CloseFigure();}

	internal static void AddArcPath(GraphicsPath path, float startAngle, float sweepAngle, FRectangle bounds){
		// A 90 degree sweep starting at 90 or 270 is swapped for Rectangle.QuarterSweep before GDI+ draws
		// the arc.
		if(sweepAngle == 90f)
			if(startAngle == 270f || startAngle == 90f)
				sweepAngle = Belvefen.Drawing.Rectangle.QuarterSweep;

		path.AddArc((System.Drawing.RectangleF)bounds, startAngle, sweepAngle);
	}

	internal override ShapeGeometry CreateGeometry()
	{
		return new ArcShape(Bounds, StartAngle, SweepAngle);
	}

	internal override FRectangle ComputeArcBounds(Vector p0, Vector p1, float lineWidth, bool miteredLines, float reductionX0, float reductionY0, float reductionXY)
	{
		// When closed, both end points are inflated by reductionX0, in place of the separate Y0
		// and XY amounts.
		if(Closed){
			reductionY0 = reductionX0;
			reductionXY = reductionX0;
		}
		
		return FRectangle.Union(p0.InflatePoint(reductionY0), p1.InflatePoint(reductionXY));
	}

	/// <include file="Ellipse.doc" path="Doc/node()" />
	protected internal override void DrawFill(DrawContext context){
		FRectangle  drawRect;
		// Nothing is filled when the snapped bounds have zero width or height.
		if(this.IsBoundsEmpty(context, out drawRect))
			return;

		context.Graphics.FillPath(context.Brush, GetGraphicsPath(drawRect));
	}
	
	internal override void DrawArcEdge(DrawContext context, FRectangle drawRect){
		var graphics = context.Graphics;
		var pen = context.Pen;
		if(Closed)
			graphics.DrawPath(pen, GetGraphicsPath(drawRect));
		else
			graphics.DrawArc(pen, (System.Drawing.RectangleF)drawRect, StartAngle, SweepAngle);
	}

	GraphicsPath GetGraphicsPath(FRectangle drawRect){
		// Other rectangles go through Shape.SharedGraphicsPath, which is reset on each call, so
		// the result must be used before the next call.
		if(drawRect == Bounds) return GetBoundsPath();
		Shape.SharedGraphicsPath.Reset();
		DrawArc(Shape.SharedGraphicsPath, drawRect);
		return Shape.SharedGraphicsPath;
	}
}}
