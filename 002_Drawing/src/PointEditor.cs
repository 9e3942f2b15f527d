using System;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Belvefen.Drawing;

/// <summary>
/// Serves as a numeric textbox editor for a point.
/// </summary>
internal sealed class PointEditor : ListItemControl
{
    private TextBox _yCoordinate;
    private TextBox _xCoordinate;
    private Label _indexLabel;
    private TableLayoutPanel _table;
    private readonly Container _container;
    private Vector _value;

    #region Construction & Destruction

    /// <summary>
    /// Initializes a new <see cref="PointEditor"/>.
    /// </summary>
    public PointEditor()
    {
        this.InitializeComponent();
    }

    private void InitializeComponent()
    {
        this._yCoordinate = new TextBox();
        this._xCoordinate = new TextBox();
        this._indexLabel = new Label();
        this._table = new TableLayoutPanel();
        this._table.SuspendLayout();
        this.SuspendLayout();
        //
        // _yCoordinate
        //
        this._yCoordinate.Anchor = AnchorStyles.Left;
        this._yCoordinate.Location = new Point(134, 1);
        this._yCoordinate.Margin = new Padding(1);
        this._yCoordinate.Name = "_yCoordinate";
        this._yCoordinate.Size = new Size(90, 20);
        this._yCoordinate.TabIndex = 4;
        this._yCoordinate.Text = "0.";
        this._yCoordinate.Validating += new CancelEventHandler(this.YCoordinate_Validating);
        //
        // _xCoordinate
        //
        this._xCoordinate.Anchor = AnchorStyles.Left;
        this._xCoordinate.Location = new Point(42, 1);
        this._xCoordinate.Margin = new Padding(1);
        this._xCoordinate.Name = "_xCoordinate";
        this._xCoordinate.Size = new Size(90, 20);
        this._xCoordinate.TabIndex = 3;
        this._xCoordinate.Text = "0.";
        this._xCoordinate.Validating += new CancelEventHandler(this.XCoordinate_Validating);
        //
        // _indexLabel
        //
        this._indexLabel.Anchor = AnchorStyles.Left;
        this._indexLabel.Location = new Point(1, 4);
        this._indexLabel.Margin = new Padding(1, 1, 0, 1);
        this._indexLabel.Name = "_indexLabel";
        this._indexLabel.Size = new Size(40, 13);
        this._indexLabel.TabIndex = 5;
        this._indexLabel.Text = " ";
        this._indexLabel.TextAlign = ContentAlignment.MiddleLeft;
        this._indexLabel.MouseDown += new MouseEventHandler(this.IndexLabel_MouseDown);
        //
        // _table
        //
        this._table.AutoSize = true;
        this._table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this._table.ColumnCount = 3;
        this._table.ColumnStyles.Add(new ColumnStyle());
        this._table.ColumnStyles.Add(new ColumnStyle());
        this._table.ColumnStyles.Add(new ColumnStyle());
        this._table.Controls.Add(this._indexLabel, 0, 0);
        this._table.Controls.Add(this._yCoordinate, 2, 0);
        this._table.Controls.Add(this._xCoordinate, 1, 0);
        this._table.Dock = DockStyle.Fill;
        this._table.Location = new Point(1, 1);
        this._table.Margin = new Padding(0);
        this._table.Name = "_table";
        this._table.RowCount = 1;
        this._table.RowStyles.Add(new RowStyle());
        this._table.Size = new Size(225, 22);
        this._table.TabIndex = 6;
        this._table.MouseDown += new MouseEventHandler(this.IndexLabel_MouseDown);
        //
        // PointEditor
        //
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoSize = true;
        this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.Controls.Add(this._table);
        this.Name = "PointControl2";
        this.Size = new Size(227, 24);
        this._table.ResumeLayout(false);
        this._table.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion


    #region Static

    // Parses the specified text returning its floating point value, or the specified default value if the
    // specified text was no valid floating point number.
    private static float ParseFloat(string text, float defaultValue)
    {
        double d;
        // Parsing uses the current culture, matching the ToString calls that fill the boxes, so
        // the decimal separator round-trips.
        if (!double.TryParse(text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out d))
        {
            return defaultValue;
        }

        // Values beyond float range become infinity when narrowed from double.
        return (float) d;
    }

    #endregion


    #region Construting & Destructing

    // We dispose the Container.
    protected override void Dispose(bool disposing)
    {
        if (disposing && _container != null)
        {
            _container.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion


    #region Methods

    /// <summary>
    /// Sets the index number displayed by the editor.
    /// </summary>
    /// <param name="value">The index number to display.</param>
    public void SetIndex(int value)
    {
        _indexLabel.Text = value.ToString(CultureInfo.CurrentCulture);
    }


    // Value of the X text box; the current X value if the text contains no floating point number
    private float GetX()
    {
        // Invalid text falls back to the last accepted value instead of zero, so a typo does not
        // move the point.
        return ParseFloat(_xCoordinate.Text, _value.X);
    }

    // Value of the Y text box; the current Y value if the text contains no floating point number
    private float GetY()
    {
        return ParseFloat(_yCoordinate.Text, _value.Y);
    }

    /// <summary>
    /// Gets the value of the point represented by the <see cref="PointEditor"/>.
    /// </summary>
    /// <returns>A <see cref="Vector"/> representing the value of the point
    /// represented by
    /// the <see cref="PointEditor"/>.</returns>
    public Vector GetValue()
    {
        return new Vector(this.GetX(), this.GetY());
    }

    /// <summary>
    /// Sets the current value of the point represented by the
    /// <see cref="PointEditor"/>.
    /// </summary>
    /// <param name="value">a <see cref="Vector"/> representing the current
    /// value of the point represented by the <see cref="PointEditor"/>.</param>
    public void SetValue(Vector value)
    {
        _value = value;
        // _value is kept apart from the text so that invalid input can revert to it.
        _xCoordinate.Text = _value.X.ToString(CultureInfo.CurrentCulture);
        _yCoordinate.Text = _value.Y.ToString(CultureInfo.CurrentCulture);
    }

    /// <summary cref="">
    /// Returns the <see cref="SpanTable"/> that describes the columns of this <see cref="PointEditor"/>.
    /// </summary>
    public override SpanTable GetEditor()
    {
        // Column positions come from the laid-out controls, with the Y box's right edge as the
        // overall width, so headers line up with the boxes.
        return new SpanTable(_yCoordinate.Right, new LabelSlot[] { new LabelSlot(_indexLabel.Left, "Index"), new LabelSlot(_xCoordinate.Left, "X"), new LabelSlot(_yCoordinate.Left, "Y") });
    }

    // The textbox lost focus, so we update the value.
    private void XCoordinate_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Validating never cancels, so focus always leaves; bad input is silently reverted rather
        // than rejected.
        _value.X = this.GetX(); // Sets the X value from the value displayed in the textbox.
        // The box is rewritten with the accepted value, replacing invalid text with the previous
        // number or normalizing the format.
        _xCoordinate.Text = _value.X.ToString(CultureInfo.CurrentCulture);
        this.NotifyHost();
    }

    // The textbox lost focus, so we update the value.
    private void YCoordinate_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
        _value.Y = this.GetY();
        _yCoordinate.Text = _value.Y.ToString(CultureInfo.CurrentCulture);
        this.NotifyHost();
    }

    // Give input focus to this editor.
    private void IndexLabel_MouseDown(object sender, MouseEventArgs e)
    {
        // Clicks on the label or empty table area move focus to the row, which also validates a
        // box being edited.
        this.Focus();
    }

    #endregion
}
