/*
 * Edits a solid fill with a color button and an opacity control laid out in one table row. Reset2
 * pushes the fill's color and opacity into the controls; changes in either control come back
 * through SynchronizeColor, which writes them into the fill. color_ is the fallback color shown
 * and stored when the fill has no explicit color.
 */
using System;

sealed class SolidFillControl : StyleEditorControl
{
    Belvefen.Drawing.Styles.SolidFill solidFill_;
    System.Drawing.Color color_;
    #region Designer

	System.ComponentModel.IContainer components_;
	System.Windows.Forms.Label _colorLabel_;
	System.Windows.Forms.Label opacityLabel_;
	ColorPickerButton _colorButton_;
	OpacityControl _opacityControl_;
	System.Windows.Forms.TableLayoutPanel _table_;
    #endregion

	public SolidFillControl()
	{
		this.InitializeComponent();
		this.SetColor(Belvefen.Drawing.Styles.SolidFill.DefaultColor);
		this.solidFill_ = new Belvefen.Drawing.Styles.SolidFill(this.GetColor());
	}

	protected internal override Belvefen.Drawing.Styles.Fill GetFill()
	{
		return solidFill_;
	}

	/// <summary>
	/// A non-solid fill keeps the current fill object and resets it instead of replacing it.
	/// </summary>
	protected internal override void SetFill(Belvefen.Drawing.Styles.Fill fill)
	{
		Belvefen.Drawing.Styles.SolidFill __solidFill = fill as Belvefen.Drawing.Styles.SolidFill;
		if(__solidFill == null)
		{
			this.solidFill_.Reset();
			return;
		}
		this.solidFill_ = __solidFill;
	}

	internal System.Drawing.Color GetColor()
	{
		return this.color_;
	}

	internal void SetColor(System.Drawing.Color value)
	{
		this.color_ = value;
	}

	public override void SetToolTip(System.Windows.Forms.ToolTip toolTip)
	{
		toolTip.SetToolTip(this._colorButton_, "Click to select a color");
	}
        
	/// <summary>
	/// With no explicit color, the button shows the fallback color, only once the control is ready,
	/// and has UseColor turned off.
	/// </summary>
	public override void Reset2()
	{
        if(this.solidFill_.ColorIsSet)
        {
            _colorButton_.SetSelectedColor(solidFill_.Color);
            _colorButton_.UseColor = true;
        }
        else
        {
            if(this.IsReady())
            {
                _colorButton_.SetSelectedColor(this.GetColor());
            }
            _colorButton_.UseColor = false;
        }
        _opacityControl_.SetOpacity(this.solidFill_.Opacity);
        base.Reset2();
    }

	protected internal override void RefreshDisplay()
	{
		_opacityControl_.UpdateDisplay();
	}


	void _colorButton_ColorChanged(object sender, EventArgs e)
	{
		this.SynchronizeColor();
	}

	void _opacityControl_ValueChanged(object sender, EventArgs e)
	{
		this.SynchronizeColor();
	}

	/// <summary>
	/// Skips the write-back while the parent editor reports it is updating or before the fill
	/// exists. With UseColor off, the fallback color is written and then ResetColor is called on
	/// the fill; opacity is copied in both cases.
	/// </summary>
	void SynchronizeColor()
	{
        if(this.GetParentEditor().IsUpdating() || this.solidFill_ == null)
            return;
		if(_colorButton_.UseColor)
			this.solidFill_.Color = _colorButton_.SelectedColor();
        else
        {
            this.solidFill_.Color = this.GetColor();
			this.solidFill_.ResetColor();
        }
        this.solidFill_.Opacity = _opacityControl_.GetOpacity();
        this.GetParentEditor().ShowLiteLimitation();
	}
        
    #region Designer

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (components_ != null)
				components_.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		_colorLabel_ = new System.Windows.Forms.Label();
		opacityLabel_ = new System.Windows.Forms.Label();
		this._colorButton_ = new ColorPickerButton();
		this._opacityControl_ = new OpacityControl();
		this._table_ = new System.Windows.Forms.TableLayoutPanel();
		this._table_.SuspendLayout();
		this.SuspendLayout();
		// 
		// _colorLabel
		// 
		_colorLabel_.Anchor = System.Windows.Forms.AnchorStyles.Left;
		_colorLabel_.AutoSize = true;
		_colorLabel_.Location = new System.Drawing.Point(1, 6);
		_colorLabel_.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
		_colorLabel_.Name = "_colorLabel";
		_colorLabel_.Size = new System.Drawing.Size(34, 13);
		_colorLabel_.TabIndex = 0;
		_colorLabel_.Text = "Color:";
		_colorLabel_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _opacityLabel
		// 
		opacityLabel_.Anchor = System.Windows.Forms.AnchorStyles.Left;
		opacityLabel_.AutoSize = true;
		opacityLabel_.Location = new System.Drawing.Point(198, 6);
		opacityLabel_.Margin = new System.Windows.Forms.Padding(1, 1, 0, 1);
		opacityLabel_.Name = "_opacityLabel";
		opacityLabel_.Size = new System.Drawing.Size(46, 13);
		opacityLabel_.TabIndex = 2;
		opacityLabel_.Text = "Opacity:";
		opacityLabel_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _colorButton
		// 
		this._colorButton_.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._colorButton_.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this._colorButton_.Location = new System.Drawing.Point(36, 1);
		this._colorButton_.Margin = new System.Windows.Forms.Padding(1);
		this._colorButton_.Name = "_colorButton";
		this._colorButton_.SetSelectedColor(System.Drawing.Color.Empty);
		this._colorButton_.Size = new System.Drawing.Size(160, 23);
		this._colorButton_.TabIndex = 1;
		this._colorButton_.AddSelectedColorChanged(new EventHandler(this._colorButton_ColorChanged));
		// 
		// _opacityControl
		// 
		this._opacityControl_.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this._opacityControl_.AutoSize = true;
		this._opacityControl_.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		this._opacityControl_.Location = new System.Drawing.Point(244, 0);
		this._opacityControl_.Margin = new System.Windows.Forms.Padding(0);
		this._opacityControl_.Name = "_opacityControl";
		this._opacityControl_.SetOpacity(1F);
		this._opacityControl_.Size = new System.Drawing.Size(214, 24);
		this._opacityControl_.TabIndex = 3;
		this._opacityControl_.OpacityChanged += new System.EventHandler(this._opacityControl_ValueChanged);
		// 
		// _table
		// 
		this._table_.AutoSize = true;
		this._table_.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		this._table_.ColumnCount = 4;
		this._table_.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		this._table_.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		this._table_.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		this._table_.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		this._table_.Controls.Add(_colorLabel_, 0, 0);
		this._table_.Controls.Add(this._opacityControl_, 3, 0);
		this._table_.Controls.Add(this._colorButton_, 1, 0);
		this._table_.Controls.Add(opacityLabel_, 2, 0);
		this._table_.Location = new System.Drawing.Point(0, 0);
		this._table_.Margin = new System.Windows.Forms.Padding(0);
		this._table_.Name = "_table";
		this._table_.RowCount = 1;
		this._table_.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this._table_.Size = new System.Drawing.Size(458, 25);
		this._table_.TabIndex = 4;
		// 
		// SolidFillControl2
		// 
		this.AutoSize = true;
		this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		this.Controls.Add(this._table_);
		this.Margin = new System.Windows.Forms.Padding(0);
		this.Name = "SolidFillControl2";
		this.Size = new System.Drawing.Size(458, 25);
		this._table_.ResumeLayout(false);
		this._table_.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	#endregion
}
