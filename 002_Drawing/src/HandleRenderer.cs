/*
 * Draws small diamond-shaped handles at rounded pixel centers with a shared border pen and fill
 * brush, and computes the clip rectangle that covers a handle plus a dirty area. DrawHandle writes
 * its corners into one static four-point array shared by every call.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using CoordMath = Belvefen.Drawing.CoordMath;
using FRectangle = Belvefen.Drawing.FRectangle;
using Vector = Belvefen.Drawing.Vector;

internal static class HandleRenderer
{
    private static readonly Pen penBorder = new Pen(Color.FromArgb(0, 67, 191));
    private static readonly Brush brushFill = new SolidBrush(Color.FromArgb(128, 172, 255));
    private static readonly Point[] points = new Point[4];

    public static Rectangle GetHandleClipBounds(FRectangle dirty, Vector center)
    {
        int cx = CoordMath.Round(center.X);
        int cy = CoordMath.Round(center.Y);
        int k = 3;
        // Adds a 6x6 square around the rounded center; a center of (10,20) gives the square from
        // (7,17) to (13,23).
        dirty = FRectangle.Union(dirty, new FRectangle(cx - k, cy - k, 2 * k, 2 * k));
        // Conversion is synchronized with the default pixel offset mode before the rectangle
        // becomes clip bounds.
        CoordMath.SynchronizeConversion(PixelOffsetMode.Default);
        return CoordMath.RectangleToClipBounds(dirty);
    }

    public static void DrawHandle(Graphics graphics, Vector center)
    {
        int cx = CoordMath.Round(center.X);
        int cy = CoordMath.Round(center.Y);

        int outerRadius = 1;
        int innerRadius = outerRadius + 1;

        // The outline is a diamond two pixels from the center on each side, e.g. (cx-2,cy),
        // (cx,cy-2), (cx+2,cy), (cx,cy+2).
        points[0].X = cx - innerRadius;
        points[0].Y = cy;
        points[1].X = cx;
        points[1].Y = cy - innerRadius;
        points[2].X = cx + innerRadius;
        points[2].Y = cy;
        points[3].X = cx;
        points[3].Y = cy + innerRadius;
        graphics.DrawPolygon(penBorder, points);

        // The fill diamond reaches one pixel to the left of the center and two pixels up, right
        // and down.
        points[0].X = cx - outerRadius;
        points[0].Y = cy;
        points[1].X = cx;
        points[1].Y = cy - outerRadius - 1;
        points[2].X = cx + outerRadius + 1;
        points[2].Y = cy;
        points[3].X = cx;
        points[3].Y = cy + outerRadius + 1;
        graphics.FillPolygon(brushFill, points);
    }
}
