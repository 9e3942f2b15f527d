/*
 * Resize adorner for point text that also tracks a handle at the text's anchor location, converted
 * to device coordinates. Its bounds are widened to clip that handle, each Resize shifts the anchor
 * by the same offset the base applies, and Paint draws the handle after the base frame.
 */
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using Belvefen.Drawing;

internal sealed class PointTextOverlay: ResizeAdorner {
  private Vector location;

  public PointTextOverlay(PointText text, FRectangle bounds)
    : base(text, bounds, AdornerKind.PointText,
        CoordMath.RectangleDeviceToPixel(((Element)text).Visible ? (FRectangle)((Element)text).PixelBounds : ((Element)text).DeviceBounds)) {
    location = ((Element)text).PointElementToDevice(((Element)text).Location);
  }

  public override Rectangle GetBounds()
  {
    return HandleRenderer.GetHandleClipBounds((FRectangle)base.GetBounds(), location);
  }

  public override void Resize(int x, int y)
  {
    base.Resize(x, y);
    location += new Vector((float)x, (float)y);
  }

  public override void Paint(Graphics g)
  {
    base.Paint(g);
    HandleRenderer.DrawHandle(g, location);
  }
}
