using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using Belvefen.Drawing.Design;
using Belvefen.Drawing.Styles.Design.ColorEditing;

/// <summary>
/// A button showing a colour swatch and name. Clicking it drops a ColorPickerForm below it; an
/// accepted choice becomes the selected colour, or, when ShowNotSet allows it, "not set"
/// (UseColor off).
/// </summary>
[DefaultEvent("Click")]
internal class ColorPickerButton : Button
{
	private Color selectedColor;
	private bool useColor;
	private bool showNotSet;
	private ColorPickerForm pickerForm;
	private EventHandler selectedColorChanged;

	public ColorPickerButton()
	{
		this.useColor = true;
		this.showNotSet = true;
		this.TextAlign = ContentAlignment.MiddleLeft;
		this.UpdateText();
	}

	/// <summary>
	/// Whether the picker offers the "(not set)" choice.
	/// </summary>
	[Category("Behavior")]
	[Description("Offer a choice for an unset color.")]
	[DefaultValue(true)]
	public bool ShowNotSet
	{
		get
		{
			return this.showNotSet;
		}
		set
		{
			this.showNotSet = value;
		}
	}

	/// <summary>
	/// Whether the selected colour is in use. Off means the colour is not set: the button then
	/// reads "(not set)" but remembers the colour for the next time it is turned on.
	/// </summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool UseColor
	{
		get
		{
			return this.useColor;
		}
		set
		{
			this.useColor = value;
			this.UpdateText();
		}
	}

	/// <summary>
	/// Gets the selected colour.
	/// </summary>
	public Color SelectedColor()
	{
		return this.selectedColor;
	}

	/// <summary>
	/// Sets the selected colour without raising the change event.
	/// </summary>
	public void SetSelectedColor(Color color)
	{
		this.selectedColor = color;
		this.UpdateText();
	}

	/// <summary>
	/// Adds a handler called when the user accepts a colour or "(not set)" in the picker.
	/// </summary>
	public void AddSelectedColorChanged(EventHandler handler)
	{
		this.selectedColorChanged += handler;
	}

	private static string GetColorName(Color color)
	{
		if (color.IsEmpty)
		{
			return string.Empty;
		}
		if (color.IsNamedColor)
		{
			return color.Name;
		}
		// Unnamed colours read as their components, with alpha first only when not opaque.
		if (color.A == 255)
		{
			return string.Format(CultureInfo.CurrentCulture, "{0}, {1}, {2}", color.R, color.G, color.B);
		}
		return string.Format(CultureInfo.CurrentCulture, "{0}, {1}, {2}, {3}", color.A, color.R, color.G, color.B);
	}

	private void UpdateText()
	{
		this.Text = this.useColor ? GetColorName(this.selectedColor) : Strings.DefaultString;
		// The text starts right of the swatch drawn in OnPaint.
		this.Padding = new Padding(this.GetSwatchBounds().Right, 0, 0, 0);
		this.Invalidate();
	}

	private Rectangle GetSwatchBounds()
	{
		// A swatch one and a half times as wide as it is high, inset 4 pixels; e.g. a 23 pixel
		// high button gives a 22 by 15 swatch at (4, 4).
		int height = Math.Max(0, this.Height - 8);
		return new Rectangle(4, 4, height * 3 / 2, height);
	}

	protected override void OnResize(EventArgs e)
	{
		base.OnResize(e);
		this.UpdateText();
	}

	protected override void OnPaint(PaintEventArgs pevent)
	{
		base.OnPaint(pevent);
		if (!this.useColor || this.selectedColor.IsEmpty)
		{
			return;
		}
		Rectangle swatch = this.GetSwatchBounds();
		if (swatch.Width <= 0 || swatch.Height <= 0)
		{
			return;
		}
		Graphics g = pevent.Graphics;
		if (this.selectedColor.A < 255)
		{
			// A checkerboard behind a partly transparent colour shows its transparency.
			using (HatchBrush checker = new HatchBrush(HatchStyle.LargeCheckerBoard, Color.Gray, Color.White))
			{
				g.FillRectangle(checker, swatch);
			}
		}
		using (SolidBrush brush = new SolidBrush(this.selectedColor))
		{
			g.FillRectangle(brush, swatch);
		}
		g.DrawRectangle(this.Enabled ? SystemPens.ControlText : SystemPens.GrayText, swatch);
	}

	protected override void OnClick(EventArgs e)
	{
		base.OnClick(e);
		if (this.pickerForm == null)
		{
			this.pickerForm = new ColorPickerForm(this);
			this.pickerForm.AddAccepted(new EventHandler(this.OnPickerAccepted));
		}
		foreach (Control control in this.pickerForm.Controls)
		{
			ColorUI colorUI = control as ColorUI;
			if (colorUI != null)
			{
				colorUI.AllowNotSet = this.showNotSet;
			}
		}
		this.pickerForm.SetSelectedColor(this.selectedColor);
		this.pickerForm.SetColorSelected(this.useColor || !this.showNotSet);
		this.pickerForm.ShowAt(this, this.FindForm() as DesignerFormBase);
	}

	private void OnPickerAccepted(object sender, EventArgs e)
	{
		this.useColor = this.pickerForm.GetColorSelected() || !this.showNotSet;
		if (this.useColor)
		{
			this.selectedColor = this.pickerForm.GetSelectedColor();
		}
		this.UpdateText();
		if (this.selectedColorChanged != null)
		{
			this.selectedColorChanged(this, EventArgs.Empty);
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.pickerForm != null)
		{
			this.pickerForm.Dispose();
			this.pickerForm = null;
		}
		base.Dispose(disposing);
	}
}
