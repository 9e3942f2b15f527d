/*
 * Draws a shape's anchor points as small circles and finds which one, or which neighbouring
 * control handle, lies under a device point. A matrix maps point coordinates to device pixels.
 * Paint draws the points and records the area it covered in updateRectangle. GetBounds joins that
 * recorded area with the current one, so a redraw covers both the old and the new positions. The
 * selection index is checked again before each paint, bounds query and hit test, because the
 * collection can change between calls.
 */
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using System.Drawing.Drawing2D;
using Belvefen.Drawing;

/// <summary>
/// Renders and hit tests the anchor points of a multipoint shape or of a
/// point collection.
/// </summary>
internal sealed class AnchorPointEditor : ElementHitTestBase
{
	/// <summary>
	/// Maps collection coordinates to device pixels. After construction it changes only through
	/// Resize, which shifts its translation.
	/// </summary>
	private FMatrix transform;
	private readonly bool showLastAsSelected;
	private int selected;
	/// <summary>
	/// Area covered by the last Paint, or Empty before any paint. RenderPoint and
	/// RenderControlPoint grow it, and GetBounds includes it.
	/// </summary>
	private FRectangle updateRectangle;
	private readonly IAnchorPointCollection pointCollection; // Set by ctor #2.
	private Figure enclosingFigure;

	private const int POINT_SIZE = 6;
	private static readonly GraphicsPath path = new GraphicsPath();
	private static readonly SolidBrush selectedBrush =
		new SolidBrush(Color.FromArgb(123, 167, 255));
	private static readonly Brush rightBrush =
		new SolidBrush(ElementFrameAdornment.SelectedHaloColor);
	private static readonly Brush lastSelectedBrush =
		new SolidBrush(Color.FromArgb(198, 198, 227));
	private static readonly Brush lightBrush =
		new SolidBrush(ElementFrameAdornment.LastSelectedHaloColor);
	private static readonly Brush normalBrush = Brushes.White;
	private static readonly Pen controlLine = CreateControlLinePen();
	private static readonly SolidBrush controlBrush =
		new SolidBrush(Color.FromArgb(157, 255, 158));
	/// <summary>
	/// Scratch vertex buffer shared by every instance. RenderControlPoint and the vector HitTest
	/// overwrite it on each call, as they do the static path.
	/// </summary>
	private static readonly PointF[] controlQuad = new PointF[4];
	
	/// <summary>
	/// Creates a new instance of <c>AnchorPointEditor</c> for a
	/// <c>MultiPointShape</c> instance.
	/// </summary>
	/// <param name="shape">The <c>MultiPointShape</c> to edit.</param>
	/// <param name="showLastPointAsSelected">
	/// Set to <c>true</c> if the last selected point should be shown with a
	/// special "last selected" rendering instead of as being unselected.
	/// </param>
	/// <param name="pointIndex">
	/// The point in the shape that should initially be selected.
	/// </param>
	public AnchorPointEditor(MultiPointShape shape,
		bool showLastPointAsSelected, int pointIndex)
		: base(shape)
	{
		// The mapping is read once here. Later changes to the element's placement are not picked
		// up, apart from the offsets applied by Resize.
		this.transform = GetElement().GetElementToDeviceMatrix();
		this.showLastAsSelected = showLastPointAsSelected;
		this.updateRectangle = FRectangle.Empty;
		SetSelectedIndex(pointIndex);
	}

	/// <summary>
	/// Creates a new instance of <c>AnchorPointEditor</c> for a
	/// <c>PointCollection</c> instance.
	/// </summary>
	/// <param name="points">The point collection to edit.</param>
	/// <param name="transform">A matrix which specifies conversion to the
	/// collection's coordinate system.</param>
	public AnchorPointEditor(PointCollection points, FMatrix transform)
		: base(null)
	{
		// The base receives null here, so the PointCollection property falls back to this field.
		// selected starts at 0 and is corrected on first use.
		Check.ArgumentNotNull(points, "points");
		this.pointCollection = points;
		this.transform = transform;
		this.showLastAsSelected = false;
		this.updateRectangle = FRectangle.Empty;
	}

	private static Pen CreateControlLinePen()
	{
		Pen pen = new Pen(Color.FromArgb(144, 15, 221, 16), 3f);
		using (GraphicsPath capPath = new GraphicsPath())
		{
			const float widthScale = 1.25f;
			// With width 3 and scale 1.25 this gives 3.5 / 3.75 + 0.5 ≈ 1.43 for the diamond's
			// half diagonal.
			float size = 3.5f / (pen.Width * widthScale) + 0.5f;
			PointF[] diamond = new PointF[]
			{
				new PointF(0f, -size),
				new PointF(-size, 0f),
				new PointF(0f, size),
				new PointF(size, 0f)
			};
			capPath.AddPolygon(diamond);
			using (CustomLineCap cap = new CustomLineCap(null, capPath))
			{
				cap.WidthScale = widthScale;
				pen.CustomEndCap = cap;
			}
		}
		return pen;
	}
	
	#region Selection
	/// <summary>
	/// Gets the index in the point collection that is selected.
	/// </summary>
	public int GetSelectedIndex()
	{
		// Corrects the index again if the collection has shrunk since it was last set, for example
		// after a point was removed.
		if (selected < 0 || selected >= PointCollection.Count)
			UpdateSelection();
		return selected;
	}

	/// <summary>
	/// Sets the index in the point collection to select.
	/// </summary>
	public void SetSelectedIndex(int index)
	{
		selected = index;
		UpdateSelection();
	}

	private void UpdateSelection()
	{
		// The figure is looked up only after correction, so it always matches a valid index.
		selected = PointCollection.CorrectedSelection(selected);
		SegmentCollection segments = Segments;
		if (segments != null)
			enclosingFigure = segments.GetFigure(selected);
	}
	#endregion Selection
	
	#region Private instance methods
	private int GetLastIndex()
	{
		int last = GetSelectedIndex();
		if (Segments == null)
		{
			// Without segments the next point wraps around. With 5 points, selection 2 gives 3,
			// selection 4 gives 0, and a single point gives 0.
			if (last != PointCollection.Count - 1 && PointCollection.Count >= 2)
				return last + 1; // Directly after.
			return 0; // First.
		}
		
		// With segments, the next index comes from the enclosing figure, falling back to its first
		// index at the end of the figure.
		if (!enclosingFigure.HasSegmentAfter(last))
			return enclosingFigure.FirstIndex;
		return enclosingFigure.SegmentIndexAfter(last);
	}

	private IAnchorPointCollection PointCollection
	{
		get
		{
			// An element exists only when the shape constructor was used. Otherwise the stored
			// collection is returned.
			if (GetElement() != null)
				return ((MultiPointShape) GetElement()).AnchorPoints;
			return pointCollection;
		}
	}
	#endregion Private instance methods

	#region Rendering
	public override Rectangle GetBounds()
	{
		UpdateSelection();
		// Starting from the previously painted area means the old positions are invalidated as
		// well as the new ones.
		FRectangle combined = updateRectangle;
		for (int i = 0; i < PointCollection.Count; ++i)
			combined = AccumulateBoundingRectangle(combined, i);
		if (HasPrev)
			combined = FRectangle.Union(combined,
				GetControlBounds(PrevControlPoint));
		if (HasNext)
			combined = FRectangle.Union(combined,
				GetControlBounds(NextControlPoint));
		CoordMath.SynchronizeConversion(PixelOffsetMode.Default);
		return CoordMath.RectangleToClipBounds(combined);
	}
	
	private FRectangle AccumulateBoundingRectangle(FRectangle combined,
		int index)
	{
		FRectangle bounds = GetPointBounds(index);
		// Adds 4 px on each side so the 14 px halo of a selected point fits. A point at (10,20)
		// gives the box from (3,13) to (17,27).
		bounds.Inflate(4.0f, 4.0f);
		// Empty acts as the seed: the first box replaces it rather than being joined to it.
		return combined == FRectangle.Empty ? bounds :
			FRectangle.Union(combined, bounds);
	}

	private FRectangle GetPointBounds(int index)
	{
		Vector element = PointCollection[index];
		Vector center = transform.TransformPoint(element); 
		// The box is centred on the device position: a point mapped to (10,20) gives a 6×6 box
		// starting at (7,17).
		Vector halfSize = new Vector(POINT_SIZE / 2.0f, POINT_SIZE / 2.0f);
		return new FRectangle(center - halfSize,
			(FSize) new SizeF(POINT_SIZE, POINT_SIZE));
	}

	public override void Resize(int dx, int dy)
	{
		Vector translation = new Vector(dx, dy);
		// Moves the recorded area and the mapping by the same offset, so the next GetBounds still
		// covers what was drawn before.
		if (updateRectangle != FRectangle.Empty)
			updateRectangle.Location += translation;
		transform.Translation += translation;
	}

	public override void Paint(Graphics graphics)
	{
		UpdateSelection();
		// Cleared so that only what this paint draws is recorded. RenderPoint and
		// RenderControlPoint rebuild it.
		updateRectangle = FRectangle.Empty;
		SmoothingMode oldSmoothingMode = graphics.SmoothingMode;
		graphics.SmoothingMode = SmoothingMode.AntiAlias;
		// The smoothing mode is restored on this early exit too, so the caller's Graphics is left
		// unchanged.
		if (PointCollection.Count == 0)
		{
			graphics.SmoothingMode = oldSmoothingMode;
			return;
		}
		int lastIndex = GetLastIndex();
		for (int i = 0; i < PointCollection.Count; ++i)
			RenderPoint(graphics, i, lastIndex);
		Vector current = PointCollection[GetSelectedIndex()];
		if (HasPrev)
			RenderControlPoint(graphics, current, PrevControlPoint);
		if (HasNext)
			RenderControlPoint(graphics, current, NextControlPoint);
		graphics.SmoothingMode = oldSmoothingMode;
	}
	
	private bool HasPrev
	{
		get
		{
			// Both control-handle checks return false when Segments is null, and this is tested
			// before enclosingFigure is touched.
			return Segments != null
				&& enclosingFigure.HasControlPointBefore(GetSelectedIndex());
		}
	}
	
	private bool HasNext
	{
		get
		{
			return Segments != null
				&& enclosingFigure.HasControlPointAfter(GetSelectedIndex());
		}
	}
	
	private Vector PrevControlPoint
	{
		get
		{
			return enclosingFigure.GetControlPointBefore(GetSelectedIndex());
		}
	}
	
	private Vector NextControlPoint
	{
		get
		{
			return enclosingFigure.GetControlPointAfter(GetSelectedIndex());
		}
	}
	
	private SegmentCollection Segments
	{
		get { return null; }
	}
	
	private void RenderPoint(Graphics graphics, int index, int lastIndex)
	{
		FRectangle bounds = GetPointBounds(index);
		Brush brush;
		Pen pen;
		// The selected point gets a 14 px halo under a 6 px fill. The last point gets an 11.5 px
		// halo under a 5.5 px fill. Other points are drawn at 5 px with a gray outline.
		if (index == GetSelectedIndex())
		{
			brush = selectedBrush;
			pen = Pens.Black;
			FRectangle dropBounds = bounds;
			dropBounds.Inflate(4.0f, 4.0f);
			graphics.FillEllipse(rightBrush, (RectangleF) dropBounds);
		}
		else if (showLastAsSelected && index == lastIndex)
		{
			brush = lastSelectedBrush;
			pen = Pens.Black;
			bounds.Inflate(-0.25f, -0.25f);
			FRectangle lightBounds = bounds;
			lightBounds.Inflate(3.0f, 3.0f);
			graphics.FillEllipse(lightBrush, (RectangleF) lightBounds);
		}
		else
		{
			bounds.Inflate(-0.5f, -0.5f);
			brush = normalBrush;
			pen = Pens.Gray;
		}
		graphics.FillEllipse(brush, (RectangleF) bounds);			
		graphics.DrawEllipse(pen, (RectangleF) bounds);
		updateRectangle = AccumulateBoundingRectangle(updateRectangle, index);
	}

	private void RenderControlPoint(Graphics graphics, Vector point,
		Vector control)
	{
		Vector device = transform.TransformPoint(point);
		Vector cDevice = transform.TransformPoint(control);
		Vector norm = (cDevice - device).Normal;
		// Integer division gives 6 / 2 + 4 = 7. The handle line starts 7 px from the anchor, just
		// outside its halo, and runs to the control point.
		const float distance = POINT_SIZE / 2 + 4;
		const float thickness = 3.5f;
		Vector start = device + norm * distance; 
		graphics.DrawLine(controlLine, (PointF) start, (PointF) cDevice);
		Vector perp = norm.Perpendicular;
		// Builds a diamond with a half diagonal of 3.5 px, turned to follow the line from the
		// anchor to the control point.
		controlQuad[0] = (PointF) (cDevice + norm * thickness);
		controlQuad[1] = (PointF) (cDevice + perp * thickness);
		controlQuad[2] = (PointF) (cDevice - norm * thickness);
		controlQuad[3] = (PointF) (cDevice - perp * thickness);
		graphics.FillPolygon(controlBrush, controlQuad);
		graphics.DrawPolygon(Pens.Black, controlQuad);
		FRectangle cRect = GetControlBounds(control);
		updateRectangle = updateRectangle == FRectangle.Empty ? cRect :
			FRectangle.Union(updateRectangle, cRect);			
	}

	private FRectangle GetControlBounds(Vector point)
	{
		Vector p = transform.TransformPoint(point);
		// A fixed 19 px square around the handle. It is larger than the drawn diamond, so the line
		// cap and the outline stay inside the invalidated area.
		const float size = 19.0f;
		Vector halfSize = new Vector(size / 2.0f, size / 2.0f);
		return new FRectangle(p - halfSize, new FSize(size, size));
	}
	
	#endregion Rendering

	#region Hit testing
	public ElementKind HitTest(Point device, out int point)
	{
		UpdateSelection();
		point = -1;
		// Control handles are tested before anchors, so a handle lying over a point wins. Among
		// anchors, the lowest index that matches is returned.
		if (HasPrev && HitTest(device, PrevControlPoint))
		{
			point = GetSelectedIndex();
			return ElementKind.PreviousControlPoint;
		}
		if (HasNext && HitTest(device, NextControlPoint))
		{
			point = GetSelectedIndex();
			return ElementKind.NextControlPoint;
		}
		for (int i = 0; i < PointCollection.Count; ++i)
			if (HitTest(device, i))
			{
				point = i;
				return ElementKind.AnchorPoint;
			}
		// None means nothing under the cursor; point stays -1.
		return ElementKind.None;
	}
	
	private bool HitTest(Point device, int index)
	{
		Vector ractual = PointCollection[index];
		Vector rdevice = (Vector) device - transform.TransformPoint(ractual);
		// The value is compared with the distance itself, not its square. Clicks within 3 + 3.5 =
		// 6.5 px of the centre count as a hit.
		const float sqrMaxDist = POINT_SIZE / 2.0f + 3.5f;
		return rdevice.Length <= sqrMaxDist;
	}

	private bool HitTest(Point device, Vector index)
	{
		Vector selected = transform.TransformPoint(
			PointCollection[GetSelectedIndex()]);
		Vector point = transform.TransformPoint(index); 
		// The hit diamond's half diagonal of 7 px is twice the drawn 3.5 px, so a handle is easier
		// to grab than it looks.
		const float size = 7.0f;
		Vector norm = (point - selected).Normal;
		Vector perp = norm.Perpendicular;
		controlQuad[0] = (PointF) (point + norm * size);
		controlQuad[1] = (PointF) (point + perp * size);
		controlQuad[2] = (PointF) (point - norm * size);
		controlQuad[3] = (PointF) (point - perp * size);
		path.Reset();
		path.AddPolygon(controlQuad);
		return path.IsVisible(device);
	}
	#endregion Hit testing
}
