using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belvefen.Drawing.Styles.Design
{
	/// <summary>
	/// Defines a &lt;see cref="UITypeEditor"/&gt; that edit a &lt;see cref="Containing"&gt;Stroke&lt;/see&gt; property.
	/// </summary>
	/// <remarks>
	/// A &lt;see cref="Stroke"/&gt; property with this editor should be documented with
	/// &lt;see cref="ContainerAttribute"/&gt; and a &lt;see cref="PropertyNameAttribute"/&gt;.
	/// </remarks>
	public class StrokeEditor : FillParentEditor
	{
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		public StrokeEditor() { }


		/// <summary>
		/// Cached between paints, so when no root picture is available the previous scaling, or
		/// identity at first, is used.
		/// </summary>
		private Scaling PageToDeviceScaling = Scaling.Identity;

		internal override object GetDefaultAppearance()
		{
			return Stroke.Empty;
		}
		internal override void PaintAppearance(Appearance appearance, Graphics g, System.Drawing.Rectangle rect)
		{
			Stroke sample = (Stroke)appearance;
			Picture root = this.RootPicture;
			if (root != null)
				this.PageToDeviceScaling = root.GetPageToDeviceScaling();

			// Left set to antialiasing after painting; the Graphics is not restored here.
			g.SmoothingMode = SmoothingMode.AntiAlias;
			using (Stroke s = sample.GetDisplayedStroke(root))
			{
				using (Pen p = s.ToPen(rect))
				{
					// Scales the pen width from page units to device pixels so the preview matches
					// how the stroke draws on the picture.
					p.Width *= this.PageToDeviceScaling.X;
					g.DrawLine(p, rect.Left, rect.Top + rect.Height / 2,
						rect.Right - 1, rect.Top + rect.Height / 2);
				}
			}
		}
		internal override object ShowAppearanceDialog(IServiceProvider provider, Appearance value, out DialogResult result)
		{
			using (StrokeEditorForm se = new StrokeEditorForm())
			{
				IStrokeParent parent = this.Context.Instance as IStrokeParent;
				result = se.EditStroke(provider, (Stroke)value, parent);
				return se.TakeStroke();
			}
		}
	}
}
