/*
 * Keeps a set of WinForms controls and the GradientFill returned by GetFill in step, in both
 * directions. Reset2 copies the fill's values into the controls and shows or hides rows according
 * to GradientType. Each user edit reaches SaveToAppearance, which writes every control back to the
 * fill in one pass. The shared updating flag is true while controls are being filled, so the
 * change events raised then write nothing back. The owner-drawn combo boxes paint each item as a
 * brush sample, built from a copy of the fill with one property changed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Belvefen.Drawing.Styles;

/// <summary>
/// The GradientFillControl manages the selection of properties for the GradientFill appearance
/// editing them in a user interface. Whenever a property is changed in the user interface, this
/// object is changed and vice versa.</summary>
internal class GradientFillControl : StyleEditorControl
{

	//**********************************************************************
	/// <summary>
	/// Initializes a new instance of GradientFillControl.</summary>
	public GradientFillControl()
	{
		// Set before InitializeComponent, which attaches the SelectedIndexChanged handlers; the
		// SelectedIndex assignments below raise them, and SaveToAppearance returns early while
		// updating is true.
		this.updating = true;

		InitializeComponent();

		// IncludeEmptyValue and EnumType are set for the owner-drawn enum boxes before the
		// first item paints.
		this.gradientTypeBox.IncludeEmptyValue = false;
		this.gradientTypeBox.EnumType = typeof(GradientType);
		// Index 0 holds Strings.DefaultString, meaning "not set"; the float items are preset
		// fractions that also get a drawn sample.
		this.blendFocusBox.Items.AddRange(new object[]{
			Strings.DefaultString, 0.0F, 0.25F, 0.33F, 0.5F, 0.66F, 0.75F, 1.0F});
		this.blendFocusBox.SelectedIndex = 0;
		this.blendFocusScaleBox.Items.AddRange(new object[]{
			Strings.DefaultString, 0.25F, 0.5F, 0.75F, 1.0F});
		this.blendFocusScaleBox.SelectedIndex = 0;
		this.coordinateTypeBox.IncludeEmptyValue = false;
		this.coordinateTypeBox.EnumType = typeof(FillCoordinateType);
		// IncludeEmptyValue is not set here: Reset2 puts null into this box for an unset WrapMode,
		// and SaveToAppearance turns null back into ResetWrapMode.
		this.wrapModeBox.EnumType = typeof(WrapMode);
		// Cleared last, so that only user changes made after construction write to the fill.
		this.updating = false;
	}

	//**********************************************************************
	private static readonly GradientColor[] DefaultGradientColors = new GradientColor[]{
		new GradientColor(0.0F, Color.Red), new GradientColor(0.33F, Color.Green),
		new GradientColor(0.66F, Color.Blue), new GradientColor(1.0F, Color.Aqua)};

	//**********************************************************************
	protected static float ParseFraction(ComboBox box, float defaultValue)
	{
		// Reads Text rather than SelectedItem, so a picked list item and typed text are parsed the
		// same way.
		return ParseFraction(box.Text, defaultValue);
	}

	//**********************************************************************
	protected static float ParseFraction(string s, float defaultValue)
	{
		double result;
		// Accepts surrounding spaces, a decimal point and an exponent in the current culture, but
		// no sign. Anything that fails to parse, or falls outside 0..1, gives defaultValue. For
		// example, " 5e-1 " gives 0.5, while "1.5" and "-0.2" both give defaultValue.
		return (double.TryParse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
			NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent,
			NumberFormatInfo.CurrentInfo, out result) &&
			result >= 0 && result <= 1 ? (float) result : defaultValue);
	}

	//**********************************************************************
	private GradientFill GetDesignInstance()
	{
		// The cast assumes the base class's fill is a GradientFill; any other fill type throws
		// InvalidCastException here.
		return (GradientFill) this.GetFill();
	}

	//**********************************************************************
	/// <inheritdoc/>
	public override void SetToolTip(ToolTip toolTip)
	{
		// nl splits the long tooltip texts into several lines.
		string nl = Environment.NewLine;

		toolTip.SetToolTip(this.gradientTypeBox, "Select a GradientType");
		toolTip.SetToolTip(this.startColorButton, "Click to select a start color");
		toolTip.SetToolTip(this.endColorButton, "Click to select an end color");
		toolTip.SetToolTip(this.blendFactorsButton, "Modify the BlendFactors. BlendFactors control the " +
			"proportion of EndColor" + nl + "to StartColor at user defined positions along the " +
			"gradient line." + nl + "In between these positions, colors are linearly interpolated.");
		toolTip.SetToolTip(this.gradientColorsButton, "Modify the GradientColors. GradientColors specify " +
			"the color at user" + nl + "defined positions along the gradient line. In between these " +
			"positions," + nl + "colors are linearly interpolated.");
		toolTip.SetToolTip(this.blendFocusBar, "Select the position of the BlendFocus, a value from " +
			"0 through 1 that specifies" + nl + "the center of the gradient as a fraction of the " +
			"distance along the gradient" + nl + "line. The center of the gradient is where the " +
			"EndColor appears most strongly.");
		toolTip.SetToolTip(this.blendFocusBox, "Enter the position of the BlendFocus, a value from 0 " +
			"through 1 that specifies" + nl + "the center of the gradient as a fraction of the " +
			"distance along the gradient" + nl + "line. The center of the gradient is where the " +
			"EndColor appears most strongly.");
		toolTip.SetToolTip(this.blendFocusScaleBar, "Select the proportion of the EndColor that is " +
			"blended with the StartColor" + nl + "at the BlendFocus position.");
		toolTip.SetToolTip(this.blendFocusScaleBox, "Enter a number between 0 and 1 specifying the " +
			"proportion of the EndColor" + nl + "that is blended with the StartColor at the " +
			"BlendFocus position.");
		toolTip.SetToolTip(this.coordinateTypeBox, "Select the type of coordinates used to specify the " +
			"Bounds or StartPoint and EndPoint. " + nl + "If Relative is selected, the Bounds or points " +
			"are interpreted as multiples of the Bounds of the" + nl + "Element drawn. A relative bounds " +
			"of (0, 0) (1, 1) covers the Element Bounds" + nl + "exactly. If Absolute is selected, the " +
			"Bounds or StartPoint and EndPoint" + nl + "are interpreted as absolute coordinates.");
		toolTip.SetToolTip(this.wrapModeBox, "Select a WrapMode, which determines how repeated copies " +
			"of the gradient are" + nl + "tiled when the Bounds is smaller than the area filled.");
		toolTip.SetToolTip(this.gammaCorrectionBox, "Select whether to use gamma correction when " +
			"interpolating colors. Gamma" + nl + "correction generally looks better and has no " +
			"adverse affect on performance." + nl + "This does not control gamma correction " +
			"when combining partially transparent" + nl + "pixels with the background; RenderAppearance " +
			"properties control that type of" + nl + "gamma correction.");
	}

	//**********************************************************************
	public override void Reset2()
	{
		// Returns at once if a fill of the controls is already under way, so a nested call made
		// while controls are being set does nothing.
		if (this.updating) return;
		this.updating = true;

		try
		{
			// Layout is suspended while many Visible flags change. The finally block resumes it
			// and clears updating even if reading the fill throws.
			this.table.SuspendLayout();

			this.gradientTypeBox.EnumValue = this.GetDesignInstance().GradientType;

			// The BlendFocus and BlendFocusScale rows are shown only for SigmaBell and Triangular
			// gradients.
			bool blendVisible = this.GetDesignInstance().GradientType == GradientType.SigmaBell ||
				this.GetDesignInstance().GradientType == GradientType.Triangular;
			this.blendFocusBar.Visible =  this.blendFocusLabel.Visible =
				this.blendFocusBox.Visible =  this.blendFocusScaleLabel.Visible =
				this.blendFocusScaleBar.Visible =  this.blendFocusScaleBox.Visible = blendVisible;
			this.coordinateTypeBox.EnumValue = this.GetDesignInstance().CoordinateType;

			// When set, the bar gets the truncated percentage, so 0.337 becomes 33, and the box
			// shows the exact value as text. The TrackBar range is 0..100, so this assumes
			// BlendFocus is within 0..1. When not set, the box shows the default entry and the bar
			// rests at 100 for a PathGradientFill and at 50 otherwise.
			if (this.GetDesignInstance().BlendFocusIsSet)
			{
				this.blendFocusBar.Value = (int) (this.GetDesignInstance().BlendFocus * 100.0F);
				// The list selection is cleared before Text is written, so the text shown is the
				// fill's value and not a list item.
				this.blendFocusBox.SelectedIndex = -1;
				this.blendFocusBox.Text =
					this.GetDesignInstance().BlendFocus.ToString(CultureInfo.CurrentCulture);
			}
			else
			{
				this.blendFocusBox.SelectedIndex = 0;
				this.blendFocusBar.Value = this.GetDesignInstance() is PathGradientFill ? 100 : 50;
			}

			// Works like BlendFocus, except that the bar rests at 100 when the scale is unset.
			if (this.GetDesignInstance().BlendFocusScaleIsSet)
			{
				this.blendFocusScaleBar.Value = (int) (this.GetDesignInstance().BlendFocusScale * 100.0F);
				this.blendFocusScaleBox.SelectedIndex = -1;
				this.blendFocusScaleBox.Text =
					this.GetDesignInstance().BlendFocusScale.ToString(CultureInfo.CurrentCulture);
			}
			else
			{
				this.blendFocusScaleBox.SelectedIndex = 0;
				this.blendFocusScaleBar.Value = 100;
			}

			// When no start color is set, the button may still show the default color, but
			// UseColor is false. SaveToAppearance then resets the color rather than storing the
			// one shown.
			if (this.GetDesignInstance().StartColorIsSet)
			{
				this.startColorButton.SetSelectedColor(this.GetDesignInstance().StartColor);
				this.startColorButton.UseColor = true;
			}
			else
			{
				if (this.IsReady())
				{
					this.startColorButton.SetSelectedColor(GradientFill.DefaultStartColor);
				}
				this.startColorButton.UseColor = false;
			}

			if (this.GetDesignInstance().EndColorIsSet)
			{
				this.endColorButton.SetSelectedColor(this.GetDesignInstance().EndColor);
				this.endColorButton.UseColor = true;
			}
			else
			{
				if (this.IsReady())
				{
					this.endColorButton.SetSelectedColor(GradientFill.DefaultEndColor);
				}
				this.endColorButton.UseColor = false;
			}
			
			// Opacities are copied whether or not they are set; SaveToAppearance also writes them
			// back every time.
			this.startOpacityControl.SetOpacity(this.GetDesignInstance().StartOpacity);
			this.endOpacityControl.SetOpacity(this.GetDesignInstance().EndOpacity);

			// The start and end color and opacity rows are hidden for Path gradients. BlendFactors
			// is shown only for Linear, and GradientColors only for Path.
			bool colorVisible = this.GetDesignInstance().GradientType != GradientType.Path;
			this.startColorButton.Visible = this.startColorLabel.Visible =
				this.startOpacityLabel.Visible = this.startOpacityControl.Visible =
				this.endColorLabel.Visible = this.endColorButton.Visible = 
				this.endOpacityLabel.Visible = this.endOpacityControl.Visible = colorVisible;

			this.blendFactorsButton.Visible = this.blendFactorsLabel.Visible =
				this.GetDesignInstance().GradientType == GradientType.Linear;

			bool pathVisible = this.GetDesignInstance().GradientType == GradientType.Path;
			this.gradientColorsButton.Visible = this.gradientColorsLabel.Visible = pathVisible;

			// null stands for an unset WrapMode. The box is repainted because its item samples are
			// drawn from a copy of the current fill.
			this.wrapModeBox.EnumValue = this.GetDesignInstance().WrapModeIsSet ?
				(object) this.GetDesignInstance().WrapMode : null;
			this.wrapModeBox.Invalidate();
			// null stands for an unset GammaCorrection, as with WrapMode.
			this.gammaCorrectionBox.BooleanValue = this.GetDesignInstance().GammaCorrectionIsSet ?
				(object) this.GetDesignInstance().GammaCorrection : null;
		}
		finally
		{
			this.table.ResumeLayout();
			this.updating = false;
		}
	}

	//**********************************************************************
	protected internal override void RefreshDisplay()
	{
		// Opacity controls show their values again, dropping text that was not accepted.
		this.startOpacityControl.UpdateDisplay();
		this.endOpacityControl.UpdateDisplay();
	}
	
	//**********************************************************************
	private void GradientTypeBoxChangedValue(object sender, EventArgs e)
	{
		// Has no updating check of its own; it relies on the check at the top of SaveToAppearance.
		this.SaveToAppearance();
	}

	//**********************************************************************
	private void GradientTypeBoxDrawItem(object sender, ItemDrawArgs e)
	{
		// Each gradient type item is painted with a new fill of that type, in relative coordinates
		// over the item's bounds. Both the brush and the fill are disposed after painting.
		GradientType type = (GradientType) e.GetValue();

		LinearGradientFill sample = new LinearGradientFill(e.Bounds,
			FillCoordinateType.Relative, type);
		try
		{
			if (type == GradientType.Path)
			{
				// A Path sample gets the four fixed stops in DefaultGradientColors, red, green,
				// blue and aqua at 0, 0.33, 0.66 and 1, so it has colors to show.
				sample.GradientColors.AddRange(GradientFillControl.DefaultGradientColors);
			}

			using (Brush brush = sample.ToBrush())
			{
				e.Graphics.FillRectangle(brush, e.Bounds);
			}
		}
		finally
		{			
			sample.Dispose();
		}
	}

	//**********************************************************************
	private void BlendFocusBarValueChanged(object sender, EventArgs e)
	{
		// Bound to Scroll, which fires on user moves of the bar. The bar value is divided by 100,
		// so 35 becomes "0.35" in the current culture. That text is then parsed back by
		// SaveToAppearance.
		if (this.updating) return;

		this.blendFocusBox.Text =
			(this.blendFocusBar.Value / 100.0F).ToString(CultureInfo.CurrentCulture);
		this.SaveToAppearance();
	}

	//**********************************************************************
	private void BlendFocusBoxChangedValue(object sender, EventArgs e)
	{
		if (this.updating) return;

		this.SaveToAppearance();
	}

	//**********************************************************************
	private void BlendFocusBoxValidating(object sender, System.ComponentModel.CancelEventArgs e)
	{
		// SelectedIndexChanged fires only when a list item is picked, so typed text reaches the
		// fill through Validating when focus leaves. e.Cancel is never set, so input that cannot
		// be parsed does not hold focus.
		this.SaveToAppearance();
	}

	//**********************************************************************
	private void BlendFocusBoxDrawItem(object sender, ItemDrawArgs e)
	{
		// The Strings.DefaultString entry is not a float, so it gets no sample.
		if (!(e.GetValue() is float))
		{
			return;
		}

		// Update the blend sample.
		LinearGradientFill sample = this.GetPathSampleGradientFill();
		sample.Bounds = e.Bounds;
		sample.CoordinateType = FillCoordinateType.Relative;
		sample.BlendFocus = (float) e.GetValue();
		using (Brush brush = sample.ToBrush())
		{
			e.Graphics.FillRectangle(brush, e.Bounds);
		}
	}
	
	//**********************************************************************
	private void BlendFocusScaleBarValueChanged(object sender, EventArgs e)
	{
		// Same path as the BlendFocus bar: 100 becomes "1", which is parsed back into
		// BlendFocusScale.
		if (this.updating) return;

		this.blendFocusScaleBox.Text =
			(this.blendFocusScaleBar.Value / 100.0F).ToString(CultureInfo.CurrentCulture);
		this.SaveToAppearance();
	}

	//**********************************************************************
	private void BlendFocusScaleBoxChangedValue(object sender, EventArgs e)
	{
		if (this.updating) return;

		this.SaveToAppearance();
	}

	//**********************************************************************
	private void BlendFocusScaleBoxValidating(object sender, System.ComponentModel.CancelEventArgs e)
	{
		// Saves typed scale text on leaving the box, as BlendFocusBoxValidating does for the
		// focus.
		this.SaveToAppearance();
	}
	
	//**********************************************************************
	private void BlendFocusScaleBoxDrawItem(object sender, ItemDrawArgs e)
	{
		// Only float items get a sample; the default entry is skipped.
		if (!(e.GetValue() is float))
		{
			return;
		}

		// Update the blend sample.
		LinearGradientFill sample = this.GetPathSampleGradientFill();
		sample.Bounds = e.Bounds;
		sample.CoordinateType = FillCoordinateType.Relative;
		sample.BlendFocusScale = (float) e.GetValue();
		using (Brush brush = sample.ToBrush())
		{
			e.Graphics.FillRectangle(brush, e.Bounds);
		}
	}

	//**********************************************************************
	private void StartColorButtonChangedValue(object sender, EventArgs e)
	{
		this.SaveToAppearance();
	}

	//**********************************************************************
	private void StartOpacityControlChangedValue(object sender, EventArgs e)
	{
		this.SaveToAppearance();
	}

	//**********************************************************************
	private void EndColorButtonChangedValue(object sender, EventArgs e)
	{
		this.SaveToAppearance();
	}

	//**********************************************************************
	private void EndOpacityControlChangedValue(object sender, EventArgs e)
	{
		this.SaveToAppearance();
	}

	//**********************************************************************
	private void blendFactorsButton_Click(object sender, System.EventArgs e)
	{
		((DesignerFormBase) this.GetParentEditor()).ShowLiteLimitation();
	}

	//**********************************************************************
	private void gradientColorsButton_Click(object sender, System.EventArgs e)
	{
		((DesignerFormBase) this.GetParentEditor()).ShowLiteLimitation();
	}

	//**********************************************************************
	private LinearGradientFill GetLinearGradientFill()
	{
		// Returns the edited fill itself when it is already linear, so callers that change it
		// change the fill being edited. Otherwise it builds a new LinearGradientFill. BlendFocus
		// and BlendFocusScale are copied whatever their IsSet state. The colors, opacities and
		// gamma are copied only when set, so unset ones keep the new fill's own defaults.
		LinearGradientFill fill = this.GetFill() as LinearGradientFill;
		if (fill != null)
		{
			return fill;
		}

		fill = new LinearGradientFill();
		fill.GradientType = this.GetDesignInstance().GradientType;
		fill.BlendFocus = this.GetDesignInstance().BlendFocus;
		fill.BlendFocusScale = this.GetDesignInstance().BlendFocusScale;
		if (this.GetDesignInstance().StartColorIsSet)
		{
			fill.StartColor = this.GetDesignInstance().StartColor;
		}
		if (this.GetDesignInstance().StartOpacityIsSet)
		{
			fill.StartOpacity = this.GetDesignInstance().StartOpacity;
		}
		if (this.GetDesignInstance().EndColorIsSet)
		{
			fill.EndColor = this.GetDesignInstance().EndColor;
		}
		if (this.GetDesignInstance().EndOpacityIsSet)
		{
			fill.EndOpacity = this.GetDesignInstance().EndOpacity;
		}
		if (this.GetDesignInstance().GammaCorrectionIsSet)
		{
			fill.GammaCorrection = this.GetDesignInstance().GammaCorrection;
		}
		return fill;
	}

	//**********************************************************************
	private LinearGradientFill GetPathSampleGradientFill()
	{
		// A linear fill is cloned through Appearance. Otherwise GetLinearGradientFill's own linear
		// check fails, and it builds a new fill. So every caller gets an object it may change
		// freely.
		return (this.GetFill() is LinearGradientFill ?
			(LinearGradientFill)((Belvefen.Drawing.Styles.Appearance) this.GetFill()).Clone() :
			this.GetLinearGradientFill());
	}

	//**********************************************************************
	private void WrapModeBoxChangedValue(object sender, System.EventArgs e)
	{
		this.SaveToAppearance();
	}

	//**********************************************************************
	private void WrapModeBoxDrawItem(object sender, ItemDrawArgs e)
	{
		if (!(e.GetValue() is WrapMode))
		{
			return;
		}

		// Antialiasing smooths the edges of the tiled gradient sample.
		e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

		WrapMode mode = (WrapMode) e.GetValue();

		// The gradient bounds cover the top-left quarter of the item, for example 80x10 for a
		// 160x20 item. Because the whole item is filled, the gradient repeats as the selected
		// WrapMode decides.
		FRectangle bounds = new FRectangle(
			(Vector) e.Bounds.Location,
			new FSize(e.Bounds.Width / 2, e.Bounds.Height / 2));
		// Virtual, so a subclass can supply another kind of fill for the wrap mode samples.
		GradientFill sample = this.CreateGradientFill(bounds);
		sample.CoordinateType = FillCoordinateType.Relative;
		sample.WrapMode = mode;
		using (Brush brush = sample.ToBrush(bounds))
		{
			e.Graphics.FillRectangle(brush, e.Bounds);
		}
	}

	//**********************************************************************
	protected virtual GradientFill CreateGradientFill(FRectangle bounds)
	{
		// The default sample is a separate linear copy, so setting Bounds does not touch the
		// edited fill.
		LinearGradientFill sample = this.GetPathSampleGradientFill();
		sample.Bounds = bounds;
		return sample;
	}

	//**********************************************************************
	private void GammaCorrectionBoxChangedValue(object sender, System.EventArgs e)
	{
		this.SaveToAppearance();
	}

	//**********************************************************************
	protected virtual void SaveToAppearance()
	{
		// Writes every property from the controls on each call, not only the one that changed. A
		// null gradient type falls back to Linear.
		if (this.updating) return;

		object gradientType = this.gradientTypeBox.EnumValue;
		this.GetDesignInstance().GradientType = gradientType == null ? GradientType.Linear :
			(GradientType) gradientType;

		// Unboxing a null EnumValue would throw; this box has IncludeEmptyValue false, so it holds
		// a value.
		this.GetDesignInstance().CoordinateType =
			(FillCoordinateType) this.coordinateTypeBox.EnumValue;

		// The default entry resets the property. Any other text is parsed, and text that fails or
		// lies outside 0..1 keeps the current value: "0.4" stores 0.4, while "2" leaves BlendFocus
		// unchanged.
		if (this.blendFocusBox.Text == Strings.DefaultString)
		{
			this.GetDesignInstance().ResetBlendFocus();
		}
		else
		{
			this.GetDesignInstance().BlendFocus =
				ParseFraction(this.blendFocusBox, this.GetDesignInstance().BlendFocus);
		}

		if (this.blendFocusScaleBox.Text == Strings.DefaultString)
		{
			this.GetDesignInstance().ResetBlendFocusScale();
		}
		else
		{
			this.GetDesignInstance().BlendFocusScale =
				ParseFraction(this.blendFocusScaleBox, this.GetDesignInstance().BlendFocusScale);
		}

		// UseColor decides the outcome: when it is false the color is reset, even if the button
		// shows one.
		if (this.startColorButton.UseColor)
		{
			this.GetDesignInstance().StartColor = this.startColorButton.SelectedColor();
		}
		else
		{
			this.GetDesignInstance().ResetStartColor();
		}

		if (this.endColorButton.UseColor)
		{
			this.GetDesignInstance().EndColor = this.endColorButton.SelectedColor();
		}
		else
		{
			this.GetDesignInstance().ResetEndColor();
		}

		// Opacities have no unset state in the controls; the values shown are always stored.
		this.GetDesignInstance().StartOpacity = this.startOpacityControl.GetOpacity();
		this.GetDesignInstance().EndOpacity = this.endOpacityControl.GetOpacity();

		object wrapMode = this.wrapModeBox.EnumValue;
		if (wrapMode == null)
		{
			this.GetDesignInstance().ResetWrapMode();
		}
		else
		{
			this.GetDesignInstance().WrapMode = (WrapMode) wrapMode;
		}

		object gammaCorrection = this.gammaCorrectionBox.BooleanValue;
		if (gammaCorrection == null)
		{
			this.GetDesignInstance().ResetGammaCorrection();
		}
		else
		{
			this.GetDesignInstance().GammaCorrection = (bool) gammaCorrection;
		}

		// Every save ends by calling the parent editor's ShowLiteLimitation. The two Modify
		// buttons call the same method through a DesignerFormBase cast.
		this.GetParentEditor().ShowLiteLimitation();
	}

	//**********************************************************************
	protected void HideControls(Control[] controls)
	{
		// Lets subclasses hide controls in one layout pass, with ResumeLayout in finally. Reset2
		// sets Visible only on the blend, color, blend factor and gradient color rows, so any
		// other control hidden here stays hidden after Reset2.
		try
		{
			this.table.SuspendLayout();

			foreach (Control control in controls)
			{
				control.Visible = false;
			}
		}
		finally
		{
			this.table.ResumeLayout();
		}
	}

	//**********************************************************************
	/// <inheritdoc/>
	protected override void Dispose(bool disposing)
	{
		// components is disposed only when disposing is true and it is not null; base.Dispose
		// always runs.
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}
	
	//**********************************************************************
	#region Auto-generated code.
	private void InitializeComponent()
	{
			this.startColorLabel = new System.Windows.Forms.Label();
			this.startOpacityLabel = new System.Windows.Forms.Label();
			this.startColorButton = new ColorPickerButton();
			this.startOpacityControl = new OpacityControl();
			this.endColorLabel = new System.Windows.Forms.Label();
			this.endColorButton = new ColorPickerButton();
			this.endOpacityControl = new OpacityControl();
			this.endOpacityLabel = new System.Windows.Forms.Label();
			this.gradientTypeBox = new EnumComboBox();
			this.gradientTypeLabel = new System.Windows.Forms.Label();
			this.wrapModeBox = new EnumComboBox();
			this.wrapModeLabel = new System.Windows.Forms.Label();
			this.boundsLabel = new System.Windows.Forms.Label();
			this.xLabel = new System.Windows.Forms.Label();
			this.widthLabel = new System.Windows.Forms.Label();
			this.xBox = new System.Windows.Forms.TextBox();
			this.widthBox = new System.Windows.Forms.TextBox();
			this.yBox = new System.Windows.Forms.TextBox();
			this.heightBox = new System.Windows.Forms.TextBox();
			this.yLabel = new System.Windows.Forms.Label();
			this.heightLabel = new System.Windows.Forms.Label();
			this.coordinateTypeBox = new EnumComboBox();
			this.boundsTypeLabel = new System.Windows.Forms.Label();
			this.blendFocusLabel = new System.Windows.Forms.Label();
			this.blendFocusBox = new SampleComboBox();
			this.blendFocusBar = new System.Windows.Forms.TrackBar();
			this.blendFocusScaleLabel = new System.Windows.Forms.Label();
			this.blendFocusScaleBox = new SampleComboBox();
			this.blendFocusScaleBar = new System.Windows.Forms.TrackBar();
			this.blendFactorsLabel = new System.Windows.Forms.Label();
			this.blendFactorsButton = new System.Windows.Forms.Button();
			this.gradientColorsButton = new System.Windows.Forms.Button();
			this.gradientColorsLabel = new System.Windows.Forms.Label();
			this.gammaCorrectionBox = new BooleanComboBox();
			this.gammaCorrectionLabel = new System.Windows.Forms.Label();
			this.table = new System.Windows.Forms.TableLayoutPanel();
			this.qualityBox = new EnumComboBox();
			this.lengthBox = new System.Windows.Forms.TextBox();
			this.qualityLabel = new System.Windows.Forms.Label();
			this.lengthLabel = new System.Windows.Forms.Label();
			this.focusScalingBar = new System.Windows.Forms.TrackBar();
			this.definedByPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.boundsRadio = new System.Windows.Forms.RadioButton();
			this.pointsRadio = new System.Windows.Forms.RadioButton();
			this.focusScalingYBox = new System.Windows.Forms.TextBox();
			this.focusScalingXBox = new System.Windows.Forms.TextBox();
			this.focusScalingYLabel = new System.Windows.Forms.Label();
			this.focusScalingLabel = new System.Windows.Forms.Label();
			this.focusPointYBox = new System.Windows.Forms.TextBox();
			this.focusPointYLabel = new System.Windows.Forms.Label();
			this.focusScalingXLabel = new System.Windows.Forms.Label();
			this.focusPointXBox = new System.Windows.Forms.TextBox();
			this.focusPointXLabel = new System.Windows.Forms.Label();
			this.pathTypeBox = new EnumComboBox();
			this.adornmentLabel = new System.Windows.Forms.Label();
			this.angleTypeBox = new EnumComboBox();
			this.focusPointLabel = new System.Windows.Forms.Label();
			this.definedByLabel = new System.Windows.Forms.Label();
			this.pathTypeLabel = new System.Windows.Forms.Label();
			this.angleBox = new SampleComboBox();
			this.angleBar = new System.Windows.Forms.TrackBar();
			this.angleLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.blendFocusBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.blendFocusScaleBar)).BeginInit();
			this.table.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.focusScalingBar)).BeginInit();
			this.definedByPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.angleBar)).BeginInit();
			this.SuspendLayout();
			// 
			// startColorLabel
			// 
			this.startColorLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.startColorLabel.AutoSize = true;
			this.startColorLabel.Location = new System.Drawing.Point(1, 54);
			this.startColorLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.startColorLabel.Name = "_startColorLabel";
			this.startColorLabel.Size = new System.Drawing.Size(56, 13);
			this.startColorLabel.TabIndex = 4;
			this.startColorLabel.Text = "StartColor:";
			this.startColorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// startOpacityLabel
			// 
			this.startOpacityLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.startOpacityLabel.AutoSize = true;
			this.table.SetColumnSpan(this.startOpacityLabel, 2);
			this.startOpacityLabel.Location = new System.Drawing.Point(258, 54);
			this.startOpacityLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.startOpacityLabel.Name = "_startOpacityLabel";
			this.startOpacityLabel.Size = new System.Drawing.Size(68, 13);
			this.startOpacityLabel.TabIndex = 6;
			this.startOpacityLabel.Text = "StartOpacity:";
			this.startOpacityLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// startColorButton
			// 
			this.startColorButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.startColorButton, 3);
			this.startColorButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.startColorButton.Location = new System.Drawing.Point(95, 49);
			this.startColorButton.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.startColorButton.Name = "_startColorButton";
			this.startColorButton.SetSelectedColor(System.Drawing.Color.Empty);
			this.startColorButton.Size = new System.Drawing.Size(160, 23);
			this.startColorButton.TabIndex = 5;
			this.startColorButton.AddSelectedColorChanged(new System.EventHandler(this.StartColorButtonChangedValue));
			// 
			// startOpacityControl
			// 
			this.startOpacityControl.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.startOpacityControl.AutoSize = true;
			this.startOpacityControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.table.SetColumnSpan(this.startOpacityControl, 6);
			this.startOpacityControl.Location = new System.Drawing.Point(326, 48);
			this.startOpacityControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.startOpacityControl.Name = "_startOpacityControl";
			this.startOpacityControl.SetOpacity(1F);
			this.startOpacityControl.Size = new System.Drawing.Size(214, 24);
			this.startOpacityControl.TabIndex = 7;
			this.startOpacityControl.OpacityChanged += new System.EventHandler(this.StartOpacityControlChangedValue);
			// 
			// endColorLabel
			// 
			this.endColorLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.endColorLabel.AutoSize = true;
			this.endColorLabel.Location = new System.Drawing.Point(1, 79);
			this.endColorLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.endColorLabel.Name = "_endColorLabel";
			this.endColorLabel.Size = new System.Drawing.Size(53, 13);
			this.endColorLabel.TabIndex = 8;
			this.endColorLabel.Text = "EndColor:";
			this.endColorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// endColorButton
			// 
			this.endColorButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.endColorButton, 3);
			this.endColorButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.endColorButton.Location = new System.Drawing.Point(95, 74);
			this.endColorButton.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.endColorButton.Name = "_endColorButton";
			this.endColorButton.SetSelectedColor(System.Drawing.Color.Empty);
			this.endColorButton.Size = new System.Drawing.Size(160, 23);
			this.endColorButton.TabIndex = 9;
			this.endColorButton.AddSelectedColorChanged(new System.EventHandler(this.EndColorButtonChangedValue));
			// 
			// endOpacityControl
			// 
			this.endOpacityControl.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.endOpacityControl.AutoSize = true;
			this.endOpacityControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.table.SetColumnSpan(this.endOpacityControl, 6);
			this.endOpacityControl.Location = new System.Drawing.Point(326, 73);
			this.endOpacityControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.endOpacityControl.Name = "_endOpacityControl";
			this.endOpacityControl.SetOpacity(1F);
			this.endOpacityControl.Size = new System.Drawing.Size(214, 24);
			this.endOpacityControl.TabIndex = 11;
			this.endOpacityControl.OpacityChanged += new System.EventHandler(this.EndOpacityControlChangedValue);
			// 
			// endOpacityLabel
			// 
			this.endOpacityLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.endOpacityLabel.AutoSize = true;
			this.table.SetColumnSpan(this.endOpacityLabel, 2);
			this.endOpacityLabel.Location = new System.Drawing.Point(258, 79);
			this.endOpacityLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.endOpacityLabel.Name = "_endOpacityLabel";
			this.endOpacityLabel.Size = new System.Drawing.Size(65, 13);
			this.endOpacityLabel.TabIndex = 10;
			this.endOpacityLabel.Text = "EndOpacity:";
			this.endOpacityLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// gradientTypeBox
			// 
			this.gradientTypeBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.gradientTypeBox, 3);
			this.gradientTypeBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.gradientTypeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.gradientTypeBox.Location = new System.Drawing.Point(95, 1);
			this.gradientTypeBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.gradientTypeBox.Name = "_gradientTypeBox";
			this.gradientTypeBox.Size = new System.Drawing.Size(160, 21);
			this.gradientTypeBox.TabIndex = 1;
			this.gradientTypeBox.SampleDraw += new CapSelectionHandler(this.GradientTypeBoxDrawItem);
			this.gradientTypeBox.SelectedIndexChanged += new System.EventHandler(this.GradientTypeBoxChangedValue);
			// 
			// gradientTypeLabel
			// 
			this.gradientTypeLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.gradientTypeLabel.AutoSize = true;
			this.gradientTypeLabel.Location = new System.Drawing.Point(1, 5);
			this.gradientTypeLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.gradientTypeLabel.Name = "_gradientTypeLabel";
			this.gradientTypeLabel.Size = new System.Drawing.Size(74, 13);
			this.gradientTypeLabel.TabIndex = 0;
			this.gradientTypeLabel.Text = "GradientType:";
			this.gradientTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// wrapModeBox
			// 
			this.wrapModeBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.wrapModeBox, 3);
			this.wrapModeBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.wrapModeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.wrapModeBox.Location = new System.Drawing.Point(95, 341);
			this.wrapModeBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.wrapModeBox.Name = "_wrapModeBox";
			((SampleComboBox) this.wrapModeBox).HighlightBackground = true;
			this.wrapModeBox.Size = new System.Drawing.Size(160, 21);
			this.wrapModeBox.TabIndex = 53;
			this.wrapModeBox.SampleDraw += new CapSelectionHandler(this.WrapModeBoxDrawItem);
			this.wrapModeBox.SelectedIndexChanged += new System.EventHandler(this.WrapModeBoxChangedValue);
			// 
			// wrapModeLabel
			// 
			this.wrapModeLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.wrapModeLabel.AutoSize = true;
			this.wrapModeLabel.Location = new System.Drawing.Point(1, 345);
			this.wrapModeLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.wrapModeLabel.Name = "_wrapModeLabel";
			this.wrapModeLabel.Size = new System.Drawing.Size(63, 13);
			this.wrapModeLabel.TabIndex = 52;
			this.wrapModeLabel.Text = "WrapMode:";
			this.wrapModeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// boundsLabel
			// 
			this.boundsLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.boundsLabel.AutoSize = true;
			this.boundsLabel.Location = new System.Drawing.Point(1, 296);
			this.boundsLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.boundsLabel.Name = "_boundsLabel";
			this.boundsLabel.Size = new System.Drawing.Size(46, 13);
			this.boundsLabel.TabIndex = 41;
			this.boundsLabel.Text = "Bounds:";
			this.boundsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// xLabel
			// 
			this.xLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xLabel.AutoSize = true;
			this.xLabel.Location = new System.Drawing.Point(95, 296);
			this.xLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.xLabel.Name = "_xLabel";
			this.xLabel.Size = new System.Drawing.Size(17, 13);
			this.xLabel.TabIndex = 42;
			this.xLabel.Text = "X:";
			this.xLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// widthLabel
			// 
			this.widthLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.widthLabel.AutoSize = true;
			this.widthLabel.Location = new System.Drawing.Point(95, 320);
			this.widthLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.widthLabel.Name = "_widthLabel";
			this.widthLabel.Size = new System.Drawing.Size(38, 13);
			this.widthLabel.TabIndex = 46;
			this.widthLabel.Text = "Width:";
			this.widthLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// xBox
			// 
			this.xBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xBox.Location = new System.Drawing.Point(134, 293);
			this.xBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.xBox.Name = "_xBox";
			this.xBox.Size = new System.Drawing.Size(80, 20);
			this.xBox.TabIndex = 43;
			// 
			// widthBox
			// 
			this.widthBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.widthBox.Location = new System.Drawing.Point(134, 317);
			this.widthBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.widthBox.Name = "_widthBox";
			this.widthBox.Size = new System.Drawing.Size(80, 20);
			this.widthBox.TabIndex = 47;
			// 
			// yBox
			// 
			this.yBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.yBox, 3);
			this.yBox.Location = new System.Drawing.Point(258, 293);
			this.yBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.yBox.Name = "_yBox";
			this.yBox.Size = new System.Drawing.Size(80, 20);
			this.yBox.TabIndex = 45;
			// 
			// heightBox
			// 
			this.heightBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.heightBox, 3);
			this.heightBox.Location = new System.Drawing.Point(258, 317);
			this.heightBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.heightBox.Name = "_heightBox";
			this.heightBox.Size = new System.Drawing.Size(80, 20);
			this.heightBox.TabIndex = 49;
			// 
			// yLabel
			// 
			this.yLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.yLabel.AutoSize = true;
			this.yLabel.Location = new System.Drawing.Point(216, 296);
			this.yLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.yLabel.Name = "_yLabel";
			this.yLabel.Size = new System.Drawing.Size(17, 13);
			this.yLabel.TabIndex = 44;
			this.yLabel.Text = "Y:";
			this.yLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// heightLabel
			// 
			this.heightLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.heightLabel.AutoSize = true;
			this.heightLabel.Location = new System.Drawing.Point(216, 320);
			this.heightLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.heightLabel.Name = "_heightLabel";
			this.heightLabel.Size = new System.Drawing.Size(41, 13);
			this.heightLabel.TabIndex = 48;
			this.heightLabel.Text = "Height:";
			this.heightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// coordinateTypeBox
			// 
			this.coordinateTypeBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.coordinateTypeBox, 3);
			this.coordinateTypeBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.coordinateTypeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.coordinateTypeBox.Location = new System.Drawing.Point(95, 203);
			this.coordinateTypeBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.coordinateTypeBox.Name = "_coordinateTypeBox";
			this.coordinateTypeBox.Size = new System.Drawing.Size(160, 21);
			this.coordinateTypeBox.TabIndex = 25;
			// 
			// boundsTypeLabel
			// 
			this.boundsTypeLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.boundsTypeLabel.AutoSize = true;
			this.boundsTypeLabel.Location = new System.Drawing.Point(1, 207);
			this.boundsTypeLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.boundsTypeLabel.Name = "_boundsTypeLabel";
			this.boundsTypeLabel.Size = new System.Drawing.Size(85, 13);
			this.boundsTypeLabel.TabIndex = 24;
			this.boundsTypeLabel.Text = "CoordinateType:";
			this.boundsTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// blendFocusLabel
			// 
			this.blendFocusLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.blendFocusLabel.AutoSize = true;
			this.blendFocusLabel.Location = new System.Drawing.Point(1, 130);
			this.blendFocusLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.blendFocusLabel.Name = "_blendFocusLabel";
			this.blendFocusLabel.Size = new System.Drawing.Size(66, 13);
			this.blendFocusLabel.TabIndex = 14;
			this.blendFocusLabel.Text = "BlendFocus:";
			this.blendFocusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// blendFocusBox
			// 
			this.blendFocusBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.blendFocusBox, 4);
			this.blendFocusBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.blendFocusBox.Location = new System.Drawing.Point(258, 126);
			this.blendFocusBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.blendFocusBox.Name = "_blendFocusBox";
			this.blendFocusBox.HighlightBackground = true;
			this.blendFocusBox.Size = new System.Drawing.Size(122, 21);
			this.blendFocusBox.TabIndex = 16;
			this.blendFocusBox.Text = "0";
			this.blendFocusBox.SampleDraw += new CapSelectionHandler(this.BlendFocusBoxDrawItem);
			this.blendFocusBox.SelectedIndexChanged += new System.EventHandler(this.BlendFocusBoxChangedValue);
			this.blendFocusBox.Validating += new System.ComponentModel.CancelEventHandler(this.BlendFocusBoxValidating);
			// 
			// blendFocusBar
			// 
			this.blendFocusBar.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.blendFocusBar.AutoSize = false;
			this.table.SetColumnSpan(this.blendFocusBar, 3);
			this.blendFocusBar.LargeChange = 10;
			this.blendFocusBar.Location = new System.Drawing.Point(95, 125);
			this.blendFocusBar.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.blendFocusBar.Maximum = 100;
			this.blendFocusBar.Name = "_blendFocusBar";
			this.blendFocusBar.Size = new System.Drawing.Size(160, 24);
			this.blendFocusBar.SmallChange = 5;
			this.blendFocusBar.TabIndex = 15;
			this.blendFocusBar.TickFrequency = 10;
			this.blendFocusBar.Value = 50;
			this.blendFocusBar.Scroll += new System.EventHandler(this.BlendFocusBarValueChanged);
			// 
			// blendFocusScaleLabel
			// 
			this.blendFocusScaleLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.blendFocusScaleLabel.AutoSize = true;
			this.blendFocusScaleLabel.Location = new System.Drawing.Point(1, 156);
			this.blendFocusScaleLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.blendFocusScaleLabel.Name = "_blendFocusScaleLabel";
			this.blendFocusScaleLabel.Size = new System.Drawing.Size(93, 13);
			this.blendFocusScaleLabel.TabIndex = 17;
			this.blendFocusScaleLabel.Text = "BlendFocusScale:";
			this.blendFocusScaleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// blendFocusScaleBox
			// 
			this.blendFocusScaleBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.blendFocusScaleBox, 4);
			this.blendFocusScaleBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.blendFocusScaleBox.Location = new System.Drawing.Point(258, 152);
			this.blendFocusScaleBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.blendFocusScaleBox.Name = "_blendFocusScaleBox";
			this.blendFocusScaleBox.HighlightBackground = true;
			this.blendFocusScaleBox.Size = new System.Drawing.Size(122, 21);
			this.blendFocusScaleBox.TabIndex = 19;
			this.blendFocusScaleBox.Text = "0";
			this.blendFocusScaleBox.SampleDraw += new CapSelectionHandler(this.BlendFocusScaleBoxDrawItem);
			this.blendFocusScaleBox.SelectedIndexChanged += new System.EventHandler(this.BlendFocusScaleBoxChangedValue);
			this.blendFocusScaleBox.Validating += new System.ComponentModel.CancelEventHandler(this.BlendFocusScaleBoxValidating);
			// 
			// blendFocusScaleBar
			// 
			this.blendFocusScaleBar.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.blendFocusScaleBar.AutoSize = false;
			this.table.SetColumnSpan(this.blendFocusScaleBar, 3);
			this.blendFocusScaleBar.LargeChange = 10;
			this.blendFocusScaleBar.Location = new System.Drawing.Point(95, 151);
			this.blendFocusScaleBar.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.blendFocusScaleBar.Maximum = 100;
			this.blendFocusScaleBar.Name = "_blendFocusScaleBar";
			this.blendFocusScaleBar.Size = new System.Drawing.Size(160, 24);
			this.blendFocusScaleBar.SmallChange = 5;
			this.blendFocusScaleBar.TabIndex = 18;
			this.blendFocusScaleBar.TickFrequency = 10;
			this.blendFocusScaleBar.Value = 100;
			this.blendFocusScaleBar.Scroll += new System.EventHandler(this.BlendFocusScaleBarValueChanged);
			// 
			// blendFactorsLabel
			// 
			this.blendFactorsLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.blendFactorsLabel.AutoSize = true;
			this.blendFactorsLabel.Location = new System.Drawing.Point(1, 104);
			this.blendFactorsLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.blendFactorsLabel.Name = "_blendFactorsLabel";
			this.blendFactorsLabel.Size = new System.Drawing.Size(72, 13);
			this.blendFactorsLabel.TabIndex = 12;
			this.blendFactorsLabel.Text = "BlendFactors:";
			this.blendFactorsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// blendFactorsButton
			// 
			this.blendFactorsButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.blendFactorsButton, 3);
			this.blendFactorsButton.Location = new System.Drawing.Point(95, 99);
			this.blendFactorsButton.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.blendFactorsButton.Name = "_blendFactorsButton";
			this.blendFactorsButton.Size = new System.Drawing.Size(160, 24);
			this.blendFactorsButton.TabIndex = 13;
			this.blendFactorsButton.Text = "Modify...";
			this.blendFactorsButton.Click += new System.EventHandler(this.blendFactorsButton_Click);
			// 
			// gradientColorsButton
			// 
			this.gradientColorsButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.gradientColorsButton, 3);
			this.gradientColorsButton.Location = new System.Drawing.Point(95, 24);
			this.gradientColorsButton.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.gradientColorsButton.Name = "_gradientColorsButton";
			this.gradientColorsButton.Size = new System.Drawing.Size(160, 23);
			this.gradientColorsButton.TabIndex = 3;
			this.gradientColorsButton.Text = "Modify...";
			this.gradientColorsButton.Click += new System.EventHandler(this.gradientColorsButton_Click);
			// 
			// gradientColorsLabel
			// 
			this.gradientColorsLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.gradientColorsLabel.AutoSize = true;
			this.gradientColorsLabel.Location = new System.Drawing.Point(1, 29);
			this.gradientColorsLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.gradientColorsLabel.Name = "_gradientColorsLabel";
			this.gradientColorsLabel.Size = new System.Drawing.Size(79, 13);
			this.gradientColorsLabel.TabIndex = 2;
			this.gradientColorsLabel.Text = "GradientColors:";
			this.gradientColorsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// gammaCorrectionBox
			// 
			this.gammaCorrectionBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.gammaCorrectionBox, 3);
			this.gammaCorrectionBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.gammaCorrectionBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.gammaCorrectionBox.Location = new System.Drawing.Point(353, 341);
			this.gammaCorrectionBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.gammaCorrectionBox.Name = "_gammaCorrectionBox";
			this.gammaCorrectionBox.Size = new System.Drawing.Size(80, 21);
			this.gammaCorrectionBox.TabIndex = 55;
			this.gammaCorrectionBox.SelectedIndexChanged += new System.EventHandler(this.GammaCorrectionBoxChangedValue);
			// 
			// gammaCorrectionLabel
			// 
			this.gammaCorrectionLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.gammaCorrectionLabel.AutoSize = true;
			this.table.SetColumnSpan(this.gammaCorrectionLabel, 3);
			this.gammaCorrectionLabel.Location = new System.Drawing.Point(258, 345);
			this.gammaCorrectionLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.gammaCorrectionLabel.Name = "_gammaCorrectionLabel";
			this.gammaCorrectionLabel.Size = new System.Drawing.Size(94, 13);
			this.gammaCorrectionLabel.TabIndex = 54;
			this.gammaCorrectionLabel.Text = "GammaCorrection:";
			this.gammaCorrectionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// table
			// 
			this.table.AutoSize = true;
			this.table.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.table.ColumnCount = 12;
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.table.Controls.Add(this.qualityBox, 11, 14);
			this.table.Controls.Add(this.lengthBox, 8, 13);
			this.table.Controls.Add(this.qualityLabel, 10, 14);
			this.table.Controls.Add(this.gammaCorrectionBox, 7, 14);
			this.table.Controls.Add(this.lengthLabel, 7, 13);
			this.table.Controls.Add(this.gammaCorrectionLabel, 4, 14);
			this.table.Controls.Add(this.focusScalingBar, 7, 11);
			this.table.Controls.Add(this.wrapModeBox, 1, 14);
			this.table.Controls.Add(this.definedByPanel, 1, 9);
			this.table.Controls.Add(this.wrapModeLabel, 0, 14);
			this.table.Controls.Add(this.focusScalingYBox, 4, 11);
			this.table.Controls.Add(this.focusScalingXBox, 2, 11);
			this.table.Controls.Add(this.focusScalingYLabel, 3, 11);
			this.table.Controls.Add(this.widthBox, 2, 13);
			this.table.Controls.Add(this.focusScalingLabel, 0, 11);
			this.table.Controls.Add(this.heightBox, 4, 13);
			this.table.Controls.Add(this.xBox, 2, 12);
			this.table.Controls.Add(this.heightLabel, 3, 13);
			this.table.Controls.Add(this.focusPointYBox, 4, 10);
			this.table.Controls.Add(this.widthLabel, 1, 13);
			this.table.Controls.Add(this.boundsLabel, 0, 12);
			this.table.Controls.Add(this.yBox, 4, 12);
			this.table.Controls.Add(this.focusPointYLabel, 3, 10);
			this.table.Controls.Add(this.xLabel, 1, 12);
			this.table.Controls.Add(this.yLabel, 3, 12);
			this.table.Controls.Add(this.focusScalingXLabel, 1, 11);
			this.table.Controls.Add(this.focusPointXBox, 2, 10);
			this.table.Controls.Add(this.focusPointXLabel, 1, 10);
			this.table.Controls.Add(this.pathTypeBox, 6, 8);
			this.table.Controls.Add(this.adornmentLabel, 7, 10);
			this.table.Controls.Add(this.angleTypeBox, 8, 7);
			this.table.Controls.Add(this.focusPointLabel, 0, 10);
			this.table.Controls.Add(this.definedByLabel, 0, 9);
			this.table.Controls.Add(this.pathTypeLabel, 4, 8);
			this.table.Controls.Add(this.gradientTypeLabel, 0, 0);
			this.table.Controls.Add(this.angleBox, 4, 7);
			this.table.Controls.Add(this.gradientTypeBox, 1, 0);
			this.table.Controls.Add(this.angleBar, 1, 7);
			this.table.Controls.Add(this.coordinateTypeBox, 1, 8);
			this.table.Controls.Add(this.gradientColorsLabel, 0, 1);
			this.table.Controls.Add(this.boundsTypeLabel, 0, 8);
			this.table.Controls.Add(this.angleLabel, 0, 7);
			this.table.Controls.Add(this.blendFactorsButton, 1, 4);
			this.table.Controls.Add(this.gradientColorsButton, 1, 1);
			this.table.Controls.Add(this.blendFactorsLabel, 0, 4);
			this.table.Controls.Add(this.startColorLabel, 0, 2);
			this.table.Controls.Add(this.startOpacityLabel, 4, 2);
			this.table.Controls.Add(this.startOpacityControl, 6, 2);
			this.table.Controls.Add(this.endColorLabel, 0, 3);
			this.table.Controls.Add(this.endColorButton, 1, 3);
			this.table.Controls.Add(this.endOpacityLabel, 4, 3);
			this.table.Controls.Add(this.endOpacityControl, 6, 3);
			this.table.Controls.Add(this.startColorButton, 1, 2);
			this.table.Controls.Add(this.blendFocusLabel, 0, 5);
			this.table.Controls.Add(this.blendFocusBar, 1, 5);
			this.table.Controls.Add(this.blendFocusScaleBox, 4, 6);
			this.table.Controls.Add(this.blendFocusScaleLabel, 0, 6);
			this.table.Controls.Add(this.blendFocusScaleBar, 1, 6);
			this.table.Controls.Add(this.blendFocusBox, 4, 5);
			this.table.Location = new System.Drawing.Point(0, 0);
			this.table.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.table.Name = "_table";
			this.table.RowCount = 15;
			this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.table.Size = new System.Drawing.Size(559, 363);
			this.table.TabIndex = 0;
			// 
			// qualityBox
			// 
			this.qualityBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.qualityBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.qualityBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.qualityBox.Location = new System.Drawing.Point(478, 341);
			this.qualityBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.qualityBox.Name = "_qualityBox";
			this.qualityBox.Size = new System.Drawing.Size(80, 21);
			this.qualityBox.TabIndex = 57;
			// 
			// lengthBox
			// 
			this.lengthBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.lengthBox, 4);
			this.lengthBox.Location = new System.Drawing.Point(399, 317);
			this.lengthBox.Name = "_lengthBox";
			this.lengthBox.Size = new System.Drawing.Size(80, 20);
			this.lengthBox.TabIndex = 51;
			// 
			// qualityLabel
			// 
			this.qualityLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.qualityLabel.AutoSize = true;
			this.qualityLabel.Location = new System.Drawing.Point(435, 345);
			this.qualityLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.qualityLabel.Name = "_qualityLabel";
			this.qualityLabel.Size = new System.Drawing.Size(42, 13);
			this.qualityLabel.TabIndex = 56;
			this.qualityLabel.Text = "Quality:";
			this.qualityLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lengthLabel
			// 
			this.lengthLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lengthLabel.AutoSize = true;
			this.lengthLabel.Location = new System.Drawing.Point(353, 320);
			this.lengthLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.lengthLabel.Name = "_lengthLabel";
			this.lengthLabel.Size = new System.Drawing.Size(43, 13);
			this.lengthLabel.TabIndex = 50;
			this.lengthLabel.Text = "Length:";
			this.lengthLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// focusScalingBar
			// 
			this.focusScalingBar.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.focusScalingBar.AutoSize = false;
			this.table.SetColumnSpan(this.focusScalingBar, 5);
			this.focusScalingBar.Location = new System.Drawing.Point(353, 267);
			this.focusScalingBar.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.focusScalingBar.Maximum = 100;
			this.focusScalingBar.Name = "_focusScalingBar";
			this.focusScalingBar.Size = new System.Drawing.Size(160, 24);
			this.focusScalingBar.SmallChange = 5;
			this.focusScalingBar.TabIndex = 40;
			this.focusScalingBar.TickFrequency = 10;
			// 
			// definedByPanel
			// 
			this.definedByPanel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.definedByPanel.AutoSize = true;
			this.definedByPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.table.SetColumnSpan(this.definedByPanel, 7);
			this.definedByPanel.Controls.Add(this.boundsRadio);
			this.definedByPanel.Controls.Add(this.pointsRadio);
			this.definedByPanel.Location = new System.Drawing.Point(94, 225);
			this.definedByPanel.Margin = new System.Windows.Forms.Padding(0);
			this.definedByPanel.Name = "_definedByPanel";
			this.definedByPanel.Size = new System.Drawing.Size(143, 19);
			this.definedByPanel.TabIndex = 51;
			this.definedByPanel.WrapContents = false;
			// 
			// boundsRadio
			// 
			this.boundsRadio.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.boundsRadio.AutoSize = true;
			this.boundsRadio.Checked = true;
			this.boundsRadio.Location = new System.Drawing.Point(1, 1);
			this.boundsRadio.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.boundsRadio.Name = "_boundsRadio";
			this.boundsRadio.Size = new System.Drawing.Size(61, 17);
			this.boundsRadio.TabIndex = 0;
			this.boundsRadio.TabStop = true;
			this.boundsRadio.Text = "Bounds";
			// 
			// pointsRadio
			// 
			this.pointsRadio.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.pointsRadio.AutoSize = true;
			this.pointsRadio.Location = new System.Drawing.Point(64, 1);
			this.pointsRadio.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.pointsRadio.Name = "_pointsRadio";
			this.pointsRadio.Size = new System.Drawing.Size(78, 17);
			this.pointsRadio.TabIndex = 1;
			this.pointsRadio.Text = "Two Points";
			// 
			// focusScalingYBox
			// 
			this.focusScalingYBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.focusScalingYBox, 3);
			this.focusScalingYBox.Location = new System.Drawing.Point(258, 269);
			this.focusScalingYBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.focusScalingYBox.Name = "_focusScalingYBox";
			this.focusScalingYBox.Size = new System.Drawing.Size(80, 20);
			this.focusScalingYBox.TabIndex = 39;
			this.focusScalingYBox.Text = ".5";
			// 
			// focusScalingXBox
			// 
			this.focusScalingXBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.focusScalingXBox.Location = new System.Drawing.Point(134, 269);
			this.focusScalingXBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.focusScalingXBox.Name = "_focusScalingXBox";
			this.focusScalingXBox.Size = new System.Drawing.Size(80, 20);
			this.focusScalingXBox.TabIndex = 37;
			this.focusScalingXBox.Text = ".5";
			// 
			// focusScalingYLabel
			// 
			this.focusScalingYLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.focusScalingYLabel.AutoSize = true;
			this.focusScalingYLabel.Location = new System.Drawing.Point(216, 272);
			this.focusScalingYLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.focusScalingYLabel.Name = "_focusScalingYLabel";
			this.focusScalingYLabel.Size = new System.Drawing.Size(17, 13);
			this.focusScalingYLabel.TabIndex = 38;
			this.focusScalingYLabel.Text = "Y:";
			this.focusScalingYLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// focusScalingLabel
			// 
			this.focusScalingLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.focusScalingLabel.AutoSize = true;
			this.focusScalingLabel.Location = new System.Drawing.Point(1, 272);
			this.focusScalingLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.focusScalingLabel.Name = "_focusScalingLabel";
			this.focusScalingLabel.Size = new System.Drawing.Size(74, 13);
			this.focusScalingLabel.TabIndex = 35;
			this.focusScalingLabel.Text = "FocusScaling:";
			this.focusScalingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// focusPointYBox
			// 
			this.focusPointYBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.focusPointYBox, 3);
			this.focusPointYBox.Location = new System.Drawing.Point(258, 245);
			this.focusPointYBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.focusPointYBox.Name = "_focusPointYBox";
			this.focusPointYBox.Size = new System.Drawing.Size(80, 20);
			this.focusPointYBox.TabIndex = 33;
			this.focusPointYBox.Text = ".5";
			// 
			// focusPointYLabel
			// 
			this.focusPointYLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.focusPointYLabel.AutoSize = true;
			this.focusPointYLabel.Location = new System.Drawing.Point(216, 248);
			this.focusPointYLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.focusPointYLabel.Name = "_focusPointYLabel";
			this.focusPointYLabel.Size = new System.Drawing.Size(17, 13);
			this.focusPointYLabel.TabIndex = 32;
			this.focusPointYLabel.Text = "Y:";
			this.focusPointYLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// focusScalingXLabel
			// 
			this.focusScalingXLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.focusScalingXLabel.AutoSize = true;
			this.focusScalingXLabel.Location = new System.Drawing.Point(95, 272);
			this.focusScalingXLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.focusScalingXLabel.Name = "_focusScalingXLabel";
			this.focusScalingXLabel.Size = new System.Drawing.Size(17, 13);
			this.focusScalingXLabel.TabIndex = 36;
			this.focusScalingXLabel.Text = "X:";
			this.focusScalingXLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// focusPointXBox
			// 
			this.focusPointXBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.focusPointXBox.Location = new System.Drawing.Point(134, 245);
			this.focusPointXBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.focusPointXBox.Name = "_focusPointXBox";
			this.focusPointXBox.Size = new System.Drawing.Size(80, 20);
			this.focusPointXBox.TabIndex = 31;
			this.focusPointXBox.Text = ".5";
			// 
			// focusPointXLabel
			// 
			this.focusPointXLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.focusPointXLabel.AutoSize = true;
			this.focusPointXLabel.Location = new System.Drawing.Point(95, 248);
			this.focusPointXLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.focusPointXLabel.Name = "_focusPointXLabel";
			this.focusPointXLabel.Size = new System.Drawing.Size(17, 13);
			this.focusPointXLabel.TabIndex = 30;
			this.focusPointXLabel.Text = "X:";
			this.focusPointXLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pathTypeBox
			// 
			this.pathTypeBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.pathTypeBox, 6);
			this.pathTypeBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.pathTypeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.pathTypeBox.Location = new System.Drawing.Point(327, 203);
			this.pathTypeBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.pathTypeBox.Name = "_pathTypeBox";
			this.pathTypeBox.Size = new System.Drawing.Size(160, 21);
			this.pathTypeBox.TabIndex = 27;
			// 
			// adornmentLabel
			// 
			this.adornmentLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.adornmentLabel.AutoSize = true;
			this.table.SetColumnSpan(this.adornmentLabel, 5);
			this.adornmentLabel.Location = new System.Drawing.Point(353, 248);
			this.adornmentLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.adornmentLabel.Name = "_adornmentLabel";
			this.adornmentLabel.Size = new System.Drawing.Size(162, 13);
			this.adornmentLabel.TabIndex = 34;
			this.adornmentLabel.Text = "(drag adornments in the samples)";
			this.adornmentLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// angleTypeBox
			// 
			this.angleTypeBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.angleTypeBox, 4);
			this.angleTypeBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.angleTypeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.angleTypeBox.Location = new System.Drawing.Point(397, 178);
			this.angleTypeBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.angleTypeBox.Name = "_angleTypeBox";
			this.angleTypeBox.Size = new System.Drawing.Size(160, 21);
			this.angleTypeBox.TabIndex = 23;
			// 
			// focusPointLabel
			// 
			this.focusPointLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.focusPointLabel.AutoSize = true;
			this.focusPointLabel.Location = new System.Drawing.Point(1, 248);
			this.focusPointLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.focusPointLabel.Name = "_focusPointLabel";
			this.focusPointLabel.Size = new System.Drawing.Size(63, 13);
			this.focusPointLabel.TabIndex = 29;
			this.focusPointLabel.Text = "FocusPoint:";
			this.focusPointLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// definedByLabel
			// 
			this.definedByLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.definedByLabel.AutoSize = true;
			this.definedByLabel.Location = new System.Drawing.Point(1, 228);
			this.definedByLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.definedByLabel.Name = "_definedByLabel";
			this.definedByLabel.Size = new System.Drawing.Size(62, 13);
			this.definedByLabel.TabIndex = 28;
			this.definedByLabel.Text = "Defined By:";
			this.definedByLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pathTypeLabel
			// 
			this.pathTypeLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.pathTypeLabel.AutoSize = true;
			this.table.SetColumnSpan(this.pathTypeLabel, 2);
			this.pathTypeLabel.Location = new System.Drawing.Point(258, 207);
			this.pathTypeLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.pathTypeLabel.Name = "_pathTypeLabel";
			this.pathTypeLabel.Size = new System.Drawing.Size(56, 13);
			this.pathTypeLabel.TabIndex = 26;
			this.pathTypeLabel.Text = "PathType:";
			this.pathTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// angleBox
			// 
			this.angleBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.table.SetColumnSpan(this.angleBox, 4);
			this.angleBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.angleBox.Location = new System.Drawing.Point(258, 178);
			this.angleBox.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.angleBox.MaxDropDownItems = 9;
			this.angleBox.Name = "_angleBox";
			this.angleBox.HighlightBackground = true;
			this.angleBox.Size = new System.Drawing.Size(122, 21);
			this.angleBox.TabIndex = 22;
			this.angleBox.Text = "0";
			// 
			// angleBar
			// 
			this.angleBar.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.angleBar.AutoSize = false;
			this.table.SetColumnSpan(this.angleBar, 3);
			this.angleBar.LargeChange = 30;
			this.angleBar.Location = new System.Drawing.Point(95, 177);
			this.angleBar.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
			this.angleBar.Maximum = 360;
			this.angleBar.Name = "_angleBar";
			this.angleBar.Size = new System.Drawing.Size(160, 24);
			this.angleBar.SmallChange = 5;
			this.angleBar.TabIndex = 21;
			this.angleBar.TickFrequency = 30;
			// 
			// angleLabel
			// 
			this.angleLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.angleLabel.AutoSize = true;
			this.angleLabel.Location = new System.Drawing.Point(1, 182);
			this.angleLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
			this.angleLabel.Name = "_angleLabel";
			this.angleLabel.Size = new System.Drawing.Size(37, 13);
			this.angleLabel.TabIndex = 20;
			this.angleLabel.Text = "Angle:";
			this.angleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// GradientFillControl
			// 
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.table);
			this.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.Name = "GradientFillControl";
			this.Size = new System.Drawing.Size(559, 363);
			((System.ComponentModel.ISupportInitialize)(this.blendFocusBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.blendFocusScaleBar)).EndInit();
			this.table.ResumeLayout(false);
			this.table.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.focusScalingBar)).EndInit();
			this.definedByPanel.ResumeLayout(false);
			this.definedByPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.angleBar)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

	}
	#endregion

	/// <summary>
	/// True while the constructor or Reset2 writes to the controls. While it is set, the handlers
	/// and SaveToAppearance return without touching the fill. It is protected, so subclasses can
	/// use the same guard.
	/// </summary>
	protected bool updating;
	private System.ComponentModel.IContainer components = null;
	private ColorPickerButton startColorButton, endColorButton;
	private OpacityControl startOpacityControl, endOpacityControl;
	private System.Windows.Forms.Label startColorLabel, startOpacityLabel, endColorLabel,
		endOpacityLabel;
	private EnumComboBox gradientTypeBox;
	private System.Windows.Forms.Label gradientTypeLabel;
	internal EnumComboBox wrapModeBox;
	protected System.Windows.Forms.Label wrapModeLabel;
	/// <summary>
	/// These protected and internal controls are placed in the table by InitializeComponent; this
	/// class reads none of them, but subclasses can reach them.
	/// </summary>
	protected System.Windows.Forms.Label boundsLabel;
	protected System.Windows.Forms.Label xLabel;
	protected System.Windows.Forms.Label widthLabel;
	protected System.Windows.Forms.TextBox xBox;
	protected System.Windows.Forms.TextBox widthBox;
	protected System.Windows.Forms.TextBox yBox;
	protected System.Windows.Forms.TextBox heightBox;
	protected System.Windows.Forms.Label yLabel;
	protected System.Windows.Forms.Label heightLabel;
	internal EnumComboBox coordinateTypeBox;
	protected System.Windows.Forms.Label boundsTypeLabel;
	/// <summary>
	/// Ranges over 0..100; the handlers and Reset2 map that to 0..1 by dividing or multiplying by
	/// 100.
	/// </summary>
	private TrackBar blendFocusBar;
	private System.Windows.Forms.Label blendFocusLabel, blendFocusScaleLabel;
	/// <summary>
	/// Each box lists Strings.DefaultString followed by float presets, and it also accepts typed
	/// text.
	/// </summary>
	private SampleComboBox blendFocusBox, blendFocusScaleBox;
	private TrackBar blendFocusScaleBar;
	private System.Windows.Forms.Label blendFactorsLabel;
	private System.Windows.Forms.Button blendFactorsButton, gradientColorsButton;
	private System.Windows.Forms.Label gradientColorsLabel;
	internal BooleanComboBox gammaCorrectionBox;
	protected System.Windows.Forms.Label gammaCorrectionLabel;
	/// <summary>
	/// Reset2 and HideControls suspend this panel's layout while they change visibility.
	/// </summary>
	protected System.Windows.Forms.TableLayoutPanel table;
	internal EnumComboBox qualityBox;
	protected System.Windows.Forms.TextBox lengthBox;
	protected System.Windows.Forms.Label qualityLabel;
	protected System.Windows.Forms.Label lengthLabel;
	protected TrackBar focusScalingBar;
	protected System.Windows.Forms.FlowLayoutPanel definedByPanel;
	protected System.Windows.Forms.RadioButton boundsRadio;
	protected System.Windows.Forms.RadioButton pointsRadio;
	protected System.Windows.Forms.Label definedByLabel;
	protected System.Windows.Forms.Label focusScalingLabel;
	protected System.Windows.Forms.Label focusScalingXLabel;
	protected System.Windows.Forms.Label focusScalingYLabel;
	protected System.Windows.Forms.Label focusPointXLabel;
	protected System.Windows.Forms.Label focusPointYLabel;
	protected System.Windows.Forms.Label pathTypeLabel;
	internal EnumComboBox pathTypeBox;
	protected System.Windows.Forms.Label adornmentLabel;
	internal EnumComboBox angleTypeBox;
	protected System.Windows.Forms.Label focusPointLabel;
	internal SampleComboBox angleBox;
	protected TrackBar angleBar;
	protected System.Windows.Forms.Label angleLabel;
	protected System.Windows.Forms.TextBox focusScalingXBox, focusPointXBox, focusScalingYBox,
		focusPointYBox;
}
