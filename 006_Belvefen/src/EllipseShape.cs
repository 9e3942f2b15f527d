/*
 * Ellipse geometry that fills its bounding rectangle, with a factory that enlarges a rectangle
 * into the ellipse passing through its corners.
 */
using System;
using System.Drawing.Drawing2D;
using Belvefen.Drawing;

// Represents an elliptical boundary.
internal sealed class EllipseShape: ShapeGeometry
{
	static readonly Scaling s_CircumscribedScaling = new Scaling(Math.Sqrt(2d), Math.Sqrt(2d));

	public EllipseShape(FRectangle bounds)
		: base(bounds)
	{
	}

	// Creates an ellipse that passes through the corners of the given rectangle.
	public static EllipseShape CreateCircumscribed(FRectangle bounds)
	{
		// Scaling each side by √2 keeps the centre and puts the corners on the ellipse: a 10×4 box
		// becomes about 14.14×5.66, so it is inflated by 2.07 and 0.83 on each side.
		FSize size = s_CircumscribedScaling * bounds.Size;
		bounds.Inflate((size.Width - bounds.Width) / 2f, (size.Height - bounds.Height) / 2f);
		return new EllipseShape(bounds);
	}

	public override byte Kind
	{
		get{return 2;}
	}

	public override void AppendTo(GraphicsPath path)
	{
		if (Bounds.Width == 0 || Bounds.Height == 0)
			return;

		path.AddEllipse(Bounds);
	}

	public override bool MatchesShape(ShapeGeometry g)
	{
		return g is EllipseShape && base.MatchesShape(g);
	}
}
