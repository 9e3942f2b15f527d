/*
 * Static geometry helpers. They convert device-space floats to whole pixels, pick page-to-device
 * scale factors for a GraphicsUnit, take the axis-aligned bounds of a transformed rectangle,
 * normalize rectangles from two corners and constrain a dragged point to an aspect ratio.
 * DeviceToPixel and RectangleDeviceToPixel share one static rounding mode, which is set only by
 * SynchronizeConversion from the current PixelOffsetMode.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belvefen.Drawing {

    public sealed class CoordMath
    {
        private CoordMath()
        {
        }

        internal static readonly double Sqrt2 = Math.Sqrt(2d);

        private static bool roundToNearest = true;

        /// <summary>
        /// A scratch buffer that TransformRectangle reuses, so no array is allocated per call.
        /// </summary>
        private static PointF[] corners = new PointF[4];

        public static void SynchronizeConversion(PixelOffsetMode mode)
        {
            // PixelOffsetMode.Half switches pixel conversion to flooring. Any other mode rounds to
            // nearest.
            roundToNearest = (mode != PixelOffsetMode.Half);
        }

        public static int Round(float value)
        {
            // Halves round away from zero: 2.5 gives 3 and -2.5 gives -3. -2.4 gives -2, because
            // the cast truncates -2.9 toward zero.
            if (value < 0f)
                return ((int)((value - 0.5f)));
            return ((int)((value + 0.5f)));
        }

        public static int DeviceToPixel(float value)
        {
            if (roundToNearest)
                return Round(value);
            // Flooring: 2.7 gives 2 and -0.5 gives -1.
            return ((int)(Math.Floor(((double)(value)))));
        }

        public static Point PointDeviceToPixel(Belvefen.Drawing.Vector point)
        {
            return new Point(DeviceToPixel(point.X), DeviceToPixel(point.Y));
        }

        public static System.Drawing.Rectangle RectangleDeviceToPixel(FRectangle rectangle)
        {
            int x;
            int y;
            float left = rectangle.X;
            float top = rectangle.Y;
            int width;
            int height;
            if (roundToNearest)
            {
                // The edges are rounded and the size is derived from them, so rectangles that
                // share an edge in device space also share it in pixels. X 1.4 with width 1.4
                // rounds to x 1 and right 3, so width 2. Flooring gives x 1 and right 2, so width
                // 1.
                x = Round(left);
                y = Round(top);
                width = (Round((left + rectangle.Width)) - x);
                height = (Round((top + rectangle.Height)) - y);
            }
            else
            {
                x = ((int)(Math.Floor(((double)(left)))));
                y = ((int)(Math.Floor(((double)(top)))));
                width = (((int)(Math.Floor(((double)((left + rectangle.Width)))))) - x);
                height = (((int)(Math.Floor(((double)((top + rectangle.Height)))))) - y);
            }
            return new System.Drawing.Rectangle(x, y, width, height);
        }

        public static System.Drawing.Rectangle RectangleToClipBounds(FRectangle bounds)
        {
            System.Drawing.Rectangle result;
            result = RectangleDeviceToPixel(bounds);
            // The rectangle grows by one pixel in width and in height.
            result.Width = (result.Width + 1);
            result.Height = (result.Height + 1);
            return result;
        }

        public static FRectangle RectangleToFloat(System.Drawing.Rectangle rectangle)
        {
            return new FRectangle(((float)(rectangle.X)), ((float)(rectangle.Y)), ((float)(rectangle.Width)), ((float)(rectangle.Height)));
        }

        public static Scaling GetPageToDeviceScaling(GraphicsUnit pageUnit, float pageScale, Scaling dpi)
        {
            switch (pageUnit)
            {
                // Display returns identity whatever the scale or dpi. GraphicsUnit.World, or any
                // other unlisted unit, throws.
                case GraphicsUnit.Display:
                    return Scaling.Identity;
                case GraphicsUnit.Pixel:
                    return new Scaling(pageScale, pageScale);
                // Dots per inch are divided by the unit's count per inch: 25.4 millimetres, 72
                // points or 300 document units. At 96 dpi and scale 1, a millimetre is about 3.78
                // pixels.
                case GraphicsUnit.Inch:
                    return (dpi * pageScale);
                case GraphicsUnit.Millimeter:
                    return ((dpi / 25.4) * pageScale);
                case GraphicsUnit.Point:
                    return ((dpi / 72f) * pageScale);
                case GraphicsUnit.Document:
                    return ((dpi / 300f) * pageScale);
                default:
                    throw new System.ArgumentException(("Invalid PageUnit: " + pageUnit), "pageUnit");
            }
        }

        public static FRectangle TransformRectangle(Matrix matrix, FRectangle rectangle)
        {
            // A null or identity matrix, or an all-zero rectangle, returns the input unchanged.
            if (matrix == null || (rectangle.X == 0f && rectangle.Y == 0f && rectangle.Width == 0f && rectangle.Height == 0f) || matrix.IsIdentity)
                return rectangle;
            corners[0] = ((PointF)(rectangle.Location));
            corners[1] = new PointF(rectangle.Right, rectangle.Top);
            corners[2] = new PointF(rectangle.Right, rectangle.Bottom);
            corners[3] = new PointF(rectangle.Left, rectangle.Bottom);
            matrix.TransformPoints(corners);
            int index;
            float right = corners[0].X;
            float bottom = corners[0].Y;
            float left = right;
            float top = bottom;
            // Takes the bounds of the four transformed corners. For (0,0,10,5) and a matrix
            // mapping (x,y) to (-y,x), the corners land at (0,0), (0,10), (-5,10) and (-5,0),
            // giving (-5,0,5,10).
            for (index = 1; index < 4; index++)
            {
                float x2 = corners[index].X;
                float y2 = corners[index].Y;
                if (x2 > right)
                    right = x2;
                if (x2 < left)
                    left = x2;
                if (y2 > bottom)
                    bottom = y2;
                if (y2 < top)
                    top = y2;
            }
            return new FRectangle(left, top, (right - left), (bottom - top));
        }

        public static System.Drawing.Rectangle CreateRectangle(Point corner1, Point corner2)
        {
            System.Drawing.Rectangle result;
            result = new System.Drawing.Rectangle(corner1, new Size((corner2.X - corner1.X), (corner2.Y - corner1.Y)));
            // A negative size is flipped so the rectangle spans both corners with non-negative
            // width and height. Corners (10,10) and (4,6) give X 4, Y 6, width 6 and height 4.
            if (result.Right < result.Left)
            {
                result.X = result.Right;
                result.Width = -result.Width;
            }
            if (result.Bottom < result.Top)
            {
                result.Y = result.Bottom;
                result.Height = -result.Height;
            }
            return result;
        }

        public static void ConstrainAspect(float requiredAspect, Belvefen.Drawing.Vector anchor, ref Belvefen.Drawing.Vector moving)
        {
            float width;
            float height;
            width = ((float)(Math.Abs((moving.X - anchor.X))));
            height = ((float)(Math.Abs((moving.Y - anchor.Y))));
            // Nothing changes when the two points share a y value or the ratio is zero.
            if (height == 0f || requiredAspect == 0f)
                return;
            float aspect = (width / height);
            if (aspect == requiredAspect)
                return;
            // Only the extent that is too large is shortened, and the point stays on its side of
            // anchor. With anchor (0,0) and ratio 2, point (10,4) has ratio 2.5, which is too
            // wide, so x becomes 8. Point (-3,4) has ratio 0.75, so y becomes 1.5.
            if (aspect > requiredAspect)
            {
                width = (height * requiredAspect);
                if (moving.X < anchor.X)
                    moving.X = (anchor.X - width);
                else
                    moving.X = (anchor.X + width);
                return;
            }
            height = (width / requiredAspect);
            if (moving.Y < anchor.Y)
                moving.Y = (anchor.Y - height);
            else
                moving.Y = (anchor.Y + height);
        }
    }
}
