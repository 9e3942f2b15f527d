using System;using System.Drawing.Drawing2D;using System.ComponentModel;using Belvefen.Drawing.Styles;
 namespace Belvefen.Drawing{
/// <summary>
/// An ellipse that fills its Bounds, drawing an edge, a filled area and text.
/// </summary>
public sealed class Ellipse : BoundedShape
{
	/// <summary>Returns an Ellipse whose Origin is (20, 20) and Size is (100, 100).</summary>
	public Ellipse(){}

	Ellipse(Ellipse original) : base(original){}

	protected override Element CloneCore()
	{
		return new Ellipse(this);
	}

	protected override bool AddToGraphicsPath(DrawContext context, GraphicsPath path, FRectangle bounds){
		Check.ArgumentNotNull(path, "path");
		if(context != null)
			context.SnapRectangle(ref bounds);

		// A snapped rectangle with zero width or height adds nothing and reports false to the
		// caller.
		if(bounds.Width == 0 || bounds.Height == 0)
			return false;

		path.AddEllipse((System.Drawing.RectangleF)bounds);
		return true;
	}

	protected internal override void DrawFill(DrawContext context){
		FRectangle drawRect;
		// Nothing is filled when the snapped bounds have zero width or height.
		if(this.IsBoundsEmpty(context, out drawRect))
			return;

		context.Graphics.FillEllipse(context.Brush, (System.Drawing.RectangleF)drawRect);
	}

	protected override void DrawEdge(DrawContext context){
		FRectangle drawRect;
		if(this.IsBoundsEmpty(context, out drawRect))
			return;

		context.Graphics.DrawEllipse(context.Pen, (System.Drawing.RectangleF)drawRect);
	}

	internal override ShapeGeometry CreateGeometry()
	{
		return new EllipseShape(Bounds);
	}
}}
