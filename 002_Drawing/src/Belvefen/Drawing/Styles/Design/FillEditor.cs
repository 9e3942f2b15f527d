/*
 * Edits Fill values in the designer on top of AppearanceEditor. It offers a shared SolidFill as
 * the default, paints a preview of the displayed fill into the given rectangle, and edits through
 * a modal FillEditorForm.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing;
using System.ComponentModel;

namespace Belvefen.Drawing.Styles.Design
{
	/// <summary>
	/// Defines a &lt;see cref="UITypeEditor"/&gt; that edit a &lt;see cref="Fill"/&gt; property.
	/// </summary>
	public class FillEditor : AppearanceEditor
	{
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		public FillEditor() { }

		/// <summary>
		/// Created once and returned for every default request, so all callers get the same
		/// instance.
		/// </summary>
		private static readonly Fill DefaultValue = new SolidFill();
		internal override object GetDefaultAppearance()
		{
			return FillEditor.DefaultValue;
		}
		internal override void PaintAppearance(Appearance appearance, Graphics g, System.Drawing.Rectangle rect)
		{
			// The fill is resolved against the root picture before display, and the resolved fill
			// is disposed once it has been painted.
			using (Fill f = ((Fill)appearance).GetDisplayedFill(this.RootPicture))
			{
				GradientFill gf = f as GradientFill;

				// Gradient and image fills build their brush from the preview rectangle so that it
				// spans it; other fills use a brush with no bounds.
				if (gf != null)
				{
					using (Brush b = gf.ToBrush(rect))
						g.FillRectangle(b, rect);
				}
				else
				{
					ImageFill imf = f as ImageFill;
					if (imf != null)
					{
						using (Brush b = imf.ToBrush(rect))
							g.FillRectangle(b, rect);
					}
					else
					{
						using (Brush b = f.ToBrush())
							g.FillRectangle(b, rect);
					}
				}
			}
		}
		internal override object ShowAppearanceDialog(
			IServiceProvider provider, Appearance value, out DialogResult result)
		{
			using (FillEditorForm fe = new FillEditorForm())
			{
				IFillParent parent = this.Context.Instance as IFillParent;
				result = fe.EditFill(provider, (Fill)value, parent);
				return ((Appearance)fe.GetDesignerHost()).Clone();
			}
		}
	}
}
