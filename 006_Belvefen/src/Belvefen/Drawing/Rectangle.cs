using System;using System.Drawing.Drawing2D;using System.ComponentModel;using Belvefen.Drawing.Styles;
 namespace Belvefen.Drawing{
/// <summary>
/// A rectangle, optionally with rounded corners, that draws an edge, a filled area and text.
/// </summary>
[Designer("Belvefen.Drawing.Design.RectangleDesigner, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c")]
public sealed class Rectangle : BoundedShape
{
	/// <summary>
	/// Sweep used in place of exactly 90 degrees for arcs that start at 90 or 270 degrees.
	/// </summary>
	internal const float QuarterSweep = 90.0001f;

	/// <summary>The radius given to both corner axes when Rounded is switched on.</summary>
	const float DefaultCornerRadius = 10f;

	/// <summary>Corner radii; the corners are rounded only when both are greater than 0.</summary>
	Radii radii;

	/// <summary>Returns a Rectangle whose Origin is (20, 20) and Size is (100, 100), with square corners.</summary>
	public Rectangle(){}

	Rectangle(Rectangle original) : base(original){radii = original.radii;}

	protected override Element CloneCore()
	{
		return new Rectangle(this);
	}

	/// <summary>True if the corners are rounded, that is, both corner radii are greater than 0.</summary>
	[Category("Geometry"), DefaultValue(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
	 Description("If true, the corners of the Rectangle are rounded.")]
	public bool Rounded{
		get{return radii.X > 0 && radii.Y > 0;}
		set{
			if(value == Rounded)
				return;
			// Switching on gives both axes the default radius; switching off squares the corners.
			if(value)
				CornerRadii = new Radii(DefaultCornerRadius, DefaultCornerRadius);
			else
				CornerRadii = new Radii(0, 0);
		}
	}

	/// <summary>Gets or sets one radius for both axes of every corner; reads the horizontal radius.</summary>
	[Category("Geometry"), Description("The radius of the rounded corners. 0 gives square corners.")]
	public float CornerRadius{
		get{return radii.X;}
		set{CornerRadii = new Radii(value, value);}
	}

	internal bool ShouldSerializeCornerRadius(){return Rounded && radii.X == radii.Y;}

	private void ResetCornerRadius(){CornerRadii = new Radii(0, 0);}

	/// <summary>Gets or sets the horizontal radius of the rounded corners.</summary>
	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public float CornerRadiusX{
		get{return radii.X;}
		set{CornerRadii = new Radii(value, radii.Y);}
	}

	/// <summary>Gets or sets the vertical radius of the rounded corners.</summary>
	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public float CornerRadiusY{
		get{return radii.Y;}
		set{CornerRadii = new Radii(radii.X, value);}
	}

	/// <summary>Gets or sets the horizontal and vertical radii of the rounded corners.</summary>
	[Category("Geometry"), Description("The horizontal and vertical radii of the rounded corners.")]
	public Radii CornerRadii{
		get{return radii;}
		set{
			Check.Argument(value.X >= 0 && value.Y >= 0, "value", "Corner radii may not be less than 0.");
			if(value.X == radii.X && value.Y == radii.Y)
				return;
			radii = value;
			base.NotifyChange(ChangeKind.Geometry);
		}
	}

	/// <summary>Written only for unequal radii; equal radii are written as CornerRadius.</summary>
	internal bool ShouldSerializeCornerRadii(){return Rounded && radii.X != radii.Y;}

	private void ResetCornerRadii(){CornerRadii = new Radii(0, 0);}

	protected internal override void ConvertPage(System.Drawing.GraphicsUnit unit, float scale, Scaling conversion){
		base.ConvertPage(unit, scale, conversion);
		// The radii follow the bounds, so the corners keep their proportion.
		CornerRadii = radii * conversion;
	}

	protected override bool AddToGraphicsPath(DrawContext context, GraphicsPath path, FRectangle bounds){
		Check.ArgumentNotNull(path, "path");
		if(context != null)
			context.SnapRectangle(ref bounds);

		// A snapped rectangle with zero width or height adds nothing.
		if(bounds.Width == 0 || bounds.Height == 0)
			return false;

		if(Rounded)
			AddRoundedRectanglePath(path, bounds, radii);
		else
			path.AddRectangle((System.Drawing.RectangleF)bounds);
		return true;
	}

	/// <summary>
	/// Adds a closed figure with elliptical corners to the path. Each radius is limited to half
	/// the width or height, so a radius of 30 on a 40 wide rectangle gives half circles.
	/// </summary>
	internal static void AddRoundedRectanglePath(GraphicsPath path, FRectangle bounds, Radii radii){
		float rx = Math.Min(radii.X, bounds.Width/2),
			ry = Math.Min(radii.Y, bounds.Height/2);
		float dx = rx*2, dy = ry*2;
		float right = bounds.X + bounds.Width, bottom = bounds.Y + bounds.Height;

		path.StartFigure();
		// Clockwise from the upper left corner; the lines between the arcs are added by GDI+.
		Arc.AddArcPath(path, 180f, 90f, new FRectangle(bounds.X, bounds.Y, dx, dy));
		Arc.AddArcPath(path, 270f, 90f, new FRectangle(right - dx, bounds.Y, dx, dy));
		Arc.AddArcPath(path, 0f, 90f, new FRectangle(right - dx, bottom - dy, dx, dy));
		Arc.AddArcPath(path, 90f, 90f, new FRectangle(bounds.X, bottom - dy, dx, dy));
		path.CloseFigure();
	}

	protected internal override void DrawFill(DrawContext context){
		FRectangle drawRect;
		// Nothing is filled when the snapped bounds have zero width or height.
		if(this.IsBoundsEmpty(context, out drawRect))
			return;

		if(Rounded)
			context.Graphics.FillPath(context.Brush, GetRoundedPath(drawRect));
		else
			context.Graphics.FillRectangle(context.Brush, (System.Drawing.RectangleF)drawRect);
	}

	protected override void DrawEdge(DrawContext context){
		FRectangle drawRect;
		if(this.IsBoundsEmpty(context, out drawRect))
			return;

		if(Rounded)
			context.Graphics.DrawPath(context.Pen, GetRoundedPath(drawRect));
		else
			context.Graphics.DrawRectangle(context.Pen, drawRect.X, drawRect.Y, drawRect.Width, drawRect.Height);
	}

	/// <summary>
	/// Builds the outline in Shape.SharedGraphicsPath, which is reset on each call, so the result
	/// must be used before the next call.
	/// </summary>
	GraphicsPath GetRoundedPath(FRectangle drawRect){
		Shape.SharedGraphicsPath.Reset();
		AddRoundedRectanglePath(Shape.SharedGraphicsPath, drawRect, radii);
		return Shape.SharedGraphicsPath;
	}

	internal override ShapeGeometry CreateGeometry()
	{
		return new RoundedRectangleShape(Bounds, radii);
	}
}}
