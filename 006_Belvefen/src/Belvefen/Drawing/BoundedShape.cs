/*
 * Stores a shape's bounding rectangle and reports each change as either a move or a resize.
 * Location, Size and Bounds all write the same field and notify only when the value actually
 * differs; Arc relies on these notifications to invalidate its cached path. The class also
 * supplies a default stroke inflation of half the line width and the snapped empty-bounds test
 * used before drawing.
 */
using System;using System.Drawing;using System.Diagnostics;using System.Drawing.Drawing2D;using Belvefen.Drawing.Styles;
 namespace Belvefen.Drawing{
public abstract class BoundedShape : Shape
{
	static readonly FRectangle DefaultBoundsValue = new FRectangle(20, 20, 100, 100);

	FRectangle bounds;

	protected BoundedShape():this(DefaultBounds){}
	protected BoundedShape(FRectangle bounds){this.bounds = bounds;}
	protected BoundedShape(FRectangle bounds, Stroke stroke) : base(stroke){this.bounds = bounds;}
	protected BoundedShape(FRectangle bounds, Fill fill) : base(fill){this.bounds = bounds;}
	protected BoundedShape(FRectangle bounds, Stroke stroke, Fill fill) : base(stroke, fill){this.bounds = bounds;}

	/// <include file="_BaseItem.doc" path="copy/node()" />
	protected BoundedShape(BoundedShape original) : base(original)
	{
		this.bounds = original.bounds;
	}

	/// <summary>Gets the bounds of newly constructed FilledEllipse and Rectangle objects.</summary>
	public static FRectangle DefaultBounds{
		get{return DefaultBoundsValue;}
	}

	/// <summary>Gets or sets the upper, left corner of the bounds of this shape.</summary>
	public sealed override Vector Location{
		get{return this.bounds.Location;}
		set{
			if(this.bounds.Location == value)
				return;

			this.bounds.Location = value;
			NotifyChange(ChangeKind.BoundsOriginMoved);
		}
	}
	/// <summary>Sets or gets the size of this shape.</summary>
	public sealed override FSize Size{
		get{return this.bounds.Size;}
		set{
			if(this.bounds.Size == value)
				return;

			// Negative sizes throw here; the Location setter has no such check.
			Check.Argument(value.Height >= 0 && value.Width >= 0, "value", "Neither Height nor Width may be less than 0.");
			this.bounds.Size = value;
			NotifyChange(ChangeKind.BoundsResized);
		}
	}

	/// <summary>Gets or sets the bounds of this instance.</summary>
	public sealed override FRectangle Bounds{
		get{return this.bounds;}
		set{
			if(this.bounds == value)
				return;

			Check.Argument(value.Height >= 0 && value.Width >= 0, "value", "Neither Height nor Width may be less than 0.");
			// A new rectangle with the same size counts as a move, anything else as a resize. The
			// equality check above has already returned when nothing changed.
			var locationMotion = this.bounds.Size == value.Size;
			this.bounds = value;
			NotifyChange(locationMotion ? ChangeKind.BoundsOriginMoved : ChangeKind.BoundsResized);
		}
	}
	protected internal override void ConvertPage(GraphicsUnit unit, float scale, Scaling conversion){
		base.ConvertPage(unit, scale, conversion);
		// Assigning through the Bounds property rather than the field raises the usual change
		// notification after scaling.
		Bounds = Bounds * conversion;
	}


	internal override FRectangle InflateBoundsForStroke(FRectangle originalBounds, float lineWidth, bool miteredLines, float reductionX0, float reductionY0, float reductionXY){
		float r = lineWidth/2;
		originalBounds.Inflate(r, r);
		return originalBounds;
	}

	/// <summary>
	/// Callers draw with drawRect, the bounds after the context snaps them, and skip drawing when
	/// its width or height snaps to zero.
	/// </summary>
	internal bool IsBoundsEmpty(DrawContext context, out FRectangle drawRect){
		drawRect = Bounds;
		context.SnapRectangle(ref drawRect);
        return drawRect.Width == 0 || drawRect.Height == 0;
	}
}}
