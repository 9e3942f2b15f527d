/*
 * Edits a HatchFill through two color buttons, two opacity controls and a hatch-style list laid
 * out in a four-column table. The control keeps its own HatchFill in _fill: SetFill either adopts
 * the given HatchFill or resets the current one, Reset2 copies the fill's values into the widgets,
 * and every widget change event funnels into OnEditorChanged, which copies the widget values back
 * into _fill. While the parent editor reports IsUpdating, that write-back is skipped, so widget
 * changes made during an update leave _fill alone.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Belvefen.Drawing.Styles;
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using System.Drawing.Design;
using Belvefen.Drawing;
using System.Drawing.Drawing2D;
using System;

internal sealed class HatchFillControl : StyleEditorControl
{
	// Fields
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]private IContainer components;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]private ColorPickerButton _backgroundColorButton;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]private ColorPickerButton _foregroundColorButton;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]private Label _backColorLabel;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]private Label _foreColorLabel;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]private OpacityControl _backOpacityControl;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]private OpacityControl _foreOpacityControl;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]private EnumComboBox _hatchStyleBox;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]private Label _hatchStyleLabel;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]private Label _backOpacityLabel;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]private Label _foreOpacityLabel;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]private TableLayoutPanel _table;
	/// <summary>
	/// _fill starts as a fresh HatchFill, so GetFill returns an instance even before SetFill is
	/// called.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]private HatchFill _fill;

	// Methods
	public HatchFillControl()
	{
		this.InitializeComponent();
		this._hatchStyleBox.EnumType = typeof(HatchStyle);
		// EnumType already lists each value once, so the aliases Min, LargeGrid and Max need no
		// removing; removing 4, 4 and 0 here took Cross and Horizontal out of the list.
		this._fill = new HatchFill();
	}

	protected internal override Fill GetFill()
	{
		return this._fill;
	}

	protected internal override void SetFill(Fill fill)
	{
		// Anything that is not a HatchFill, including null, does not replace _fill; the current
		// instance is reset to its defaults instead.
		HatchFill hatchFill = fill as HatchFill;
		if (hatchFill != null)
		{
			this._fill = hatchFill;
		}
		else
		{
			this._fill.Reset();
		}
	}

	public override void SetToolTip(ToolTip toolTip)
	{
		toolTip.SetToolTip(this._backgroundColorButton, "Click to select a background color");
		toolTip.SetToolTip(this._foregroundColorButton, "Click to select a foreground color");
		toolTip.SetToolTip(this._hatchStyleBox, "Select a HatchStyle");
	}

	public override void Reset2()
	{
		// For each color, UseColor mirrors whether the fill has that color set; when unset, the
		// button shows the class default (only once IsReady reports true) and is marked unused, so
		// OnEditorChanged resets the color rather than storing the shown default.
		if (this._fill.BackgroundColorIsSet)
		{
			this._backgroundColorButton.SetSelectedColor(this._fill.BackgroundColor);
			this._backgroundColorButton.UseColor = true;
		}
		else
		{
			if (this.IsReady())
			{
				this._backgroundColorButton.SetSelectedColor(HatchFill.DefaultBackgroundColor);
			}
			this._backgroundColorButton.UseColor = false;
		}
		if (this._fill.ForegroundColorIsSet)
		{
			this._foregroundColorButton.SetSelectedColor(this._fill.ForegroundColor);
			this._foregroundColorButton.UseColor = true;
		}
		else
		{
			if (this.IsReady())
			{
				this._foregroundColorButton.SetSelectedColor(HatchFill.DefaultForegroundColor);
			}
			this._foregroundColorButton.UseColor = false;
		}
		this._backOpacityControl.SetOpacity(this._fill.BackgroundOpacity);
		this._foreOpacityControl.SetOpacity(this._fill.ForegroundOpacity);
		// An unset hatch style shows as no selection (null EnumValue), which OnEditorChanged maps
		// back to ResetHatchStyle.
		this._hatchStyleBox.EnumValue = this._fill.HatchStyleIsSet ? (object)this._fill.HatchStyle : null;
		this.GetParentEditor().ShowLiteLimitation();
	}

	protected internal override void RefreshDisplay()
	{
		this._backOpacityControl.UpdateDisplay();
		this._foreOpacityControl.UpdateDisplay();
	}

	// Event handlers
	private void _backgroundColorButton_ColorChanged(object sender, EventArgs e)
	{
		this.OnEditorChanged();
	}

	private void _backOpacityControl_OpacityChanged(object sender, EventArgs e)
	{
		this.OnEditorChanged();
	}

	private void _foregroundColorButton_ColorChanged(object sender, EventArgs e)
	{
		this.OnEditorChanged();
	}

	private void _foreOpacityControl_OpacityChanged(object sender, EventArgs e)
	{
		this.OnEditorChanged();
	}

	private void _hatchStyleBox_SelectedIndexChanged(object sender, EventArgs e)
	{
		this.OnEditorChanged();
	}

	private void OnEditorChanged()
	{
		if (this.GetParentEditor().IsUpdating() || this._fill == null)
		{
			return;
		}

		// An unused color button resets that color on the fill instead of storing the button's
		// shown color, so a default displayed by Reset2 is not written back as an explicit value.
		if (this._backgroundColorButton.UseColor)
		{
			this._fill.BackgroundColor = this._backgroundColorButton.SelectedColor();
		}
		else
		{
			this._fill.ResetBackgroundColor();
		}
		if (this._foregroundColorButton.UseColor)
		{
			this._fill.ForegroundColor = this._foregroundColorButton.SelectedColor();
		}
		else
		{
			this._fill.ResetForegroundColor();
		}
		// Opacities have no unset state here; they are copied from the controls on every change.
		this._fill.BackgroundOpacity = this._backOpacityControl.GetOpacity();
		this._fill.ForegroundOpacity = this._foreOpacityControl.GetOpacity();
		object selectedItem = this._hatchStyleBox.EnumValue;
		if (selectedItem == null)
		{
			this._fill.ResetHatchStyle();
		}
		else
		{
			this._fill.HatchStyle = (HatchStyle)selectedItem;
		}
		this.GetParentEditor().ShowLiteLimitation();
	}

	private void _hatchStyleBox_DrawItem(object sender, ItemDrawArgs e)
	{
		Rectangle bounds = e.Bounds;
		// Each list item is previewed by filling its bounds with white hatch lines of that style
		// on the brush's default black background; the brush is disposed in finally because GDI+
		// brushes hold native resources.
		HatchBrush brush = new HatchBrush((HatchStyle)e.GetValue(), Color.White);
		try
		{
			e.Graphics.FillRectangle(brush, bounds);
		}
		finally
		{
			brush.Dispose();
		}
	}

	// IDisposable
	protected override void Dispose(bool disposing)
	{
		if (disposing && (this.components != null))
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds a 4-column, 3-row table: background color and opacity in row 0, foreground in row 1,
	/// and the owner-drawn hatch-style list in row 2 spanning columns 1 to 3; all change handlers
	/// and the SampleDraw preview handler are wired here.
	/// </summary>
	private void InitializeComponent()
	{
		this._backColorLabel = new Label();
		this._backOpacityLabel = new Label();
		this._backgroundColorButton = new ColorPickerButton();
		this._backOpacityControl = new OpacityControl();
		this._foreColorLabel = new Label();
		this._foregroundColorButton = new ColorPickerButton();
		this._foreOpacityControl = new OpacityControl();
		this._foreOpacityLabel = new Label();
		this._hatchStyleBox = new EnumComboBox();
		this._hatchStyleLabel = new Label();
		this._table = new TableLayoutPanel();
		this._table.SuspendLayout();
		this.SuspendLayout();
		//
		// _backColorLabel
		//
		this._backColorLabel.Anchor = AnchorStyles.Left;
		this._backColorLabel.AutoSize = true;
		this._backColorLabel.Location = new Point(1, 6);
		this._backColorLabel.Margin = new Padding(1, 1, 0, 1);
		this._backColorLabel.Name = "_backColorLabel";
		this._backColorLabel.Size = new Size(92, 13);
		this._backColorLabel.TabIndex = 0;
		this._backColorLabel.Text = "BackgroundColor:";
		this._backColorLabel.TextAlign = ContentAlignment.MiddleLeft;
		//
		// _backOpacityLabel
		//
		this._backOpacityLabel.Anchor = AnchorStyles.Left;
		this._backOpacityLabel.AutoSize = true;
		this._backOpacityLabel.Location = new Point(256, 6);
		this._backOpacityLabel.Margin = new Padding(1, 1, 0, 1);
		this._backOpacityLabel.Name = "_backOpacityLabel";
		this._backOpacityLabel.Size = new Size(104, 13);
		this._backOpacityLabel.TabIndex = 2;
		this._backOpacityLabel.Text = "BackgroundOpacity:";
		this._backOpacityLabel.TextAlign = ContentAlignment.MiddleLeft;
		//
		// _backgroundColorButton
		//
		this._backgroundColorButton.Anchor = AnchorStyles.Left;
		this._backgroundColorButton.FlatStyle = FlatStyle.Flat;
		this._backgroundColorButton.Location = new Point(94, 1);
		this._backgroundColorButton.Margin = new Padding(1);
		this._backgroundColorButton.Name = "_backgroundColorButton";
		this._backgroundColorButton.SetSelectedColor(Color.Empty);
		this._backgroundColorButton.Size = new Size(160, 23);
		this._backgroundColorButton.TabIndex = 1;
		this._backgroundColorButton.AddSelectedColorChanged(new EventHandler(this._backgroundColorButton_ColorChanged));
		//
		// _backOpacityControl
		//
		this._backOpacityControl.Anchor = AnchorStyles.Left;
		this._backOpacityControl.AutoSize = true;
		this._backOpacityControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this._backOpacityControl.Location = new Point(360, 0);
		this._backOpacityControl.Margin = new Padding(0);
		this._backOpacityControl.Name = "_backOpacityControl";
		this._backOpacityControl.SetOpacity(1f);
		this._backOpacityControl.Size = new Size(214, 24);
		this._backOpacityControl.TabIndex = 3;
		this._backOpacityControl.OpacityChanged += new EventHandler(this._backOpacityControl_OpacityChanged);
		//
		// _foreColorLabel
		//
		this._foreColorLabel.Anchor = AnchorStyles.Left;
		this._foreColorLabel.AutoSize = true;
		this._foreColorLabel.Location = new Point(1, 31);
		this._foreColorLabel.Margin = new Padding(1, 1, 0, 1);
		this._foreColorLabel.Name = "_foreColorLabel";
		this._foreColorLabel.Size = new Size(88, 13);
		this._foreColorLabel.TabIndex = 4;
		this._foreColorLabel.Text = "ForegroundColor:";
		this._foreColorLabel.TextAlign = ContentAlignment.MiddleLeft;
		//
		// _foregroundColorButton
		//
		this._foregroundColorButton.Anchor = AnchorStyles.Left;
		this._foregroundColorButton.FlatStyle = FlatStyle.Flat;
		this._foregroundColorButton.Location = new Point(94, 26);
		this._foregroundColorButton.Margin = new Padding(1);
		this._foregroundColorButton.Name = "_foregroundColorButton";
		this._foregroundColorButton.SetSelectedColor(Color.Empty);
		this._foregroundColorButton.Size = new Size(160, 23);
		this._foregroundColorButton.TabIndex = 5;
		this._foregroundColorButton.AddSelectedColorChanged(new EventHandler(this._foregroundColorButton_ColorChanged));
		//
		// _foreOpacityControl
		//
		this._foreOpacityControl.Anchor = AnchorStyles.Left;
		this._foreOpacityControl.AutoSize = true;
		this._foreOpacityControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this._foreOpacityControl.Location = new Point(360, 25);
		this._foreOpacityControl.Margin = new Padding(0);
		this._foreOpacityControl.Name = "_foreOpacityControl";
		this._foreOpacityControl.SetOpacity(1f);
		this._foreOpacityControl.Size = new Size(214, 24);
		this._foreOpacityControl.TabIndex = 7;
		this._foreOpacityControl.OpacityChanged += new EventHandler(this._foreOpacityControl_OpacityChanged);
		//
		// _foreOpacityLabel
		//
		this._foreOpacityLabel.Anchor = AnchorStyles.Left;
		this._foreOpacityLabel.AutoSize = true;
		this._foreOpacityLabel.Location = new Point(256, 31);
		this._foreOpacityLabel.Margin = new Padding(1, 1, 0, 1);
		this._foreOpacityLabel.Name = "_foreOpacityLabel";
		this._foreOpacityLabel.Size = new Size(100, 13);
		this._foreOpacityLabel.TabIndex = 6;
		this._foreOpacityLabel.Text = "ForegroundOpacity:";
		this._foreOpacityLabel.TextAlign = ContentAlignment.MiddleLeft;
		//
		// _hatchStyleBox
		//
		this._hatchStyleBox.Anchor = AnchorStyles.Left;
		this._table.SetColumnSpan(this._hatchStyleBox, 3);
		this._hatchStyleBox.DrawMode = DrawMode.OwnerDrawFixed;
		this._hatchStyleBox.DropDownStyle = ComboBoxStyle.DropDownList;
		this._hatchStyleBox.Location = new Point(94, 51);
		this._hatchStyleBox.Margin = new Padding(1);
		this._hatchStyleBox.Name = "_hatchStyleBox";
		this._hatchStyleBox.Size = new Size(216, 21);
		this._hatchStyleBox.TabIndex = 9;
		this._hatchStyleBox.SampleDraw += new CapSelectionHandler(this._hatchStyleBox_DrawItem);
		this._hatchStyleBox.SelectedIndexChanged += new EventHandler(this._hatchStyleBox_SelectedIndexChanged);
		//
		// _hatchStyleLabel
		//
		this._hatchStyleLabel.Anchor = AnchorStyles.Left;
		this._hatchStyleLabel.AutoSize = true;
		this._hatchStyleLabel.Location = new Point(1, 55);
		this._hatchStyleLabel.Margin = new Padding(1, 1, 0, 1);
		this._hatchStyleLabel.Name = "_hatchStyleLabel";
		this._hatchStyleLabel.Size = new Size(62, 13);
		this._hatchStyleLabel.TabIndex = 8;
		this._hatchStyleLabel.Text = "HatchStyle:";
		this._hatchStyleLabel.TextAlign = ContentAlignment.MiddleLeft;
		//
		// _table
		//
		this._table.AutoSize = true;
		this._table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this._table.ColumnCount = 4;
		this._table.ColumnStyles.Add(new ColumnStyle());
		this._table.ColumnStyles.Add(new ColumnStyle());
		this._table.ColumnStyles.Add(new ColumnStyle());
		this._table.ColumnStyles.Add(new ColumnStyle());
		this._table.Controls.Add(this._backColorLabel, 0, 0);
		this._table.Controls.Add(this._hatchStyleBox, 1, 2);
		this._table.Controls.Add(this._hatchStyleLabel, 0, 2);
		this._table.Controls.Add(this._backgroundColorButton, 1, 0);
		this._table.Controls.Add(this._backOpacityLabel, 2, 0);
		this._table.Controls.Add(this._foreOpacityControl, 3, 1);
		this._table.Controls.Add(this._backOpacityControl, 3, 0);
		this._table.Controls.Add(this._foreOpacityLabel, 2, 1);
		this._table.Controls.Add(this._foreColorLabel, 0, 1);
		this._table.Controls.Add(this._foregroundColorButton, 1, 1);
		this._table.Location = new Point(0, 0);
		this._table.Margin = new Padding(0);
		this._table.Name = "_table";
		this._table.RowCount = 3;
		this._table.RowStyles.Add(new RowStyle());
		this._table.RowStyles.Add(new RowStyle());
		this._table.RowStyles.Add(new RowStyle());
		this._table.Size = new Size(574, 73);
		this._table.TabIndex = 10;
		//
		// HatchFillControl
		//
		this.AutoSize = true;
		this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.Controls.Add(this._table);
		this.Name = "HatchFillControl";
		this.Size = new Size(574, 73);
		this._table.ResumeLayout(false);
		this._table.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
