using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

namespace Belvefen.Drawing.Design
{
	using Image = System.Drawing.Image;
	using Rectangle = System.Drawing.Rectangle;

	/// <summary>
	/// The editor of Picture.ImageData, the name of an ImageData of the picture: it paints a
	/// thumbnail of the named image beside the name. The names themselves are offered by
	/// ImageNameConverter.
	/// </summary>
	public class ImageDataEditor : UITypeEditor
	{
		public ImageDataEditor()
		{
		}

		/// <summary>
		/// Draws the image scaled down to fit the bounds, keeping its aspect ratio, centred. It is
		/// never scaled up. With outline set, the bounds are outlined too; DrawRectangle reaches one
		/// pixel past the width and height, so callers shrink the bounds by one for it.
		/// </summary>
		public static void DrawImage(Graphics g, Image image, Rectangle bounds, bool outline)
		{
			if (g == null || image == null || bounds.Width <= 0 || bounds.Height <= 0)
			{
				return;
			}
			int width = image.Width;
			int height = image.Height;
			if (width > 0 && height > 0)
			{
				// E.g. a 64x32 image in 16x16 bounds scales by 0.25 to 16x8, drawn 4 pixels down.
				float scale = Math.Min(1f, Math.Min((float)bounds.Width / width, (float)bounds.Height / height));
				float drawWidth = width * scale;
				float drawHeight = height * scale;
				RectangleF target = new RectangleF(
					bounds.X + (bounds.Width - drawWidth) / 2f,
					bounds.Y + (bounds.Height - drawHeight) / 2f,
					drawWidth, drawHeight);

				InterpolationMode oldInterpolation = g.InterpolationMode;
				PixelOffsetMode oldPixelOffset = g.PixelOffsetMode;
				try
				{
					g.InterpolationMode = scale < 1f ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
					g.PixelOffsetMode = PixelOffsetMode.Half;
					g.DrawImage(image, target);
				}
				finally
				{
					g.InterpolationMode = oldInterpolation;
					g.PixelOffsetMode = oldPixelOffset;
				}
			}
			if (outline)
			{
				g.DrawRectangle(SystemPens.WindowFrame, bounds);
			}
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Paints the image named by the value, as found in the edited picture's ImageData objects.
		/// Nothing is painted for a name that finds no image.
		/// </summary>
		public override void PaintValue(PaintValueEventArgs e)
		{
			string name = e.Value as string;
			if (string.IsNullOrEmpty(name) || e.Context == null)
			{
				return;
			}
			Picture picture = e.Context.Instance as Picture;
			if (picture == null)
			{
				// With several pictures selected, the first one finds the image.
				object[] instances = e.Context.Instance as object[];
				if (instances != null && instances.Length > 0)
				{
					picture = instances[0] as Picture;
				}
			}
			if (picture == null)
			{
				return;
			}
			ImageData imageData = picture.FindImageData(name);
			if (imageData == null || imageData.SystemImage == null)
			{
				return;
			}
			DrawImage(e.Graphics, imageData.SystemImage, e.Bounds, false);
		}
	}
}
