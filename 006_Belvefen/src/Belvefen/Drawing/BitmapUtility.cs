/*
 * Shifts the visible part of a bitmap by a scroll offset inside a clip rectangle and reports the
 * strips left uncovered. The clip is first limited to the bitmap size. The shifted area is then
 * drawn from a temporary copy of the bitmap while the graphics state is saved and later restored.
 * Returns false without drawing when nothing remains to move.
 */
using System;using System.Drawing;using System.Drawing.Drawing2D;
 namespace Belvefen.Drawing{
/// <include file="_BitmapUtility.doc" path="Doc/node()" />
public static class BitmapUtility
{
	/// <include file="_BitmapUtility.doc" path="//member[@name='Scroll']/Condition[@value='NotNull( bitmap )']/*" />
	/// <include file="_BitmapUtility.doc" path="Scroll/Article1/node()" />
	public static bool Scroll(Bitmap bitmap, Size size, Graphics graphics, int scrollX, int scrollY, System.Drawing.Rectangle clip, out System.Drawing.Rectangle exposedHorizontal, out System.Drawing.Rectangle exposedVertical)
	{
		Check.ArgumentNotNull(bitmap, "bitmap");
		Check.ArgumentNotNull(graphics, "graphics");
		exposedHorizontal = System.Drawing.Rectangle.Empty;
		exposedVertical = System.Drawing.Rectangle.Empty;

		// validate the clip rectangle:
		clip.Intersect(new System.Drawing.Rectangle(0, 0, size.Width, size.Height));
		if(clip.Width == 0 || clip.Height == 0)
			return false;

		// compute visible source rectangle:
		System.Drawing.Rectangle  source = clip;
		source.Offset(scrollX, scrollY);
		// If the offset is at least the clip's width or height, the shifted area misses the clip
		// entirely and the method stops.
		source.Intersect(clip);
		if(source.Width == 0 || source.Height == 0)
			return false;
		GraphicsState state = graphics.Save();
		graphics.SetClip(source);

		// create a copy of the bitmap:
		var clone = bitmap.Clone() as Bitmap;			
		try
		{
			// scroll the graphics object:
			int width = Math.Min(clip.Width, size.Width),
				height = Math.Min(clip.Height, size.Height);
			System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(clip.X + scrollX, clip.Y + scrollY, width, height);
			graphics.DrawImage(clone, destRect, clip.X, clip.Y, width, height, GraphicsUnit.Pixel, null);
		}finally{
			if(clone != null) clone.Dispose();
			graphics.Restore(state);
		}

		// compute the exposed regions:
		int exposedLeft, exposedTop;
		// Exposed strips lie on the side the content moved away from and are one pixel wider than
		// the offset. For example, clip X 0, width 100 and scrollX -10 give a strip starting at 90
		// that is 11 wide.
		if(scrollX > 0) exposedLeft = clip.X;
		else            exposedLeft = clip.Right + scrollX;

		if(scrollY > 0) exposedTop = clip.Y;
		else            exposedTop = clip.Bottom + scrollY;

		if(scrollX != 0)
			exposedHorizontal = new System.Drawing.Rectangle(exposedLeft, clip.Y, Math.Abs(scrollX)+1, clip.Height);
		if(scrollY != 0)
			exposedVertical = new System.Drawing.Rectangle(clip.X, exposedTop, clip.Width, Math.Abs(scrollY)+1);
		return true;
	}
}}
