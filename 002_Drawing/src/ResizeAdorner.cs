/*
 * Draws a selection frame around a pixel rectangle with up to eight 6x6 handle squares, and maps a
 * mouse point to the handle or frame band under it. The device-space rectangle decides which
 * handles exist: a zero width removes the left, right and corner handles, and a zero height
 * removes the top, bottom and corner handles. Paint and HitTest build their handles from the same
 * position helpers, so the handles that are drawn match the handles that are hit. Both methods
 * also stop at the inherited IsResizable check, which leaves only the frame.
 */
using System.Windows.Forms;
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using System;
using Belvefen.Drawing;

internal class ResizeAdorner : Adorner
{
    /// <summary>
    /// Device-space rectangle kept apart from the pixel bounds. Only whether its width and height
    /// are zero is read here, and GetDeviceRect returns it.
    /// </summary>
    private FRectangle deviceBounds;

    /// <summary>
    /// No element is attached here. The pixel bounds come from converting boundsRect with
    /// CoordMath.
    /// </summary>
    public ResizeAdorner(FRectangle boundsRect, FRectangle deviceBounds, AdornerKind currentAxisSystem) :
        base(null, CoordMath.RectangleDeviceToPixel(boundsRect))
    {
        this.deviceBounds = deviceBounds;
        this.flags = currentAxisSystem;
    }

    public ResizeAdorner(Element element, FRectangle deviceBounds) :
        base(element, CoordMath.RectangleDeviceToPixel(element.DeviceBounds))
    {
        this.deviceBounds = deviceBounds;
    }

    /// <summary>
    /// Takes pixel bounds that are already computed, so unlike the other constructors it does no
    /// device-to-pixel conversion.
    /// </summary>
    internal ResizeAdorner(Element element, FRectangle deviceBounds, AdornerKind currentAxisSystem, Rectangle boundsRect) :
        base(element, boundsRect)
    {
        this.deviceBounds = deviceBounds;
        this.flags = currentAxisSystem;
    }

    /// <summary>
    /// One static half-transparent pen, alpha 128 and 5 pixels wide, shared by every instance.
    /// </summary>
    private static readonly Pen boundsPen = new Pen(Color.FromArgb(128, Color.CornflowerBlue), 5.0f);

    private static void DrawControl(Graphics g, Rectangle rect)
    {
        g.FillRectangle(Brushes.White, rect);
        g.DrawRectangle(Pens.Black, rect);
    }

    /// <summary>
    /// Example: bounds (10,10,100,50) inflate to (7,7,106,56), and this returns (7,7,107,57).
    /// </summary>
    public override Rectangle GetBounds()
    {
        var r = GetBoundsRect();
        r.Width += 1;
        r.Height += 1;
        return r;
    }

    public FRectangle GetDeviceRect() => deviceBounds;

    /// <summary>
    /// Grows the bounds by 3 on each side, which is half a handle's size, so the rectangle reaches
    /// the outer edges of the handles.
    /// </summary>
    private Rectangle GetBoundsRect()
    {
        var r = bounds;
        r.Inflate(3, 3);
        return r;
    }

    private bool WidthControlEnabled => deviceBounds.Width != 0;
    private bool HeightControlEnabled => deviceBounds.Height != 0;
    private bool AreaControlsEnabled => WidthControlEnabled && HeightControlEnabled;

    public override void Paint(Graphics g)
    {
        // Draw Bounds
        g.DrawRectangle(boundsPen, bounds);
        if (!IsResizable()) return;

        if (HeightControlEnabled)
        {
            DrawControl(g, GetHeight1());
            DrawControl(g, GetHeight2());
        }

        if (WidthControlEnabled)
        {
            DrawControl(g, GetWidth1());
            DrawControl(g, GetWidth2());
        }

        if (AreaControlsEnabled)
        {
            DrawControl(g, GetArea1());
            DrawControl(g, GetArea2());
            DrawControl(g, GetArea3());
            DrawControl(g, GetArea4());
        }
    }

    /// <summary>
    /// Only a band about 6 pixels wide along the frame is live. With bounds (10,10,100,50), x
    /// values 7 to 12 and 107 to 112 hit, while x values 13 to 106 fall in the shrunk interior and
    /// return None.
    /// </summary>
    public override ElementKind HitTest(Point p)
    {
        if (!GetBoundsRect().Contains(p)) return ElementKind.None;
        var r = bounds;
        r.Inflate(-3, -3);
        if (r.Contains(p)) return ElementKind.None;

        if (!IsResizable()) return ElementKind.Adorner;

        // Corners are tested before the side handles, so on bounds small enough for a corner and a
        // side handle to overlap, the corner wins.
        if (AreaControlsEnabled)
        {
            if (GetArea1().Contains(p)) return ElementKind.TopLeft;
            if (GetArea2().Contains(p)) return ElementKind.TopRight;
            if (GetArea3().Contains(p)) return ElementKind.BottomLeft;
            if (GetArea4().Contains(p)) return ElementKind.BottomRight;
        }

        if (WidthControlEnabled)
        {
            if (GetWidth1().Contains(p)) return ElementKind.Left;
            if (GetWidth2().Contains(p)) return ElementKind.Right;
        }

        if (HeightControlEnabled)
        {
            if (GetHeight1().Contains(p)) return ElementKind.Top;
            if (GetHeight2().Contains(p)) return ElementKind.Bottom;
        }

        // A point in the band but on no handle is the frame itself.
        return ElementKind.Adorner;
    }

    /// <summary>
    /// Each handle is a 6x6 square centred on a corner or an edge midpoint. The midpoints use
    /// integer division, so a width of 101 puts the centre 50 pixels in.
    /// </summary>
    private Rectangle GetArea1()
    {
        return new Rectangle(bounds.Left - 3, bounds.Top - 3, 6, 6);
    }

    private Rectangle GetHeight1()
    {
        return new Rectangle(bounds.Left + bounds.Width / 2 - 3, bounds.Top - 3, 6, 6);
    }

    private Rectangle GetArea2()
    {
        return new Rectangle(bounds.Right - 3, bounds.Top - 3, 6, 6);
    }

    private Rectangle GetWidth1()
    {
        return new Rectangle(bounds.Left - 3, bounds.Top + bounds.Height / 2 - 3, 6, 6);
    }

    private Rectangle GetWidth2()
    {
        return new Rectangle(bounds.Right - 3, bounds.Top + bounds.Height / 2 - 3, 6, 6);
    }

    private Rectangle GetArea3()
    {
        return new Rectangle(bounds.Left - 3, bounds.Bottom - 3, 6, 6);
    }

    private Rectangle GetHeight2()
    {
        return new Rectangle(bounds.Left + bounds.Width / 2 - 3, bounds.Bottom - 3, 6, 6);
    }

    private Rectangle GetArea4()
    {
        return new Rectangle(bounds.Right - 3, bounds.Bottom - 3, 6, 6);
    }
}
