/*
 * Draws and hit-tests a widget for rotating and shearing. From a center point it draws a rotation
 * arrow and a shear line, each one knob distance long, plus a small circle at the center itself.
 * The center, angles and knob distance come either from explicit bounds through PositionAt, or
 * from an element's transform to the root picture through BindToElement. Each bounds, paint or
 * hit-test call converts them to device coordinates with the root picture's PointChildToDevice.
 * All pens and the hit-test path are static and shared by every instance.
 */
using System;
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using System.Drawing.Drawing2D;
using Belvefen.Drawing;

internal sealed class TransformHandleAdorner: ElementHitTestBase {
  /// <summary>
  /// The shear pens are built on first construction rather than in a field initializer and then
  /// kept for all instances.
  /// </summary>
  private static Pen sa_pen1, sa_pen2;
  private readonly DesignerView view;
  private Vector center;
  private float knobDistance;
  private float rotationAngle;
  private float shearAngle;

  public TransformHandleAdorner(DesignerView view): base(null) {
    this.view = view;
    if(sa_pen1 == null) {
      make_sa_pens(out sa_pen1, out sa_pen2);
    }
  }

  private static readonly Pen raPen1 = make_ra_pen();
  private static readonly Pen raPen2 = make_ra_pen2();
  /// <summary>
  /// A single path shared by HitTest, reset before each use.
  /// </summary>
  private static readonly GraphicsPath pr_path = new GraphicsPath();
  private static readonly int KnobSize = 6;

  private static Pen make_ra_pen()
  {
    // Semi-transparent green rotation line with a filled arrow end.
    return new Pen(Color.FromArgb(128, 40, 230, 64), 3f) {
      CustomEndCap = new AdjustableArrowCap(4f, 4f, true)
    };
  }

  private static Pen make_ra_pen2()
  {
    // Never drawn; HitTest uses its width as the tolerance around the rotation line and to widen
    // the circle's outline.
    return new Pen(Color.White, 5f) {
      CustomEndCap = new AdjustableArrowCap(4f, 4f, true)
    };
  }

  private static void make_sa_pens(out Pen pen1, out Pen pen2) {
    pen1 = new Pen(Color.FromArgb(128, 160, 149, 242), 3f);  // light purple
    pen1.Width = 3f;
    pen2 = new Pen(Color.White, 5f);
    // The diamond-shaped cap is 2 units long and 1 wide before its 1.5 width scale, and both shear
    // pens use it.
    using(GraphicsPath path = new GraphicsPath()) {
      var points = new PointF[4] {
        new PointF(0f, 0f), new PointF(-0.5f, 1f), new PointF(0f, 2f), new PointF(0.5f, 1f)
        };
      path.AddPolygon(points);
      using(CustomLineCap cap = new CustomLineCap(null, path)) {
        cap.WidthScale = 1.5f;
        pen1.CustomEndCap = cap;
        pen2.CustomEndCap = cap;
      }
    }
  }

  /// <summary>
  /// Hides the base SetElement with a static test that sets nothing. It returns true when the
  /// extent is at most 20 by 20, measured with pixel bounds for visible point text and device
  /// bounds otherwise; a 20×21 extent returns false.
  /// </summary>
  public static new bool SetElement(Element elem)
  {
    FRectangle extentOnPage = elem.Visible && elem is PointText ?
      (FRectangle)elem.PixelBounds : elem.DeviceBounds;
    return extentOnPage.Width <= 20f && extentOnPage.Height <= 20f;
  }

  public void PositionAroundBounds(FRectangle deviceBounds, float rotationAngle, float referenceAngle) {
    // Centers on the bounds' midpoint: bounds at (10,20) sized 40×30 give a center of (30,35).
    PositionAt(deviceBounds, deviceBounds.Location + new Vector((SizeF)deviceBounds.Size)/2f, rotationAngle, referenceAngle);
  }

  public void PositionAt(FRectangle deviceBounds, Vector center, float rotationAngle, float referenceAngle) {
    SetAnchor(center, rotationAngle, referenceAngle);
    // The knob distance is half the bounds' diagonal plus 30, so a 40×30 box gives 25 + 30 = 55.
    knobDistance = (float)new Vector((SizeF)deviceBounds.Size).Length/2f + 30f;
  }

  public void SetAnchor(Vector point, float rotationAngle, float referenceAngle) {
    // Clears any bound element, so the widget is placed by the given point alone.
    base.SetElement(null);
    center = point;
    SetRotationAngle(rotationAngle);
    SetReferenceAngle(referenceAngle);
  }

  public void BindToElement(Element element) {
    base.SetElement(element);
    Vector knobVectorPage;
    // Both angles and the center come from the element's transform to the root picture, with the
    // element's transformation reference point as the center.
    FMatrix elementToPage = element.GetElementToAncestorMatrix((Composite)view.GetRootPicture());
    SetRotationAngle((float) elementToPage.RotationAngle);
    SetReferenceAngle((float) elementToPage.ShearAngle);
    center = elementToPage.TransformPoint(element.TransformationReferencePoint);
    PointText pt = element as PointText;
    FRectangle extentInPage;
    if(pt != null) {
      extentInPage = pt.GetDisplayedBounds();
    }
    else {
      extentInPage = element.Bounds;
    }
    // The knob distance averages the transformed width and height of the extent, so 40 and 20 give
    // 30. A 30-unit device gap, mapped back through the inverse device matrix, is then added, so
    // the knobs stay 30 device units beyond that regardless of the device scale.
    knobVectorPage = elementToPage.TransformVector(new Vector(extentInPage.Width, 0f));
    double lengthW = knobVectorPage.Length;
    knobVectorPage = elementToPage.TransformVector(new Vector(0f, extentInPage.Height));
    double lengthH = knobVectorPage.Length;
    knobDistance = (float)(lengthW + lengthH)/2f;
    FMatrix deviceToPage = ((Element)view.GetRootPicture()).GetElementToDeviceMatrix().Inverse;
    knobVectorPage = deviceToPage.TransformVector(new Vector(30f, 0f));
    knobDistance += (float)knobVectorPage.Length;
  }

  public override Rectangle GetBounds()
  {
    // The bounds cover the center and both knob ends, padded by 14 on every side and by one extra
    // unit of height, and are then converted to clip bounds.
    Vector point1 = RotationReferenceDevice;
    Vector point2 = RotationKnobDevice;
    float left = point2.X < point1.X ? point2.X : point1.X;
    float top = point2.Y < point1.Y ? point2.Y : point1.Y;
    float right = point2.X > point1.X ? point2.X : point1.X;
    float bottom = point2.Y > point1.Y ? point2.Y : point1.Y;
    point2 = ReferenceKnobDevice;
    left = point2.X < left ? point2.X : left;
    top = point2.Y < top ? point2.Y : top;
    right = point2.X > right ? point2.X : right;
    bottom = point2.Y > bottom ? point2.Y : bottom;
    float margin = 14f;
    var frect = new FRectangle(left - margin, top - margin, right - left + 2f*margin, bottom - top + 2f*margin + 1f);
    CoordMath.SynchronizeConversion(PixelOffsetMode.Default);
    return CoordMath.RectangleToClipBounds(frect);
  }

  /// <summary>
  /// Resize offsets are ignored; the widget moves only through its positioning methods.
  /// </summary>
  public override void Resize(int x, int y) {}

  public override void Paint(Graphics g)
  {
    // The previous smoothing mode is restored at the end, so the caller's Graphics state is left
    // as it was.
    SmoothingMode previous = g.SmoothingMode;
    g.SmoothingMode = SmoothingMode.AntiAlias;
    Vector point1 = RotationReferenceDevice;
    g.DrawLine(sa_pen1, point1, ReferenceKnobDevice);
    g.DrawLine(raPen1, point1, RotationKnobDevice);
    // Despite its name, this small circle sits on the center point.
    FRectangle rectangle = ReferenceKnobPosition;
    g.FillEllipse(Brushes.White, rectangle);
    g.DrawEllipse(Pens.Black, rectangle);
    g.SmoothingMode = previous;
  }

  public override ElementKind HitTest(Point point)
  {
    Vector point1 = RotationReferenceDevice;
    // The tests run in order, so the rotation line takes priority over the shear line where the
    // two overlap. A line is hit within its outline pen's width (Mono's GraphicsPath.Widen does
    // nothing, so the lines are not widened into paths).
    if(IsNearLine(point, point1, RotationKnobDevice, raPen2.Width)) return ElementKind.Rotate;
    if(IsNearLine(point, point1, ReferenceKnobDevice, sa_pen2.Width)) return ElementKind.Shear;
    // The circle test adds the widened outline and then the filled ellipse, so any point inside
    // the circle counts as Rotate even when widening has no effect.
    pr_path.Reset();
    FRectangle rect = ReferenceKnobPosition;
    pr_path.AddEllipse(rect);
    pr_path.Widen(raPen2);
    pr_path.AddEllipse(rect);
    if(pr_path.IsVisible(point)) return ElementKind.Rotate;
    return ElementKind.None;
  }

  /// <summary>
  /// Compares squared distances from the point to the nearest point on the segment. A zero-length
  /// line becomes a point test. For example, start (0,0), end (10,0), point (5,3) and distance 3
  /// give t = 0.5 and dx, dy = 0, 3; 9 &lt;= 9, so the point is a hit.
  /// </summary>
  private static bool IsNearLine(Point point, Vector start, Vector end, float distance)
  {
    Vector line = end - start;
    Vector p = new Vector(point.X, point.Y);
    double lengthSquared = line.X * line.X + line.Y * line.Y;
    // The point's projection onto the line, clamped to its ends.
    double t = lengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - start.X) * line.X + (p.Y - start.Y) * line.Y) / lengthSquared));
    double dx = p.X - (start.X + t * line.X), dy = p.Y - (start.Y + t * line.Y);
    return dx * dx + dy * dy <= distance * distance;
  }

  public Vector GetAnchor()
  {
    return center;
  }

  private Vector RotationReferenceDevice => TransformPointToDevice(center);

  public float GetRotation()
  {
    return rotationAngle;
  }

  private void SetRotationAngle(float angle)
  {
    rotationAngle = angle;
  }

  public float GetShear()
  {
    return shearAngle;
  }

  private void SetReferenceAngle(float angle)
  {
    shearAngle = angle;
  }

  private Vector RotationKnobDevice =>
    TransformPointToDevice(center + new Vector(knobDistance, 0f).Rotate(GetRotation()));

  /// <summary>
  /// The shear line is drawn opposite its angle, so a shear of 0 points in the negative X
  /// direction.
  /// </summary>
  private Vector ReferenceKnobDevice =>
    TransformPointToDevice(center + new Vector(knobDistance, 0f).Rotate(GetShear() + 180f));

  private FRectangle ReferenceKnobPosition
  {
    get {
      Vector centerDevice = this.RotationReferenceDevice;
      // KnobSize / 2 is integer division, giving 3 for size 6, so the 6×6 circle is centered on
      // the center point.
      return new FRectangle(centerDevice.X - KnobSize / 2, centerDevice.Y - KnobSize / 2, (float) KnobSize, (float) KnobSize);
    }
  }

  private Vector TransformPointToDevice(Vector point)
  {
    return ((Composite)view.GetRootPicture()).PointChildToDevice(point);
  }
}
