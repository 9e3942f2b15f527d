/*
 * Shows a modal WinForms dialog that edits a working TextAppearance and previews it on a white and
 * a black canvas. EditAppearance sets up the working object, shows the dialog and then gives the
 * parent back its original appearance; the caller collects the result with ReleaseAppearance.
 * LoadFromStroke copies each property into its control, showing an unset property as the first
 * list entry or as a null BooleanComboBox value. The change handlers write control values back
 * into the working object and call RefreshControls or UpdateEnabled. The inherited _updating flag
 * makes the handlers return at once while lists are being filled.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;

using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Belvefen.Drawing.Styles;

#endregion

/// <summary>
/// Represents a dialog form for editing a TextAppearance.
/// </summary>
internal sealed class TextAppearanceDialog : AppearanceEditorBase
{
    /// <summary>
    /// The working appearance that every handler reads and writes. It is null before EditAppearance
    /// and after ReleaseAppearance, and only the two shared boolean handlers check for null.
    /// </summary>
    private TextAppearance _textAppearance;

    /// <summary>
    /// Static, so every dialog instance shares it; GetStandardValues(null) supplies the installed
    /// font family names listed in the face-name box.
    /// </summary>
    static readonly FontConverter.FontNameConverter converter = new FontConverter.FontNameConverter();

    /// <summary>
    /// Initializes a new instance of the <see cref="TextAppearanceDialog" /> class.
    /// </summary>
    public TextAppearanceDialog()
        : base()
    {
        // While _updating is true, every change handler returns at once. Filling the lists
        // below raises SelectedIndexChanged while _textAppearance is still null, and without this
        // guard those handlers would dereference it.
        _updating = true;
        // InitializeComponent must run first, because InitializeUI and the lines below fill
        // controls that it creates.
        InitializeComponent();
        InitializeUI();
        // Index 0 is the default entry, and selecting it means "unset" because _sizeBox_Validating
        // resets Size when the text equals DefaultString. The numbers are point sizes offered as
        // shortcuts; other sizes can be typed.
        _sizeBox.Items.AddRange(new object[] { Belvefen.Drawing.Design.Strings.DefaultString, 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 32, 36, 40, 48, 72 });
        _sizeBox.SelectedIndex = 0;
        // The enum boxes go from a null EnumValue to a Reset call, and LoadFromStroke selects
        // index 0 for unset values.
        _horizontalAlignmentBox.EnumType = typeof(StringAlignment);
        _verticalAlignmentBox.EnumType = typeof(StringAlignment);
        _sizeUnitBox.EnumType = typeof(GraphicsUnit);
        // Only six units are offered; GraphicsUnit.Display is not among them. The box has
        // IncludeEmptyValue set to false, so its handler has no reset path.
        _sizeUnitBox.SetItems(new object[] { GraphicsUnit.Point, GraphicsUnit.World, GraphicsUnit.Pixel, GraphicsUnit.Millimeter, GraphicsUnit.Inch, GraphicsUnit.Document });
        _renderingHintBox.EnumType = typeof(TextRenderingHint);
        _trimmingBox.EnumType = typeof(StringTrimming);
        _hotkeyDisplayBox.EnumType = typeof(HotkeyDisplay);
        // This runs while _updating is still true, so the Items.Clear and Add calls in SetUnit
        // cannot trigger padding writes.
        PopulateWidthUnits();
        _updating = false;
    }

    // Set UnitUI Control
    private static void SetUnit(ComboBox cb, double unit)
    {
        // Clearing first lets the lists be rebuilt when the unit changes without duplicating
        // items. With a step of 5 the list reads: default, "0", 5, 10, 15 … 40.
        cb.Items.Clear();
        cb.Items.Add(Belvefen.Drawing.Design.Strings.DefaultString);
        // "0" is a string while the later items are doubles; the Validating handlers parse Text,
        // so both kinds behave the same.
        cb.Items.Add("0");
        for (int n = 1; n <= 8; n++)
        {
            cb.Items.Add(n * unit);
        }
    }

    // Set PaddingControl
    private static void SetPaddingString(ComboBox cb, bool paddingIsSet, float value)
    {
        // A set padding is shown as typed text; an unset one selects the default entry at index 0.
        if (paddingIsSet)
        {
            // The selection is cleared before Text is assigned, so the shown value does not stay
            // tied to whichever list item was selected before.
            cb.SelectedIndex = -1;
            // This is formatted with CurrentCulture to match the NumberFormatInfo.CurrentInfo
            // parse in Validate; for example, 2.5 appears as "2,5" under a comma-decimal culture
            // and parses back the same way.
            cb.Text = value.ToString(CultureInfo.CurrentCulture);
        }
        else
            cb.SelectedIndex = 0;
    }

    // Initialize UI
    private void InitializeUI()
    {
        // The default entry comes first, so index 0 stands for an unset FaceName, the same
        // convention the other lists use.
        _faceNameBox.Items.Add(Belvefen.Drawing.Design.Strings.DefaultString);
        System.ComponentModel.TypeConverter.StandardValuesCollection standardValues = converter.GetStandardValues(null);
        for (int i = 0; i < standardValues.Count; ++i)
            _faceNameBox.Items.Add(standardValues[i]);
        // The box is a DropDownList, so its Text can only be one of these entries.
        _faceNameBox.SelectedIndex = 0;
    }

    /// <summary>
    /// Called when the Load event occurs.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        // This runs after base.OnLoad and uses the three containers built in InitializeComponent.
        LayoutTwoColumns(_table, _samplePanel, _buttonPanel);
    }

    /// <summary>
    /// Displays the TextAppearanceDialog.
    /// </summary>
    /// <param name="provider">A service provider that provides editing services.</param>
    /// <param name="appearance">The <see cref="TextAppearance" /> to display.</param>
    /// <param name="parent">The parent of the TextAppearance being edited in the form.</param>
    /// <returns>A DialogResult indicating the action taken by the user.</returns>
    public DialogResult EditAppearance(IServiceProvider provider, TextAppearance appearance, ITextAppearanceParent parent)
    {
        // The dialog edits the object that Clone returns, or a new TextAppearance when appearance
        // is null, so the argument itself is not the one edited.
        _textAppearance = appearance == null ? new TextAppearance() : (TextAppearance)appearance.Clone();
        try
        {
            // While the dialog is open, the parent holds the working object.
            if (parent != null)
                parent.TextAppearance = _textAppearance;
            // This calls the base overload that takes the service provider; its DialogResult
            // passes straight through to the caller.
            return ShowDialog(provider);
        }
        finally
        {
            // The finally block always gives the parent back its original appearance, even when
            // ShowDialog throws. Applying the result is left to the caller after
            // ReleaseAppearance.
            if (parent != null)
                parent.TextAppearance = appearance;
        }
    }

    /// <summary>
    /// Returns the edited <see cref="TextAppearance" /> and releases it from the form.
    /// </summary>
    /// <returns>The <see cref="TextAppearance" /> or null if it was already released.</returns>
    public TextAppearance ReleaseAppearance()
    {
        // Ownership moves to the caller, and a second call returns null. Call this only after the
        // dialog closes, because the handlers dereference _textAppearance without a null check.
        TextAppearance _result = _textAppearance;
        _textAppearance = null;
        return _result;
    }

    /// <summary>
    /// Rebuilds the padding lists for the current size unit.
    /// </summary>
    protected override void PopulateWidthUnits()
    {
        // The padding step is 5 for Point, Pixel and Display, and for any unit not listed,
        // including World. Document uses 25, Inch 0.05 and Millimeter 1. The step is divided by
        // DefaultScale; for example, Millimeter with DefaultScale 2 gives 0.5, so the list offers 0.5, 1 …
        // 4.
        double unit = 5;
        switch (DefaultUnit)
        {
            case GraphicsUnit.Document:
                unit = 25;
                break;
            case GraphicsUnit.Inch:
                unit = 0.05;
                break;
            case GraphicsUnit.Millimeter:
                unit = 1;
                break;
            case GraphicsUnit.Display:
            case GraphicsUnit.Pixel:
            case GraphicsUnit.Point:
                break;
        }
        // All four padding lists use the scaled step; for example, Point with DefaultScale 1 keeps
        // 5, giving 5 … 40.
        unit = unit / DefaultScale;
        SetUnit(_leftPaddingBox, unit);
        SetUnit(_topPaddingBox, unit);
        SetUnit(_rightPaddingBox, unit);
        SetUnit(_bottomPaddingBox, unit);
    }

    /// <summary>
    /// Updates the UI properties with the values from the current TextAppearance.
    /// </summary>
    protected override void LoadFromStroke()
    {
        // Visible
        this._fillVisibleBox.BooleanValue = _textAppearance.FillVisibleIsSet ? (bool?)_textAppearance.FillVisible : null;
        // As with FillVisible, an unset flag shows as null rather than its effective value, so
        // writing the box back later keeps the flag unset.
        this._strokeVisibleBox.BooleanValue = _textAppearance.StrokeVisibleIsSet ? (bool?)_textAppearance.StrokeVisible : null;

        // Fill (Color, Opacity)
        SolidFill solidFill = ((FillParent)_textAppearance).Fill as SolidFill;
        // The color button reflects only a SolidFill. Any other fill type, which is edited through
        // the Properties button, leaves the button with UseColor off.
        if (solidFill != null)
        {
            // The stored color is pushed only when it is explicitly set; otherwise the button
            // keeps its last color but is marked unused.
            if (solidFill.ColorIsSet)
                _colorButton.SetSelectedColor(((FillParent)_textAppearance).Color);
            _colorButton.UseColor = solidFill.ColorIsSet;
        }
        else
            _colorButton.UseColor = false;
        // Opacity is read through FillParent whatever the fill type is, so it is shown even when
        // the fill is not a SolidFill.
        _opacityControl.SetOpacity(((FillParent)_textAppearance).Opacity);

        // FaceName
        if (_textAppearance.FaceNameIsSet)
        {
            // The selection is cleared before Text is assigned, the same pattern SetPaddingString
            // uses.
            _faceNameBox.SelectedIndex = -1;
            _faceNameBox.Text = _textAppearance.FaceName;
        }
        else
            _faceNameBox.SelectedIndex = 0;

        // Size
        if (_textAppearance.SizeIsSet)
        {
            // A set size is shown as culture-formatted text, and the unit box is enabled only in
            // this branch because a unit only matters once a size exists.
            _sizeBox.SelectedIndex = -1;
            _sizeBox.Text = _textAppearance.Size.ToString(CultureInfo.CurrentCulture);
            _sizeUnitLabel.Enabled = true;
            _sizeUnitBox.Enabled = true;
            _sizeUnitBox.EnumValue = this._textAppearance.SizeUnit;
        }
        else
        {
            // When Size is unset, the unit box shows Point but is disabled, so the stored SizeUnit
            // is not changed from here.
            _sizeBox.SelectedIndex = 0;
            _sizeUnitLabel.Enabled = false;
            _sizeUnitBox.Enabled = false;
            _sizeUnitBox.EnumValue = GraphicsUnit.Point;
        }

        // Alignment
        if (_textAppearance.HorizontalAlignmentIsSet)
            _horizontalAlignmentBox.EnumValue = this._textAppearance.HorizontalAlignment;
        else
            _horizontalAlignmentBox.SelectedIndex = 0;
        // Vertical alignment follows the same rule as horizontal alignment: an unset value selects
        // index 0.
        if (_textAppearance.VerticalAlignmentIsSet)
            _verticalAlignmentBox.EnumValue = this._textAppearance.VerticalAlignment;
        else
            _verticalAlignmentBox.SelectedIndex = 0;

        // FontStyle
        _boldBox.Checked = this._textAppearance.Bold;
        // The font-style check boxes are plain two-state controls, so an unset style and one
        // explicitly set to false look the same.
        _italicBox.Checked = this._textAppearance.Italic;
        _underlineBox.Checked = this._textAppearance.Underline;
        _strikeoutBox.Checked = this._textAppearance.Strikeout;

        // Padding
        SetPaddingString(_leftPaddingBox, _textAppearance.LeftPaddingIsSet, _textAppearance.LeftPadding);
        // Each padding side is loaded on its own, so one side can be set while the others stay at
        // the default entry.
        SetPaddingString(_topPaddingBox, _textAppearance.TopPaddingIsSet, _textAppearance.TopPadding);
        SetPaddingString(_rightPaddingBox, _textAppearance.RightPaddingIsSet, _textAppearance.RightPadding);
        SetPaddingString(_bottomPaddingBox, _textAppearance.BottomPaddingIsSet, _textAppearance.BottomPadding);

        // Etc
        if (_textAppearance.RenderingHintIsSet)
            _renderingHintBox.EnumValue = this._textAppearance.RenderingHint;
        else
            _renderingHintBox.SelectedIndex = 0;
        // Trimming follows the same pattern as RenderingHint: an unset value selects index 0.
        if (_textAppearance.TrimmingIsSet)
            _trimmingBox.EnumValue = this._textAppearance.Trimming;
        else
            _trimmingBox.SelectedIndex = 0;
        // The seven layout flags map IsSet to a nullable value, matching how
        // _boolBox_SelectedIndexChanged writes them back.
        _clipToBoundsBox.BooleanValue = _textAppearance.ClipToBoundsIsSet ? (bool?)_textAppearance.ClipToBounds : null;
        _wrapBox.BooleanValue = _textAppearance.WrapIsSet ? (bool?)_textAppearance.Wrap : null;
        _wholeLinesBox.BooleanValue = _textAppearance.WholeLinesIsSet ? (bool?)_textAppearance.WholeLines : null;
        _includeTrailingSpacesBox.BooleanValue = _textAppearance.IncludeTrailingSpacesIsSet ? (bool?)_textAppearance.IncludeTrailingSpaces : null;
        _verticalBox.BooleanValue = _textAppearance.VerticalIsSet ? (bool?)_textAppearance.Vertical : null;
        _rightToLeftBox.BooleanValue = _textAppearance.RightToLeftIsSet ? (bool?)_textAppearance.RightToLeft : null;
        _allowGlyphOverhangBox.BooleanValue = _textAppearance.AllowGlyphOverhangIsSet ? (bool?)_textAppearance.AllowGlyphOverhang : null;
        // HotkeyDisplay follows the same unset-to-index-0 rule as the other enum boxes.
        if (_textAppearance.HotkeyDisplayIsSet)
            _hotkeyDisplayBox.EnumValue = this._textAppearance.HotkeyDisplay;
        else
            _hotkeyDisplayBox.SelectedIndex = 0;

        // This runs last, so the Reset button and the previews reflect the fully loaded state.
        UpdateEnabled();
    }

    private void UpdateEnabled()
    {
        // IsDefault drives both the Reset button and the previews. Nothing can be reset while the
        // appearance is at its defaults, and form_Paint draws nothing in that case either.
        var isDefault = _textAppearance.IsDefault;
        _resetButton.Enabled = !isDefault;

        _sampleWhite.Enabled = !isDefault;
        // Invalidate forces a repaint, because the text may change while the enabled state stays
        // the same.
        _sampleWhite.Invalidate();

        _sampleBlack.Enabled = !isDefault;
        _sampleBlack.Invalidate();
    }

    /// <summary>
    /// Updates the form control properties with the values from the current TextAppearance.
    /// </summary>
    protected override void ClearInputErrors()
    {
        // Only the opacity display is refreshed here; the other controls have no error state to
        // clear.
        _opacityControl.UpdateDisplay();
    }

    #region Control Events

    // Reset
    void form_ResetClicked(object sender, EventArgs e)
    {
        // Reset clears every property back to unset, and RefreshControls then reloads the controls
        // from the cleared appearance.
        _textAppearance.Reset();
        RefreshControls();
    }

    // Form Paint
    void form_Paint(object sender, PaintEventArgs e)
    {
        // A default appearance leaves each canvas showing only its background color, white or
        // black.
        if (_textAppearance.IsDefault)
            return;

        // The same handler paints both canvases; sender tells them apart, and the sample fills
        // that canvas's whole client size.
        var control = sender as Control;
        FRectangle rect = new FRectangle(0, 0, control.Width, control.Height);
        _textAppearance.DrawSample(e.Graphics, rect, GetRootPicture());
    }

    // Color
    void _colorButton_ColorChanged(object sender, EventArgs e)
    {
        // These are captured before the fill is touched, because installing a new SolidFill
        // discards an explicit opacity. For example, a non-solid fill with opacity 0.5 that
        // switches to a color gets a new SolidFill, and 0.5 is copied back onto it below.
        var fillIsSet = _textAppearance.FillIsSet && _textAppearance.Fill.OpacityIsSet;
        var opacity = _textAppearance.Opacity;

        // Only the color button raises this handler, so the cast matches the sender.
        var picker = (ColorPickerButton)sender;
        var color = picker.SelectedColor();
        var solidFill = _textAppearance.Fill as SolidFill;
        if (picker.UseColor)
        {
            // With no SolidFill yet, a new one replaces whatever fill was there; otherwise only
            // the color of the existing fill changes.
            if (solidFill == null)
            {
                solidFill = new SolidFill(color);
                _textAppearance.Fill = solidFill;
            }
            else
                solidFill.Color = color;
        }
        else
        {
            // Turning the color off resets only the color and keeps the SolidFill object in place.
            if (solidFill != null)
                solidFill.ResetColor();
        }

        // The opacity is restored only if it was explicitly set before, so an unset opacity stays
        // unset.
        if (fillIsSet && (solidFill != null))
            solidFill.Opacity = opacity;

        RefreshControls();
    }

    // Fill
    void _fillEditButton_Click(object sender, EventArgs e)
    {
        // The using block disposes the editor. SetSolidColor seeds the editor's solid color before
        // any fill is passed in.
        using (FillEditorForm form = new FillEditorForm())
        {
            form.SetSolidColor(Stroke.DefaultColor);
            form.StartPosition = FormStartPosition.CenterParent;
            // Live changes in the editor only call UpdateEnabled, so the previews repaint while
            // the editor is open.
            form.FillChanged += form_ValueChanged;
            // Only on OK is the returned object stored as the new Fill; on any other result
            // nothing is assigned here.
            if (form.EditFill(GetServiceProvider(), this._textAppearance.Fill, this._textAppearance) == DialogResult.OK)
            {
                this._textAppearance.Fill = form.GetDesignerHost();
                RefreshControls();
            }
        }
    }

    // Opacity
    void _opacityControl_ValueChanged(object sender, EventArgs e)
    {
        // Opacity is written through TextAppearance.Opacity, and RefreshControls then updates the
        // color button and previews.
        _textAppearance.Opacity = _opacityControl.GetOpacity();
        RefreshControls();
    }

    // FaceName
    void _faceNameBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_updating)
            return;
        string newFaceName = _faceNameBox.Text;
        // An empty name and the default entry both clear FaceName; any other entry sets it as it
        // stands.
        if (String.IsNullOrEmpty(newFaceName) || (newFaceName == Belvefen.Drawing.Design.Strings.DefaultString))
            _textAppearance.ResetFaceName();
        else
            _textAppearance.FaceName = newFaceName;
        RefreshControls();
    }

    // FaceNameBox DrawItem.
    private void _faceNameBox_DrawItem(object sender, ItemDrawArgs e)
    {
        // A throwaway appearance formats each list item. Its size comes from the combo's own font
        // in points, so every sample is drawn at list-text height.
        TextAppearance t = new TextAppearance();
        try
        {
            t.Size = this._faceNameBox.Font.SizeInPoints;
            t.HorizontalAlignment = StringAlignment.Near;
        
            // A value that is not a string gives null here.
            t.FaceName = e.GetValue() as string;
            // The font, string format and brush are each disposed by their using statement after
            // the single DrawString call.
            using (Font f = t.ToFont())
            using (StringFormat sf = t.ToStringFormat())
            using (Brush b = new SolidBrush(e.ForeColor))
                e.Graphics.DrawString("Text", f, b, e.Bounds, sf);
        }
        finally
        {
            // The finally block disposes the temporary appearance even if drawing throws.
            t.Dispose();
        }
    }

    // Size
    void _sizeBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Picking a list item takes the same path as typed text; the new CancelEventArgs is never
        // read.
        this._sizeBox_Validating(sender, new CancelEventArgs());
    }

    // Size
    void _sizeBox_Validating(object sender, CancelEventArgs e)
    {
        if (_updating)
            return;
        // An empty box or the default entry clears Size.
        string newSize = _sizeBox.Text;
        if (String.IsNullOrEmpty(newSize) || (newSize == Belvefen.Drawing.Design.Strings.DefaultString))
            _textAppearance.ResetSize();
        else
        {
            double newValue;
            // The parse allows surrounding white space, a decimal point and an exponent, but no
            // sign and no group separators. For example, "12.5" under en-US gives 12.5f, while
            // "-3" or "1,000" fails and leaves Size unchanged.
            if (Double.TryParse(newSize, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.CurrentInfo, out newValue))
            {
                _textAppearance.Size = (float)newValue;
            }
        }
        // RefreshControls runs even when parsing failed, so the controls are redrawn from the
        // unchanged Size.
        RefreshControls();
    }

    // HorizontalAlignmentBox
    void _horizontalAlignmentBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_updating)
            return;
        // A null EnumValue clears the alignment; otherwise the boxed value is cast back to
        // StringAlignment.
        object value = _horizontalAlignmentBox.EnumValue;
        if (value == null)
            _textAppearance.ResetHorizontalAlignment();
        else
            _textAppearance.HorizontalAlignment = (StringAlignment)value;
        RefreshControls();
    }

    // VerticalAlignmentBox
    void _verticalAlignmentBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_updating)
            return;
        object value = _verticalAlignmentBox.EnumValue;
        if (value == null)
            _textAppearance.ResetVerticalAlignment();
        else
            _textAppearance.VerticalAlignment = (StringAlignment)value;
        RefreshControls();
    }

    // Bold
    private void _boldBox_CheckedChanged(object sender, EventArgs e)
    {
        if (_updating)
            return;
        // The check box state is written straight through, since bold has no unset state in this
        // dialog.
        _textAppearance.Bold = _boldBox.Checked;
        RefreshControls();
    }

    // Italic
    private void _italicBox_CheckedChanged(object sender, EventArgs e)
    {
        if (_updating)
            return;
        // Italic uses the same direct write as Bold.
        _textAppearance.Italic = _italicBox.Checked;
        RefreshControls();
    }

    // Underline
    private void _underlineBox_CheckedChanged(object sender, EventArgs e)
    {
        if (_updating)
            return;

        // Underline uses the same direct write as Bold.
        _textAppearance.Underline = _underlineBox.Checked;
        RefreshControls();
    }

    // Strikeout
    private void _strikeoutBox_CheckedChanged(object sender, EventArgs e)
    {
        if (_updating)
            return;

        // Strikeout uses the same direct write as Bold.
        _textAppearance.Strikeout = _strikeoutBox.Checked;
        RefreshControls();
    }

    // LeftPaddingBox
    void _leftPaddingBox_Validating(object sender, CancelEventArgs e)
    {
         // The Validating handlers do not check _updating. Only the SelectedIndexChanged
         // wrappers do, so focus leaving a padding box always writes its value.
         if (_leftPaddingBox.Text == Belvefen.Drawing.Design.Strings.DefaultString)
            _textAppearance.ResetLeftPadding();
        else
        {
            float value;
            // Invalid or negative text returns before RefreshControls. The padding keeps its
            // previous value and the typed text stays in the box.
            if (!Validate(_leftPaddingBox, out value))
                return;
            _textAppearance.LeftPadding = value;
        }
        RefreshControls();
    }

    // LeftPaddingBox
    void _leftPaddingBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_updating)
            return;
        // A selection from the list goes through the same path as a value typed and committed by
        // leaving the box.
        _leftPaddingBox_Validating(sender, new CancelEventArgs());
    }

    // TopPaddingBox
    void _topPaddingBox_Validating(object sender, CancelEventArgs e)
    {
        if (_topPaddingBox.Text == Belvefen.Drawing.Design.Strings.DefaultString)
            _textAppearance.ResetTopPadding();
        else
        {
            float value;
            // The same rule as the left side applies: invalid or negative text leaves TopPadding
            // unchanged.
            if (!Validate(_topPaddingBox, out value))
                return;
            _textAppearance.TopPadding = value;
        }
        RefreshControls();
    }

    // TopPaddingBox
    void _topPaddingBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_updating)
            return;
        _topPaddingBox_Validating(sender, new CancelEventArgs());
    }

    // RightPaddingBox
    void _rightPaddingBox_Validating(object sender, CancelEventArgs e)
    {
        if (_rightPaddingBox.Text == Belvefen.Drawing.Design.Strings.DefaultString)
            _textAppearance.ResetRightPadding();
        else
        {
            float value;
            // Invalid or negative text leaves RightPadding unchanged.
            if (!Validate(_rightPaddingBox, out value))
                return;
            _textAppearance.RightPadding = value;
        }
        RefreshControls();
    }

    // RightPaddingBox
    void _rightPaddingBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_updating)
            return;
        _rightPaddingBox_Validating(sender, new CancelEventArgs());
    }

    // BottomPaddingBox
    void _bottomPaddingBox_Validating(object sender, CancelEventArgs e)
    {
        if (_bottomPaddingBox.Text == Belvefen.Drawing.Design.Strings.DefaultString)
            _textAppearance.ResetBottomPadding();
        else
        {
            float value;
            // Invalid or negative text leaves BottomPadding unchanged.
            if (!Validate(_bottomPaddingBox, out value))
                return;
            _textAppearance.BottomPadding = value;
        }
        RefreshControls();
    }

    // BottomPaddingBox
    void _bottomPaddingBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_updating)
            return;
        _bottomPaddingBox_Validating(sender, new CancelEventArgs());
    }

    /// <summary>
    /// Validates a ComboBox's text to returns a non-negative value.
    /// </summary>
    /// <param name="cb">The cb.</param>
    /// <param name="value">The value.</param>
    /// <returns>True if non-negative value; otherwise, false.</returns>
    private bool Validate(ComboBox cb, out float value)
    {
        bool valid;
        double d;
        // NumberStyles.Float accepts a leading sign, so negative numbers parse and are rejected by
        // the check below. A failed parse leaves d at 0.
        valid = double.TryParse(cb.Text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out d);
        // Even when parsing fails, value is 0; callers must look at the return value, not value.
        value = (float)d;
        // For example, "-2" parses to -2 and returns false, while "3.5" returns true with 3.5f.
        if (value < 0)
            valid = false;
        return valid;
    }

    // RenderingHintBox
    void _renderingHintBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_updating)
            return;
        // A null EnumValue clears the rendering hint; otherwise the boxed value is cast back to
        // TextRenderingHint.
        object value = _renderingHintBox.EnumValue;
        if (value == null)
            _textAppearance.ResetRenderingHint();
        else
            _textAppearance.RenderingHint = (TextRenderingHint)value;
        RefreshControls();
    }

    // SizeUnitBox
    void _sizeUnitBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_updating)
            return;
        // A null EnumValue leaves SizeUnit as it is, because this handler has no reset call.
        object value = _sizeUnitBox.EnumValue;
        if (value != null)
            _textAppearance.SizeUnit = (GraphicsUnit)value;
        RefreshControls();
    }

    // TrimmingBox
    void _trimmingBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_updating)
            return;
        // A null EnumValue clears Trimming; otherwise the boxed value is cast back to
        // StringTrimming.
        object value = _trimmingBox.EnumValue;
        if (value == null)
            _textAppearance.ResetTrimming();
        else
            _textAppearance.Trimming = (StringTrimming)value;
        RefreshControls();
    }

    // HotkeyDisplayBox
    private void _hotkeyDisplayBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_updating)
            return;
        // A null EnumValue clears HotkeyDisplay; otherwise the boxed value is cast back to
        // HotkeyDisplay.
        object hsValue = _hotkeyDisplayBox.EnumValue;
        if (hsValue == null)
            _textAppearance.ResetHotkeyDisplay();
        else
            _textAppearance.HotkeyDisplay = (HotkeyDisplay)hsValue;
        RefreshControls();
    }

    // BoolBox Samples
    void _boolBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Seven boxes share this handler, so a change in any one rewrites all seven properties
        // from their current box values.
        if (_updating || _textAppearance == null)
            return;

        object value;
        value = _clipToBoundsBox.BooleanValue;
        if (value == null)
            _textAppearance.ResetClipToBounds();
        else
            _textAppearance.ClipToBounds = (bool)value;

        value = _wrapBox.BooleanValue;
        if (value == null)
            _textAppearance.ResetWrap();
        else
            _textAppearance.Wrap = (bool)value;

        value = _wholeLinesBox.BooleanValue;
        if (value == null)
            _textAppearance.ResetWholeLines();
        else
            _textAppearance.WholeLines = (bool)value;

        value = _includeTrailingSpacesBox.BooleanValue;
        if (value == null)
            _textAppearance.ResetIncludeTrailingSpaces();
        else
            _textAppearance.IncludeTrailingSpaces = (bool)value;

        value = _verticalBox.BooleanValue;
        if (value == null)
            _textAppearance.ResetVertical();
        else
            _textAppearance.Vertical = (bool)value;

        value = _rightToLeftBox.BooleanValue;
        if (value == null)
            _textAppearance.ResetRightToLeft();
        else
            _textAppearance.RightToLeft = (bool)value;

        value = _allowGlyphOverhangBox.BooleanValue;
        if (value == null)
            _textAppearance.ResetAllowGlyphOverhang();
        else
            _textAppearance.AllowGlyphOverhang = (bool)value;

        // This handler calls UpdateEnabled rather than RefreshControls, so it refreshes only the
        // preview and the Reset button.
        UpdateEnabled();
    }

    void _pseudoBool_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Both visibility boxes share this handler and always rewrite both flags together. As in
        // the handler above, only UpdateEnabled runs afterwards.
        if (_updating || _textAppearance == null)
            return;

        object value;
        value = _fillVisibleBox.BooleanValue;
        if (value == null)
            _textAppearance.ResetFillVisible();
        else
            _textAppearance.FillVisible = (bool)value;

        value = _strokeVisibleBox.BooleanValue;
        if (value == null)
            _textAppearance.ResetStrokeVisible();
        else
            _textAppearance.StrokeVisible = (bool)value;

        UpdateEnabled();
    }

    // StrokeEditButton
    private void _strokeEditButton_Click(object sender, EventArgs e)
    {
        // The editor is disposed by the using block. StrokeChanged repaints the previews while the
        // editor is open.
        using (StrokeEditorForm form = new StrokeEditorForm())
        {
            form.StrokeChanged += form_ValueChanged;
            // The stroke is replaced only on OK, using the object TakeStroke returns.
            if (form.EditStroke(GetServiceProvider(), _textAppearance.Stroke, _textAppearance) == DialogResult.OK)
            {
                _textAppearance.Stroke = form.TakeStroke();
                RefreshControls();
            }
        }
    }

    void form_ValueChanged(object sender, EventArgs e)
    {
        // Shared by the fill and stroke editors; it refreshes only the preview and the Reset
        // button.
        UpdateEnabled();
    }
    #endregion

    #region Component Designer

    /// <summary>
    /// Releases the resources used by the form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // The components container owns the tooltip, so disposing it here frees the tooltip as
        // well.
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// The designer container; only _toolTip is created with it as owner.
    /// </summary>
    private IContainer components;
    private BooleanComboBox _includeTrailingSpacesBox;
    private ToolTip _toolTip;
    private Label _leftPaddingLabel;
    private Label _paddingLabel;
    private ComboBox _leftPaddingBox;
    private CheckBox _boldBox;
    private OpacityControl _opacityControl;
    private Label _colorLabel;
    private Label _fillLabel;
    private Label _opacityLabel;
    private ColorPickerButton _colorButton;
    private Button _fillEditButton;
    private Label _sizeLabel;
    private SampleComboBox _sizeBox;
    private AntiAliasCanvas _sampleWhite;
    private Label _faceNameLabel;
    private Button _resetButton;
    private Button _okButton;
    private Button _cancelButton;
    private SampleComboBox _faceNameBox;
    private Label _alignmentLabel;
    private EnumComboBox _horizontalAlignmentBox;
    private Label _fontStyleLabel;
    private CheckBox _italicBox;
    private CheckBox _strikeoutBox;
    private CheckBox _underlineBox;
    private Label _topLabel;
    private Label _bottomLabel;
    private Label _rightLabel;
    private ComboBox _topPaddingBox;
    private ComboBox _rightPaddingBox;
    private ComboBox _bottomPaddingBox;
    private Label _renderingHintLabel;
    private EnumComboBox _renderingHintBox;
    private Label _sizeUnitLabel;
    private EnumComboBox _sizeUnitBox;
    private Label _verticalAlignmentLabel;
    private EnumComboBox _verticalAlignmentBox;
    private AntiAliasCanvas _sampleBlack;
    private EnumComboBox _trimmingBox;
    private Label _trimmingLabel;
    private Label _includeTrailingSpacesLabel;
    private BooleanComboBox _clipToBoundsBox;
    private Label _clipToBoundsLabel;
    private BooleanComboBox _wrapBox;
    private Label _wrapLabel;
    private BooleanComboBox _wholeLinesBox;
    private Label _wholeLinesLabel;
    private BooleanComboBox _verticalBox;
    private Label _verticalLabel;
    private Label _rightToLeftLabel;
    private BooleanComboBox _rightToLeftBox;
    private BooleanComboBox _allowGlyphOverhangBox;
    private Label _allowGlyphOverhangLabel;
    private Label _horizontalAlignmentLabel;
    private Label _hotkeyDisplayLabel;
    private EnumComboBox _hotkeyDisplayBox;
    private Label _fillVisibleLabel;
    private BooleanComboBox _fillVisibleBox;
    private Button _strokeEditButton;
    private Label _strokeLabel;
    private BooleanComboBox _strokeVisibleBox;
    private Label _strokeVisibleLabel;
    private TableLayoutPanel _table;
    private FlowLayoutPanel _fontStylePanel;
    private TableLayoutPanel _samplePanel;
    private FlowLayoutPanel _buttonPanel;

    /// <summary>
    /// Builds and wires every control. The six-column _table holds the property rows, _samplePanel
    /// splits the two previews evenly, and _buttonPanel holds OK, Cancel and Reset. OK and Cancel
    /// close the dialog through their DialogResult values, and every change handler above is
    /// attached here.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        this._includeTrailingSpacesBox = new BooleanComboBox();
        this._leftPaddingLabel = new Label();
        this._paddingLabel = new Label();
        this._leftPaddingBox = new ComboBox();
        this._boldBox = new CheckBox();
        this._opacityControl = new OpacityControl();
        this._colorLabel = new Label();
        this._fillLabel = new Label();
        this._opacityLabel = new Label();
        this._colorButton = new ColorPickerButton();
        this._fillEditButton = new Button();
        this._sizeLabel = new Label();
        this._sizeBox = new SampleComboBox();
        this._sampleWhite = new AntiAliasCanvas();
        this._faceNameLabel = new Label();
        this._resetButton = new Button();
        this._okButton = new Button();
        this._cancelButton = new Button();
        this._faceNameBox = new SampleComboBox();
        this._alignmentLabel = new Label();
        this._horizontalAlignmentBox = new EnumComboBox();
        this._fontStyleLabel = new Label();
        this._italicBox = new CheckBox();
        this._strikeoutBox = new CheckBox();
        this._underlineBox = new CheckBox();
        this._topLabel = new Label();
        this._bottomLabel = new Label();
        this._rightLabel = new Label();
        this._topPaddingBox = new ComboBox();
        this._rightPaddingBox = new ComboBox();
        this._bottomPaddingBox = new ComboBox();
        this._renderingHintLabel = new Label();
        this._renderingHintBox = new EnumComboBox();
        this._sizeUnitLabel = new Label();
        this._sizeUnitBox = new EnumComboBox();
        this._verticalAlignmentLabel = new Label();
        this._verticalAlignmentBox = new EnumComboBox();
        this._sampleBlack = new AntiAliasCanvas();
        this._trimmingBox = new EnumComboBox();
        this._trimmingLabel = new Label();
        this._includeTrailingSpacesLabel = new Label();
        this._clipToBoundsBox = new BooleanComboBox();
        this._clipToBoundsLabel = new Label();
        this._wrapBox = new BooleanComboBox();
        this._wrapLabel = new Label();
        this._wholeLinesBox = new BooleanComboBox();
        this._wholeLinesLabel = new Label();
        this._verticalBox = new BooleanComboBox();
        this._verticalLabel = new Label();
        this._rightToLeftLabel = new Label();
        this._rightToLeftBox = new BooleanComboBox();
        this._allowGlyphOverhangBox = new BooleanComboBox();
        this._allowGlyphOverhangLabel = new Label();
        this._horizontalAlignmentLabel = new Label();
        this._hotkeyDisplayLabel = new Label();
        this._hotkeyDisplayBox = new EnumComboBox();
        this._fillVisibleLabel = new Label();
        this._fillVisibleBox = new BooleanComboBox();
        this._strokeEditButton = new Button();
        this._strokeLabel = new Label();
        this._toolTip = new ToolTip(this.components);
        this._strokeVisibleBox = new BooleanComboBox();
        this._strokeVisibleLabel = new Label();
        this._table = new TableLayoutPanel();
        this._fontStylePanel = new FlowLayoutPanel();
        this._buttonPanel = new FlowLayoutPanel();
        this._samplePanel = new TableLayoutPanel();
        this._table.SuspendLayout();
        this._fontStylePanel.SuspendLayout();
        this._buttonPanel.SuspendLayout();
        this._samplePanel.SuspendLayout();
        this.SuspendLayout();
        // 
        // _includeTrailingSpacesBox
        // 
        this._includeTrailingSpacesBox.Anchor = AnchorStyles.Left;
        this._table.SetColumnSpan(this._includeTrailingSpacesBox, 2);
        this._includeTrailingSpacesBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._includeTrailingSpacesBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._includeTrailingSpacesBox.Location = new Point(117, 326);
        this._includeTrailingSpacesBox.Margin = new Padding(1);
        this._includeTrailingSpacesBox.Name = "_includeTrailingSpacesBox";
        this._includeTrailingSpacesBox.Size = new Size(121, 21);
        this._includeTrailingSpacesBox.TabIndex = 50;
        this._toolTip.SetToolTip(this._includeTrailingSpacesBox, "Set to true to include trailing spaces in layout calculations");
        this._includeTrailingSpacesBox.SelectedIndexChanged += new EventHandler(this._boolBox_SelectedIndexChanged);
        // 
        // _leftPaddingLabel
        // 
        this._leftPaddingLabel.Anchor = AnchorStyles.Left;
        this._leftPaddingLabel.AutoSize = true;
        this._leftPaddingLabel.Location = new Point(116, 192);
        this._leftPaddingLabel.Margin = new Padding(0, 1, 0, 1);
        this._leftPaddingLabel.Name = "_leftPaddingLabel";
        this._leftPaddingLabel.Size = new Size(28, 13);
        this._leftPaddingLabel.TabIndex = 25;
        this._leftPaddingLabel.Text = "Left:";
        this._leftPaddingLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _paddingLabel
        // 
        this._paddingLabel.Anchor = AnchorStyles.Left;
        this._paddingLabel.AutoSize = true;
        this._paddingLabel.Location = new Point(1, 192);
        this._paddingLabel.Margin = new Padding(1, 1, 0, 1);
        this._paddingLabel.Name = "_paddingLabel";
        this._paddingLabel.Size = new Size(49, 13);
        this._paddingLabel.TabIndex = 24;
        this._paddingLabel.Text = "Padding:";
        this._paddingLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _leftPaddingBox
        // 
        this._leftPaddingBox.Anchor = AnchorStyles.Left;
        this._leftPaddingBox.Location = new Point(174, 188);
        this._leftPaddingBox.Margin = new Padding(1);
        this._leftPaddingBox.MaxDropDownItems = 10;
        this._leftPaddingBox.Name = "_leftPaddingBox";
        this._leftPaddingBox.Size = new Size(62, 21);
        this._leftPaddingBox.TabIndex = 26;
        this._toolTip.SetToolTip(this._leftPaddingBox, "Select or enter the left padding");
        this._leftPaddingBox.SelectedIndexChanged += new EventHandler(this._leftPaddingBox_SelectedIndexChanged);
        this._leftPaddingBox.Validating += new CancelEventHandler(this._leftPaddingBox_Validating);
        // 
        // _boldBox
        // 
        this._boldBox.Anchor = AnchorStyles.Left;
        this._boldBox.AutoSize = true;
        this._boldBox.Location = new Point(194, 1);
        this._boldBox.Margin = new Padding(1);
        this._boldBox.Name = "_boldBox";
        this._boldBox.Size = new Size(47, 17);
        this._boldBox.TabIndex = 3;
        this._boldBox.Text = "Bold";
        this._toolTip.SetToolTip(this._boldBox, "Check to draw bold text");
        this._boldBox.CheckedChanged += new EventHandler(this._boldBox_CheckedChanged);
        // 
        // _opacityControl
        // 
        this._opacityControl.Anchor = AnchorStyles.Left;
        this._opacityControl.AutoSize = true;
        this._opacityControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this._table.SetColumnSpan(this._opacityControl, 4);
        this._opacityControl.Location = new Point(174, 49);
        this._opacityControl.Margin = new Padding(1);
        this._opacityControl.Name = "_opacityControl";
        this._opacityControl.SetOpacity(1f);
        this._opacityControl.Size = new Size(214, 24);
        this._opacityControl.TabIndex = 7;
        this._opacityControl.OpacityChanged += new EventHandler(this._opacityControl_ValueChanged);
        // 
        // _colorLabel
        // 
        this._colorLabel.Anchor = AnchorStyles.Left;
        this._colorLabel.AutoSize = true;
        this._colorLabel.Location = new Point(116, 29);
        this._colorLabel.Margin = new Padding(0, 1, 1, 1);
        this._colorLabel.Name = "_colorLabel";
        this._colorLabel.Size = new Size(34, 13);
        this._colorLabel.TabIndex = 3;
        this._colorLabel.Text = "Color:";
        this._colorLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _fillLabel
        // 
        this._fillLabel.Anchor = AnchorStyles.Left;
        this._fillLabel.AutoSize = true;
        this._fillLabel.Location = new Point(1, 5);
        this._fillLabel.Margin = new Padding(1, 1, 0, 1);
        this._fillLabel.Name = "_fillLabel";
        this._fillLabel.Size = new Size(22, 13);
        this._fillLabel.TabIndex = 0;
        this._fillLabel.Text = "Fill:";
        this._fillLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _opacityLabel
        // 
        this._opacityLabel.Anchor = AnchorStyles.Left;
        this._opacityLabel.AutoSize = true;
        this._opacityLabel.Location = new Point(116, 54);
        this._opacityLabel.Margin = new Padding(0, 1, 0, 1);
        this._opacityLabel.Name = "_opacityLabel";
        this._opacityLabel.Size = new Size(46, 13);
        this._opacityLabel.TabIndex = 6;
        this._opacityLabel.Text = "Opacity:";
        this._opacityLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _colorButton
        // 
        this._colorButton.Anchor = AnchorStyles.Left;
        this._table.SetColumnSpan(this._colorButton, 2);
        this._colorButton.FlatStyle = FlatStyle.Flat;
        this._colorButton.Location = new Point(174, 24);
        this._colorButton.Margin = new Padding(1);
        this._colorButton.Name = "_colorButton";
        this._colorButton.SetSelectedColor(Color.FromArgb(0, 0, 0));
        this._colorButton.Size = new Size(121, 23);
        this._colorButton.TabIndex = 4;
        this._toolTip.SetToolTip(this._colorButton, "Select a Color");
        this._colorButton.AddSelectedColorChanged(new EventHandler(this._colorButton_ColorChanged));
        // 
        // _fillEditButton
        // 
        this._fillEditButton.Anchor = AnchorStyles.Left;
        this._table.SetColumnSpan(this._fillEditButton, 2);
        this._fillEditButton.FlatStyle = FlatStyle.Flat;
        this._fillEditButton.Location = new Point(297, 24);
        this._fillEditButton.Margin = new Padding(1);
        this._fillEditButton.Name = "_fillEditButton";
        this._fillEditButton.Size = new Size(121, 23);
        this._fillEditButton.TabIndex = 5;
        this._fillEditButton.Text = "Properties...";
        this._toolTip.SetToolTip(this._fillEditButton, "Modify the Fill");
        this._fillEditButton.Click += new EventHandler(this._fillEditButton_Click);
        // 
        // _sizeLabel
        // 
        this._sizeLabel.Anchor = AnchorStyles.Left;
        this._sizeLabel.AutoSize = true;
        this._sizeLabel.Location = new Point(1, 127);
        this._sizeLabel.Margin = new Padding(1, 1, 0, 1);
        this._sizeLabel.Name = "_sizeLabel";
        this._sizeLabel.Size = new Size(30, 13);
        this._sizeLabel.TabIndex = 14;
        this._sizeLabel.Text = "Size:";
        this._sizeLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _sizeBox
        // 
        this._sizeBox.Anchor = AnchorStyles.Left;
        this._table.SetColumnSpan(this._sizeBox, 2);
        this._sizeBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._sizeBox.Location = new Point(117, 123);
        this._sizeBox.Margin = new Padding(1);
        this._sizeBox.Name = "_sizeBox";
        this._sizeBox.Size = new Size(121, 21);
        this._sizeBox.TabIndex = 15;
        this._toolTip.SetToolTip(this._sizeBox, "Select a font size");
        this._sizeBox.SelectedIndexChanged += new EventHandler(this._sizeBox_SelectedIndexChanged);
        this._sizeBox.Validating += new CancelEventHandler(this._sizeBox_Validating);
        // 
        // _sampleWhite
        // 
        this._sampleWhite.BackColor = Color.White;
        this._sampleWhite.Dock = DockStyle.Fill;
        this._sampleWhite.Enabled = false;
        this._sampleWhite.Location = new Point(1, 1);
        this._sampleWhite.Margin = new Padding(1);
        this._sampleWhite.Name = "_sampleWhite";
        this._sampleWhite.ContextMenuEnabled = false;
        this._sampleWhite.Size = new Size(234, 70);
        this._sampleWhite.TabIndex = 0;
        this._toolTip.SetToolTip(this._sampleWhite, "A preview of the TextAppearance");
        this._sampleWhite.Paint += new PaintEventHandler(this.form_Paint);
        // 
        // _faceNameLabel
        // 
        this._faceNameLabel.Anchor = AnchorStyles.Left;
        this._faceNameLabel.AutoSize = true;
        this._faceNameLabel.Location = new Point(1, 104);
        this._faceNameLabel.Margin = new Padding(1, 1, 0, 1);
        this._faceNameLabel.Name = "_faceNameLabel";
        this._faceNameLabel.Size = new Size(62, 13);
        this._faceNameLabel.TabIndex = 12;
        this._faceNameLabel.Text = "FaceName:";
        this._faceNameLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _resetButton
        // 
        this._resetButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this._resetButton.Location = new Point(155, 1);
        this._resetButton.Margin = new Padding(1);
        this._resetButton.Name = "_resetButton";
        this._resetButton.Size = new Size(75, 23);
        this._resetButton.TabIndex = 2;
        this._resetButton.Text = "Reset";
        this._resetButton.Click += new EventHandler(this.form_ResetClicked);
        // 
        // _okButton
        // 
        this._okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this._okButton.DialogResult = DialogResult.OK;
        this._okButton.Location = new Point(1, 1);
        this._okButton.Margin = new Padding(1);
        this._okButton.Name = "_okButton";
        this._okButton.Size = new Size(75, 23);
        this._okButton.TabIndex = 0;
        this._okButton.Text = "OK";
        // 
        // _cancelButton
        // 
        this._cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this._cancelButton.DialogResult = DialogResult.Cancel;
        this._cancelButton.Location = new Point(78, 1);
        this._cancelButton.Margin = new Padding(1);
        this._cancelButton.Name = "_cancelButton";
        this._cancelButton.Size = new Size(75, 23);
        this._cancelButton.TabIndex = 1;
        this._cancelButton.Text = "Cancel";
        // 
        // _faceNameBox
        // 
        this._faceNameBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        this._table.SetColumnSpan(this._faceNameBox, 5);
        this._faceNameBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._faceNameBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._faceNameBox.Location = new Point(117, 100);
        this._faceNameBox.Margin = new Padding(1);
        this._faceNameBox.Name = "_faceNameBox";
        this._faceNameBox.DrawBorder = false;
        this._faceNameBox.Size = new Size(354, 21);
        this._faceNameBox.TabIndex = 13;
        this._toolTip.SetToolTip(this._faceNameBox, "Select a face name");
        this._faceNameBox.SampleDraw += new CapSelectionHandler(this._faceNameBox_DrawItem);
        this._faceNameBox.SelectedIndexChanged += new EventHandler(this._faceNameBox_SelectedIndexChanged);
        // 
        // _alignmentLabel
        // 
        this._alignmentLabel.Anchor = AnchorStyles.Left;
        this._alignmentLabel.AutoSize = true;
        this._alignmentLabel.Location = new Point(1, 169);
        this._alignmentLabel.Margin = new Padding(1, 1, 0, 1);
        this._alignmentLabel.Name = "_alignmentLabel";
        this._alignmentLabel.Size = new Size(56, 13);
        this._alignmentLabel.TabIndex = 19;
        this._alignmentLabel.Text = "Alignment:";
        this._alignmentLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _horizontalAlignmentBox
        // 
        this._horizontalAlignmentBox.Anchor = AnchorStyles.Left;
        this._horizontalAlignmentBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._horizontalAlignmentBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._horizontalAlignmentBox.Location = new Point(174, 165);
        this._horizontalAlignmentBox.Margin = new Padding(1);
        this._horizontalAlignmentBox.Name = "_horizontalAlignmentBox";
        this._horizontalAlignmentBox.Size = new Size(62, 21);
        this._horizontalAlignmentBox.TabIndex = 21;
        this._toolTip.SetToolTip(this._horizontalAlignmentBox, "Select a horizontal Alignment");
        this._horizontalAlignmentBox.SelectedIndexChanged += new EventHandler(this._horizontalAlignmentBox_SelectedIndexChanged);
        // 
        // _fontStyleLabel
        // 
        this._fontStyleLabel.Anchor = AnchorStyles.Left;
        this._fontStyleLabel.AutoSize = true;
        this._fontStyleLabel.Location = new Point(1, 148);
        this._fontStyleLabel.Margin = new Padding(1, 1, 0, 1);
        this._fontStyleLabel.Name = "_fontStyleLabel";
        this._fontStyleLabel.Size = new Size(54, 13);
        this._fontStyleLabel.TabIndex = 18;
        this._fontStyleLabel.Text = "FontStyle:";
        this._fontStyleLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _italicBox
        // 
        this._italicBox.Anchor = AnchorStyles.Left;
        this._italicBox.AutoSize = true;
        this._italicBox.Location = new Point(144, 1);
        this._italicBox.Margin = new Padding(1);
        this._italicBox.Name = "_italicBox";
        this._italicBox.Size = new Size(48, 17);
        this._italicBox.TabIndex = 2;
        this._italicBox.Text = "Italic";
        this._toolTip.SetToolTip(this._italicBox, "Check to draw italic text");
        this._italicBox.CheckedChanged += new EventHandler(this._italicBox_CheckedChanged);
        // 
        // _strikeoutBox
        // 
        this._strikeoutBox.Anchor = AnchorStyles.Left;
        this._strikeoutBox.AutoSize = true;
        this._strikeoutBox.Location = new Point(1, 1);
        this._strikeoutBox.Margin = new Padding(1);
        this._strikeoutBox.Name = "_strikeoutBox";
        this._strikeoutBox.Size = new Size(68, 17);
        this._strikeoutBox.TabIndex = 0;
        this._strikeoutBox.Text = "Strikeout";
        this._toolTip.SetToolTip(this._strikeoutBox, "Check to draw text with a line through the middle");
        this._strikeoutBox.CheckedChanged += new EventHandler(this._strikeoutBox_CheckedChanged);
        // 
        // _underlineBox
        // 
        this._underlineBox.Anchor = AnchorStyles.Left;
        this._underlineBox.AutoSize = true;
        this._underlineBox.Location = new Point(71, 1);
        this._underlineBox.Margin = new Padding(1);
        this._underlineBox.Name = "_underlineBox";
        this._underlineBox.Size = new Size(71, 17);
        this._underlineBox.TabIndex = 1;
        this._underlineBox.Text = "Underline";
        this._toolTip.SetToolTip(this._underlineBox, "Check to draw text with an underline");
        this._underlineBox.CheckedChanged += new EventHandler(this._underlineBox_CheckedChanged);
        // 
        // _topLabel
        // 
        this._topLabel.Anchor = AnchorStyles.Left;
        this._topLabel.AutoSize = true;
        this._topLabel.Location = new Point(240, 192);
        this._topLabel.Margin = new Padding(1);
        this._topLabel.Name = "_topLabel";
        this._topLabel.Size = new Size(29, 13);
        this._topLabel.TabIndex = 27;
        this._topLabel.Text = "Top:";
        this._topLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _bottomLabel
        // 
        this._bottomLabel.Anchor = AnchorStyles.Left;
        this._bottomLabel.AutoSize = true;
        this._bottomLabel.Location = new Point(240, 215);
        this._bottomLabel.Margin = new Padding(1, 1, 0, 1);
        this._bottomLabel.Name = "_bottomLabel";
        this._bottomLabel.Size = new Size(43, 13);
        this._bottomLabel.TabIndex = 31;
        this._bottomLabel.Text = "Bottom:";
        this._bottomLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _rightLabel
        // 
        this._rightLabel.Anchor = AnchorStyles.Left;
        this._rightLabel.AutoSize = true;
        this._rightLabel.Location = new Point(116, 215);
        this._rightLabel.Margin = new Padding(0, 1, 0, 1);
        this._rightLabel.Name = "_rightLabel";
        this._rightLabel.Size = new Size(35, 13);
        this._rightLabel.TabIndex = 29;
        this._rightLabel.Text = "Right:";
        this._rightLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _topPaddingBox
        // 
        this._topPaddingBox.Anchor = AnchorStyles.Left;
        this._table.SetColumnSpan(this._topPaddingBox, 2);
        this._topPaddingBox.Location = new Point(297, 188);
        this._topPaddingBox.Margin = new Padding(1);
        this._topPaddingBox.MaxDropDownItems = 10;
        this._topPaddingBox.Name = "_topPaddingBox";
        this._topPaddingBox.Size = new Size(62, 21);
        this._topPaddingBox.TabIndex = 28;
        this._toolTip.SetToolTip(this._topPaddingBox, "Select or enter the top padding");
        this._topPaddingBox.SelectedIndexChanged += new EventHandler(this._topPaddingBox_SelectedIndexChanged);
        this._topPaddingBox.Validating += new CancelEventHandler(this._topPaddingBox_Validating);
        // 
        // _rightPaddingBox
        // 
        this._rightPaddingBox.Anchor = AnchorStyles.Left;
        this._rightPaddingBox.Location = new Point(174, 211);
        this._rightPaddingBox.Margin = new Padding(1);
        this._rightPaddingBox.MaxDropDownItems = 10;
        this._rightPaddingBox.Name = "_rightPaddingBox";
        this._rightPaddingBox.Size = new Size(62, 21);
        this._rightPaddingBox.TabIndex = 30;
        this._toolTip.SetToolTip(this._rightPaddingBox, "Select or enter the right padding");
        this._rightPaddingBox.SelectedIndexChanged += new EventHandler(this._rightPaddingBox_SelectedIndexChanged);
        this._rightPaddingBox.Validating += new CancelEventHandler(this._rightPaddingBox_Validating);
        // 
        // _bottomPaddingBox
        // 
        this._bottomPaddingBox.Anchor = AnchorStyles.Left;
        this._table.SetColumnSpan(this._bottomPaddingBox, 2);
        this._bottomPaddingBox.Location = new Point(297, 211);
        this._bottomPaddingBox.Margin = new Padding(1);
        this._bottomPaddingBox.MaxDropDownItems = 10;
        this._bottomPaddingBox.Name = "_bottomPaddingBox";
        this._bottomPaddingBox.Size = new Size(62, 21);
        this._bottomPaddingBox.TabIndex = 32;
        this._toolTip.SetToolTip(this._bottomPaddingBox, "Select or enter the bottom padding");
        this._bottomPaddingBox.SelectedIndexChanged += new EventHandler(this._bottomPaddingBox_SelectedIndexChanged);
        this._bottomPaddingBox.Validating += new CancelEventHandler(this._bottomPaddingBox_Validating);
        // 
        // _renderingHintLabel
        // 
        this._renderingHintLabel.Anchor = AnchorStyles.Left;
        this._renderingHintLabel.AutoSize = true;
        this._renderingHintLabel.Location = new Point(1, 238);
        this._renderingHintLabel.Margin = new Padding(1, 1, 0, 1);
        this._renderingHintLabel.Name = "_renderingHintLabel";
        this._renderingHintLabel.Size = new Size(78, 13);
        this._renderingHintLabel.TabIndex = 33;
        this._renderingHintLabel.Text = "RenderingHint:";
        this._renderingHintLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _renderingHintBox
        // 
        this._renderingHintBox.Anchor = AnchorStyles.Left;
        this._table.SetColumnSpan(this._renderingHintBox, 2);
        this._renderingHintBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._renderingHintBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._renderingHintBox.Location = new Point(117, 234);
        this._renderingHintBox.Margin = new Padding(1);
        this._renderingHintBox.Name = "_renderingHintBox";
        this._renderingHintBox.Size = new Size(121, 21);
        this._renderingHintBox.TabIndex = 34;
        this._toolTip.SetToolTip(this._renderingHintBox, "Select the quality of text rendering ");
        this._renderingHintBox.SelectedIndexChanged += new EventHandler(this._renderingHintBox_SelectedIndexChanged);
        // 
        // _sizeUnitLabel
        // 
        this._sizeUnitLabel.Anchor = AnchorStyles.Left;
        this._sizeUnitLabel.AutoSize = true;
        this._sizeUnitLabel.Location = new Point(240, 127);
        this._sizeUnitLabel.Margin = new Padding(1, 1, 0, 1);
        this._sizeUnitLabel.Name = "_sizeUnitLabel";
        this._sizeUnitLabel.Size = new Size(49, 13);
        this._sizeUnitLabel.TabIndex = 16;
        this._sizeUnitLabel.Text = "SizeUnit:";
        this._sizeUnitLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _sizeUnitBox
        // 
        this._sizeUnitBox.Anchor = AnchorStyles.Left;
        this._table.SetColumnSpan(this._sizeUnitBox, 2);
        this._sizeUnitBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._sizeUnitBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._sizeUnitBox.Location = new Point(297, 123);
        this._sizeUnitBox.Margin = new Padding(1);
        this._sizeUnitBox.Name = "_sizeUnitBox";
        this._sizeUnitBox.IncludeEmptyValue = false;
        this._sizeUnitBox.Size = new Size(121, 21);
        this._sizeUnitBox.TabIndex = 17;
        this._toolTip.SetToolTip(this._sizeUnitBox, "Select the unit used to specify Size");
        this._sizeUnitBox.SelectedIndexChanged += new EventHandler(this._sizeUnitBox_SelectedIndexChanged);
        // 
        // _verticalAlignmentLabel
        // 
        this._verticalAlignmentLabel.Anchor = AnchorStyles.Left;
        this._verticalAlignmentLabel.AutoSize = true;
        this._verticalAlignmentLabel.Location = new Point(240, 169);
        this._verticalAlignmentLabel.Margin = new Padding(1, 1, 0, 1);
        this._verticalAlignmentLabel.Name = "_verticalAlignmentLabel";
        this._verticalAlignmentLabel.Size = new Size(45, 13);
        this._verticalAlignmentLabel.TabIndex = 22;
        this._verticalAlignmentLabel.Text = "Vertical:";
        this._verticalAlignmentLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _verticalAlignmentBox
        // 
        this._verticalAlignmentBox.Anchor = AnchorStyles.Left;
        this._table.SetColumnSpan(this._verticalAlignmentBox, 2);
        this._verticalAlignmentBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._verticalAlignmentBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._verticalAlignmentBox.Location = new Point(297, 165);
        this._verticalAlignmentBox.Margin = new Padding(1);
        this._verticalAlignmentBox.Name = "_verticalAlignmentBox";
        this._verticalAlignmentBox.Size = new Size(62, 21);
        this._verticalAlignmentBox.TabIndex = 23;
        this._toolTip.SetToolTip(this._verticalAlignmentBox, "Select a horizontal Alignment");
        this._verticalAlignmentBox.SelectedIndexChanged += new EventHandler(this._verticalAlignmentBox_SelectedIndexChanged);
        // 
        // _sampleBlack
        // 
        this._sampleBlack.BackColor = Color.Black;
        this._sampleBlack.Dock = DockStyle.Fill;
        this._sampleBlack.Enabled = false;
        this._sampleBlack.Location = new Point(237, 1);
        this._sampleBlack.Margin = new Padding(1);
        this._sampleBlack.Name = "_sampleBlack";
        this._sampleBlack.ContextMenuEnabled = false;
        this._sampleBlack.Size = new Size(234, 70);
        this._sampleBlack.TabIndex = 1;
        this._toolTip.SetToolTip(this._sampleBlack, "A preview of the TextAppearance");
        this._sampleBlack.Paint += new PaintEventHandler(this.form_Paint);
        // 
        // _trimmingBox
        // 
        this._trimmingBox.Anchor = AnchorStyles.Left;
        this._trimmingBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._trimmingBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._trimmingBox.Location = new Point(350, 234);
        this._trimmingBox.Margin = new Padding(1);
        this._trimmingBox.Name = "_trimmingBox";
        this._trimmingBox.Size = new Size(121, 21);
        this._trimmingBox.TabIndex = 36;
        this._toolTip.SetToolTip(this._trimmingBox, "Select the method used to trim strings that are too large to fit in the Element Bounds");
        this._trimmingBox.SelectedIndexChanged += new EventHandler(this._trimmingBox_SelectedIndexChanged);
        // 
        // _trimmingLabel
        // 
        this._trimmingLabel.Anchor = AnchorStyles.Left;
        this._trimmingLabel.AutoSize = true;
        this._table.SetColumnSpan(this._trimmingLabel, 2);
        this._trimmingLabel.Location = new Point(240, 238);
        this._trimmingLabel.Margin = new Padding(1);
        this._trimmingLabel.Name = "_trimmingLabel";
        this._trimmingLabel.Size = new Size(52, 13);
        this._trimmingLabel.TabIndex = 35;
        this._trimmingLabel.Text = "Trimming:";
        this._trimmingLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _includeTrailingSpacesLabel
        // 
        this._includeTrailingSpacesLabel.Anchor = AnchorStyles.Left;
        this._includeTrailingSpacesLabel.AutoSize = true;
        this._includeTrailingSpacesLabel.Location = new Point(1, 330);
        this._includeTrailingSpacesLabel.Margin = new Padding(1, 1, 0, 1);
        this._includeTrailingSpacesLabel.Name = "_includeTrailingSpacesLabel";
        this._includeTrailingSpacesLabel.Size = new Size(115, 13);
        this._includeTrailingSpacesLabel.TabIndex = 49;
        this._includeTrailingSpacesLabel.Text = "IncludeTrailingSpaces:";
        this._includeTrailingSpacesLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _clipToBoundsBox
        // 
        this._clipToBoundsBox.Anchor = AnchorStyles.Left;
        this._table.SetColumnSpan(this._clipToBoundsBox, 2);
        this._clipToBoundsBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._clipToBoundsBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._clipToBoundsBox.Location = new Point(117, 257);
        this._clipToBoundsBox.Margin = new Padding(1);
        this._clipToBoundsBox.Name = "_clipToBoundsBox";
        this._clipToBoundsBox.Size = new Size(121, 21);
        this._clipToBoundsBox.TabIndex = 38;
        this._toolTip.SetToolTip(this._clipToBoundsBox, "Set to false to draw text outside the Element Bounds. Set Trimming to None to see all text.");
        this._clipToBoundsBox.SelectedIndexChanged += new EventHandler(this._boolBox_SelectedIndexChanged);
        // 
        // _clipToBoundsLabel
        // 
        this._clipToBoundsLabel.Anchor = AnchorStyles.Left;
        this._clipToBoundsLabel.AutoSize = true;
        this._clipToBoundsLabel.Location = new Point(1, 261);
        this._clipToBoundsLabel.Margin = new Padding(1, 1, 0, 1);
        this._clipToBoundsLabel.Name = "_clipToBoundsLabel";
        this._clipToBoundsLabel.Size = new Size(76, 13);
        this._clipToBoundsLabel.TabIndex = 37;
        this._clipToBoundsLabel.Text = "ClipToBounds:";
        this._clipToBoundsLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _wrapBox
        // 
        this._wrapBox.Anchor = AnchorStyles.Left;
        this._table.SetColumnSpan(this._wrapBox, 2);
        this._wrapBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._wrapBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._wrapBox.Location = new Point(117, 280);
        this._wrapBox.Margin = new Padding(1);
        this._wrapBox.Name = "_wrapBox";
        this._wrapBox.Size = new Size(121, 21);
        this._wrapBox.TabIndex = 42;
        this._toolTip.SetToolTip(this._wrapBox, "Set to false to prevent text from wrapping");
        this._wrapBox.SelectedIndexChanged += new EventHandler(this._boolBox_SelectedIndexChanged);
        // 
        // _wrapLabel
        // 
        this._wrapLabel.Anchor = AnchorStyles.Left;
        this._wrapLabel.AutoSize = true;
        this._wrapLabel.Location = new Point(1, 284);
        this._wrapLabel.Margin = new Padding(1, 1, 0, 1);
        this._wrapLabel.Name = "_wrapLabel";
        this._wrapLabel.Size = new Size(36, 13);
        this._wrapLabel.TabIndex = 41;
        this._wrapLabel.Text = "Wrap:";
        this._wrapLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _wholeLinesBox
        // 
        this._wholeLinesBox.Anchor = AnchorStyles.Left;
        this._table.SetColumnSpan(this._wholeLinesBox, 2);
        this._wholeLinesBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._wholeLinesBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._wholeLinesBox.Location = new Point(117, 303);
        this._wholeLinesBox.Margin = new Padding(1);
        this._wholeLinesBox.Name = "_wholeLinesBox";
        this._wholeLinesBox.Size = new Size(121, 21);
        this._wholeLinesBox.TabIndex = 46;
        this._toolTip.SetToolTip(this._wholeLinesBox, "Set to true to prevent lines from being clipped vertically");
        this._wholeLinesBox.SelectedIndexChanged += new EventHandler(this._boolBox_SelectedIndexChanged);
        // 
        // _wholeLinesLabel
        // 
        this._wholeLinesLabel.Anchor = AnchorStyles.Left;
        this._wholeLinesLabel.AutoSize = true;
        this._wholeLinesLabel.Location = new Point(1, 307);
        this._wholeLinesLabel.Margin = new Padding(1, 1, 0, 1);
        this._wholeLinesLabel.Name = "_wholeLinesLabel";
        this._wholeLinesLabel.Size = new Size(66, 13);
        this._wholeLinesLabel.TabIndex = 45;
        this._wholeLinesLabel.Text = "WholeLines:";
        this._wholeLinesLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _verticalBox
        // 
        this._verticalBox.Anchor = AnchorStyles.Left;
        this._verticalBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._verticalBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._verticalBox.Location = new Point(350, 257);
        this._verticalBox.Margin = new Padding(1);
        this._verticalBox.Name = "_verticalBox";
        this._verticalBox.Size = new Size(121, 21);
        this._verticalBox.TabIndex = 40;
        this._toolTip.SetToolTip(this._verticalBox, "Set to true to draw text vertically");
        this._verticalBox.SelectedIndexChanged += new EventHandler(this._boolBox_SelectedIndexChanged);
        // 
        // _verticalLabel
        // 
        this._verticalLabel.Anchor = AnchorStyles.Left;
        this._verticalLabel.AutoSize = true;
        this._table.SetColumnSpan(this._verticalLabel, 2);
        this._verticalLabel.Location = new Point(240, 261);
        this._verticalLabel.Margin = new Padding(1);
        this._verticalLabel.Name = "_verticalLabel";
        this._verticalLabel.Size = new Size(45, 13);
        this._verticalLabel.TabIndex = 39;
        this._verticalLabel.Text = "Vertical:";
        this._verticalLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _rightToLeftLabel
        // 
        this._rightToLeftLabel.Anchor = AnchorStyles.Left;
        this._rightToLeftLabel.AutoSize = true;
        this._table.SetColumnSpan(this._rightToLeftLabel, 2);
        this._rightToLeftLabel.Location = new Point(240, 284);
        this._rightToLeftLabel.Margin = new Padding(1, 1, 0, 1);
        this._rightToLeftLabel.Name = "_rightToLeftLabel";
        this._rightToLeftLabel.Size = new Size(66, 13);
        this._rightToLeftLabel.TabIndex = 43;
        this._rightToLeftLabel.Text = "RightToLeft:";
        this._rightToLeftLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _rightToLeftBox
        // 
        this._rightToLeftBox.Anchor = AnchorStyles.Left;
        this._rightToLeftBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._rightToLeftBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._rightToLeftBox.Location = new Point(350, 280);
        this._rightToLeftBox.Margin = new Padding(1);
        this._rightToLeftBox.Name = "_rightToLeftBox";
        this._rightToLeftBox.Size = new Size(121, 21);
        this._rightToLeftBox.TabIndex = 44;
        this._toolTip.SetToolTip(this._rightToLeftBox, "Set to true to draw text from right to left");
        this._rightToLeftBox.SelectedIndexChanged += new EventHandler(this._boolBox_SelectedIndexChanged);
        // 
        // _allowGlyphOverhangBox
        // 
        this._allowGlyphOverhangBox.Anchor = AnchorStyles.Left;
        this._allowGlyphOverhangBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._allowGlyphOverhangBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._allowGlyphOverhangBox.Location = new Point(350, 303);
        this._allowGlyphOverhangBox.Margin = new Padding(1);
        this._allowGlyphOverhangBox.Name = "_allowGlyphOverhangBox";
        this._allowGlyphOverhangBox.Size = new Size(121, 21);
        this._allowGlyphOverhangBox.TabIndex = 48;
        this._toolTip.SetToolTip(this._allowGlyphOverhangBox, "Set to true to align adjacent lines of text more accurately, allowing characters to overhang the Element Bounds");
        this._allowGlyphOverhangBox.SelectedIndexChanged += new EventHandler(this._boolBox_SelectedIndexChanged);
        // 
        // _allowGlyphOverhangLabel
        // 
        this._allowGlyphOverhangLabel.Anchor = AnchorStyles.Left;
        this._allowGlyphOverhangLabel.AutoSize = true;
        this._table.SetColumnSpan(this._allowGlyphOverhangLabel, 2);
        this._allowGlyphOverhangLabel.Location = new Point(240, 307);
        this._allowGlyphOverhangLabel.Margin = new Padding(1, 1, 0, 1);
        this._allowGlyphOverhangLabel.Name = "_allowGlyphOverhangLabel";
        this._allowGlyphOverhangLabel.Size = new Size(109, 13);
        this._allowGlyphOverhangLabel.TabIndex = 47;
        this._allowGlyphOverhangLabel.Text = "AllowGlyphOverhang:";
        this._allowGlyphOverhangLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _horizontalAlignmentLabel
        // 
        this._horizontalAlignmentLabel.Anchor = AnchorStyles.Left;
        this._horizontalAlignmentLabel.AutoSize = true;
        this._horizontalAlignmentLabel.Location = new Point(116, 169);
        this._horizontalAlignmentLabel.Margin = new Padding(0, 1, 0, 1);
        this._horizontalAlignmentLabel.Name = "_horizontalAlignmentLabel";
        this._horizontalAlignmentLabel.Size = new Size(57, 13);
        this._horizontalAlignmentLabel.TabIndex = 20;
        this._horizontalAlignmentLabel.Text = "Horizontal:";
        this._horizontalAlignmentLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _hotkeyDisplayLabel
        // 
        this._hotkeyDisplayLabel.Anchor = AnchorStyles.Left;
        this._hotkeyDisplayLabel.AutoSize = true;
        this._table.SetColumnSpan(this._hotkeyDisplayLabel, 2);
        this._hotkeyDisplayLabel.Location = new Point(240, 330);
        this._hotkeyDisplayLabel.Margin = new Padding(1, 1, 0, 1);
        this._hotkeyDisplayLabel.Name = "_hotkeyDisplayLabel";
        this._hotkeyDisplayLabel.Size = new Size(78, 13);
        this._hotkeyDisplayLabel.TabIndex = 51;
        this._hotkeyDisplayLabel.Text = "HotkeyDisplay:";
        this._hotkeyDisplayLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _hotkeyDisplayBox
        // 
        this._hotkeyDisplayBox.Anchor = AnchorStyles.Left;
        this._hotkeyDisplayBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._hotkeyDisplayBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._hotkeyDisplayBox.Location = new Point(350, 326);
        this._hotkeyDisplayBox.Margin = new Padding(1);
        this._hotkeyDisplayBox.Name = "_hotkeyDisplayBox";
        this._hotkeyDisplayBox.Size = new Size(121, 21);
        this._hotkeyDisplayBox.TabIndex = 52;
        this._toolTip.SetToolTip(this._hotkeyDisplayBox, "Select a horizontal Alignment");
        this._hotkeyDisplayBox.SelectedIndexChanged += new EventHandler(this._hotkeyDisplayBox_SelectedIndexChanged);
        // 
        // _fillVisibleLabel
        // 
        this._fillVisibleLabel.Anchor = AnchorStyles.Left;
        this._fillVisibleLabel.AutoSize = true;
        this._fillVisibleLabel.Location = new Point(116, 5);
        this._fillVisibleLabel.Margin = new Padding(0, 1, 0, 1);
        this._fillVisibleLabel.Name = "_fillVisibleLabel";
        this._fillVisibleLabel.Size = new Size(40, 13);
        this._fillVisibleLabel.TabIndex = 1;
        this._fillVisibleLabel.Text = "Visible:";
        this._fillVisibleLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _fillVisibleBox
        // 
        this._fillVisibleBox.Anchor = AnchorStyles.Left;
        this._table.SetColumnSpan(this._fillVisibleBox, 2);
        this._fillVisibleBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._fillVisibleBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._fillVisibleBox.Location = new Point(174, 1);
        this._fillVisibleBox.Margin = new Padding(1);
        this._fillVisibleBox.Name = "_fillVisibleBox";
        this._fillVisibleBox.Size = new Size(121, 21);
        this._fillVisibleBox.TabIndex = 2;
        this._toolTip.SetToolTip(this._fillVisibleBox, "Set to true to fill the text  interior.");
        this._fillVisibleBox.SelectedIndexChanged += new EventHandler(this._pseudoBool_SelectedIndexChanged);
        // 
        // _strokeEditButton
        // 
        this._strokeEditButton.Anchor = AnchorStyles.Left;
        this._table.SetColumnSpan(this._strokeEditButton, 2);
        this._strokeEditButton.FlatStyle = FlatStyle.Flat;
        this._strokeEditButton.Location = new Point(297, 75);
        this._strokeEditButton.Margin = new Padding(1);
        this._strokeEditButton.Name = "_strokeEditButton";
        this._strokeEditButton.Size = new Size(121, 23);
        this._strokeEditButton.TabIndex = 11;
        this._strokeEditButton.Text = "Properties...";
        this._toolTip.SetToolTip(this._strokeEditButton, "Modify the Stroke");
        this._strokeEditButton.Click += new EventHandler(this._strokeEditButton_Click);
        // 
        // _strokeLabel
        // 
        this._strokeLabel.Anchor = AnchorStyles.Left;
        this._strokeLabel.AutoSize = true;
        this._strokeLabel.Location = new Point(1, 80);
        this._strokeLabel.Margin = new Padding(1, 1, 0, 1);
        this._strokeLabel.Name = "_strokeLabel";
        this._strokeLabel.Size = new Size(41, 13);
        this._strokeLabel.TabIndex = 8;
        this._strokeLabel.Text = "Stroke:";
        this._strokeLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _strokeVisibleBox
        // 
        this._strokeVisibleBox.Anchor = AnchorStyles.Left;
        this._table.SetColumnSpan(this._strokeVisibleBox, 2);
        this._strokeVisibleBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._strokeVisibleBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._strokeVisibleBox.Location = new Point(174, 76);
        this._strokeVisibleBox.Margin = new Padding(1);
        this._strokeVisibleBox.Name = "_strokeVisibleBox";
        this._strokeVisibleBox.Size = new Size(121, 21);
        this._strokeVisibleBox.TabIndex = 10;
        this._toolTip.SetToolTip(this._strokeVisibleBox, "Set to true to outline the text.");
        this._strokeVisibleBox.SelectedIndexChanged += new EventHandler(this._pseudoBool_SelectedIndexChanged);
        // 
        // _strokeVisibleLabel
        // 
        this._strokeVisibleLabel.Anchor = AnchorStyles.Left;
        this._strokeVisibleLabel.AutoSize = true;
        this._strokeVisibleLabel.Location = new Point(116, 80);
        this._strokeVisibleLabel.Margin = new Padding(0, 1, 0, 1);
        this._strokeVisibleLabel.Name = "_strokeVisibleLabel";
        this._strokeVisibleLabel.Size = new Size(40, 13);
        this._strokeVisibleLabel.TabIndex = 9;
        this._strokeVisibleLabel.Text = "Visible:";
        this._strokeVisibleLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // _table
        // 
        this._table.AutoSize = true;
        this._table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this._table.ColumnCount = 6;
        this._table.ColumnStyles.Add(new ColumnStyle());
        this._table.ColumnStyles.Add(new ColumnStyle());
        this._table.ColumnStyles.Add(new ColumnStyle());
        this._table.ColumnStyles.Add(new ColumnStyle());
        this._table.ColumnStyles.Add(new ColumnStyle());
        this._table.ColumnStyles.Add(new ColumnStyle());
        this._table.Controls.Add(this._includeTrailingSpacesBox, 1, 14);
        this._table.Controls.Add(this._fillLabel, 0, 0);
        this._table.Controls.Add(this._opacityControl, 2, 2);
        this._table.Controls.Add(this._fontStylePanel, 1, 6);
        this._table.Controls.Add(this._leftPaddingBox, 2, 8);
        this._table.Controls.Add(this._leftPaddingLabel, 1, 8);
        this._table.Controls.Add(this._fillVisibleLabel, 1, 0);
        this._table.Controls.Add(this._paddingLabel, 0, 8);
        this._table.Controls.Add(this._hotkeyDisplayBox, 5, 14);
        this._table.Controls.Add(this._fillVisibleBox, 2, 0);
        this._table.Controls.Add(this._bottomPaddingBox, 4, 9);
        this._table.Controls.Add(this._includeTrailingSpacesLabel, 0, 14);
        this._table.Controls.Add(this._trimmingBox, 5, 10);
        this._table.Controls.Add(this._allowGlyphOverhangBox, 5, 13);
        this._table.Controls.Add(this._wholeLinesBox, 1, 13);
        this._table.Controls.Add(this._allowGlyphOverhangLabel, 3, 13);
        this._table.Controls.Add(this._wrapBox, 1, 12);
        this._table.Controls.Add(this._wholeLinesLabel, 0, 13);
        this._table.Controls.Add(this._clipToBoundsBox, 1, 11);
        this._table.Controls.Add(this._rightToLeftBox, 5, 12);
        this._table.Controls.Add(this._rightToLeftLabel, 3, 12);
        this._table.Controls.Add(this._wrapLabel, 0, 12);
        this._table.Controls.Add(this._bottomLabel, 3, 9);
        this._table.Controls.Add(this._clipToBoundsLabel, 0, 11);
        this._table.Controls.Add(this._trimmingLabel, 3, 10);
        this._table.Controls.Add(this._verticalBox, 5, 11);
        this._table.Controls.Add(this._topLabel, 3, 8);
        this._table.Controls.Add(this._rightPaddingBox, 2, 9);
        this._table.Controls.Add(this._rightLabel, 1, 9);
        this._table.Controls.Add(this._colorLabel, 1, 1);
        this._table.Controls.Add(this._topPaddingBox, 4, 8);
        this._table.Controls.Add(this._colorButton, 2, 1);
        this._table.Controls.Add(this._fillEditButton, 4, 1);
        this._table.Controls.Add(this._sizeLabel, 0, 5);
        this._table.Controls.Add(this._fontStyleLabel, 0, 6);
        this._table.Controls.Add(this._opacityLabel, 1, 2);
        this._table.Controls.Add(this._horizontalAlignmentBox, 2, 7);
        this._table.Controls.Add(this._alignmentLabel, 0, 7);
        this._table.Controls.Add(this._strokeLabel, 0, 3);
        this._table.Controls.Add(this._strokeVisibleLabel, 1, 3);
        this._table.Controls.Add(this._faceNameLabel, 0, 4);
        this._table.Controls.Add(this._strokeVisibleBox, 2, 3);
        this._table.Controls.Add(this._verticalAlignmentBox, 4, 7);
        this._table.Controls.Add(this._verticalAlignmentLabel, 3, 7);
        this._table.Controls.Add(this._strokeEditButton, 4, 3);
        this._table.Controls.Add(this._faceNameBox, 1, 4);
        this._table.Controls.Add(this._sizeBox, 1, 5);
        this._table.Controls.Add(this._renderingHintBox, 1, 10);
        this._table.Controls.Add(this._renderingHintLabel, 0, 10);
        this._table.Controls.Add(this._sizeUnitLabel, 3, 5);
        this._table.Controls.Add(this._sizeUnitBox, 4, 5);
        this._table.Controls.Add(this._horizontalAlignmentLabel, 1, 7);
        this._table.Controls.Add(this._verticalLabel, 3, 11);
        this._table.Controls.Add(this._hotkeyDisplayLabel, 3, 14);
        this._table.Location = new Point(0, 0);
        this._table.Margin = new Padding(0);
        this._table.Name = "_table";
        this._table.RowCount = 15;
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
        this._table.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
        this._table.Size = new Size(472, 348);
        this._table.TabIndex = 0;
        // 
        // _fontStylePanel
        // 
        this._fontStylePanel.AutoSize = true;
        this._fontStylePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this._table.SetColumnSpan(this._fontStylePanel, 5);
        this._fontStylePanel.Controls.Add(this._strikeoutBox);
        this._fontStylePanel.Controls.Add(this._underlineBox);
        this._fontStylePanel.Controls.Add(this._italicBox);
        this._fontStylePanel.Controls.Add(this._boldBox);
        this._fontStylePanel.Location = new Point(116, 145);
        this._fontStylePanel.Margin = new Padding(0);
        this._fontStylePanel.Name = "_fontStylePanel";
        this._fontStylePanel.Size = new Size(242, 19);
        this._fontStylePanel.TabIndex = 127;
        // 
        // _buttonPanel
        // 
        this._buttonPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this._buttonPanel.AutoSize = true;
        this._buttonPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this._buttonPanel.Controls.Add(this._okButton);
        this._buttonPanel.Controls.Add(this._cancelButton);
        this._buttonPanel.Controls.Add(this._resetButton);
        this._buttonPanel.Location = new Point(242, 420);
        this._buttonPanel.Margin = new Padding(0);
        this._buttonPanel.Name = "_buttonPanel";
        this._buttonPanel.Size = new Size(231, 25);
        this._buttonPanel.TabIndex = 127;
        this._buttonPanel.WrapContents = false;
        // 
        // _samplePanel
        // 
        this._samplePanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this._samplePanel.ColumnCount = 2;
        this._samplePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
        this._samplePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
        this._samplePanel.Controls.Add(this._sampleWhite, 0, 0);
        this._samplePanel.Controls.Add(this._sampleBlack, 1, 0);
        this._samplePanel.Location = new Point(0, 348);
        this._samplePanel.Margin = new Padding(0);
        this._samplePanel.MinimumSize = new Size(0, 60);
        this._samplePanel.Name = "_samplePanel";
        this._samplePanel.RowCount = 1;
        this._samplePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        this._samplePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 72F));
        this._samplePanel.Size = new Size(472, 72);
        this._samplePanel.TabIndex = 127;
        // 
        // TextAppearanceDialog
        // 
        this.AcceptButton = this._okButton;
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.CancelButton = this._cancelButton;
        this.ClientSize = new Size(472, 444);
        this.Controls.Add(this._buttonPanel);
        this.Controls.Add(this._table);
        this.Controls.Add(this._samplePanel);
        this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        this.Name = "TextAppearanceForm2";
        this.ShowInTaskbar = false;
        this.Text = "TextAppearance Properties";
        this._table.ResumeLayout(false);
        this._table.PerformLayout();
        this._fontStylePanel.ResumeLayout(false);
        this._fontStylePanel.PerformLayout();
        this._buttonPanel.ResumeLayout(false);
        this._samplePanel.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion
}
