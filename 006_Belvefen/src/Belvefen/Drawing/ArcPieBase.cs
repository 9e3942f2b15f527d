/*
 * Holds the start and sweep angles shared by arc and pie elements, and turns them into stroke
 * bounds and edge drawing. Subclasses supply ComputeArcBounds for the two end points and
 * DrawArcEdge for the stroke itself. This class adds each ellipse extreme the arc passes through.
 * The angle setters report through OnAngleChanged, which Arc overrides to invalidate its cached
 * path before the geometry change is raised. DrawEdge wraps DrawArcEdge in a temporary line-join
 * change for very elongated ellipses.
 */
using System;using System.Drawing.Drawing2D;using System.ComponentModel;using Belvefen.Drawing.Styles;using Matrix=System.Drawing.Drawing2D.Matrix;
 namespace Belvefen.Drawing{
/// <include file="../Common/Element/ArcPieBase.doc" path="ArcPieBase/Summary1/node()" />
/// <include file="FilledEllipseBase.doc" path="Summary2/node()" />
public abstract class ArcPieBase : BoundedShape
{
	/// <summary>The default starting angle for an ellipse or pie, in degrees.</summary>
	public const float DefaultStartAngle = 180f;

	/// <summary>The default sweep angle for an ellipse or pie, in degrees.</summary>
	public const float DefaultSweepAngle = 90f;
	float startAngle, sweepAngle;

	internal abstract FRectangle ComputeArcBounds(Vector p0, Vector p1, float lineWidth, bool miteredLines, float reductionX0, float reductionY0, float reductionXY);

	internal abstract void DrawArcEdge(DrawContext context, FRectangle drawRect);

	internal ArcPieBase(){startAngle = DefaultStartAngle; sweepAngle = DefaultSweepAngle;}
	internal ArcPieBase(FRectangle bounds, float startAngle, float sweepAngle) : base(bounds){this.startAngle = startAngle;this.sweepAngle = sweepAngle;}
	
	/// <include file="FilledEllipseBase.doc" path="copy/node()" />
	protected ArcPieBase(ArcPieBase original) : base(original)
	{
		Check.ArgumentNotNull(original, "original");
		startAngle = original.startAngle;
		sweepAngle = original.sweepAngle;
	}

	/// <summary>Clockwise angle, in degrees, from the x-axis to the beginning of the ellipse or pie's arc.</summary>
	/// <seealso cref="SweepAngle" />
	[Category("Geometry"), Description("Clockwise angle, in degrees, from the x-axis to the beginning of the arc.")]
	public float StartAngle{
		get{return this.startAngle;}
		set{
			// Equal values return early, so OnAngleChanged and the geometry notification run only
			// on a real change.
			if(value == this.startAngle) return;
			this.startAngle = value;
			OnAngleChanged();
		}
	}
	/// <summary>
	/// The ShouldSerialize and Reset pairs follow the System.ComponentModel naming pattern, so
	/// designers can skip or restore the default angle.
	/// </summary>
	internal bool ShouldSerializeStartAngle(){return !(startAngle == DefaultStartAngle);}
	
	private void ResetStartAngle(){StartAngle = DefaultStartAngle;}

	/// <summary>Clockwise angle, in degrees, from StartAngle to the end of the ellipse or pie's arc.</summary>
	[Category("Geometry"), Description("Clockwise angle, in degrees, from StartAngle to the end of the arc.")]
	public float SweepAngle{
		get{return this.sweepAngle;}
		set{
			if(value == this.sweepAngle) return;
			this.sweepAngle = value;
			OnAngleChanged();
		}
	}

	internal bool ShouldSerializeSweepAngle(){return !(sweepAngle == DefaultSweepAngle);}
	
	private void ResetSweepAngle(){SweepAngle = DefaultSweepAngle;}
	
	internal virtual void OnAngleChanged(){base.NotifyChange(ChangeKind.Geometry);}

	internal sealed override FRectangle InflateBoundsForStroke(FRectangle originalBounds, float lineWidth, bool miteredLines, float reductionX0, float reductionY0, float reductionXY){
		Vector startPoint = originalBounds.EllipsePoint(StartAngle),
			endPoint = originalBounds.EllipsePoint(StartAngle+SweepAngle);
		// The subclass bounds cover only the start and end points; the quadrant walk below adds
		// the axis extremes in between.
		FRectangle cbounds = ComputeArcBounds(startPoint, endPoint, lineWidth, miteredLines, reductionX0, reductionY0, reductionXY);

		var r = lineWidth * 0.6f;

		// A sweep beyond a full turn covers the whole ellipse, so the entire bounds, grown by r,
		// are merged in instead of walking quadrants.
		if(Math.Abs(SweepAngle) >  360){
			originalBounds.Inflate(r, r);
			cbounds = FRectangle.Union(cbounds, originalBounds);

			return cbounds;
		}

		// Quadrants are 90 degrees wide, taken from DefaultSweepAngle. For example, StartAngle 180
		// and SweepAngle 90 give quadrants 2 and 3, so the loop runs once with current 2, which
		// maps to the top-center point reached at 270 degrees.
		int startQuadrant = (int)Math.Floor(StartAngle/DefaultSweepAngle),
			endQuadrant = (int)Math.Floor((StartAngle+SweepAngle)/DefaultSweepAngle);
		int current;
		Vector toInflate = Vector.Empty;
		int direction = 1;
		if(SweepAngle < 0) direction = -1;

		for(current = startQuadrant; current != endQuadrant; current += direction){
			int mod = WrapQuadrant(current);
                // A backward sweep crosses the lower boundary of the current quadrant, hence the
                // shift. For example, current 0 becomes -1, which maps to the right-center point
                // at 0 degrees.
                if (direction < 0) mod -= 1;
			switch(mod){
			case 0: toInflate = new Vector(originalBounds.Center.X, originalBounds.Bottom); break;
			case -1:
			case 3: toInflate = new Vector(originalBounds.Right, originalBounds.Center.Y); break;
			case 1: toInflate = new Vector(originalBounds.Left, originalBounds.Center.Y); break;
            case 2: toInflate = new Vector(originalBounds.Center.X, originalBounds.Top); break;
			}
			cbounds = FRectangle.Union(cbounds, toInflate.InflatePoint(r));
		}

		return ExpandBounds(cbounds, lineWidth, miteredLines, reductionX0);
	}
	internal virtual FRectangle ExpandBounds(FRectangle bounds, float lineWidth, bool miteredLines, float reductionX0){return bounds;}

	/// <summary>
	/// Maps any quadrant index into 0 to 3; for example, -5 becomes 3.
	/// </summary>
	static int WrapQuadrant(int quadrant){
		while(quadrant < 0) quadrant += 4;
		return quadrant%4;
	}

	/// <include file="FilledEllipseBase.doc" path="copy/node()" />
	protected sealed override void DrawEdge(DrawContext context){
		FRectangle  drawRect;
		if(this.IsBoundsEmpty(context, out drawRect))
			return;

		bool disableJoin = false;
		// Round joins replace miter joins only for elongated ellipses drawn with a nonzero pen
		// width. The finally block restores the original join even if drawing throws.
		if(RefreshTransformCache()){
			var pen = context.Stroke;
			var lineJoin = pen.LineJoin;
			if(lineJoin == LineJoin.Miter || lineJoin == LineJoin.MiterClipped)
				if(pen.Width != 0){
					disableJoin = true;
					context.ApplyRoundLineJoin();
				}
		}

		try
		{
			DrawArcEdge(context, drawRect);
		}
		finally
		{
			if(disableJoin)
				context.RestoreLineJoin();
		}
	}

	/// <summary>Returns true if the width-to-height ratio of the ellipse exceeds 23:1 in either direction.</summary>
	internal bool RefreshTransformCache()
	{
		// This is float division, so a zero Height gives infinity, which counts as elongated, or
		// NaN when Width is also zero, which does not. For example, 230 by 10 gives exactly 23,
		// which is not above 23.
		float r = Width/Height;
		return r > 23 || r < 1/23f;
	}
}}
