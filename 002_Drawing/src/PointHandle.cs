using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using System.Drawing.Drawing2D;
using Belvefen.Drawing;

/// <summary cref="">
/// A handle that marks a point, drawn as a diamond on a translucent disc.
/// </summary>
internal sealed class PointHandle : ElementHitTestBase
{
    private Vector _center;

    #region Construction

    /// <summary cref="">
    /// Initializes a new <see cref="PointHandle"/>.
    /// </summary>
    public PointHandle() : base(null)
    {
    }

    #endregion


    /// <summary>
    /// Static brushes and the point array are shared by all handles; Paint fills the array on each
    /// call, so painting must stay on one thread.
    /// </summary>
    private static readonly SolidBrush _color1 = new SolidBrush(Color.FromArgb(160, 255, 160));
    /// <summary>
    /// The disc uses the same green at alpha 128, making it half transparent over the drawing.
    /// </summary>
    private static readonly Brush _color2 = new SolidBrush(Color.FromArgb(128, _color1.Color));
    private static readonly PointF[] _array = new PointF[4];


    #region Properties

    /// <summary cref="">
    /// Gets the center of the handle.
    /// </summary>
    /// <returns>The <see cref="Vector"/> that locates the center of the handle.</returns>
    public new Vector GetElement()
    {
        return _center;
    }

    /// <summary cref="">
    /// Sets the center of the handle.
    /// </summary>
    /// <param name="value">The <see cref="Vector"/> that locates the center of the handle.</param>
    public void SetPosition(Vector value)
    {
        _center = value;
    }

    #endregion


    #region Methods

    // Returns the bounds of the handle including a border.
    public override Rectangle GetBounds()
    {
        var tBounds = this.BoundingRectangle;
        // The 7x7 box inflated by 3.5 on each side gives a 14x14 area around the center, covering
        // the disc and the antialiased edge.
        tBounds.Inflate(3.5f, 3.5f);
        return CoordMath.RectangleToClipBounds(tBounds);
    }

    private FRectangle BoundingRectangle
    {
        get
        {
            var tSize = new Vector(3.5f, 3.5f);
            return new FRectangle(_center - tSize, (FSize) new SizeF(7.0f, 7.0f));
        }
    }

    // Moves the handle by the specified amount.
    public override void Resize(int dx, int dy)
    {
        // Dragging moves the handle's center; its size never changes.
        _center += new Vector(dx, dy);
    }

    // Draws the handle.
    public override void Paint(Graphics g)
    {
        // The caller's smoothing mode is saved and restored so forcing antialiasing here does not
        // leak into later drawing.
        var sm = g.SmoothingMode;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        // Draw transparent disc
        const float _radius = 3.0f;
        // The four points lie 3 units right, down, left and up from the center, forming the
        // diamond.
        var _vector1 = new Vector(_radius, 0.0f);
        var _vector2 = new Vector(0.0f, _radius);
        _array[0] = (PointF) (_center + _vector1);
        _array[1] = (PointF) (_center + _vector2);
        _array[2] = (PointF) (_center - _vector1);
        _array[3] = (PointF) (_center - _vector2);

        var tRectangle = this.BoundingRectangle;
        // The 7x7 box grown by 3 on each side gives a 13x13 disc behind the diamond.
        tRectangle.Inflate(_radius, _radius);
        g.FillEllipse(_color2, (RectangleF) tRectangle);
        g.FillPolygon(_color1, _array);
        g.DrawPolygon(Pens.Black, _array);
        g.SmoothingMode = sm;
    }

    // Returns MovePoint if (coord) is within 7.5 units of the center of the handle, None otherwise.
    public override ElementKind HitTest(Point coord)
    {
        // The hit radius of 7.5 is wider than the drawn disc, so the handle is easier to grab.
        return ((Vector) coord - _center).Length <= 7.5f ? ElementKind.MovePoint : ElementKind.None;
    }

    #endregion
}
