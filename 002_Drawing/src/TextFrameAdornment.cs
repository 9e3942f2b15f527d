using System.Drawing;
using Belvefen.Drawing;
using Rectangle = System.Drawing.Rectangle;

/// <summary>
/// Selection frame of a point text in a multiple selection; it also marks the text's anchor
/// location with a handle.
/// </summary>
internal sealed class TextFrameAdornment : ElementFrameAdornment
{
	private Vector location;

	public TextFrameAdornment(PointText text, bool primary)
		: base(text, primary)
	{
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

	public override void Paint(Graphics graphics)
	{
		base.Paint(graphics);
		HandleRenderer.DrawHandle(graphics, location);
	}
}
