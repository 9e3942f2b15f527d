/*
 * A modal dialog that edits a stroke's color, opacity, width, dashes, caps, line join and
 * alignment. EditStroke clones the caller's stroke into _workingStroke, and the caller collects
 * the edited copy with TakeStroke once the dialog closes. Each control handler writes one property
 * into _workingStroke and then calls RefreshControls. LoadFromStroke pushes the stroke's values
 * back into the controls and raises StrokeChanged. The owner-drawn combo boxes draw their item
 * previews through the static helpers DrawCapPreview, DrawJoinPreview and DrawStroke.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

sealed class StrokeEditorForm : AppearanceEditorBase
{
	#region Instance Fields
	/// <summary>
	/// The copy being edited. It is set by EditStroke and becomes null after TakeStroke or Dispose;
	/// the handlers dereference it without a null check, so they rely on EditStroke having run
	/// first.
	/// </summary>
	private Belvefen.Drawing.Styles.Stroke _workingStroke;
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.ToolTip _toolTip;
	private System.Windows.Forms.CheckBox _transformWidthBox;
	private System.Windows.Forms.Button _customStartCapButton;
	private System.Windows.Forms.Button _customEndCapButton;
	private System.Windows.Forms.Button _dashPatternButton;
	private EnumComboBox _alignmentBox;
	private AntiAliasCanvas _sampleControlWhite;
	private SampleComboBox _widthBox;
	private EnumComboBox _dashStyleBox;
	private ColorPickerButton _colorButton;
	private System.Windows.Forms.Button _fillEditButton;
	private EnumComboBox _startCapBox;
	private EnumComboBox _endCapBox;
	private EnumComboBox _dashCapBox;
	private EnumComboBox _lineJoinBox;
	private AntiAliasCanvas _sampleControlBlack;
	private System.Windows.Forms.Label _customStartCapLabel;
	private System.Windows.Forms.Label _customEndCapLabel;
	private System.Windows.Forms.Label _dashPatternLabel;
	private System.Windows.Forms.Label _unitLabel;
	private System.Windows.Forms.Label _alignmentLabel;
	private System.Windows.Forms.Label _dashStyleLabel;
	private System.Windows.Forms.Label _widthLabel;
	private OpacityControl _opacityControl;
	private System.Windows.Forms.Label _colorLabel;
	private System.Windows.Forms.ErrorProvider _errorProvider;
	private System.Windows.Forms.Label _fillLabel;
	private System.Windows.Forms.Label _opacityLabel;
	private System.Windows.Forms.Label _startCapLabel;
	private System.Windows.Forms.Label _endCapLabel;
	private System.Windows.Forms.Label _dashCapLabel;
	private System.Windows.Forms.Label _unitValueLabel;
	private System.Windows.Forms.Label _lineJoinLabel;
	private System.Windows.Forms.TableLayoutPanel _table;
	private System.Windows.Forms.TableLayoutPanel _samplePanel;
	private System.Windows.Forms.FlowLayoutPanel _buttonPanel;
	private System.Windows.Forms.Button _okButton;
	private System.Windows.Forms.Button _cancelButton;
	private System.Windows.Forms.Button _resetButton;
	#endregion
	#region Instance Constructor/Destructor
	/// <summary>
	/// Each enum box gets its enum type before items are narrowed. Alignment offers only Center and
	/// Inset, and both cap boxes drop AnchorMask and NoAnchor from the full LineCap list.
	/// </summary>
	public StrokeEditorForm()
	{
		InitializeComponent();

		this._dashStyleBox.EnumType = typeof(System.Drawing.Drawing2D.DashStyle);
		this._alignmentBox.EnumType = typeof(System.Drawing.Drawing2D.PenAlignment);
		this._alignmentBox.SetItems(new object[] {
													 PenAlignment.Center,
													 PenAlignment.Inset
												 });

		this._startCapBox.EnumType = typeof(System.Drawing.Drawing2D.LineCap);
		this._startCapBox.RemoveItems(new object[] {
													   LineCap.AnchorMask,
													   LineCap.NoAnchor
												   });
		this._endCapBox.EnumType = typeof(System.Drawing.Drawing2D.LineCap);
		this._endCapBox.RemoveItems(new object[] {
													 LineCap.AnchorMask,
													 LineCap.NoAnchor
												 });

		this._dashCapBox.EnumType = typeof(System.Drawing.Drawing2D.DashCap);
		this._lineJoinBox.EnumType = typeof(System.Drawing.Drawing2D.LineJoin);

		this._updating = false;
		// This replaces the designer's fixed "0".."8" width items with values scaled to
		// DefaultUnit and DefaultScale.
		this.PopulateWidthUnits();

		this._colorButton.SetSelectedColor(Belvefen.Drawing.Styles.Stroke.DefaultColor);
	}

	/// <summary>
	/// Clearing StrokeChanged releases subscribers, and dropping _workingStroke releases the edited
	/// copy if TakeStroke was never called.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if(disposing)
		{
			if(this.components != null)
			{
				this.components.Dispose();
				this.components = null;
			}
			this.StrokeChanged = null;
			this._workingStroke = null;
		}
		base.Dispose(disposing);
	}
	#endregion
	#region Protected/Private Static Methods
	/// <summary>
	/// Nothing is drawn when either end is Custom, so Custom items show no line. The pen is sized
	/// from the row height; for example, a 15-pixel row gives a 6-pixel pen. Each end is pulled in
	/// by the pen width plus one so that a cap reaching past the line end stays inside the bounds;
	/// for example, Left 0 and Right 100 with that pen draw from x=7 to x=93.
	/// </summary>
	internal static void DrawCapPreview(ItemDrawArgs control, System.Drawing.Drawing2D.LineCap startCap, System.Drawing.Drawing2D.LineCap endCap)
	{
		if(startCap == LineCap.Custom || endCap == LineCap.Custom)
			return;
		
		using(System.Drawing.Pen pen = new System.Drawing.Pen(control.ForeColor))
		{
			pen.Width = control.Bounds.Height / 2.5f;
			pen.StartCap = startCap;
			pen.EndCap = endCap;

			System.Drawing.Rectangle clientRectangle = control.Bounds;
			// The shared Graphics settings are saved here and restored in finally, so the combo
			// box's later drawing is unaffected even if DrawLine throws.
			System.Drawing.Drawing2D.SmoothingMode sm = control.Graphics.SmoothingMode;
			System.Drawing.Drawing2D.CompositingQuality cq = control.Graphics.CompositingQuality;
			
			try 
			{
				control.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				control.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;
			
				control.Graphics.DrawLine(pen, 
					clientRectangle.Left + pen.Width + 1, 
					clientRectangle.Top + clientRectangle.Height / 2, 
					clientRectangle.Right - pen.Width - 1, 
					clientRectangle.Top + clientRectangle.Height / 2);
			}
			finally
			{
				control.Graphics.SmoothingMode = sm;
				control.Graphics.CompositingQuality = cq;
			}
		}

	}
	
	/// <summary>
	/// Draws two segments that meet at a point so the join style is visible. For bounds 0,0,100,14
	/// the pen is 4 wide and the points are (0,4), (60,7) and (0,10); the apex sits at Right minus
	/// Width/2.5.
	/// </summary>
	internal static void DrawJoinPreview(ItemDrawArgs control)
	{
		using(System.Drawing.Pen pen = new System.Drawing.Pen(control.ForeColor))
		{
			pen.Width = control.Bounds.Height / 3.5f;
			pen.LineJoin = (System.Drawing.Drawing2D.LineJoin)control.GetValue();

			System.Drawing.Rectangle clientRectangle = control.Bounds;
			System.Drawing.Drawing2D.SmoothingMode sm = control.Graphics.SmoothingMode;
			System.Drawing.Drawing2D.CompositingQuality cq = control.Graphics.CompositingQuality;
			
			try 
			{
				control.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				control.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;
			
				control.Graphics.DrawLines(pen, new System.Drawing.PointF[] {
																				new System.Drawing.PointF(clientRectangle.Left, clientRectangle.Top + pen.Width), 
																				new System.Drawing.PointF(clientRectangle.Right - clientRectangle.Width / 2.5f, clientRectangle.Top + clientRectangle.Height / 2),
																				new System.Drawing.PointF(clientRectangle.Left, clientRectangle.Bottom - pen.Width)
																			});
			}
			finally
			{
				control.Graphics.SmoothingMode = sm;
				control.Graphics.CompositingQuality = cq;
			}
		}
	}

	/// <summary>
	/// Parses with the current culture's number format and the Float style, which accepts a sign, a
	/// decimal point and an exponent but no thousands separator. The result is narrowed to float;
	/// on failure d is 0, so i is 0 and false is returned.
	/// </summary>
	private static bool TryParse(String s, out float i)
	{
		double d;
		bool ret = 
			double.TryParse(s, 
			System.Globalization.NumberStyles.Float, 
			System.Globalization.NumberFormatInfo.CurrentInfo, out d);
		i = (float)d;
		return ret;
	}

	/// <summary>
	/// Draws a horizontal line through the vertical middle. It ends at Right - 1 so the last pixel
	/// stays inside the bounds.
	/// </summary>
	private static void DrawStroke(ItemDrawArgs control, System.Drawing.Pen pen)
	{
		System.Drawing.Rectangle clientRectangle = control.Bounds;
		control.Graphics.DrawLine(pen, 
			clientRectangle.Left, clientRectangle.Top + clientRectangle.Height / 2, 
			clientRectangle.Right - 1, clientRectangle.Top + clientRectangle.Height / 2);
	}
	#endregion
	#region Instance Events
	/// <summary>
	/// Raised when EditStroke returns, at the end of LoadFromStroke, and when the fill editor
	/// reports a live change.
	/// </summary>
	[DescriptionAttribute("The Stroke has changed, and samples should be refreshed.")]
	[CategoryAttribute("Sample")]
	public event EventHandler StrokeChanged;
	#endregion
	#region Instance Event Handlers
	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		// Runs after base.OnLoad so the three panels are arranged once the base form has loaded.
		this.LayoutTwoColumns(this._table, this._samplePanel, this._buttonPanel);
	}
	#endregion
	#region Instance Methods

	/// <summary>
	/// A null stroke starts the edit from a new Stroke; otherwise the edit works on a clone, so the
	/// caller's object is never modified. For the duration of the dialog, the parent's Stroke
	/// points at the working copy. The finally block puts the original back even if ShowDialog
	/// throws. StrokeChanged fires whatever the dialog result is, and the caller must use
	/// TakeStroke to get the edited stroke.
	/// </summary>
	public System.Windows.Forms.DialogResult EditStroke(IServiceProvider sp, Belvefen.Drawing.Styles.Stroke stroke, Belvefen.Drawing.Styles.IStrokeParent parent)
	{
		this._workingStroke = stroke == null ? new Belvefen.Drawing.Styles.Stroke() : (Belvefen.Drawing.Styles.Stroke)((Belvefen.Drawing.Styles.Appearance)stroke).Clone();
		
		DialogResult dr;
		try 
		{
			if(parent != null)
				parent.Stroke = this._workingStroke;
			dr = base.ShowDialog(sp);
		}
		finally
		{
			if(parent != null)
				parent.Stroke = stroke;
		}
		if(this.StrokeChanged != null)
			this.StrokeChanged(this, EventArgs.Empty);
		return dr;
	}

	/// <summary>
	/// Hands the working copy to the caller and forgets it, so a second call returns null.
	/// </summary>
	public Belvefen.Drawing.Styles.Stroke TakeStroke()
	{
		Belvefen.Drawing.Styles.Stroke ret = this._workingStroke;
		this._workingStroke = null;
		return ret;
	}

	/// <summary>
	/// Builds the width list as the default string, "0", and then eight multiples of f. For
	/// example, Millimeter at DefaultScale 1 gives 0.25, 0.5 … 2.0, and Inch at scale 2 gives 0.005
	/// … 0.04. Because i * f is a double, these items reach OnWidthDraw as doubles while the first
	/// two stay strings.
	/// </summary>
	protected override void PopulateWidthUnits()
	{
		string unitString = this.DefaultUnit.ToString();
		double f = 1;
		switch(this.DefaultUnit)
		{
			case(GraphicsUnit.Document):
				f = 5;
				break;
			case(GraphicsUnit.Inch):
				f = 0.01;
				break;
			case(GraphicsUnit.Millimeter):
				f = 0.25;
				break;
		}
		f /= this.DefaultScale;

		this._unitValueLabel.Text = unitString;

		this._widthBox.Items.Clear();
		this._widthBox.Items.Add(Belvefen.Drawing.Design.Strings.DefaultString);
		this._widthBox.Items.Add("0");
		for(int i=1; i <= 8; ++i)
			this._widthBox.Items.Add(i * f);
	}

	/// <summary>
	/// The color button reflects the stroke only when the fill is a SolidFill with its color set.
	/// For any other kind of fill, or with no fill, UseColor is turned off.
	/// </summary>
	protected override void LoadFromStroke()
	{
		Belvefen.Drawing.Styles.SolidFill fill = this._workingStroke.Fill as Belvefen.Drawing.Styles.SolidFill;
		if(fill != null)
		{
			if(fill.ColorIsSet)
				this._colorButton.SetSelectedColor(this._workingStroke.Color);
			this._colorButton.UseColor = fill.ColorIsSet;
		}
		else
			this._colorButton.UseColor = false;

		this._opacityControl.SetOpacity(this._workingStroke.Opacity);

		// A set width is written as text with index -1 and formatted in the current culture, which
		// is the culture TryParse reads back with. An unset width selects the default string at
		// index 0.
		if(this._workingStroke.WidthIsSet)
		{
			this._widthBox.SelectedIndex = -1;
			this._widthBox.Text = this._workingStroke.Width.ToString(System.Globalization.CultureInfo.CurrentCulture);
		}
		else
			this._widthBox.SelectedIndex = 0;

		// An unset TransformWidth shows as checked, which matches OnTransformWidthcheckedChanged,
		// where checking the box resets the value rather than storing true.
		this._transformWidthBox.Checked = !this._workingStroke.TransformWidthIsSet || this._workingStroke.TransformWidth;
		
		this._dashStyleBox.EnumValue = this._workingStroke.DashStyleIsSet ? this._workingStroke.DashStyle : (object)null;
		// The Customize buttons and their labels are enabled only when the matching value is
		// explicitly Custom.
		this._dashPatternLabel.Enabled = this._workingStroke.DashStyleIsSet && this._workingStroke.DashStyle == DashStyle.Custom;
		this._dashPatternButton.Enabled = this._dashPatternLabel.Enabled;

		this._alignmentBox.EnumValue = this._workingStroke.AlignmentIsSet ? this._workingStroke.Alignment : (object)null;

		this._startCapBox.EnumValue = this._workingStroke.StartCapIsSet ? this._workingStroke.StartCap : (object)null;
		this._customStartCapLabel.Enabled = this._workingStroke.StartCapIsSet && this._workingStroke.StartCap == LineCap.Custom;
		this._customStartCapButton.Enabled = this._customStartCapLabel.Enabled;
		
		this._endCapBox.EnumValue = this._workingStroke.EndCapIsSet ? this._workingStroke.EndCap : (object)null;
		this._customEndCapLabel.Enabled = this._workingStroke.EndCapIsSet && this._workingStroke.EndCap == LineCap.Custom;
		this._customEndCapButton.Enabled = this._customEndCapLabel.Enabled;
		
		this._dashCapBox.EnumValue = this._workingStroke.DashCapIsSet ? this._workingStroke.DashCap : (object)null;
		this._lineJoinBox.EnumValue = this._workingStroke.LineJoinIsSet ? this._workingStroke.LineJoin : (object)null;

		// The reset button and both samples are enabled only when the stroke differs from its
		// defaults; OnSamplePaint likewise skips drawing a default stroke.
		bool notDefault = !this._workingStroke.IsDefault;
		this._resetButton.Enabled = notDefault;			
		this._sampleControlWhite.Enabled = notDefault;
		this._sampleControlBlack.Enabled = notDefault;
		this._sampleControlWhite.Invalidate();
		this._sampleControlBlack.Invalidate();

		if(this.StrokeChanged != null)
			this.StrokeChanged(this, EventArgs.Empty);
	}

	/// <summary>
	/// When the width box shows an error, it is returned to the default item and the error is
	/// cleared. Selecting index 0 can raise SelectedIndexChanged, which goes through
	/// OnWidthIndexChanged to OnWidthValidating and resets the width unless _updating is set.
	/// </summary>
	protected override void ClearInputErrors()
	{
		if(string.IsNullOrEmpty(this._errorProvider.GetError(this._widthBox)) == false)
		{
			this._widthBox.SelectedIndex = 0;
			this._errorProvider.SetError(this._widthBox, "");
		}

		this._opacityControl.UpdateDisplay();
	}
	#endregion
	#region Instance Eventhandlers
	private void OnResetValues(object sender, EventArgs e)
	{
		this._workingStroke.Reset();
		this.RefreshControls();
	}

	/// <summary>
	/// Both sample canvases share this handler and each draws into its own client rectangle, so the
	/// stroke is shown over a white and over a black background.
	/// </summary>
	private void OnSamplePaint(object sender, PaintEventArgs e)
	{
		if(this._workingStroke.IsDefault)
			return;
		this._workingStroke.DrawSample(e.Graphics, (Belvefen.Drawing.FRectangle)((Control)sender).ClientRectangle, this.GetRootPicture());
	}

	private void OnColorChanged(object sender, EventArgs e)
	{
		// The fill's opacity state is captured before the fill is replaced or recolored, then
		// reapplied afterwards. A solid fill with opacity 0.5 therefore keeps 0.5 after a color
		// change.
		bool haveOpacity = this._workingStroke.FillIsSet && this._workingStroke.Fill.OpacityIsSet;
		float o = this._workingStroke.Opacity;
		
		ColorPickerButton cb = (ColorPickerButton)sender;
		Color c = cb.SelectedColor();
		Belvefen.Drawing.Styles.SolidFill fill = this._workingStroke.Fill as Belvefen.Drawing.Styles.SolidFill;
		// Any fill that is not a SolidFill (including none) is replaced here by a new SolidFill.
		// Turning the color off only resets the color of an existing solid fill.
		if(cb.UseColor)
		{
			if(fill == null)
			{
				fill = new Belvefen.Drawing.Styles.SolidFill(c);
				this._workingStroke.Fill = fill;
			}
			else
				fill.Color = c;
		}
		else
			fill?.ResetColor();

		if(haveOpacity && fill != null)
			fill.Opacity = o;

		this.RefreshControls();
	}

	/// <summary>
	/// The fill editor is seeded with the stroke's default color and wired so that its live changes
	/// repaint the samples. Only an OK result replaces the stroke's fill. The form is disposed in
	/// finally whatever the outcome.
	/// </summary>
	private void OnFillEditClicked(object sender, EventArgs e)
	{
		FillEditorForm form = new FillEditorForm();
		try
		{
			form.SetSolidColor(Belvefen.Drawing.Styles.Stroke.DefaultColor);
			form.StartPosition = FormStartPosition.CenterParent;
			form.FillChanged += new EventHandler(this.OnFillSampleChanged);
			if(form.EditFill(this.GetServiceProvider(), this._workingStroke.Fill, this._workingStroke) == DialogResult.OK)
			{
				this._workingStroke.Fill = form.GetDesignerHost();
				this.RefreshControls();
			}
		}
		finally
		{
			form.Dispose();
		}
	}

	/// <summary>
	/// Only repaints the samples and notifies listeners; _workingStroke is not touched here.
	/// </summary>
	private void OnFillSampleChanged(object sender, EventArgs e)
	{
		this._sampleControlWhite.Invalidate();
		this._sampleControlBlack.Invalidate();
		if(this.StrokeChanged != null)
			this.StrokeChanged(this, EventArgs.Empty);
	}

	private void OnOpacityValueChanged(object sender, EventArgs e)
	{
		this._workingStroke.Opacity = this._opacityControl.GetOpacity();
		this.RefreshControls();
	}

	/// <summary>
	/// The default string resets the width. Any other text must parse to a value of 0 or more:
	/// "2.5" sets Width to 2.5, while "-1" or "abc" shows an error and leaves the stroke and
	/// controls as they were. e.Cancel is never set, so focus still leaves the box.
	/// </summary>
	private void OnWidthValidating(object sender, System.ComponentModel.CancelEventArgs e)
	{
		ComboBox box = (ComboBox)sender;
		if(box.Text == Belvefen.Drawing.Design.Strings.DefaultString)
			this._workingStroke.ResetWidth();
		else
		{
			float width;
			if(!StrokeEditorForm.TryParse(box.Text, out width) || width < 0)
			{
				this._errorProvider.SetError(box, "Please a non-negative floating-point number.");
				return;
			}
			this._workingStroke.Width = width;
		}
		this._errorProvider.SetError(box, "");
		this.RefreshControls();
	}

	/// <summary>
	/// Reuses the validation logic with a throwaway CancelEventArgs so that picking a list item
	/// applies it at once.
	/// </summary>
	private void OnWidthIndexChanged(object sender, EventArgs e)
	{
		if(this._updating)
			return;
		this.OnWidthValidating(sender, new System.ComponentModel.CancelEventArgs());
	}

	private void OnWidthDraw(object sender, ItemDrawArgs control)
	{
		float width;
		object o = control.GetValue();
		// Double items come from PopulateWidthUnits, and string items are parsed. The default
		// string fails to parse and negative text is rejected, so those rows draw no line.
		if(o is double )
		{
			double d = (double)o;
			width = (float)d;
		}
		else
		{
			string s = control.GetValue() as string;
			if(s == null || !StrokeEditorForm.TryParse(s, out width) || width < 0)
				return;
		}
		// The preview pen is scaled by Scaling.X; for example, a width of 2 at Scaling.X 1.5 draws
		// a 3-pixel line.
		width *= this.Scaling.X;
		
		using(Pen pen = new Pen(control.ForeColor, width))
			StrokeEditorForm.DrawStroke(control, pen);
	}

	/// <summary>
	/// Checked clears the setting so the default applies, and unchecked stores an explicit false.
	/// This mirrors how LoadFromStroke reads the value.
	/// </summary>
	private void OnTransformWidthcheckedChanged(object sender, EventArgs e)
	{
		if(this._transformWidthBox.Checked)
			this._workingStroke.ResetTransformWidth();
		else
			this._workingStroke.TransformWidth = false;
		this.RefreshControls();
	}

	/// <summary>
	/// A null EnumValue means the "not set" choice and resets the property. The other enum handlers
	/// below follow the same pattern for their own property.
	/// </summary>
	private void OnDashStyleIndexChanged(object sender, EventArgs e)
	{
		object o = ((EnumComboBox)sender).EnumValue;
		if(o == null)
			this._workingStroke.ResetDashStyle();
		else
			this._workingStroke.DashStyle = (DashStyle)o;
		this.RefreshControls();
	}

	private void OnDashStyleDraw(object sender, ItemDrawArgs control)
	{
		// Every dash style is previewed with a fixed pen width of 2 in the item's fore color.
		using(Pen workingPen = new Pen(control.ForeColor, 2))
		{
			workingPen.DashStyle = (DashStyle)control.GetValue();
			// A custom style previews with the working stroke's own pattern, when it has one.
			if(workingPen.DashStyle == DashStyle.Custom && this._workingStroke.DashPattern.Count != 0)
				workingPen.DashPattern = this._workingStroke.DashPattern.ToArray();
			StrokeEditorForm.DrawStroke(control, workingPen);
		}
	}

	private void OnDashPatternClicked(object sender, EventArgs e)
	{
		// The dialog edits a copied array, so Cancel leaves DashPattern unchanged. On OK the
		// pattern is cleared and refilled, and an empty result leaves it empty. The early return
		// skips RefreshControls, but finally still disposes the form.
		Belvefen.Drawing.Styles.DashSegment[] array = new Belvefen.Drawing.Styles.DashSegment[this._workingStroke.DashPattern.Count];
		this._workingStroke.DashPattern.CopyTo(array, 0);
		DashPatternForm form = new DashPatternForm();
		try
		{
			form.SetSegments(array);
			if(this.GetEditorService().ShowDialog(form) != DialogResult.OK)
				return;
			this._workingStroke.DashPattern.Clear();
			array = form.GetSegments();
			if(array.Length != 0)
				this._workingStroke.DashPattern.AddRange(array);
		}
		finally
		{
			form.Dispose();
		}
		this.RefreshControls();
	}

	private void OnAlignmentIndexChanged(object sender, EventArgs e)
	{
		object o = ((EnumComboBox)sender).EnumValue;
		if(o == null)
			this._workingStroke.ResetAlignment();
		else
			this._workingStroke.Alignment = (System.Drawing.Drawing2D.PenAlignment)o;
		this.RefreshControls();
	}

	private void OnStartCapIndexChanged(object sender, EventArgs e)
	{
		object o = ((EnumComboBox)sender).EnumValue;
		if(o == null)
			this._workingStroke.ResetStartCap();
		else
			this._workingStroke.StartCap = (System.Drawing.Drawing2D.LineCap)o;
		this.RefreshControls();
	}

	private void OnEndCapIndexChanged(object sender, EventArgs e)
	{
		object o = ((EnumComboBox)sender).EnumValue;
		if(o == null)
			this._workingStroke.ResetEndCap();
		else
			this._workingStroke.EndCap = (System.Drawing.Drawing2D.LineCap)o;
		this.RefreshControls();
	}

	private void OnDashCapIndexChanged(object sender, EventArgs e)
	{
		object o = ((EnumComboBox)sender).EnumValue;
		if(o == null)
			this._workingStroke.ResetDashCap();
		else
			this._workingStroke.DashCap = (System.Drawing.Drawing2D.DashCap)o;
		this.RefreshControls();
	}

	private void OnStartCapDraw(object sender, ItemDrawArgs control)
	{
		// The chosen cap is shown at the start of the line with a Flat end, so only one cap shape
		// is visible.
		StrokeEditorForm.DrawCapPreview(control, (LineCap)control.GetValue(), LineCap.Flat);
	}

	private void OnEndCapDraw(object sender, ItemDrawArgs control)
	{
		StrokeEditorForm.DrawCapPreview(control, LineCap.Flat, (LineCap)control.GetValue());
	}

	/// <summary>
	/// Each DashCap is mapped to the LineCap of the same shape and drawn at both ends. Any other
	/// value, including Flat, stays Flat.
	/// </summary>
	private void OnDashCapDraw(object sender, ItemDrawArgs control)
	{
		LineCap cap = LineCap.Flat;
		switch((DashCap)control.GetValue())
		{
			case(System.Drawing.Drawing2D.DashCap.Round):
				cap = LineCap.Round;
				break;
			case(System.Drawing.Drawing2D.DashCap.Triangle):
				cap = LineCap.Triangle;
				break;
		}
		StrokeEditorForm.DrawCapPreview(control, cap, cap);
	}

	/// <summary>
	/// The current custom cap is passed only when one is set. A null result, meaning the dialog was
	/// cancelled, leaves the stroke untouched.
	/// </summary>
	private void OnStartCapClicked(object sender, EventArgs e)
	{
		Belvefen.Drawing.Styles.CustomCap oc = null;
		if(this._workingStroke.CustomStartCapIsSet)
			oc = this._workingStroke.CustomStartCap;
		oc = this.CustomCapClicked(oc);
		if(oc == null)
			return;
		this._workingStroke.CustomStartCap = oc;
		this.RefreshControls();
	}

	private void OnEndCapClicked(object sender, EventArgs e)
	{
		Belvefen.Drawing.Styles.CustomCap oc = null;
		if(this._workingStroke.CustomEndCapIsSet)
			oc = this._workingStroke.CustomEndCap;
		oc = this.CustomCapClicked(oc);
		if(oc == null)
			return;
		this._workingStroke.CustomEndCap = oc;
		this.RefreshControls();
	}

	/// <summary>
	/// The cap is cloned on the way into the dialog and again on the way out, so the form never
	/// holds the stroke's own cap and the returned cap is independent of the disposed form. An
	/// existing cap must be an ArrowCap for the cast to succeed.
	/// </summary>
	private Belvefen.Drawing.Styles.CustomCap CustomCapClicked(Belvefen.Drawing.Styles.CustomCap cap)
	{
		CustomCapForm form = new CustomCapForm();
		try
		{
			if(cap != null)
				form.SetCap((Belvefen.Drawing.Styles.ArrowCap)cap.Clone());
			return this.GetEditorService().ShowDialog(form) == DialogResult.OK ? ((Belvefen.Drawing.Styles.CustomCap)form.GetCap()).Clone() : null;
		}
		finally
		{
			form.Dispose();
		}
	}

	private void OnLineJoinIndexChanged(object sender, EventArgs e)
	{
		object o = ((EnumComboBox)sender).EnumValue;
		if(o == null)
			this._workingStroke.ResetLineJoin();
		else
			this._workingStroke.LineJoin = (System.Drawing.Drawing2D.LineJoin)o;
		this.RefreshControls();
	}

	private void OnLineJoinDraw(object sender, ItemDrawArgs control)
	{
		StrokeEditorForm.DrawJoinPreview(control);
	}
	#endregion
	#region Designer
	/// <summary>
	/// Creates all controls in a 4-column, 9-row table of label and control pairs, above the two
	/// sample canvases and the OK/Cancel/Reset row. It also wires each control to its handler
	/// above. The fixed width items and the colors set here are overwritten later by the
	/// constructor.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		this._toolTip = new System.Windows.Forms.ToolTip(this.components);
		this._transformWidthBox = new System.Windows.Forms.CheckBox();
		this._customStartCapButton = new System.Windows.Forms.Button();
		this._customEndCapButton = new System.Windows.Forms.Button();
		this._dashPatternButton = new System.Windows.Forms.Button();
		this._alignmentBox = new EnumComboBox();
		this._sampleControlWhite = new AntiAliasCanvas();
		this._widthBox = new SampleComboBox();
		this._dashStyleBox = new EnumComboBox();
		this._colorButton = new ColorPickerButton();
		this._fillEditButton = new System.Windows.Forms.Button();
		this._startCapBox = new EnumComboBox();
		this._endCapBox = new EnumComboBox();
		this._dashCapBox = new EnumComboBox();
		this._lineJoinBox = new EnumComboBox();
		this._sampleControlBlack = new AntiAliasCanvas();
		this._customStartCapLabel = new System.Windows.Forms.Label();
		this._customEndCapLabel = new System.Windows.Forms.Label();
		this._dashPatternLabel = new System.Windows.Forms.Label();
		this._unitLabel = new System.Windows.Forms.Label();
		this._alignmentLabel = new System.Windows.Forms.Label();
		this._dashStyleLabel = new System.Windows.Forms.Label();
		this._widthLabel = new System.Windows.Forms.Label();
		this._opacityControl = new OpacityControl();
		this._colorLabel = new System.Windows.Forms.Label();
		this._errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
		this._fillLabel = new System.Windows.Forms.Label();
		this._opacityLabel = new System.Windows.Forms.Label();
		this._startCapLabel = new System.Windows.Forms.Label();
		this._endCapLabel = new System.Windows.Forms.Label();
		this._dashCapLabel = new System.Windows.Forms.Label();
		this._unitValueLabel = new System.Windows.Forms.Label();
		this._lineJoinLabel = new System.Windows.Forms.Label();
		this._table = new System.Windows.Forms.TableLayoutPanel();
		this._samplePanel = new System.Windows.Forms.TableLayoutPanel();
		this._buttonPanel = new System.Windows.Forms.FlowLayoutPanel();
		this._okButton = new System.Windows.Forms.Button();
		this._cancelButton = new System.Windows.Forms.Button();
		this._resetButton = new System.Windows.Forms.Button();
		((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
		this._table.SuspendLayout();
		this._samplePanel.SuspendLayout();
		this._buttonPanel.SuspendLayout();
		this.SuspendLayout();
		// 
		// _transformWidthBox
		// 
		this._transformWidthBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._transformWidthBox.AutoSize = true;
		this._transformWidthBox.Location = new System.Drawing.Point(60, 75);
		this._transformWidthBox.Margin = new System.Windows.Forms.Padding(1);
		this._transformWidthBox.Name = "_transformWidthBox";
		this._transformWidthBox.Size = new System.Drawing.Size(101, 17);
		this._transformWidthBox.TabIndex = 10;
		this._transformWidthBox.Text = "TransformWidth";
		this._toolTip.SetToolTip(this._transformWidthBox, "Uncheck to make the Stroke width constant as you zoom in and out.");
		this._transformWidthBox.CheckedChanged += new System.EventHandler(this.OnTransformWidthcheckedChanged);
		// 
		// _customStartCapButton
		// 
		this._customStartCapButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._customStartCapButton.Enabled = false;
		this._customStartCapButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this._customStartCapButton.Location = new System.Drawing.Point(270, 142);
		this._customStartCapButton.Margin = new System.Windows.Forms.Padding(1);
		this._customStartCapButton.Name = "_customStartCapButton";
		this._customStartCapButton.Size = new System.Drawing.Size(121, 23);
		this._customStartCapButton.TabIndex = 20;
		this._customStartCapButton.Text = "Customize...";
		this._toolTip.SetToolTip(this._customStartCapButton, "Customize the CustomEndCap used to draw the beginning of lines");
		this._customStartCapButton.Click += new System.EventHandler(this.OnStartCapClicked);
		// 
		// _customEndCapButton
		// 
		this._customEndCapButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._customEndCapButton.Enabled = false;
		this._customEndCapButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this._customEndCapButton.Location = new System.Drawing.Point(270, 167);
		this._customEndCapButton.Margin = new System.Windows.Forms.Padding(1);
		this._customEndCapButton.Name = "_customEndCapButton";
		this._customEndCapButton.Size = new System.Drawing.Size(121, 23);
		this._customEndCapButton.TabIndex = 24;
		this._customEndCapButton.Text = "Customize...";
		this._toolTip.SetToolTip(this._customEndCapButton, "Customize the CustomEndCap used to draw the end of lines");
		this._customEndCapButton.Click += new System.EventHandler(this.OnEndCapClicked);
		// 
		// _dashPatternButton
		// 
		this._dashPatternButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._dashPatternButton.Enabled = false;
		this._dashPatternButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this._dashPatternButton.Location = new System.Drawing.Point(270, 94);
		this._dashPatternButton.Margin = new System.Windows.Forms.Padding(1);
		this._dashPatternButton.Name = "_dashPatternButton";
		this._dashPatternButton.Size = new System.Drawing.Size(121, 23);
		this._dashPatternButton.TabIndex = 14;
		this._dashPatternButton.Text = "Customize...";
		this._toolTip.SetToolTip(this._dashPatternButton, "Customize the DashPattern");
		this._dashPatternButton.Click += new System.EventHandler(this.OnDashPatternClicked);
		// 
		// _alignmentBox
		// 
		this._alignmentBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._alignmentBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
		this._alignmentBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this._alignmentBox.Location = new System.Drawing.Point(270, 192);
		this._alignmentBox.Margin = new System.Windows.Forms.Padding(1);
		this._alignmentBox.Name = "_alignmentBox";
		this._alignmentBox.Size = new System.Drawing.Size(121, 21);
		this._alignmentBox.TabIndex = 28;
		this._toolTip.SetToolTip(this._alignmentBox, "Select a PenAlignment value");
		this._alignmentBox.SelectedIndexChanged += new System.EventHandler(this.OnAlignmentIndexChanged);
		// 
		// _sampleControlWhite
		// 
		this._sampleControlWhite.BackColor = System.Drawing.Color.White;
		this._sampleControlWhite.Dock = System.Windows.Forms.DockStyle.Fill;
		this._sampleControlWhite.Enabled = false;
		this._sampleControlWhite.Location = new System.Drawing.Point(1, 1);
		this._sampleControlWhite.Margin = new System.Windows.Forms.Padding(1);
		this._sampleControlWhite.Name = "_sampleControlWhite";
		this._sampleControlWhite.Size = new System.Drawing.Size(194, 72);
		this._sampleControlWhite.TabIndex = 0;
		this._toolTip.SetToolTip(this._sampleControlWhite, "A preview of the Stroke");
		this._sampleControlWhite.Paint += new System.Windows.Forms.PaintEventHandler(this.OnSamplePaint);
		// 
		// _widthBox
		// 
		this._widthBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._widthBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
		this._widthBox.Items.AddRange(new object[] {
													   "(not set)",
													   "0",
													   "1",
													   "2",
													   "3",
													   "4",
													   "5",
													   "6",
													   "7",
													   "8"});
		this._widthBox.Location = new System.Drawing.Point(60, 52);
		this._widthBox.Margin = new System.Windows.Forms.Padding(1);
		this._widthBox.MaxDropDownItems = 10;
		this._widthBox.Name = "_widthBox";
		this._widthBox.DrawBorder = false;
		this._widthBox.SamplePadding = 3;
		this._widthBox.Size = new System.Drawing.Size(121, 21);
		this._widthBox.TabIndex = 7;
		this._widthBox.Text = "0";
		this._toolTip.SetToolTip(this._widthBox, "Select or enter a pen Width");
		this._widthBox.SampleDraw += new CapSelectionHandler(this.OnWidthDraw);
		this._widthBox.SelectedIndexChanged += new System.EventHandler(this.OnWidthIndexChanged);
		this._widthBox.Validating += new System.ComponentModel.CancelEventHandler(this.OnWidthValidating);
		// 
		// _dashStyleBox
		// 
		this._dashStyleBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._dashStyleBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
		this._dashStyleBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this._dashStyleBox.Location = new System.Drawing.Point(60, 95);
		this._dashStyleBox.Margin = new System.Windows.Forms.Padding(1);
		this._dashStyleBox.Name = "_dashStyleBox";
		((SampleComboBox)this._dashStyleBox).DrawBorder = false;
		((SampleComboBox)this._dashStyleBox).SamplePadding = 2;
		this._dashStyleBox.Size = new System.Drawing.Size(121, 21);
		this._dashStyleBox.TabIndex = 12;
		this._toolTip.SetToolTip(this._dashStyleBox, "Select a DashStyle");
		((SampleComboBox)this._dashStyleBox).SampleDraw += new CapSelectionHandler(this.OnDashStyleDraw);
		this._dashStyleBox.SelectedIndexChanged += new System.EventHandler(this.OnDashStyleIndexChanged);
		// 
		// _colorButton
		// 
		this._colorButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._colorButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this._colorButton.Location = new System.Drawing.Point(60, 1);
		this._colorButton.Margin = new System.Windows.Forms.Padding(1);
		this._colorButton.Name = "_colorButton";
		this._colorButton.SetSelectedColor(System.Drawing.Color.FromArgb(0, 0, 0));
		this._colorButton.Size = new System.Drawing.Size(121, 23);
		this._colorButton.TabIndex = 1;
		this._toolTip.SetToolTip(this._colorButton, "Select a Color");
		this._colorButton.AddSelectedColorChanged(new System.EventHandler(this.OnColorChanged));
		// 
		// _fillEditButton
		// 
		this._fillEditButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._fillEditButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this._fillEditButton.Location = new System.Drawing.Point(270, 1);
		this._fillEditButton.Margin = new System.Windows.Forms.Padding(1);
		this._fillEditButton.Name = "_fillEditButton";
		this._fillEditButton.Size = new System.Drawing.Size(121, 23);
		this._fillEditButton.TabIndex = 3;
		this._fillEditButton.Text = "Properties...";
		this._toolTip.SetToolTip(this._fillEditButton, "Modify the Fill");
		this._fillEditButton.Click += new System.EventHandler(this.OnFillEditClicked);
		// 
		// _startCapBox
		// 
		this._startCapBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._startCapBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
		this._startCapBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this._startCapBox.Location = new System.Drawing.Point(60, 143);
		this._startCapBox.Margin = new System.Windows.Forms.Padding(1);
		this._startCapBox.Name = "_startCapBox";
		((SampleComboBox)this._startCapBox).DrawBorder = false;
		((SampleComboBox)this._startCapBox).SamplePadding = 3;
		this._startCapBox.Size = new System.Drawing.Size(121, 21);
		this._startCapBox.TabIndex = 18;
		this._toolTip.SetToolTip(this._startCapBox, "Select a LineCap value");
		((SampleComboBox)this._startCapBox).SampleDraw += new CapSelectionHandler(this.OnStartCapDraw);
		this._startCapBox.SelectedIndexChanged += new System.EventHandler(this.OnStartCapIndexChanged);
		// 
		// _endCapBox
		// 
		this._endCapBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._endCapBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
		this._endCapBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this._endCapBox.Location = new System.Drawing.Point(60, 168);
		this._endCapBox.Margin = new System.Windows.Forms.Padding(1);
		this._endCapBox.Name = "_endCapBox";
		((SampleComboBox)this._endCapBox).DrawBorder = false;
		((SampleComboBox)this._endCapBox).SamplePadding = 3;
		this._endCapBox.Size = new System.Drawing.Size(121, 21);
		this._endCapBox.TabIndex = 22;
		this._toolTip.SetToolTip(this._endCapBox, "Select a LineCap value");
		((SampleComboBox)this._endCapBox).SampleDraw += new CapSelectionHandler(this.OnEndCapDraw);
		this._endCapBox.SelectedIndexChanged += new System.EventHandler(this.OnEndCapIndexChanged);
		// 
		// _dashCapBox
		// 
		this._dashCapBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._dashCapBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
		this._dashCapBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this._dashCapBox.Location = new System.Drawing.Point(60, 119);
		this._dashCapBox.Margin = new System.Windows.Forms.Padding(1);
		this._dashCapBox.Name = "_dashCapBox";
		((SampleComboBox)this._dashCapBox).DrawBorder = false;
		((SampleComboBox)this._dashCapBox).SamplePadding = 3;
		this._dashCapBox.Size = new System.Drawing.Size(121, 21);
		this._dashCapBox.TabIndex = 16;
		this._toolTip.SetToolTip(this._dashCapBox, "Select a DashCap value");
		((SampleComboBox)this._dashCapBox).SampleDraw += new CapSelectionHandler(this.OnDashCapDraw);
		this._dashCapBox.SelectedIndexChanged += new System.EventHandler(this.OnDashCapIndexChanged);
		// 
		// _lineJoinBox
		// 
		this._lineJoinBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._lineJoinBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
		this._lineJoinBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this._lineJoinBox.Location = new System.Drawing.Point(60, 192);
		this._lineJoinBox.Margin = new System.Windows.Forms.Padding(1);
		this._lineJoinBox.Name = "_lineJoinBox";
		((SampleComboBox)this._lineJoinBox).DrawBorder = false;
		((SampleComboBox)this._lineJoinBox).SamplePadding = 3;
		this._lineJoinBox.Size = new System.Drawing.Size(121, 21);
		this._lineJoinBox.TabIndex = 26;
		this._toolTip.SetToolTip(this._lineJoinBox, "Select a LineJoin value, which specifies how consecutive lines are joined");
		((SampleComboBox)this._lineJoinBox).SampleDraw += new CapSelectionHandler(this.OnLineJoinDraw);
		this._lineJoinBox.SelectedIndexChanged += new System.EventHandler(this.OnLineJoinIndexChanged);
		// 
		// _sampleControlBlack
		// 
		this._sampleControlBlack.BackColor = System.Drawing.Color.Black;
		this._sampleControlBlack.Dock = System.Windows.Forms.DockStyle.Fill;
		this._sampleControlBlack.Enabled = false;
		this._sampleControlBlack.Location = new System.Drawing.Point(197, 1);
		this._sampleControlBlack.Margin = new System.Windows.Forms.Padding(1);
		this._sampleControlBlack.Name = "_sampleControlBlack";
		this._sampleControlBlack.Size = new System.Drawing.Size(195, 72);
		this._sampleControlBlack.TabIndex = 1;
		this._toolTip.SetToolTip(this._sampleControlBlack, "A preview of the Stroke");
		this._sampleControlBlack.Paint += new System.Windows.Forms.PaintEventHandler(this.OnSamplePaint);
		// 
		// _customStartCapLabel
		// 
		this._customStartCapLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._customStartCapLabel.AutoSize = true;
		this._customStartCapLabel.Enabled = false;
		this._customStartCapLabel.Location = new System.Drawing.Point(183, 147);
		this._customStartCapLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
		this._customStartCapLabel.Name = "_customStartCapLabel";
		this._customStartCapLabel.Size = new System.Drawing.Size(86, 13);
		this._customStartCapLabel.TabIndex = 19;
		this._customStartCapLabel.Text = "CustomStartCap:";
		this._customStartCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _customEndCapLabel
		// 
		this._customEndCapLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._customEndCapLabel.AutoSize = true;
		this._customEndCapLabel.Enabled = false;
		this._customEndCapLabel.Location = new System.Drawing.Point(183, 172);
		this._customEndCapLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
		this._customEndCapLabel.Name = "_customEndCapLabel";
		this._customEndCapLabel.Size = new System.Drawing.Size(83, 13);
		this._customEndCapLabel.TabIndex = 23;
		this._customEndCapLabel.Text = "CustomEndCap:";
		this._customEndCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _dashPatternLabel
		// 
		this._dashPatternLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._dashPatternLabel.AutoSize = true;
		this._dashPatternLabel.Enabled = false;
		this._dashPatternLabel.Location = new System.Drawing.Point(183, 99);
		this._dashPatternLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
		this._dashPatternLabel.Name = "_dashPatternLabel";
		this._dashPatternLabel.Size = new System.Drawing.Size(69, 13);
		this._dashPatternLabel.TabIndex = 13;
		this._dashPatternLabel.Text = "DashPattern:";
		this._dashPatternLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _unitLabel
		// 
		this._unitLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._unitLabel.AutoSize = true;
		this._unitLabel.Location = new System.Drawing.Point(183, 56);
		this._unitLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
		this._unitLabel.Name = "_unitLabel";
		this._unitLabel.Size = new System.Drawing.Size(60, 13);
		this._unitLabel.TabIndex = 8;
		this._unitLabel.Text = "Width Unit:";
		this._unitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _alignmentLabel
		// 
		this._alignmentLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._alignmentLabel.AutoSize = true;
		this._alignmentLabel.Location = new System.Drawing.Point(183, 196);
		this._alignmentLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
		this._alignmentLabel.Name = "_alignmentLabel";
		this._alignmentLabel.Size = new System.Drawing.Size(56, 13);
		this._alignmentLabel.TabIndex = 27;
		this._alignmentLabel.Text = "Alignment:";
		this._alignmentLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _dashStyleLabel
		// 
		this._dashStyleLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._dashStyleLabel.AutoSize = true;
		this._dashStyleLabel.Location = new System.Drawing.Point(1, 99);
		this._dashStyleLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
		this._dashStyleLabel.Name = "_dashStyleLabel";
		this._dashStyleLabel.Size = new System.Drawing.Size(58, 13);
		this._dashStyleLabel.TabIndex = 11;
		this._dashStyleLabel.Text = "DashStyle:";
		this._dashStyleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _widthLabel
		// 
		this._widthLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._widthLabel.AutoSize = true;
		this._widthLabel.Location = new System.Drawing.Point(1, 56);
		this._widthLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
		this._widthLabel.Name = "_widthLabel";
		this._widthLabel.Size = new System.Drawing.Size(38, 13);
		this._widthLabel.TabIndex = 6;
		this._widthLabel.Text = "Width:";
		this._widthLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _opacityControl
		// 
		this._opacityControl.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._opacityControl.AutoSize = true;
		this._opacityControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		this._table.SetColumnSpan(this._opacityControl, 3);
		this._opacityControl.Location = new System.Drawing.Point(59, 26);
		this._opacityControl.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
		this._opacityControl.Name = "_opacityControl";
		this._opacityControl.SetOpacity(1f);
		this._opacityControl.Size = new System.Drawing.Size(214, 24);
		this._opacityControl.TabIndex = 5;
		this._opacityControl.OpacityChanged += new System.EventHandler(this.OnOpacityValueChanged);
		// 
		// _colorLabel
		// 
		this._colorLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._colorLabel.AutoSize = true;
		this._colorLabel.Location = new System.Drawing.Point(1, 6);
		this._colorLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
		this._colorLabel.Name = "_colorLabel";
		this._colorLabel.Size = new System.Drawing.Size(34, 13);
		this._colorLabel.TabIndex = 0;
		this._colorLabel.Text = "Color:";
		this._colorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _errorProvider
		// 
		this._errorProvider.ContainerControl = this;
		this._errorProvider.DataMember = "";
		// 
		// _fillLabel
		// 
		this._fillLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._fillLabel.AutoSize = true;
		this._fillLabel.Location = new System.Drawing.Point(183, 6);
		this._fillLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
		this._fillLabel.Name = "_fillLabel";
		this._fillLabel.Size = new System.Drawing.Size(22, 13);
		this._fillLabel.TabIndex = 2;
		this._fillLabel.Text = "Fill:";
		this._fillLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _opacityLabel
		// 
		this._opacityLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._opacityLabel.AutoSize = true;
		this._opacityLabel.Location = new System.Drawing.Point(1, 31);
		this._opacityLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
		this._opacityLabel.Name = "_opacityLabel";
		this._opacityLabel.Size = new System.Drawing.Size(46, 13);
		this._opacityLabel.TabIndex = 4;
		this._opacityLabel.Text = "Opacity:";
		this._opacityLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _startCapLabel
		// 
		this._startCapLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._startCapLabel.AutoSize = true;
		this._startCapLabel.Location = new System.Drawing.Point(1, 147);
		this._startCapLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
		this._startCapLabel.Name = "_startCapLabel";
		this._startCapLabel.Size = new System.Drawing.Size(51, 13);
		this._startCapLabel.TabIndex = 17;
		this._startCapLabel.Text = "StartCap:";
		this._startCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _endCapLabel
		// 
		this._endCapLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._endCapLabel.AutoSize = true;
		this._endCapLabel.Location = new System.Drawing.Point(1, 172);
		this._endCapLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
		this._endCapLabel.Name = "_endCapLabel";
		this._endCapLabel.Size = new System.Drawing.Size(48, 13);
		this._endCapLabel.TabIndex = 21;
		this._endCapLabel.Text = "EndCap:";
		this._endCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _dashCapLabel
		// 
		this._dashCapLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._dashCapLabel.AutoSize = true;
		this._dashCapLabel.Location = new System.Drawing.Point(1, 123);
		this._dashCapLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
		this._dashCapLabel.Name = "_dashCapLabel";
		this._dashCapLabel.Size = new System.Drawing.Size(54, 13);
		this._dashCapLabel.TabIndex = 15;
		this._dashCapLabel.Text = "DashCap:";
		this._dashCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _unitValueLabel
		// 
		this._unitValueLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._unitValueLabel.AutoSize = true;
		this._unitValueLabel.Location = new System.Drawing.Point(270, 56);
		this._unitValueLabel.Margin = new System.Windows.Forms.Padding(1);
		this._unitValueLabel.Name = "_unitValueLabel";
		this._unitValueLabel.Size = new System.Drawing.Size(41, 13);
		this._unitValueLabel.TabIndex = 9;
		this._unitValueLabel.Text = "Display";
		this._unitValueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _lineJoinLabel
		// 
		this._lineJoinLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._lineJoinLabel.AutoSize = true;
		this._lineJoinLabel.Location = new System.Drawing.Point(1, 196);
		this._lineJoinLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
		this._lineJoinLabel.Name = "_lineJoinLabel";
		this._lineJoinLabel.Size = new System.Drawing.Size(49, 13);
		this._lineJoinLabel.TabIndex = 25;
		this._lineJoinLabel.Text = "LineJoin:";
		this._lineJoinLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _table
		// 
		this._table.AutoSize = true;
		this._table.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		this._table.ColumnCount = 4;
		this._table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		this._table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		this._table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		this._table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		this._table.Controls.Add(this._colorLabel, 0, 0);
		this._table.Controls.Add(this._alignmentBox, 3, 8);
		this._table.Controls.Add(this._alignmentLabel, 2, 8);
		this._table.Controls.Add(this._customEndCapButton, 3, 7);
		this._table.Controls.Add(this._customStartCapButton, 3, 6);
		this._table.Controls.Add(this._customEndCapLabel, 2, 7);
		this._table.Controls.Add(this._transformWidthBox, 1, 3);
		this._table.Controls.Add(this._customStartCapLabel, 2, 6);
		this._table.Controls.Add(this._colorButton, 1, 0);
		this._table.Controls.Add(this._fillLabel, 2, 0);
		this._table.Controls.Add(this._lineJoinBox, 1, 8);
		this._table.Controls.Add(this._lineJoinLabel, 0, 8);
		this._table.Controls.Add(this._fillEditButton, 3, 0);
		this._table.Controls.Add(this._dashPatternButton, 3, 4);
		this._table.Controls.Add(this._opacityLabel, 0, 1);
		this._table.Controls.Add(this._dashPatternLabel, 2, 4);
		this._table.Controls.Add(this._endCapBox, 1, 7);
		this._table.Controls.Add(this._endCapLabel, 0, 7);
		this._table.Controls.Add(this._opacityControl, 1, 1);
		this._table.Controls.Add(this._widthLabel, 0, 2);
		this._table.Controls.Add(this._widthBox, 1, 2);
		this._table.Controls.Add(this._unitLabel, 2, 2);
		this._table.Controls.Add(this._startCapBox, 1, 6);
		this._table.Controls.Add(this._startCapLabel, 0, 6);
		this._table.Controls.Add(this._unitValueLabel, 3, 2);
		this._table.Controls.Add(this._dashStyleLabel, 0, 4);
		this._table.Controls.Add(this._dashStyleBox, 1, 4);
		this._table.Controls.Add(this._dashCapLabel, 0, 5);
		this._table.Controls.Add(this._dashCapBox, 1, 5);
		this._table.Location = new System.Drawing.Point(0, 0);
		this._table.Margin = new System.Windows.Forms.Padding(0);
		this._table.Name = "_table";
		this._table.RowCount = 9;
		this._table.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this._table.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this._table.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this._table.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this._table.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this._table.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this._table.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this._table.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this._table.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this._table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
		this._table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
		this._table.Size = new System.Drawing.Size(392, 214);
		this._table.TabIndex = 0;
		// 
		// _samplePanel
		// 
		this._samplePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
		this._samplePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		this._samplePanel.ColumnCount = 2;
		this._samplePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
		this._samplePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
		this._samplePanel.Controls.Add(this._sampleControlWhite, 0, 0);
		this._samplePanel.Controls.Add(this._sampleControlBlack, 1, 0);
		this._samplePanel.Location = new System.Drawing.Point(0, 214);
		this._samplePanel.Margin = new System.Windows.Forms.Padding(0);
		this._samplePanel.MinimumSize = new System.Drawing.Size(0, 74);
		this._samplePanel.Name = "_samplePanel";
		this._samplePanel.RowCount = 1;
		this._samplePanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this._samplePanel.Size = new System.Drawing.Size(393, 74);
		this._samplePanel.TabIndex = 70;
		// 
		// _buttonPanel
		// 
		this._buttonPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this._buttonPanel.AutoSize = true;
		this._buttonPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		this._buttonPanel.Controls.Add(this._okButton);
		this._buttonPanel.Controls.Add(this._cancelButton);
		this._buttonPanel.Controls.Add(this._resetButton);
		this._buttonPanel.Location = new System.Drawing.Point(163, 287);
		this._buttonPanel.Margin = new System.Windows.Forms.Padding(0);
		this._buttonPanel.Name = "_buttonPanel";
		this._buttonPanel.Size = new System.Drawing.Size(231, 25);
		this._buttonPanel.TabIndex = 71;
		this._buttonPanel.WrapContents = false;
		// 
		// _okButton
		// 
		this._okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
		this._okButton.Location = new System.Drawing.Point(1, 1);
		this._okButton.Margin = new System.Windows.Forms.Padding(1);
		this._okButton.Name = "_okButton";
		this._okButton.Size = new System.Drawing.Size(75, 23);
		this._okButton.TabIndex = 0;
		this._okButton.Text = "OK";
		// 
		// _cancelButton
		// 
		this._cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this._cancelButton.Location = new System.Drawing.Point(78, 1);
		this._cancelButton.Margin = new System.Windows.Forms.Padding(1);
		this._cancelButton.Name = "_cancelButton";
		this._cancelButton.Size = new System.Drawing.Size(75, 23);
		this._cancelButton.TabIndex = 1;
		this._cancelButton.Text = "Cancel";
		// 
		// _resetButton
		// 
		this._resetButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this._resetButton.Location = new System.Drawing.Point(155, 1);
		this._resetButton.Margin = new System.Windows.Forms.Padding(1);
		this._resetButton.Name = "_resetButton";
		this._resetButton.Size = new System.Drawing.Size(75, 23);
		this._resetButton.TabIndex = 2;
		this._resetButton.Text = "Reset";
		this._resetButton.Click += new System.EventHandler(this.OnResetValues);
		// 
		// StrokeEditorForm
		// 
		this.AcceptButton = this._okButton;
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton = this._cancelButton;
		this.ClientSize = new System.Drawing.Size(393, 311);
		this.Controls.Add(this._table);
		this.Controls.Add(this._buttonPanel);
		this.Controls.Add(this._samplePanel);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
		this.Name = "StrokeForm2";
		this.ShowInTaskbar = false;
		this.Text = "Stroke Properties";
		((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
		this._table.ResumeLayout(false);
		this._table.PerformLayout();
		this._samplePanel.ResumeLayout(false);
		this._buttonPanel.ResumeLayout(false);
		this.ResumeLayout(false);
		this.PerformLayout();
	}
	#endregion
}
