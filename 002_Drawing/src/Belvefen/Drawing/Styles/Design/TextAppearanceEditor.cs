using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing;

namespace Belvefen.Drawing.Styles.Design
{
	/// <summary>
	/// Defines a &lt;see cref="UITypeEditor"/&gt; that edit a &lt;see cref="Containing"&gt;TextAppearance&lt;/see&gt;
	/// property.
	/// </summary>
	/// <remarks>
	/// A &lt;see cref="TextAppearance"/&gt; property with this editor should be documented with
	/// &lt;see cref="ContainerAttribute"/&gt; and a &lt;see cref="PropertyNameAttribute"/&gt;.
	/// </remarks>
	public class TextAppearanceEditor : FillParentEditor
	{
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		public TextAppearanceEditor() { }

		internal override object GetDefaultAppearance()
		{
			return TextAppearance.Empty;
		}
		internal override void PaintAppearance(Appearance appearance, Graphics g, System.Drawing.Rectangle rect)
		{
			TextAppearance taSample = (TextAppearance)appearance;
			// The cast passes null through, so a null appearance draws nothing.
			if (taSample == null)
				return;

			using (TextAppearance ta = taSample.GetDisplayedTextAppearance(this.RootPicture))
			{
				// The copy is centered with no padding so the sample letter sits in the middle of
				// the small preview cell.
				ta.HorizontalAlignment = StringAlignment.Center;
				ta.VerticalAlignment = StringAlignment.Center;
				ta.TopPadding = 0; ta.BottomPadding = 0; ta.RightPadding = 0; ta.LeftPadding = 0;

				// MSDN: Returns a drawing surface used to create graphics for an object. The object
				// returned by this method will be disposed when the value of the value parameter is
				// changed. It is only valid for the duration of a call to the EditValue method.
				rect.Inflate(4, 4);
				// The rectangle is first grown by 4 pixels on each side, so a 20x13 cell becomes
				// 28x21 and gives the glyph more room.
				ta.DrawSample(g, rect, this.RootPicture, "A", true);
			}
		}
		internal override object ShowAppearanceDialog(IServiceProvider provider, Appearance value, out DialogResult result)
		{
			using (TextAppearanceDialog tae = new TextAppearanceDialog())
			{
				ITextAppearanceParent parent = this.Context.Instance as ITextAppearanceParent;
				result = tae.EditAppearance(provider, (TextAppearance)value, parent);
				// Returns the appearance released from the dialog before the dialog is disposed at
				// the end of the block.
				return tae.ReleaseAppearance();
			}
		}
	}
}
