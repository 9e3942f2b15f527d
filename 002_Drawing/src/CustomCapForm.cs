/*
 * Provides a dialog for editing an ArrowCap through paired track bars and text boxes, a Filled
 * check box and three enum combo boxes, with a live preview. UpdateProperties copies the cap's
 * values into the controls, and the updating flag keeps the change handlers it triggers from
 * writing back. Edits go straight into the shared cap instance and invalidate the preview. The
 * preview's Paint handler draws a line ending in the cap and disables OK if rendering throws.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using Belvefen.Drawing.Styles;
using System.Drawing.Design;
using System.Drawing;

/// <summary>
/// CustomCapForm allows the user to customize the properties of an ArrowCap
/// </summary>
[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Need all these classes in a window.")]
internal sealed class CustomCapForm : Form
{
    #region Private Variables

    /// <summary>
    /// Set while controls are being filled from the cap (and during construction) so Validating and
    /// SelectedIndexChanged handlers do not push values back or re-enter UpdateProperties.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool updating;
    /// <summary>
    /// Replaced by SetCap in the constructor before any control exists.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ArrowCap arrowCap = new ArrowCap(1, 1);

    #endregion
    #region Controls

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Button cancelButton;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Button okButton;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ToolTip toolTip1;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private AntiAliasCanvas sampleControl;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Label widthScaleLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TextBox widthScaleBox;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Label widthLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TextBox widthBox;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Label heightLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TextBox heightBox;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Label middleInsetLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TextBox middleInsetBox;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private CheckBox filledBox;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EnumComboBox strokeJoinBox;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Label strokeJoinLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EnumComboBox startCapBox;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Label startCapLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EnumComboBox endCapBox;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Label endCapLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TrackBar widthScaleBar;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TrackBar widthBar;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TrackBar heightBar;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TrackBar middleInsetBar;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Label problemLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Label problemValueLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ErrorProvider erroProvider1;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Button resetButton;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TableLayoutPanel table;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TextBox baseInsetBox;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Label baseInsetLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.ComponentModel.IContainer components;
    
    #endregion

    #region Constructors

    /// <summary>
    /// SetCap runs before InitializeComponent, but the controls are not filled until OnLoad, so
    /// SetCap after construction is also picked up at load.
    /// </summary>
    public CustomCapForm()
    {
        SetCap(new ArrowCap());
        // Combo box setup below may raise SelectedIndexChanged; with the flag set, the
        // UpdateProperties call in those handlers returns at once.
        updating = true;
        InitializeComponent();
        startCapBox.IncludeEmptyValue = false;
        startCapBox.EnumType = typeof(LineCap);
        // Restricts the list to four LineCap values; strokeJoinBox gets no such list.
        AddLineCapPopulator(startCapBox);
        endCapBox.IncludeEmptyValue = false;
        endCapBox.EnumType = typeof(LineCap);
        AddLineCapPopulator(endCapBox);
        strokeJoinBox.IncludeEmptyValue = false;
        strokeJoinBox.EnumType = typeof(LineJoin);
        updating = false;
    }

    #endregion

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.cancelButton = new System.Windows.Forms.Button();
        this.okButton = new System.Windows.Forms.Button();
        this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
        this.sampleControl = new AntiAliasCanvas();
        this.strokeJoinBox = new EnumComboBox();
        this.startCapBox = new EnumComboBox();
        this.endCapBox = new EnumComboBox();
        this.widthScaleBar = new System.Windows.Forms.TrackBar();
        this.filledBox = new System.Windows.Forms.CheckBox();
        this.problemLabel = new System.Windows.Forms.Label();
        this.problemValueLabel = new System.Windows.Forms.Label();
        this.widthScaleBox = new System.Windows.Forms.TextBox();
        this.widthBox = new System.Windows.Forms.TextBox();
        this.heightBox = new System.Windows.Forms.TextBox();
        this.middleInsetBox = new System.Windows.Forms.TextBox();
        this.widthBar = new System.Windows.Forms.TrackBar();
        this.heightBar = new System.Windows.Forms.TrackBar();
        this.middleInsetBar = new System.Windows.Forms.TrackBar();
        this.resetButton = new System.Windows.Forms.Button();
        this.widthScaleLabel = new System.Windows.Forms.Label();
        this.baseInsetLabel = new System.Windows.Forms.Label();
        this.baseInsetBox = new System.Windows.Forms.TextBox();
        this.widthLabel = new System.Windows.Forms.Label();
        this.heightLabel = new System.Windows.Forms.Label();
        this.middleInsetLabel = new System.Windows.Forms.Label();
        this.strokeJoinLabel = new System.Windows.Forms.Label();
        this.startCapLabel = new System.Windows.Forms.Label();
        this.endCapLabel = new System.Windows.Forms.Label();
        this.erroProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
        this.table = new System.Windows.Forms.TableLayoutPanel();
        ((System.ComponentModel.ISupportInitialize)(this.widthScaleBar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.widthBar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.heightBar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.middleInsetBar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.erroProvider1)).BeginInit();
        this.table.SuspendLayout();
        this.SuspendLayout();
        // 
        // _cancelButton
        // 
        this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.Location = new System.Drawing.Point(382, 334);
        this.cancelButton.Margin = new System.Windows.Forms.Padding(1);
        this.cancelButton.Name = "_cancelButton";
        this.cancelButton.Size = new System.Drawing.Size(75, 23);
        this.cancelButton.TabIndex = 25;
        this.cancelButton.Text = "Cancel";
        // 
        // _okButton
        // 
        this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.okButton.Location = new System.Drawing.Point(305, 334);
        this.okButton.Margin = new System.Windows.Forms.Padding(1);
        this.okButton.Name = "_okButton";
        this.okButton.Size = new System.Drawing.Size(75, 23);
        this.okButton.TabIndex = 24;
        this.okButton.Text = "OK";
        // 
        // _sampleControl
        // 
        this.sampleControl.AutoSize = true;
        this.sampleControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.sampleControl.BackColor = System.Drawing.Color.White;
        this.table.SetColumnSpan(this.sampleControl, 4);
        this.sampleControl.Dock = System.Windows.Forms.DockStyle.Fill;
        this.sampleControl.Location = new System.Drawing.Point(251, 1);
        this.sampleControl.Margin = new System.Windows.Forms.Padding(1);
        this.sampleControl.Name = "_sampleControl";
        this.table.SetRowSpan(this.sampleControl, 10);
        this.sampleControl.ContextMenuEnabled = false;
        this.sampleControl.Size = new System.Drawing.Size(283, 331);
        this.sampleControl.TabIndex = 23;
        this.toolTip1.SetToolTip(this.sampleControl, "A preview of the CustomCap");
        this.sampleControl.Paint += new PaintEventHandler(sampleControl_Paint);
        // 
        // _strokeJoinBox
        // 
        this.strokeJoinBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        this.strokeJoinBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.strokeJoinBox.Enabled = false;
        this.strokeJoinBox.Location = new System.Drawing.Point(67, 154);
        this.strokeJoinBox.Margin = new System.Windows.Forms.Padding(1);
        this.strokeJoinBox.Name = "_strokeJoinBox";
        this.strokeJoinBox.DrawBorder = false;
        this.strokeJoinBox.Size = new System.Drawing.Size(126, 21);
        this.strokeJoinBox.TabIndex = 18;
        this.toolTip1.SetToolTip(this.strokeJoinBox, "Select a LineJoin value, which specifies how consecutive lines are joined");
        this.strokeJoinBox.SampleDraw += new CapSelectionHandler(strokeJoinBox_SampleDraw);
        this.strokeJoinBox.SelectedIndexChanged += new System.EventHandler(strokeJoinBox_SelectedIndexChanged);
        // 
        // _startCapBox
        // 
        this.startCapBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        this.startCapBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.startCapBox.Enabled = false;
        this.startCapBox.Location = new System.Drawing.Point(67, 108);
        this.startCapBox.Margin = new System.Windows.Forms.Padding(1);
        this.startCapBox.Name = "_startCapBox";
        this.startCapBox.DrawBorder = false;
        this.startCapBox.Size = new System.Drawing.Size(126, 21);
        this.startCapBox.TabIndex = 14;
        this.toolTip1.SetToolTip(this.startCapBox, "Select a LineCap value for the beginning of the cap line");
        this.startCapBox.SampleDraw += new CapSelectionHandler(startCapBox_SampleDraw);
        this.startCapBox.SelectedIndexChanged += new System.EventHandler(startCapBox_SelectedIndexChanged);
        // 
        // _endCapBox
        // 
        this.endCapBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        this.endCapBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.endCapBox.Enabled = false;
        this.endCapBox.Location = new System.Drawing.Point(67, 131);
        this.endCapBox.Margin = new System.Windows.Forms.Padding(1);
        this.endCapBox.Name = "_endCapBox";
        this.endCapBox.DrawBorder = false;
        this.endCapBox.Size = new System.Drawing.Size(126, 21);
        this.endCapBox.TabIndex = 16;
        this.toolTip1.SetToolTip(this.endCapBox, "Select a LineCap value for the end of the cap line");
        this.endCapBox.SampleDraw += new CapSelectionHandler(endCapBox_SampleDraw);
        this.endCapBox.SelectedIndexChanged+= new System.EventHandler(endCapBox_SelectedIndexChanged);
        // 
        // _widthScaleBar
        // 
        this.widthScaleBar.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.widthScaleBar.AutoSize = false;
        this.widthScaleBar.LargeChange = 100;
        this.widthScaleBar.Location = new System.Drawing.Point(67, 20);
        this.widthScaleBar.Margin = new System.Windows.Forms.Padding(1);
        this.widthScaleBar.Maximum = 400;
        this.widthScaleBar.Name = "_widthScaleBar";
        this.widthScaleBar.Size = new System.Drawing.Size(126, 19);
        this.widthScaleBar.SmallChange = 10;
        this.widthScaleBar.TabIndex = 2;
        this.widthScaleBar.TickFrequency = 100;
        this.toolTip1.SetToolTip(this.widthScaleBar, "Select a scaling factor relative to the Stroke width. \nIf filled," +
                " it is best to increase the scaling factor to make the cap larger, \nbefore increasin" +
                "g the width or height.");
        this.widthScaleBar.Scroll += new EventHandler(widthScaleBar_Scroll);
        // 
        // _filledBox
        // 
        this.filledBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.filledBox.AutoSize = true;
        this.filledBox.Checked = true;
        this.filledBox.CheckState = System.Windows.Forms.CheckState.Checked;
        this.filledBox.Location = new System.Drawing.Point(1, 1);
        this.filledBox.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
        this.filledBox.Name = "_filledBox";
        this.filledBox.Size = new System.Drawing.Size(50, 17);
        this.filledBox.TabIndex = 0;
        this.filledBox.Text = "Filled";
        this.toolTip1.SetToolTip(this.filledBox, "Check to draw the cap with a fill instead of two lines");
        this.filledBox.CheckedChanged += new System.EventHandler(filledBox_CheckedChanged);
        // 
        // _problemLabel
        // 
        this.problemLabel.AutoSize = true;
        this.problemLabel.Location = new System.Drawing.Point(1, 199);
        this.problemLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
        this.problemLabel.Name = "_problemLabel";
        this.problemLabel.Size = new System.Drawing.Size(53, 13);
        this.problemLabel.TabIndex = 21;
        this.problemLabel.Text = "Problems:";
        this.problemLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.toolTip1.SetToolTip(this.problemLabel, "If the ArrowCap produces exceptions when rendering, the problem will be noted here");
        // 
        // _problemValueLabel
        // 
        this.table.SetColumnSpan(this.problemValueLabel, 2);
        this.problemValueLabel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.problemValueLabel.Location = new System.Drawing.Point(67, 199);
        this.problemValueLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
        this.problemValueLabel.Name = "_problemValueLabel";
        this.table.SetRowSpan(this.problemValueLabel, 2);
        this.problemValueLabel.Size = new System.Drawing.Size(183, 158);
        this.problemValueLabel.TabIndex = 22;
        this.problemValueLabel.Text = "None.";
        this.toolTip1.SetToolTip(this.problemValueLabel, "If there are any problems with the property values, you will be notified in this a" +
                "rea");
        // 
        // _widthScaleBox
        // 
        this.widthScaleBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.widthScaleBox.Location = new System.Drawing.Point(195, 20);
        this.widthScaleBox.Margin = new System.Windows.Forms.Padding(1);
        this.widthScaleBox.Name = "_widthScaleBox";
        this.widthScaleBox.Size = new System.Drawing.Size(54, 20);
        this.widthScaleBox.TabIndex = 3;
        this.widthScaleBox.Text = "1.0";
        this.toolTip1.SetToolTip(this.widthScaleBox, "Enter a scaling factor relative to the Stroke width. \nIf filled," +
                " it is best to increase the scaling factor to make the cap larger, \nbefore increasin" +
                "g the width or height.");
        this.widthScaleBox.Validating += new System.ComponentModel.CancelEventHandler(widthScaleBox_Validating);
        // 
        // _widthBox
        // 
        this.widthBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.widthBox.Location = new System.Drawing.Point(195, 42);
        this.widthBox.Margin = new System.Windows.Forms.Padding(1);
        this.widthBox.Name = "_widthBox";
        this.widthBox.Size = new System.Drawing.Size(54, 20);
        this.widthBox.TabIndex = 6;
        this.widthBox.Text = "1.0";
        this.toolTip1.SetToolTip(this.widthBox, "Enter a width for the cap");
        this.widthBox.Validating += new System.ComponentModel.CancelEventHandler(widthBox_Validating);
        // 
        // _heightBox
        // 
        this.heightBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.heightBox.Location = new System.Drawing.Point(195, 64);
        this.heightBox.Margin = new System.Windows.Forms.Padding(1);
        this.heightBox.Name = "_heightBox";
        this.heightBox.Size = new System.Drawing.Size(54, 20);
        this.heightBox.TabIndex = 9;
        this.heightBox.Text = "1.0";
        this.toolTip1.SetToolTip(this.heightBox, "Enter a height for the cap");
        this.heightBox.Validating += new System.ComponentModel.CancelEventHandler(heightBox_Validating);
        // 
        // _middleInsetBox
        // 
        this.middleInsetBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.middleInsetBox.Location = new System.Drawing.Point(195, 86);
        this.middleInsetBox.Margin = new System.Windows.Forms.Padding(1);
        this.middleInsetBox.Name = "_middleInsetBox";
        this.middleInsetBox.Size = new System.Drawing.Size(54, 20);
        this.middleInsetBox.TabIndex = 12;
        this.middleInsetBox.Text = "0";
        this.toolTip1.SetToolTip(this.middleInsetBox, "Enter the amount that the midpoint of the base is inset toward or away from the t" +
                "op of the cap");
        this.middleInsetBox.Validating += new System.ComponentModel.CancelEventHandler(middleInsetBox_Validating);
        // 
        // _widthBar
        // 
        this.widthBar.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.widthBar.AutoSize = false;
        this.widthBar.LargeChange = 50;
        this.widthBar.Location = new System.Drawing.Point(67, 43);
        this.widthBar.Margin = new System.Windows.Forms.Padding(1);
        this.widthBar.Maximum = 200;
        this.widthBar.Name = "_widthBar";
        this.widthBar.Size = new System.Drawing.Size(126, 18);
        this.widthBar.SmallChange = 10;
        this.widthBar.TabIndex = 5;
        this.widthBar.TickFrequency = 50;
        this.toolTip1.SetToolTip(this.widthBar, "Select a width for the cap ");
        this.widthBar.Value = 110;
        this.widthBar.Scroll += new EventHandler(widthBar_Scroll);
        // 
        // _heightBar
        // 
        this.heightBar.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.heightBar.AutoSize = false;
        this.heightBar.LargeChange = 50;
        this.heightBar.Location = new System.Drawing.Point(67, 64);
        this.heightBar.Margin = new System.Windows.Forms.Padding(1);
        this.heightBar.Maximum = 200;
        this.heightBar.Name = "_heightBar";
        this.heightBar.Size = new System.Drawing.Size(126, 20);
        this.heightBar.SmallChange = 10;
        this.heightBar.TabIndex = 8;
        this.heightBar.TickFrequency = 50;
        this.toolTip1.SetToolTip(this.heightBar, "Select a height for the cap");
        this.heightBar.Value = 110;
        this.heightBar.Scroll += new EventHandler(heightBar_Scroll);
        // 
        // _middleInsetBar
        // 
        this.middleInsetBar.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.middleInsetBar.AutoSize = false;
        this.middleInsetBar.LargeChange = 25;
        this.middleInsetBar.Location = new System.Drawing.Point(67, 86);
        this.middleInsetBar.Margin = new System.Windows.Forms.Padding(1);
        this.middleInsetBar.Maximum = 200;
        this.middleInsetBar.Name = "_middleInsetBar";
        this.middleInsetBar.Size = new System.Drawing.Size(126, 19);
        this.middleInsetBar.SmallChange = 20;
        this.middleInsetBar.TabIndex = 11;
        this.middleInsetBar.TickFrequency = 50;
        this.toolTip1.SetToolTip(this.middleInsetBar, "Select the amount that the midpoint of the base is inset toward or away from the " +
                "top of the cap");
        this.middleInsetBar.Value = 100;
        this.middleInsetBar.Scroll += new EventHandler(middleInsetBar_Scroll);
        // 
        // _resetButton
        // 
        this.resetButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.resetButton.Location = new System.Drawing.Point(459, 334);
        this.resetButton.Margin = new System.Windows.Forms.Padding(1);
        this.resetButton.Name = "_resetButton";
        this.resetButton.Size = new System.Drawing.Size(75, 23);
        this.resetButton.TabIndex = 27;
        this.resetButton.Text = "Reset";
        this.toolTip1.SetToolTip(this.resetButton, "Reset the cap to default property values");
        this.resetButton.Click += new System.EventHandler(resetButton_Click);
        // 
        // _widthScaleLabel
        // 
        this.widthScaleLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.widthScaleLabel.AutoSize = true;
        this.widthScaleLabel.Location = new System.Drawing.Point(1, 23);
        this.widthScaleLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
        this.widthScaleLabel.Name = "_widthScaleLabel";
        this.widthScaleLabel.Size = new System.Drawing.Size(65, 13);
        this.widthScaleLabel.TabIndex = 1;
        this.widthScaleLabel.Text = "WidthScale:";
        this.widthScaleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // _baseInsetLabel
        // 
        this.baseInsetLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.baseInsetLabel.AutoSize = true;
        this.baseInsetLabel.Location = new System.Drawing.Point(1, 180);
        this.baseInsetLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
        this.baseInsetLabel.Name = "_baseInsetLabel";
        this.baseInsetLabel.Size = new System.Drawing.Size(57, 13);
        this.baseInsetLabel.TabIndex = 19;
        this.baseInsetLabel.Text = "BaseInset:";
        this.baseInsetLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.baseInsetLabel.Visible = false;
        // 
        // _baseInsetBox
        // 
        this.baseInsetBox.Location = new System.Drawing.Point(67, 177);
        this.baseInsetBox.Margin = new System.Windows.Forms.Padding(1);
        this.baseInsetBox.Name = "_baseInsetBox";
        this.baseInsetBox.Size = new System.Drawing.Size(126, 20);
        this.baseInsetBox.TabIndex = 20;
        this.baseInsetBox.Text = "1.0";
        this.baseInsetBox.Visible = false;
        // 
        // _widthLabel
        // 
        this.widthLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.widthLabel.AutoSize = true;
        this.widthLabel.Location = new System.Drawing.Point(1, 45);
        this.widthLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
        this.widthLabel.Name = "_widthLabel";
        this.widthLabel.Size = new System.Drawing.Size(38, 13);
        this.widthLabel.TabIndex = 4;
        this.widthLabel.Text = "Width:";
        this.widthLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // _heightLabel
        // 
        this.heightLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.heightLabel.AutoSize = true;
        this.heightLabel.Location = new System.Drawing.Point(1, 67);
        this.heightLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
        this.heightLabel.Name = "_heightLabel";
        this.heightLabel.Size = new System.Drawing.Size(41, 13);
        this.heightLabel.TabIndex = 7;
        this.heightLabel.Text = "Height:";
        this.heightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // _middleInsetLabel
        // 
        this.middleInsetLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.middleInsetLabel.AutoSize = true;
        this.middleInsetLabel.Location = new System.Drawing.Point(1, 89);
        this.middleInsetLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
        this.middleInsetLabel.Name = "_middleInsetLabel";
        this.middleInsetLabel.Size = new System.Drawing.Size(64, 13);
        this.middleInsetLabel.TabIndex = 10;
        this.middleInsetLabel.Text = "MiddleInset:";
        this.middleInsetLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // _strokeJoinLabel
        // 
        this.strokeJoinLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.strokeJoinLabel.AutoSize = true;
        this.strokeJoinLabel.Enabled = false;
        this.strokeJoinLabel.Location = new System.Drawing.Point(1, 158);
        this.strokeJoinLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
        this.strokeJoinLabel.Name = "_strokeJoinLabel";
        this.strokeJoinLabel.Size = new System.Drawing.Size(60, 13);
        this.strokeJoinLabel.TabIndex = 17;
        this.strokeJoinLabel.Text = "StrokeJoin:";
        this.strokeJoinLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // _startCapLabel
        // 
        this.startCapLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.startCapLabel.AutoSize = true;
        this.startCapLabel.Enabled = false;
        this.startCapLabel.Location = new System.Drawing.Point(1, 112);
        this.startCapLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
        this.startCapLabel.Name = "_startCapLabel";
        this.startCapLabel.Size = new System.Drawing.Size(51, 13);
        this.startCapLabel.TabIndex = 13;
        this.startCapLabel.Text = "StartCap:";
        this.startCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // _endCapLabel
        // 
        this.endCapLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.endCapLabel.AutoSize = true;
        this.endCapLabel.Enabled = false;
        this.endCapLabel.Location = new System.Drawing.Point(1, 135);
        this.endCapLabel.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
        this.endCapLabel.Name = "_endCapLabel";
        this.endCapLabel.Size = new System.Drawing.Size(48, 13);
        this.endCapLabel.TabIndex = 15;
        this.endCapLabel.Text = "EndCap:";
        this.endCapLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // erroProvider1
        // 
        this.erroProvider1.ContainerControl = this;
        // 
        // _table
        // 
        this.table.ColumnCount = 7;
        this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.table.Controls.Add(this.resetButton, 6, 10);
        this.table.Controls.Add(this.filledBox, 0, 0);
        this.table.Controls.Add(this.cancelButton, 5, 10);
        this.table.Controls.Add(this.okButton, 4, 10);
        this.table.Controls.Add(this.sampleControl, 3, 0);
        this.table.Controls.Add(this.widthScaleLabel, 0, 1);
        this.table.Controls.Add(this.problemValueLabel, 1, 9);
        this.table.Controls.Add(this.widthScaleBox, 2, 1);
        this.table.Controls.Add(this.baseInsetBox, 1, 8);
        this.table.Controls.Add(this.strokeJoinBox, 1, 7);
        this.table.Controls.Add(this.strokeJoinLabel, 0, 7);
        this.table.Controls.Add(this.problemLabel, 0, 9);
        this.table.Controls.Add(this.endCapBox, 1, 6);
        this.table.Controls.Add(this.endCapLabel, 0, 6);
        this.table.Controls.Add(this.baseInsetLabel, 0, 8);
        this.table.Controls.Add(this.startCapBox, 1, 5);
        this.table.Controls.Add(this.startCapLabel, 0, 5);
        this.table.Controls.Add(this.heightBar, 1, 3);
        this.table.Controls.Add(this.widthScaleBar, 1, 1);
        this.table.Controls.Add(this.widthBar, 1, 2);
        this.table.Controls.Add(this.widthLabel, 0, 2);
        this.table.Controls.Add(this.widthBox, 2, 2);
        this.table.Controls.Add(this.heightLabel, 0, 3);
        this.table.Controls.Add(this.heightBox, 2, 3);
        this.table.Controls.Add(this.middleInsetBox, 2, 4);
        this.table.Controls.Add(this.middleInsetLabel, 0, 4);
        this.table.Controls.Add(this.middleInsetBar, 1, 4);
        this.table.Dock = System.Windows.Forms.DockStyle.Fill;
        this.table.Location = new System.Drawing.Point(0, 0);
        this.table.Margin = new System.Windows.Forms.Padding(0);
        this.table.Name = "_table";
        this.table.RowCount = 11;
        this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.table.Size = new System.Drawing.Size(535, 358);
        this.table.TabIndex = 28;
        // 
        // CustomCapForm
        // 
        this.AcceptButton = this.okButton;
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        this.CancelButton = this.cancelButton;
        this.ClientSize = new System.Drawing.Size(535, 358);
        this.Controls.Add(this.table);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "CustomCapForm";
        this.ShowInTaskbar = false;
        this.Text = "Customize Cap";
        ((System.ComponentModel.ISupportInitialize)(this.widthScaleBar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.widthBar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.heightBar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.middleInsetBar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.erroProvider1)).EndInit();
        this.table.ResumeLayout(false);
        this.table.PerformLayout();
        this.ResumeLayout(false);
    }
    #endregion

    #region Clean up

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // components owns toolTip1 and erroProvider1.
            components?.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Gets the cap that is currently being edited
    /// </summary>
    public ArrowCap GetCap()
    {
        // Returns the same instance the handlers mutate, so the caller reads the edited values
        // here after the dialog closes.
        return arrowCap;
    }

    /// <summary>
    /// Sets the cap that is being edited
    /// </summary>
    public void SetCap(ArrowCap value)
    {
        // Does not refresh the controls; UpdateProperties must run afterward, as OnLoad and the
        // Reset button do.
        arrowCap = value;
    }

    private float BaseInset
    {
        get
        {
            // Lower end of the middle-inset slider, always 20 below Height, e.g. Height 1 gives
            // -19, so the slider spans Height-20 to Height.
            return GetCap().Height - 20f;
        }
    }

    #endregion

    #region Private Utility Methods

    private static float GetPercentage(TrackBar bar)
    {
        // Maps the bar position to 0..1, e.g. widthBar Value 110 on 0..200 gives 0.55.
        return ((float)(bar.Value - bar.Minimum)) / (bar.Maximum - bar.Minimum);
    }

    private static void SetPercentage(TrackBar bar, float percentage)
    {
        // Clamps to [Minimum, Maximum], so out-of-range cap values park the bar at an end; the int
        // cast truncates, e.g. 0.555 on 0..200 gives 111.
        if (percentage < 0)
            percentage = 0;

        int val = (int)(bar.Minimum + (percentage * (bar.Maximum - bar.Minimum)));
        if (val > bar.Maximum)
            val = bar.Maximum;

        bar.Value = val;
    }

    private static void AddLineCapPopulator(EnumComboBox comboBox)
    {
        comboBox.SetItems(
            new object[]{
            LineCap.Flat,
            LineCap.Round,
            LineCap.Triangle,
            LineCap.Square
        });
    }

    private static bool Parse(TextBox text, out float val)
    {
        val = 0;
        // Uses the current culture; on failure the out value is 0 and callers leave the cap
        // unchanged. A double outside float range becomes infinity after the cast.
        if (!double.TryParse(text.Text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out double dval))
        {
            return false;
        }
        val = (float)dval;
        return true;
    }

    #endregion

    #region Overridden Gui event handlers

    /// <summary>
    /// Handles loading the window
    /// </summary>
    /// <param name="e"></param>
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        // First sync of controls from the cap.
        UpdateProperties();
    }

    private void UpdateProperties()
    {
        // Prevents recursion when setting control values fires handlers that call back here.
        if (updating)
            return;

        updating = true;
        try
        {
            filledBox.Checked = GetCap().Filled;

            widthScaleBox.Text = ((CustomCap)GetCap()).WidthScale.ToString(CultureInfo.CurrentCulture);
            // WidthScale 1..5 maps to the 0..400 bar, e.g. 3 gives (3-1)/4 = 0.5, value 200.
            SetPercentage(widthScaleBar, (((CustomCap)GetCap()).WidthScale - 1) / 4);

            widthBox.Text = GetCap().Width.ToString(CultureInfo.CurrentCulture);
            // Width -10..10 maps to the 0..200 bar, e.g. Width 1 gives 0.55, value 110; Width 15
            // gives 1.25 and is clamped to 200.
            SetPercentage(widthBar, GetCap().Width / 20 + 0.5F);

            heightBox.Text = GetCap().Height.ToString(CultureInfo.CurrentCulture);
            SetPercentage(heightBar, GetCap().Height / 20 + 0.5F);

            middleInsetBox.Text = GetCap().MiddleInset.ToString(CultureInfo.CurrentCulture);
            // Always 20, since BaseInset is Height - 20; e.g. MiddleInset equal to Height - 10
            // puts the bar at half.
            float range = GetCap().Height - BaseInset;
            SetPercentage(middleInsetBar, (GetCap().MiddleInset - BaseInset) / range);

            // If these assignments raise SelectedIndexChanged, the handler stores the box value
            // into the cap and its UpdateProperties call returns early.
            startCapBox.EnumValue = ((CustomCap)GetCap()).StartCap;
            endCapBox.EnumValue = ((CustomCap)GetCap()).EndCap;
            strokeJoinBox.EnumValue = ((CustomCap)GetCap()).StrokeJoin;
        }
        finally
        {
            // Cleared in finally so a throwing cast or property does not leave every handler
            // disabled.
            updating = false;
        }

        sampleControl.Invalidate();
    }

    #endregion

    #region Input Event Handlers

    /// <summary>
    /// Handles drawing for the sample control
    /// </summary>
    private void sampleControl_Paint(object sender, PaintEventArgs e)
    {
        // Drawing doubles as the validity test: any exception from building or rendering the cap
        // is caught and reported instead of propagating.
        Exception ex = null;

        try
        {
            // Integer division happens before the float conversion, e.g. Height 331 gives 4, and a
            // control under 75 pixels tall gives thickness 0.
            float thickness = sampleControl.Height / 75;
            int baseline, outside;
            int middle = (int)(sampleControl.Width / 2);

            outside = (int)(sampleControl.Height  / 4);
            // A vertical line from near the bottom up to a quarter of the height, e.g. Height 331
            // gives baseline 323 and outside 82, so the cap is drawn at the upper end.
            baseline = (int)(sampleControl.Height  - 2 * thickness);

            // Use Draw to test the cap
            using (Pen pen = new Pen(Color.Black, thickness))
            using (var newCap = ((CustomCap)GetCap()).ToCustomLineCap())
            {
                // Only the end cap is set, so the cap appears at (middle, outside).
                pen.CustomEndCap = newCap;
                e.Graphics.DrawLine(pen, middle, baseline, middle, outside);
            }

        }
        catch (Exception err)
        {
            ex = err;
        }

        // Status is recomputed on every paint, so a later valid edit re-enables OK.
        if (ex == null)
        {
            problemValueLabel.Text = "None";
            // An empty message clears the ErrorProvider icon.
            erroProvider1.SetError(problemValueLabel, "");
            okButton.Enabled = true;
        }
        else
        {
            problemValueLabel.Text = "Exception thrown";
            erroProvider1.SetError(problemValueLabel, "An exception was thrown while displaying this ArrowCap using " +
                "these property values.\n" +
                "GDI+ does not provide specific information about this error.\n" +
                "Please try different combinations of values until this problem disappears.");
            okButton.Enabled = false;
        }
    }

    /// <summary>
    /// Handles resets to the default capForm
    /// </summary>
    private void resetButton_Click(object sender, EventArgs e)
    {
        // Replaces the instance, so GetCap afterward returns the fresh default cap.
        SetCap(new ArrowCap());
        UpdateProperties();
    }

    /// <summary>
    /// Runs even while updating; when UpdateProperties sets Checked, this writes the same value
    /// back. Filled enables the middle-inset controls; unfilled enables the cap and join controls.
    /// </summary>
    private void filledBox_CheckedChanged(object sender, EventArgs e)
    {
        bool filled = filledBox.Checked;
        GetCap().Filled = filled;
        middleInsetLabel.Enabled = filled;
        middleInsetBar.Enabled = filled;
        middleInsetBox.Enabled = filled;
        strokeJoinLabel.Enabled = !filled;
        strokeJoinBox.Enabled = !filled;
        startCapLabel.Enabled = !filled;
        startCapBox.Enabled = !filled;
        endCapBox.Enabled = !filled;
        endCapLabel.Enabled = !filled;
        sampleControl.Invalidate();
    }


    /// <summary>
    /// Text that fails to parse is ignored without cancelling validation, and is overwritten at the
    /// next UpdateProperties; a parsed value is stored and then resynced so the bar and formatted
    /// text follow.
    /// </summary>
    private void widthBox_Validating(object sender, CancelEventArgs e)
    {
        if (updating)
            return;

        if (Parse(widthBox, out float val))
        {
            GetCap().Width = val;
            UpdateProperties();
        }
    }

    private void heightBox_Validating(object sender, CancelEventArgs e)
    {
        if (updating)
            return;

        if (Parse(heightBox, out float val))
        {
            GetCap().Height = val;
            UpdateProperties();
        }
    }

    private void middleInsetBox_Validating(object sender, CancelEventArgs e)
    {
        if (updating)
            return;

        if (Parse(middleInsetBox, out float val))
        {
            GetCap().MiddleInset = val;
            UpdateProperties();
        }
    }

    /// <summary>
    /// Same pattern as widthBox_Validating, for WidthScale.
    /// </summary>
    private void widthScaleBox_Validating(object sender, CancelEventArgs e)
    {
        if (updating)
            return;

        if (Parse(widthScaleBox, out float val))
        {
            ((CustomCap)GetCap()).WidthScale = val;
            UpdateProperties();
        }
    }

    private void startCapBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        object val = startCapBox.EnumValue;
        ((CustomCap)GetCap()).StartCap = val == null ? LineCap.Flat : (LineCap)val;
        UpdateProperties();
    }

    private void endCapBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        object val = endCapBox.EnumValue;
        ((CustomCap)GetCap()).EndCap = val == null ? LineCap.Flat : (LineCap)val;
        UpdateProperties();
    }

    private void strokeJoinBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        object val = strokeJoinBox.EnumValue;
        ((CustomCap)GetCap()).StrokeJoin = val == null ? LineJoin.Miter : (LineJoin)val;
        UpdateProperties();
    }

    private void startCapBox_SampleDraw(object sender, ItemDrawArgs e)
    {
        // Each item is drawn as a start cap with a flat end; endCapBox_SampleDraw mirrors this.
        StrokeEditorForm.DrawCapPreview(e, (LineCap)e.GetValue(), LineCap.Flat);
    }

    private void endCapBox_SampleDraw(object sender, ItemDrawArgs e)
    {
        StrokeEditorForm.DrawCapPreview(e, LineCap.Flat, (LineCap)e.GetValue());
    }

    private void strokeJoinBox_SampleDraw(object sender, ItemDrawArgs e)
    {
        StrokeEditorForm.DrawJoinPreview(e);
    }

    private void widthScaleBar_Scroll(object sender, EventArgs e)
    {
        ((CustomCap)GetCap()).WidthScale = 4 * GetPercentage(widthScaleBar) + 1;
        widthScaleBox.Text = ((CustomCap)GetCap()).WidthScale.ToString(CultureInfo.CurrentCulture);
        sampleControl.Invalidate();
    }

    private void widthBar_Scroll(object sender, EventArgs e)
    {
        // Bar 110 of 200 gives (0.55 - 0.5) * 20, about 1.
        GetCap().Width = (GetPercentage(widthBar) - 0.5F) * 20;
        widthBox.Text = GetCap().Width.ToString(CultureInfo.CurrentCulture);
        sampleControl.Invalidate();
    }

    private void heightBar_Scroll(object sender, EventArgs e)
    {
        GetCap().Height = (GetPercentage(heightBar) - 0.5F) * 20;
        // BaseInset moves with Height, so MiddleInset is recomputed to keep the slider's relative
        // position.
        UpdateMiddleInset();
        heightBox.Text = GetCap().Height.ToString(CultureInfo.CurrentCulture);
        sampleControl.Invalidate();
    }

    private void middleInsetBar_Scroll(object sender, EventArgs e)
    {
        UpdateMiddleInset();
        sampleControl.Invalidate();
    }

    private void UpdateMiddleInset()
    {
        float height = GetCap().Height;
        // E.g. Height 1 and middleInsetBar at 100 of 200 give -19 + 0.5 * 20 = -9.
        GetCap().MiddleInset = BaseInset + GetPercentage(middleInsetBar) * (height - BaseInset);
        middleInsetBox.Text = GetCap().MiddleInset.ToString(CultureInfo.CurrentCulture);
    }

    #endregion
}
