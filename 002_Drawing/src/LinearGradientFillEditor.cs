/*
 * Edits a LinearGradientFill kept in a field that GetFill and SetFill expose. Reset2 copies the
 * fill into the controls while the updating flag is set, so handlers that check the flag ignore
 * the changes this causes; the handlers then write each edited control back into the fill and call
 * ShowLiteLimitation on the parent editor. The fill is defined either by a rectangle and angle or
 * by start and end points; switching modes stores the current mode's values in the saved fields
 * and restores the other mode's, so toggling keeps both sets. In points mode the angle type list
 * drops ScaledRelativeToBounds and Global.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Belvefen.Drawing.Styles;
using Appearance = Belvefen.Drawing.Styles.Appearance;

/// <devdoc>
///     User Control for viewing and editing the LinearGradientFill type.
/// </devdoc>
internal sealed class LinearGradientFillEditor : GradientFillControl {
    /// <summary>
    /// The fill being edited; SetFill may replace it with the caller's own LinearGradientFill,
    /// after which every edit goes straight into that object.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private LinearGradientFill fill;

    /// <summary>
    /// True while the angle type box lacks ScaledRelativeToBounds and Global; UpdateAngleTypeItems
    /// checks it so the list is trimmed or restored only once per mode change.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool pointAngleTypesOnly;

    /// <summary>
    /// Bounds-mode rectangle kept while points mode is shown and restored by
    /// OnDefinitionModeChanged; the constructor seeds it with LinearGradientFill.DefaultBounds.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RectangleF savedBounds;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private float savedAngle;

    /// <summary>
    /// Records whether the bounds-mode angle was explicitly set, so leaving points mode restores
    /// savedAngle only in that case and resets the angle otherwise.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool savedAngleIsSet;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private GradientAngleType savedBoundsAngleType;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FillCoordinateType savedBoundsCoordinateType;

    /// <summary>
    /// Points-mode values kept while bounds mode is shown; the constructor seeds (0.5, 0.5) to (1,
    /// 0.5), so the first switch to points gives a horizontal line of length 0.5.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Vector savedStartPoint;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Vector savedEndPoint;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private GradientAngleType savedPointsAngleType;

    /// <summary>
    /// Not seeded by the constructor, so the first switch to points mode uses
    /// default(FillCoordinateType).
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FillCoordinateType savedPointsCoordinateType;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IContainer components;

    public LinearGradientFillEditor() {
        this.savedBounds = (RectangleF)LinearGradientFill.DefaultBounds;
        this.savedStartPoint = new Vector(0.5f, 0.5f);
        this.savedEndPoint = new Vector(1f, 0.5f);
        this.savedPointsAngleType = GradientAngleType.Normal;

        // Raised while the controls are filled so any handler that checks the flag leaves the fill
        // alone.
        updating = true;

        // This call is required by the Windows Form Designer.
        this.InitializeComponent();

        // Entry 0 is the default string, which ApplyAngle turns into ResetAngle; the others are
        // float presets, which OnAngleBoxSampleDraw previews.
        this.angleBox.Items.AddRange(new object[] { Strings.DefaultString, 0f, 45f, 90f, 135f, 180f, 225f, 270f, 315f });
        this.angleBox.SelectedIndex = 0;

        this.angleTypeBox.IncludeEmptyValue = false;
        this.angleTypeBox.EnumType = typeof(GradientAngleType);

        this.pointAngleTypesOnly = false;

        // The wrap mode box does not offer Clamp for this fill.
        this.wrapModeBox.RemoveItems(new object[] { WrapMode.Clamp });

        this.updating = false;

        this.fill = new LinearGradientFill();
        this.fill.GradientType = GradientType.Bounds;

        this.HideControls(new Control[] { this.pathTypeLabel, this.pathTypeBox, this.focusPointLabel, this.focusPointXLabel, this.focusPointXBox, this.focusPointYLabel, this.focusPointYBox, this.adornmentLabel, this.focusScalingLabel, this.focusScalingXLabel, this.focusScalingXBox, this.focusScalingYLabel, this.focusScalingYBox, this.focusScalingBar, this.qualityLabel, this.qualityBox });

        // Reset2 runs before the handlers below are attached, so filling the controls here cannot
        // write back into the fill.
        this.Reset2();

        this.angleBar.Scroll += new EventHandler(this.OnAngleBarScroll);
        this.angleBox.SelectedIndexChanged += new EventHandler(this.OnAngleBoxSelectedIndexChanged);
        this.angleBox.Validating += new CancelEventHandler(this.OnAngleBoxValidating);
        this.angleBox.SampleDraw += new CapSelectionHandler(this.OnAngleBoxSampleDraw);
        this.angleTypeBox.SelectedIndexChanged += new EventHandler(this.OnAngleTypeChanged);
        this.coordinateTypeBox.SelectedIndexChanged += new EventHandler(this.OnCoordinateTypeChanged);
        // Only boundsRadio raises the mode switch; the handler reads pointsRadio.Checked to pick
        // the direction.
        this.boundsRadio.CheckedChanged += new EventHandler(this.OnDefinitionModeChanged);
        // Edits to these boxes are applied on Validating, when focus leaves a box, not on each
        // keystroke.
        this.xBox.Validating += new CancelEventHandler(this.OnXBoxValidating);
        this.yBox.Validating += new CancelEventHandler(this.OnYBoxValidating);
        this.widthBox.Validating += new CancelEventHandler(this.OnWidthBoxValidating);
        this.heightBox.Validating += new CancelEventHandler(this.OnHeightBoxValidating);
        this.lengthBox.Validating += new CancelEventHandler(this.OnLengthBoxValidating);
    }

    protected internal override Fill GetFill() {
        return this.fill;
    }

    protected internal override void SetFill(Fill value) {
        // Any other kind of fill, or null, keeps the editor's own instance and resets it.
        if (!(value is LinearGradientFill linearFill)) {
            ((Appearance)this.fill).Reset();
        } else {
            this.fill = linearFill;
        }
    }

    public override void SetToolTip(ToolTip toolTip) {
        base.SetToolTip(toolTip);

        string crlf = Environment.NewLine;
        toolTip.SetToolTip(this.angleBar, "Select an angle for the gradient line");
        toolTip.SetToolTip(this.angleBox, "Enter an angle, in clockwise degrees, for the gradient line");
        toolTip.SetToolTip(this.lengthBox, "The length of the gradient line (the vector from StartPoint to EndPoint)." + crlf + "You can change this directly, or by changing StartPoint and EndPoint.");
        // The tips for the angle type box and the four coordinate boxes depend on the mode, so
        // they are set separately and again on every mode switch.
        this.UpdatePointToolTips(toolTip);
    }

    private void UpdatePointToolTips(ToolTip toolTip) {
        string crlf = Environment.NewLine;
        // Points mode reuses the four bounds boxes for start and end coordinates, so their tips
        // describe points.
        if (this.pointsRadio.Checked) {
            toolTip.SetToolTip(this.angleTypeBox, "With Normal, the gradient line is affected by all transformations on " + crlf + "the Element and its Parents. With Global, the angle of the gradient line is " + crlf + "unaffected by rotation and shear transformations.");
            toolTip.SetToolTip(this.xBox, "Enter the x coordinate of the start point of the gradient line." + crlf + "This number is either relative (a multiple of the Element Width offset" + crlf + "from the Element left edge) or absolute, depending on the CoordinateType.");
            toolTip.SetToolTip(this.yBox, "Enter the y coordinate of the start point of the gradient line." + crlf + "This number is either relative (a multiple of the Element Height offset" + crlf + "from the Element top edge) or absolute, depending on the CoordinateType.");
            toolTip.SetToolTip(this.widthBox, "Enter the x coordinate of the end point of the gradient line." + crlf + "This number is either relative (a multiple of the Element Width offset" + crlf + "from the Element left edge) or absolute, depending on the CoordinateType.");
            toolTip.SetToolTip(this.heightBox, "Enter the y coordinate of the end point of the gradient line." + crlf + "This number is either relative (a multiple of the Element Height offset" + crlf + "from the Element top edge) or absolute, depending on the CoordinateType.");
        } else {
            toolTip.SetToolTip(this.angleTypeBox, "ScaledByBounds and GlobalScaledByBounds scale the Angle proportionally to" + crlf + "the aspect ratio of the fill bounds: a 45 degree angle will always go from" + crlf + "the upper left corner to the lower right corner of the fill bounds. Global" + crlf + "and GlobalScaledByBounds use an angle independent of any transformations.");
            toolTip.SetToolTip(this.xBox, "Enter the x coordinate of the upper left coordinate of the gradient rectangle." + crlf + "This number is either relative (a multiple of the Element Width offset" + crlf + "from the Element left edge) or absolute, depending on the CoordinateType.");
            toolTip.SetToolTip(this.yBox, "Enter the y coordinate of the upper left coordinate of the gradient rectangle." + crlf + "This number is either relative (a multiple of the Element Height offset" + crlf + "from the Element top edge) or absolute, depending on the CoordinateType.");
            toolTip.SetToolTip(this.widthBox, "Enter the Width of the gradient rectangle. This number is either relative" + crlf + "(a multiple of the Element Width) or absolute, depending on the CoordinateType.");
            toolTip.SetToolTip(this.heightBox, "Enter the Height of the gradient rectangle. This number is either relative" + crlf + "(a multiple of the Element Height) or absolute, depending on the CoordinateType.");
        }
    }

    public override void Reset2() {
        base.Reset2();

        // Returns if a refresh or the constructor is already under way; base.Reset2 has still run.
        if (this.updating) {
            return;
        }

        this.updating = true;
        // The finally block clears the flag and resumes layout even if a step throws; otherwise
        // every handler would stay silenced.
        try {
            this.table.SuspendLayout();

            // Points mode always shows the fill's angle; bounds mode shows it only when
            // AngleIsSet, else the default entry with the angle type box disabled.
            if (this.fill.AngleIsSet || this.fill.DefinedByPoints) {
                // The trackbar takes the whole part only, 37.5 gives 37, wrapped into its 0-360
                // range (438 gives 78, -90 gives 270); the text box keeps the exact value.
                this.angleBar.Value = ((int)this.fill.Angle % 360 + 360) % 360;
                // Clearing the selection first lets the text hold any value, such as 37.5, not
                // just a preset.
                this.angleBox.SelectedIndex = -1;
                this.angleBox.Text = this.fill.Angle.ToString(CultureInfo.CurrentCulture);
                this.angleTypeBox.Enabled = true;
            } else {
                this.angleBox.SelectedIndex = 0;
                this.angleBar.Value = 0;
                this.angleTypeBox.Enabled = false;
            }
            // Set before UpdateAngleTypeItems, which reads this value back when mapping a removed
            // type.
            this.angleTypeBox.EnumValue = this.fill.AngleType;

            this.UpdateAngleTypeItems();

            if (this.fill.DefinedByPoints) {
                this.pointsRadio.Checked = true;
                this.boundsRadio.Checked = false;
                this.boundsLabel.Text = "Points:";
                this.xLabel.Text = "StartPoint X:";
                this.yLabel.Text = "StartPoint Y:";
                this.widthLabel.Text = "EndPoint X:";
                this.heightLabel.Text = "EndPoint Y:";
                this.lengthLabel.Visible = true;
                this.lengthBox.Visible = true;

                Vector start = this.fill.StartPoint;
                this.xBox.Text = start.X.ToString(CultureInfo.CurrentCulture);
                this.yBox.Text = start.Y.ToString(CultureInfo.CurrentCulture);

                Vector end = this.fill.EndPoint;
                // End point X and Y use up to 7 significant digits and the length up to 6, while
                // the start point uses the default float format.
                this.widthBox.Text = end.X.ToString("g7", CultureInfo.CurrentCulture);
                this.heightBox.Text = end.Y.ToString("g7", CultureInfo.CurrentCulture);

                // The length is that of end minus start: (0.5, 0.5) to (1, 0.5) shows 0.5.
                this.lengthBox.Text = (end - start).Length.ToString("g6", CultureInfo.CurrentCulture);

            } else {
                this.pointsRadio.Checked = false;
                this.boundsRadio.Checked = true;
                this.boundsLabel.Text = "Bounds:";
                this.xLabel.Text = "X:";
                this.yLabel.Text = "Y:";
                this.widthLabel.Text = "Width:";
                this.heightLabel.Text = "Height:";
                this.lengthLabel.Visible = false;
                this.lengthBox.Visible = false;

                // Bounds mode fills the same four boxes with the rectangle's X, Y, Width and
                // Height.
                FRectangle b = this.fill.Bounds;
                this.xBox.Text = b.X.ToString(CultureInfo.CurrentCulture);
                this.yBox.Text = b.Y.ToString(CultureInfo.CurrentCulture);
                this.widthBox.Text = b.Width.ToString(CultureInfo.CurrentCulture);
                this.heightBox.Text = b.Height.ToString(CultureInfo.CurrentCulture);
            }
        } finally {
            this.table.ResumeLayout();
            this.updating = false;
        }

        ((StyleEditorControl)this).GetParentEditor()?.ShowLiteLimitation();
    }

    private void UpdateAngleTypeItems() {
        // Runs once on entering points mode: a selected ScaledRelativeToBounds becomes
        // ScaledRelativeToElement and Global becomes Normal before both entries are removed, so
        // the box keeps a value it still lists.
        if (this.fill.DefinedByPoints && !this.pointAngleTypesOnly) {
            GradientAngleType c = (GradientAngleType)this.angleTypeBox.EnumValue;
            if (c == GradientAngleType.ScaledRelativeToBounds) {
                c = GradientAngleType.ScaledRelativeToElement;
            } else if (c == GradientAngleType.Global) {
                c = GradientAngleType.Normal;
            }
            this.angleTypeBox.RemoveItems(new object[] { GradientAngleType.ScaledRelativeToBounds, GradientAngleType.Global });
            this.angleTypeBox.EnumValue = c;
            this.pointAngleTypesOnly = true;
            return;
        }

        // Back in bounds mode, the full type list is restored and shows the fill's own type: the
        // mode switch has given the fill its bounds type back.
        if (!this.fill.DefinedByPoints && this.pointAngleTypesOnly) {
            this.angleTypeBox.EnumType = typeof(GradientAngleType);
            this.angleTypeBox.EnumValue = this.fill.AngleType;

            this.pointAngleTypesOnly = false;
        }
    }

    private void OnAngleBarScroll(object sender, EventArgs e) {
        if (this.updating) {
            return;
        }

        // The bar gives whole degrees only; writing them into the text lets ApplyAngle parse one
        // source for bar, list and typed input.
        this.angleBox.Text = this.angleBar.Value.ToString(CultureInfo.CurrentCulture);
        this.ApplyAngle();
    }

    private void OnAngleBoxSelectedIndexChanged(object sender, EventArgs e) {
        if (this.updating) {
            return;
        }

        this.ApplyAngle();
    }

    private void OnAngleBoxValidating(object sender, CancelEventArgs e) {
        // Typed text is applied when the box loses focus; this handler does not check the updating
        // flag.
        this.ApplyAngle();
    }

    private void ApplyAngle() {
        // Choosing the default entry removes the explicit angle rather than storing a number.
        if (this.angleBox.Text == Strings.DefaultString) {
            this.fill.ResetAngle();
        } else {
            // Parsed with the current culture, matching how Reset2 formats the angle; text that
            // does not parse leaves the fill's angle unchanged, and a parsed double is narrowed to
            // float.
            if (double.TryParse(this.angleBox.Text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out double angle)) {
                this.fill.Angle = (float)angle;
            }
        }
        ((StyleEditorControl)this).GetParentEditor().ShowLiteLimitation();
    }

    private void OnAngleBoxSampleDraw(object sender, ItemDrawArgs e) {
        // The default entry holds a string, not a float, so it gets no preview.
        if (!(e.GetValue() is float)) {
            return;
        }
        // Works on a clone so drawing previews never changes the edited fill.
        LinearGradientFill fillCopy = (LinearGradientFill)this.fill.Clone();
        // The copy takes the item's rectangle, Bounds coordinates and the preset angle, so each
        // list entry shows that angle across its own swatch.
        fillCopy.Bounds = (FRectangle)e.Bounds;
        fillCopy.CoordinateType = FillCoordinateType.Bounds;
        fillCopy.Angle = (float)e.GetValue();
        // The preview uses TileFlipXY wrapping whatever wrap mode the edited fill has.
        fillCopy.WrapMode = WrapMode.TileFlipXY;
        using (Brush b = fillCopy.ToBrush()) {
            e.Graphics.FillRectangle(b, e.Bounds);
        }
    }

    private void OnAngleTypeChanged(object sender, EventArgs e) {
        if (this.updating) {
            return;
        }

        // Written into the fill as selected; in points mode UpdateAngleTypeItems has already
        // limited the choices.
        this.fill.AngleType = (GradientAngleType)this.angleTypeBox.EnumValue;
        ((StyleEditorControl)this).GetParentEditor().ShowLiteLimitation();
    }

    private void OnCoordinateTypeChanged(object sender, EventArgs e) {
        // fill.CoordinateType still holds the type being left at this point, and the branches
        // compare it with the new choice c.
        FillCoordinateType c = (FillCoordinateType)this.coordinateTypeBox.EnumValue;

        if (this.pointsRadio.Checked) {
            // Scale the start point/end point
            Vector p1 = this.fill.StartPoint;
            Vector p2 = this.fill.EndPoint;
            // Normal to Bounds multiplies by 100 and the reverse divides, e.g. start (0.5, 0.5)
            // becomes (50, 50); any other pair of types leaves the values as they are.
            if (c == FillCoordinateType.Bounds) {
                if (this.fill.CoordinateType == FillCoordinateType.Normal) {
                    this.fill.StartPoint = p1 * 100f;
                    this.fill.EndPoint = p2 * 100f;
                }
            } else if (c == FillCoordinateType.Normal) {
                if (this.fill.CoordinateType == FillCoordinateType.Bounds) {
                    this.fill.StartPoint = p1 / 100f;
                    this.fill.EndPoint = p2 / 100f;
                }
            }
        } else {
            // Scale the bounds
            Vector toRect = this.fill.Bounds.Location;
            FSize sz = this.fill.Bounds.Size;
            if (c == FillCoordinateType.Bounds) {
                if (this.fill.CoordinateType == FillCoordinateType.Normal) {
                    // Location and size scale together, e.g. X 0.1 and Width 0.8 become 10 and 80.
                    this.fill.Bounds = new FRectangle(toRect * 100f, sz * 100d);
                }
            } else if (c == FillCoordinateType.Normal) {
                if (this.fill.CoordinateType == FillCoordinateType.Bounds) {
                    this.fill.Bounds = new FRectangle(toRect / 100f, sz / 100d);
                }
            }
        }

        this.SaveToAppearance();
    }

    private void OnDefinitionModeChanged(object sender, EventArgs e) {
        if (this.updating) {
            return;
        }
        // Entering points mode: the bounds-mode rectangle, angle, angle type and coordinate type
        // are saved before the saved point values overwrite them.
        if (this.pointsRadio.Checked && !this.fill.DefinedByPoints) {
            this.savedBounds = (RectangleF)this.fill.Bounds;
            this.savedAngleIsSet = this.fill.AngleIsSet;
            if (this.savedAngleIsSet) {
                this.savedAngle = this.fill.Angle;
            }
            this.savedBoundsAngleType = this.fill.AngleType;
            this.savedBoundsCoordinateType = this.fill.CoordinateType;
            this.fill.StartPoint = this.savedStartPoint;
            this.fill.EndPoint = this.savedEndPoint;
            this.fill.AngleType = this.savedPointsAngleType;
            this.fill.CoordinateType = this.savedPointsCoordinateType;
        } else if (!this.pointsRadio.Checked && this.fill.DefinedByPoints) {
            this.savedStartPoint = this.fill.StartPoint;
            this.savedEndPoint = this.fill.EndPoint;
            this.savedPointsAngleType = this.fill.AngleType;
            this.savedPointsCoordinateType = this.fill.CoordinateType;
            this.fill.Bounds = (FRectangle)this.savedBounds;
            // An angle that was unset before entering points mode is reset again rather than
            // keeping the points-mode angle.
            if (this.savedAngleIsSet) {
                this.fill.Angle = this.savedAngle;
            } else {
                this.fill.ResetAngle();
            }
            this.fill.AngleType = this.savedBoundsAngleType;
            this.fill.CoordinateType = this.savedBoundsCoordinateType;
        }

        ((StyleEditorControl)this).GetParentEditor().ShowLiteLimitation();
        // The tips change because the four boxes now mean different things in the new mode.
        this.UpdatePointToolTips(((StyleEditorControl)this).GetParentEditor().GetToolTip());
    }

    private void OnXBoxValidating(object sender, CancelEventArgs e) {
        // In points mode the X box edits the start point's X; in bounds mode it edits the
        // rectangle's X.
        if (this.pointsRadio.Checked) {
            Vector p = this.fill.StartPoint;
            // A new Vector is built that keeps the other coordinate; the current X goes to
            // ParseFloatOrDefault together with the box.
            this.fill.StartPoint = new Vector(StyleEditorControl.ParseFloatOrDefault(sender, p.X, false), p.Y);
        } else {
            FRectangle rect = this.fill.Bounds;
            this.fill.Bounds = new FRectangle(StyleEditorControl.ParseFloatOrDefault(sender, rect.X, false), rect.Y, rect.Width, rect.Height);
        }
        ((StyleEditorControl)this).GetParentEditor().ShowLiteLimitation();
    }

    private void OnYBoxValidating(object sender, CancelEventArgs e) {
        if (this.pointsRadio.Checked) {
            Vector p = this.fill.StartPoint;
            this.fill.StartPoint = new Vector(p.X, StyleEditorControl.ParseFloatOrDefault(sender, p.Y, false));
        } else {
            FRectangle rect = this.fill.Bounds;
            this.fill.Bounds = new FRectangle(rect.X, StyleEditorControl.ParseFloatOrDefault(sender, rect.Y, false), rect.Width, rect.Height);
        }
        ((StyleEditorControl)this).GetParentEditor().ShowLiteLimitation();
    }

    /// <summary>
    /// The width box edits the end point's X in points mode, but passes true as the last argument
    /// only in bounds mode, where it is a width.
    /// </summary>
    private void OnWidthBoxValidating(object sender, CancelEventArgs e) {
        if (this.pointsRadio.Checked) {
            Vector p = this.fill.EndPoint;
            this.fill.EndPoint = new Vector(StyleEditorControl.ParseFloatOrDefault(sender, p.X, false), p.Y);
        } else {
            FRectangle rect = this.fill.Bounds;
            this.fill.Bounds = new FRectangle(rect.X, rect.Y, StyleEditorControl.ParseFloatOrDefault(sender, rect.Width, true), rect.Height);
        }

        ((StyleEditorControl)this).GetParentEditor().ShowLiteLimitation();
    }

    private void OnHeightBoxValidating(object sender, CancelEventArgs e) {
        // Height mirrors width: end point Y in points mode, and the rectangle height with the true
        // flag in bounds mode.
        if (this.pointsRadio.Checked) {
            Vector p = this.fill.EndPoint;
            this.fill.EndPoint = new Vector(p.X, StyleEditorControl.ParseFloatOrDefault(sender, p.Y, false));
        } else {
            FRectangle rect = this.fill.Bounds;
            this.fill.Bounds = new FRectangle(rect.X, rect.Y, rect.Width, StyleEditorControl.ParseFloatOrDefault(sender, rect.Height, true));
        }

        ((StyleEditorControl)this).GetParentEditor().ShowLiteLimitation();
    }

    private void OnLengthBoxValidating(object sender, CancelEventArgs e) {
        // The box is hidden in bounds mode, where there is no end point to move.
        if (!this.pointsRadio.Checked) {
            return;
        }
        // The current start-to-end vector and its length, which is passed to the parser together
        // with the box.
        Vector delta = this.fill.EndPoint - this.fill.StartPoint;
        float oldLength = (float)delta.Length;

        float length = StyleEditorControl.ParseFloatOrDefault(sender, oldLength, true);
        // The start point stays fixed; the end point is placed from it along delta.Normal times
        // the entered length, so only the end moves.
        this.fill.EndPoint = this.fill.StartPoint + delta.Normal * length;

        ((StyleEditorControl)this).GetParentEditor().ShowLiteLimitation();
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
        // The components container is disposed only on an explicit Dispose, not from a finalizer.
        if (disposing) {
            if (this.components != null) {
                this.components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
    }
}
