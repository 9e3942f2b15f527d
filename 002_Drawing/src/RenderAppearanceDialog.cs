/*
 * Edits a working copy of a RenderAppearance through four enum combo boxes and shows a live
 * preview. EditAppearance clones the caller's appearance or creates a new one, shows the form
 * modally, and afterwards restores the parent's original appearance; the caller then takes the
 * edited copy with GetServiceProvider. Each box change writes into the copy and calls
 * LoadFormData, which refreshes the boxes, the Reset button and the preview. Reset clears the copy
 * the same way. OnLoad, LoadFormData and the handlers read the copy without a null check, so the
 * form must be shown through EditAppearance.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;
using Belvefen.Drawing.Styles.Design;

/// <summary cref="">
/// A dialog that edits the rendering settings of a RenderAppearance.
/// </summary>
internal sealed class RenderAppearanceDialog : DesignerFormBase
{
    /// <summary>
    /// True only while LoadFormData writes to the boxes; a nested LoadFormData call made by a
    /// handler during that time returns at once.
    /// </summary>
    private bool _sync; // Synchronization flag for event handlers.

    /// <summary>
    /// Null until EditAppearance runs and again after GetServiceProvider takes it.
    /// </summary>
    private RenderAppearance _tmpRenderAppearance; // The RenderAppearance being edited.

    /// <summary>
    /// Created on the first paint that has a non-default appearance, reused by later paints, and
    /// disposed with the form.
    /// </summary>
    private RenderAppearanceSample _sample; // A sample of the RenderAppearance for the preview.

    private IContainer _container;
    private TableLayoutPanel _table;
    private Label _smoothingModeLabel;
    private EnumComboBox _smoothingModeBox;
    private Label _pixelOffsetModeLabel;
    private EnumComboBox _pixelOffsetModeBox;
    private Label _pixelSnapModeLabel;
    private EnumComboBox _pixelSnapModeBox;
    private Label _compositingQualityLabel;
    private EnumComboBox _compositingQualityBox;
    private AntiAliasCanvas _samplePanel;
    private FlowLayoutPanel _buttonPanel;
    private Button _resetButton;
    private Button _okButton;
    private Button _cancelButton;
    private ToolTip _toolTip;

    #region Constructing & Disposing

    /// <summary cref="">
    /// Initializes a new <see cref="RenderAppearanceDialog"/>; the form is not visible.
    /// </summary>
    public RenderAppearanceDialog()
    {
        this.InitializeComponent();
        // Each box lists the values of its enum type; some boxes are limited to the useful values.
        _smoothingModeBox.EnumType = typeof(SmoothingMode);
        _smoothingModeBox.SetItems(new object[] {SmoothingMode.None, SmoothingMode.AntiAlias});

        _pixelOffsetModeBox.EnumType = typeof(PixelOffsetMode);
        _pixelOffsetModeBox.SetItems(new object[] {PixelOffsetMode.None, PixelOffsetMode.Half});
        // This box gets no SetItems call, so it keeps the full list set up by EnumType.
        _pixelSnapModeBox.EnumType = typeof(PixelSnapMode);
        _compositingQualityBox.EnumType = typeof(CompositingQuality);
        _compositingQualityBox.SetItems(new object[]
                                        {CompositingQuality.AssumeLinear, CompositingQuality.GammaCorrected});
    }

    #endregion


    #region Methods

    /// <summary cref="">
    /// Returns the edited RenderAppearance and releases the form's reference to it.
    /// </summary>
    /// <returns>The edited <see cref="RenderAppearance"/>, or <c>null</c>.</returns>
    public new RenderAppearance GetServiceProvider()
    {
        // Clearing the field hands ownership to the caller, so a second call returns null.
        var tAppearance = _tmpRenderAppearance;
        _tmpRenderAppearance = null;
        return tAppearance;
    }

    /// <summary>
    /// Causes the <see cref="RenderAppearanceDialog"/> to be shown as a modal dialog, using the specified
    /// <paramref name="provider"/>, the specified <paramref name="appearance"/> and the specified
    /// <paramref name="renderAppearanceParent"/>.
    /// </summary>
    /// <param name="provider">The <see cref="IServiceProvider"/> for the edited element or <c>null</c>.</param>
    /// <param name="appearance">The <see cref="RenderAppearance"/> of the edited element or <c>null</c> to indicate the
    /// default value.</param>
    /// <param name="renderAppearanceParent">An <see cref="IRenderAppearanceParent"/> that this form may pass to the
    /// underlying <see cref="RenderAppearance"/>, or <c>null</c>.</param>
    /// <returns>One of the <see cref="DialogResult"/> values.</returns>
    public DialogResult EditAppearance(IServiceProvider provider, RenderAppearance appearance,
                                       IRenderAppearanceParent renderAppearanceParent)
    {
        this.SetServiceProvider(provider);
        // Working on a clone leaves the caller's instance untouched when the dialog is cancelled;
        // a null argument starts from a fresh RenderAppearance.
        _tmpRenderAppearance = appearance == null ? new RenderAppearance() : (RenderAppearance) appearance.Clone();
        try
        {
            if (renderAppearanceParent != null)
            {
                // While the dialog is open the parent sees the working copy; the finally block
                // puts the original back whether the dialog returns or throws.
                renderAppearanceParent.RenderAppearance = _tmpRenderAppearance;
            }

            // OK and Cancel carry DialogResult values and are the Accept and Cancel buttons, so
            // either one closes the dialog and sets this result.
            return this.GetEditorService().ShowDialog(this);
        }
        finally
        {
            if (renderAppearanceParent != null)
            {
                renderAppearanceParent.RenderAppearance = appearance;
            }

            // The provider is kept only for the time the dialog is shown.
            this.SetServiceProvider(null);
        }
    }

    #endregion


    #region Private stuff

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // Filling the boxes here, after EditAppearance has set the copy, makes the first display
        // match it.
        this.LoadFormData();
    }

    // Loads the data displayed in the dialog.
    private void LoadFormData()
    {
        // Setting EnumValue below raises SelectedIndexChanged, whose handlers call back
        // into this method; the flag stops that re-entry.
        if (_sync)
        {
            return;
        }
        _sync = true;

        _smoothingModeBox.EnumValue     = _tmpRenderAppearance.SmoothingModeIsSet     ? (object) _tmpRenderAppearance.SmoothingMode     : null;
        _pixelOffsetModeBox.EnumValue   = _tmpRenderAppearance.PixelOffsetModeIsSet   ? (object) _tmpRenderAppearance.PixelOffsetMode   : null;
        _pixelSnapModeBox.EnumValue     = _tmpRenderAppearance.PixelSnapModeIsSet     ? (object) _tmpRenderAppearance.PixelSnapMode     : null;
        _compositingQualityBox.EnumValue = _tmpRenderAppearance.CompositingQualityIsSet ? (object) _tmpRenderAppearance.CompositingQuality : null;

        // IsDefault means no setting is set; then Reset has nothing to clear and the preview stays
        // disabled and blank.
        var tTrigger = !_tmpRenderAppearance.IsDefault;
        _resetButton.Enabled = tTrigger;
        _samplePanel.Enabled = tTrigger;
        _samplePanel.Invalidate();

        _sync = false;
    }

    private void ResetButton_Click(object sender, EventArgs e)
    {
        // After Reset the copy is default, so the refresh clears every box selection and disables
        // Reset and the preview.
        _tmpRenderAppearance.Reset();
        this.LoadFormData();
    }

    private void SamplePanel_Paint(object sender, PaintEventArgs e)
    {
        // Matches the disabled panel: a default appearance draws nothing.
        if (_tmpRenderAppearance.IsDefault)
        {
            return;
        }

        var tSamplePanel = sender as AntiAliasCanvas;
        var tGraphics = e.Graphics;
        // The displayed appearance is resolved against the root picture and disposed when this
        // paint ends.
        using (RenderAppearance tRenderAppearance = _tmpRenderAppearance.GetDisplayedRenderAppearance(this.GetRootPicture()))
        {
            if (_sample == null)
            {
                _sample = new RenderAppearanceSample();
            }

            _sample.ResetTransformation();
            // Leaves a 6-pixel margin on each side; for the designed 280×63 panel the target is
            // (6, 6) with size 267×50.
            FRectangle tRectangle = new FRectangle(6.0f, 6.0f, tSamplePanel.Width - 1 - 12, tSamplePanel.Height - 1 - 12);
            ScalingTranslation tScalingTranslation = new ScalingTranslation(_sample.Bounds, tRectangle, true);
            // Rounding the translation to whole pixels keeps the sample aligned to the pixel grid.
            tScalingTranslation.Translation = new Vector((float) CoordMath.Round(tScalingTranslation.TranslationX),
                (float) CoordMath.Round(tScalingTranslation.TranslationY));

            _sample.RenderAppearance = tRenderAppearance;
            _sample.RenderTo(tGraphics, tScalingTranslation);
        }
    }

    private void SmoothingModeBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A null EnumValue means no selection and unsets the setting; any other value is cast and
        // stored. The refresh afterwards updates Reset and the preview. The next three handlers
        // follow the same pattern.
        var tSmoothingMode = ((EnumComboBox) sender).EnumValue;
        if (tSmoothingMode == null)
        {
            _tmpRenderAppearance.ResetSmoothingMode();
        }
        else
        {
            _tmpRenderAppearance.SmoothingMode = (SmoothingMode) tSmoothingMode;
        }

        this.LoadFormData();
    }

    private void PixelOffsetModeBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Null resets PixelOffsetMode to unset.
        var tPixelOffsetMode = ((EnumComboBox) sender).EnumValue;
        if (tPixelOffsetMode == null)
        {
            _tmpRenderAppearance.ResetPixelOffsetMode();
        }
        else
        {
            _tmpRenderAppearance.PixelOffsetMode = (PixelOffsetMode) tPixelOffsetMode;
        }

        this.LoadFormData();
    }


    private void CompositingQualityBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Null resets CompositingQuality to unset.
        var tCompositingQuality = ((EnumComboBox) sender).EnumValue;
        if (tCompositingQuality == null)
        {
            _tmpRenderAppearance.ResetCompositingQuality();
        }
        else
        {
            _tmpRenderAppearance.CompositingQuality = (CompositingQuality) tCompositingQuality;
        }

        this.LoadFormData();
    }

    private void PixelSnapModeBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Null resets PixelSnapMode to unset.
        var tPixelSnapMode = ((EnumComboBox) sender).EnumValue;
        if (tPixelSnapMode == null)
        {
            _tmpRenderAppearance.ResetPixelSnapMode();
        }
        else
        {
            _tmpRenderAppearance.PixelSnapMode = (PixelSnapMode) tPixelSnapMode;
        }

        this.LoadFormData();
    }


    /// <summary>
    /// The container owns the tooltip created with it. Nulling both fields makes a repeated call
    /// skip them.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (_container != null)
            {
                _container.Dispose();
                _container = null;
            }

            if (_sample != null)
            {
                _sample.Dispose();
                _sample = null;
            }
        }

        base.Dispose(disposing);
    }

    #endregion


    #region Component Designer generated code

    /// <summary>
    /// Builds a two-column table with four label and box rows, a preview row that takes the
    /// remaining height, and a button row. Reset has only a click handler and no DialogResult, so
    /// it does not close the form.
    /// </summary>
    private void InitializeComponent()
    {
        this._container = new Container();
        this._table = new TableLayoutPanel();
        this._smoothingModeLabel = new Label();
        this._pixelOffsetModeLabel = new Label();
        this._pixelOffsetModeBox = new EnumComboBox();
        this._pixelSnapModeLabel = new Label();
        this._pixelSnapModeBox = new EnumComboBox();
        this._compositingQualityLabel = new Label();
        this._compositingQualityBox = new EnumComboBox();
        this._samplePanel = new AntiAliasCanvas();
        this._buttonPanel = new FlowLayoutPanel();
        this._okButton = new Button();
        this._cancelButton = new Button();
        this._resetButton = new Button();
        this._smoothingModeBox = new EnumComboBox();
        this._toolTip = new ToolTip(this._container);
        this._table.SuspendLayout();
        this._buttonPanel.SuspendLayout();
        this.SuspendLayout();
        //
        // _table
        //
        this._table.ColumnCount = 2;
        this._table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
        this._table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
        this._table.Controls.Add(this._smoothingModeLabel, 0, 0);
        this._table.Controls.Add(this._pixelOffsetModeLabel, 0, 1);
        this._table.Controls.Add(this._pixelOffsetModeBox, 1, 1);
        this._table.Controls.Add(this._pixelSnapModeLabel, 0, 2);
        this._table.Controls.Add(this._pixelSnapModeBox, 1, 2);
        this._table.Controls.Add(this._compositingQualityLabel, 0, 3);
        this._table.Controls.Add(this._compositingQualityBox, 1, 3);
        this._table.Controls.Add(this._samplePanel, 0, 4);
        this._table.Controls.Add(this._buttonPanel, 0, 5);
        this._table.Controls.Add(this._smoothingModeBox, 1, 0);
        this._table.Dock = DockStyle.Fill;
        this._table.Location = new Point(0, 0);
        this._table.Margin = new Padding(0);
        this._table.Name = "_table";
        this._table.RowCount = 6;
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
        this._table.RowStyles.Add(new RowStyle());
        this._table.Size = new Size(282, 182);
        this._table.TabIndex = 0;
        //
        // _smoothingModeLabel
        //
        this._smoothingModeLabel.Anchor = AnchorStyles.Left;
        this._smoothingModeLabel.AutoSize = true;
        this._smoothingModeLabel.Location = new Point(1, 5);
        this._smoothingModeLabel.Margin = new Padding(1);
        this._smoothingModeLabel.Name = "_smoothingModeLabel";
        this._smoothingModeLabel.Size = new Size(87, 13);
        this._smoothingModeLabel.TabIndex = 0;
        this._smoothingModeLabel.Text = "SmoothingMode:";
        this._smoothingModeLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // _pixelOffsetModeLabel
        //
        this._pixelOffsetModeLabel.Anchor = AnchorStyles.Left;
        this._pixelOffsetModeLabel.AutoSize = true;
        this._pixelOffsetModeLabel.Location = new Point(1, 28);
        this._pixelOffsetModeLabel.Margin = new Padding(1);
        this._pixelOffsetModeLabel.Name = "_pixelOffsetModeLabel";
        this._pixelOffsetModeLabel.Size = new Size(87, 13);
        this._pixelOffsetModeLabel.TabIndex = 2;
        this._pixelOffsetModeLabel.Text = "PixelOffsetMode:";
        this._pixelOffsetModeLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // _pixelOffsetModeBox
        //
        this._pixelOffsetModeBox.Dock = DockStyle.Fill;
        this._pixelOffsetModeBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._pixelOffsetModeBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._pixelOffsetModeBox.FlatStyle = FlatStyle.System;
        this._pixelOffsetModeBox.Location = new Point(142, 24);
        this._pixelOffsetModeBox.Margin = new Padding(1);
        this._pixelOffsetModeBox.Name = "_pixelOffsetModeBox";
        this._pixelOffsetModeBox.Size = new Size(139, 21);
        this._pixelOffsetModeBox.TabIndex = 3;
        this._toolTip.SetToolTip(this._pixelOffsetModeBox, "Select a PixelOffsetMode.\nSpecifies the negative offset used when converting coordinates to pixels.");
        this._pixelOffsetModeBox.SelectedIndexChanged += new EventHandler(this.PixelOffsetModeBox_SelectedIndexChanged);
        //
        // _pixelSnapModeLabel
        //
        this._pixelSnapModeLabel.Anchor = AnchorStyles.Left;
        this._pixelSnapModeLabel.AutoSize = true;
        this._pixelSnapModeLabel.Location = new Point(1, 51);
        this._pixelSnapModeLabel.Margin = new Padding(1);
        this._pixelSnapModeLabel.Name = "_pixelSnapModeLabel";
        this._pixelSnapModeLabel.Size = new Size(84, 13);
        this._pixelSnapModeLabel.TabIndex = 4;
        this._pixelSnapModeLabel.Text = "PixelSnapMode:";
        this._pixelSnapModeLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // _pixelSnapModeBox
        //
        this._pixelSnapModeBox.Dock = DockStyle.Fill;
        this._pixelSnapModeBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._pixelSnapModeBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._pixelSnapModeBox.FlatStyle = FlatStyle.System;
        this._pixelSnapModeBox.Location = new Point(142, 47);
        this._pixelSnapModeBox.Margin = new Padding(1);
        this._pixelSnapModeBox.Name = "_pixelSnapModeBox";
        this._pixelSnapModeBox.Size = new Size(139, 21);
        this._pixelSnapModeBox.TabIndex = 5;
        this._toolTip.SetToolTip(this._pixelSnapModeBox, "\nSpecifies how coordinates are rounded to pixel coordinates, to reduce fuzziness.");
        this._pixelSnapModeBox.SelectedIndexChanged += new EventHandler(this.PixelSnapModeBox_SelectedIndexChanged);
        //
        // _compositingQualityLabel
        //
        this._compositingQualityLabel.Anchor = AnchorStyles.Left;
        this._compositingQualityLabel.AutoSize = true;
        this._compositingQualityLabel.Location = new Point(1, 74);
        this._compositingQualityLabel.Margin = new Padding(1);
        this._compositingQualityLabel.Name = "_compositingQualityLabel";
        this._compositingQualityLabel.Size = new Size(99, 13);
        this._compositingQualityLabel.TabIndex = 6;
        this._compositingQualityLabel.Text = "CompositingQuality:";
        this._compositingQualityLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // _compositingQualityBox
        //
        this._compositingQualityBox.Dock = DockStyle.Fill;
        this._compositingQualityBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._compositingQualityBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._compositingQualityBox.FlatStyle = FlatStyle.System;
        this._compositingQualityBox.Location = new Point(142, 70);
        this._compositingQualityBox.Margin = new Padding(1);
        this._compositingQualityBox.Name = "_compositingQualityBox";
        this._compositingQualityBox.Size = new Size(139, 21);
        this._compositingQualityBox.TabIndex = 7;
        this._toolTip.SetToolTip(this._compositingQualityBox, "Select a CompositingQuality.\nSpecifies the quality level to use when combining source and destination pixels.\nGamma-corrected compositing is slower and more accurate.");
        this._compositingQualityBox.SelectedIndexChanged += new EventHandler(this.CompositingQualityBox_SelectedIndexChanged);
        //
        // _samplePanel
        //
        this._samplePanel.AntiAlias = false;
        this._samplePanel.BackColor = Color.White;
        this._table.SetColumnSpan(this._samplePanel, 2);
        this._samplePanel.Dock = DockStyle.Fill;
        this._samplePanel.Enabled = false;
        this._samplePanel.Location = new Point(1, 93);
        this._samplePanel.Margin = new Padding(1);
        this._samplePanel.Name = "_samplePanel";
        this._samplePanel.ContextMenuEnabled = false;
        this._samplePanel.Size = new Size(280, 63);
        this._samplePanel.TabIndex = 8;
        this._toolTip.SetToolTip(this._samplePanel, "A preview of the RenderAppearance");
        this._samplePanel.Paint += new PaintEventHandler(this.SamplePanel_Paint);
        //
        // _buttonPanel
        //
        this._buttonPanel.Anchor = AnchorStyles.Right;
        this._buttonPanel.AutoSize = true;
        this._buttonPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this._table.SetColumnSpan(this._buttonPanel, 2);
        this._buttonPanel.Controls.Add(this._okButton);
        this._buttonPanel.Controls.Add(this._cancelButton);
        this._buttonPanel.Controls.Add(this._resetButton);
        this._buttonPanel.Location = new Point(51, 157);
        this._buttonPanel.Margin = new Padding(0);
        this._buttonPanel.Name = "_buttonPanel";
        this._buttonPanel.Size = new Size(231, 25);
        this._buttonPanel.TabIndex = 17;
        this._buttonPanel.WrapContents = false;
        //
        // _okButton
        //
        this._okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this._okButton.DialogResult = DialogResult.OK;
        this._okButton.FlatStyle = FlatStyle.System;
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
        this._cancelButton.FlatStyle = FlatStyle.System;
        this._cancelButton.Location = new Point(78, 1);
        this._cancelButton.Margin = new Padding(1);
        this._cancelButton.Name = "_cancelButton";
        this._cancelButton.Size = new Size(75, 23);
        this._cancelButton.TabIndex = 1;
        this._cancelButton.Text = "Cancel";
        //
        // _resetButton
        //
        this._resetButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this._resetButton.FlatStyle = FlatStyle.System;
        this._resetButton.Location = new Point(155, 1);
        this._resetButton.Margin = new Padding(1);
        this._resetButton.Name = "_resetButton";
        this._resetButton.Size = new Size(75, 23);
        this._resetButton.TabIndex = 2;
        this._resetButton.Text = "Reset";
        this._resetButton.Click += new EventHandler(this.ResetButton_Click);
        //
        // _smoothingModeBox
        //
        this._smoothingModeBox.Dock = DockStyle.Fill;
        this._smoothingModeBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._smoothingModeBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._smoothingModeBox.FlatStyle = FlatStyle.System;
        this._smoothingModeBox.Location = new Point(142, 1);
        this._smoothingModeBox.Margin = new Padding(1);
        this._smoothingModeBox.Name = "_smoothingModeBox";
        this._smoothingModeBox.Size = new Size(139, 21);
        this._smoothingModeBox.TabIndex = 1;
        this._toolTip.SetToolTip(this._smoothingModeBox, "Specifies whether antialiasing is applied. None is buggy and not recommended. Change PixelSnapMode instead. ");
        this._smoothingModeBox.SelectedIndexChanged += new EventHandler(this.SmoothingModeBox_SelectedIndexChanged);
        //
        // RenderAppearanceDialog
        //
        this.AcceptButton = this._okButton;
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this._cancelButton;
        this.ClientSize = new Size(282, 182);
        this.Controls.Add(this._table);
        this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        this.Name = "RenderAppearanceForm2";
        this.ShowInTaskbar = false;
        this.Text = "RenderAppearance Properties";
        this._table.ResumeLayout(false);
        this._table.PerformLayout();
        this._buttonPanel.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    #endregion
}
