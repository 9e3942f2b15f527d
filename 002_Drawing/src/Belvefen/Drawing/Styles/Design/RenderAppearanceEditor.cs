using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belvefen.Drawing.Styles.Design
{
	/// <summary>
	/// Defines a &lt;see cref="UITypeEditor"/&gt; that edit a
	/// &lt;see cref="Containing"&gt;RenderAppearance&lt;/see&gt; property.
	/// </summary>
	public class RenderAppearanceEditor : AppearanceEditor
	{
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		public RenderAppearanceEditor() { }

		internal override object GetDefaultAppearance()
		{
			return RenderAppearance.Empty;
		}
		internal override void PaintAppearance(Appearance appearance, Graphics g, System.Drawing.Rectangle rect)
		{
			// MSDN: Returns a drawing surface used to create graphics for an object. 
			// The object returned by this method will be disposed when the value of 
			// the value parameter is changed. It is only valid for the duration of a call 
			// to the EditValue method.
			rect = new System.Drawing.Rectangle(rect.X + 1, rect.Y + 1, rect.Width - 3, rect.Height - 3);

			// Too small to draw anything meaningful after the inset, so the preview is skipped.
			if (rect.Width < 2 || rect.Height < 2)
				return;

			using (RenderAppearance ra = ((RenderAppearance)appearance).
				GetDisplayedRenderAppearance(this.RootPicture))
			{
				using (Pen p = new Pen(Color.FromArgb(255, 0, 0, 255)))
				{
					try
					{
						// Applies the render settings to the shared Graphics; the finally block
						// restores smoothing, pixel offset and compositing so later painting is
						// unaffected.
						ra.ModifyGraphics(g);
						g.DrawEllipse(p, rect);

						p.Color = Color.FromArgb(128, 255, 0, 0);
						p.Width = 4.0f;

						// Midpoints of the inset rectangle; for a 17x17 cell at 0,0 the rect
						// becomes 1,1,14,14, so middle and center are both 8.
						int middle = rect.Left + (rect.Right - rect.Left) / 2;
						int center = rect.Top + (rect.Bottom - rect.Top) / 2;

						g.DrawLine(p, rect.Left, center, rect.Right + 1, center);

						p.Color = Color.FromArgb(128, 0, 255, 0);

						// The end point passes center as the x coordinate, so this line is
						// vertical only when center equals middle, that is, for a square cell.
						g.DrawLine(p, middle, rect.Top, center, rect.Bottom + 1);
					}
					finally
					{
						g.SmoothingMode = SmoothingMode.Default;
						g.PixelOffsetMode = PixelOffsetMode.Default;
						g.CompositingQuality = CompositingQuality.Default;
					}
				}
			}
		}
		internal override object ShowAppearanceDialog(IServiceProvider provider, Appearance value, out DialogResult result)
		{
			using (RenderAppearanceDialog rae = new RenderAppearanceDialog())
			{
				IRenderAppearanceParent parent = this.Context.Instance as IRenderAppearanceParent;
				result = rae.EditAppearance(provider, (RenderAppearance)value, parent);
				return rae.GetServiceProvider();
			}
		}
	}
}
