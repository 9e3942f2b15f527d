/*
 * Edits one path segment as a list item. The item holds a type picker offering Move, Line and
 * Curve, a Closed checkbox, and text boxes for two control points and an end point. Each number's
 * last accepted value lives in p0, p1 or p2. On validation a text box is parsed in the current
 * culture, falls back to that stored value if parsing fails, is rewritten, and the host is
 * notified. LoadSegment fills the stored values and the text and then sets the layout.
 * BuildSegment reads the text back into a Segment that matches the selected type. ShowPoint and
 * ShowCurve hide or show the two control-point rows, move the point row, and resize the item.
 */
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using System;
using Belvefen.Drawing;

internal sealed class SegmentControl : ListItemControl
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TextBox _pointY;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TextBox _pointX;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Label _indexLabel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EnumComboBox _typeBox;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private CheckBox _closedBox;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Label _pointLabel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TextBox _control1X;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Label _control1Label;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TextBox _control1Y;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TextBox _control2Y;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TextBox _control2X;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Label _control2Label;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Last accepted end point. It is the fallback when the point text boxes do not parse.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Vector p0 = new Vector();

    /// <summary>
    /// Last accepted first control point. It is the fallback for the Control1 text boxes.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Vector p1 = new Vector();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TableLayoutPanel _table;

    /// <summary>
    /// Last accepted second control point. It is the fallback for the Control2 text boxes.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Vector p2 = new Vector();

    public SegmentControl()
        : base()
    {
        // The item starts with Line selected and with all three types on offer. The Closed box
        // stays hidden until SetClosedBoxVisible shows it.
        this.InitializeComponent();
        this._typeBox.EnumType = typeof(SegmentType);
        this._typeBox.SetItems(new object[] { SegmentType.Move, SegmentType.Line, SegmentType.Curve });
        this._typeBox.EnumValue = SegmentType.Line;
        this._closedBox.Visible = false;
    }

    #region " Windows Form Designer generated code "

    private void InitializeComponent()
    {
        this._pointY = new TextBox();
        this._pointX = new TextBox();
        this._indexLabel = new Label();
        this._typeBox = new EnumComboBox();
        this._closedBox = new CheckBox();
        this._pointLabel = new Label();
        this._control1X = new TextBox();
        this._control1Label = new Label();
        this._control1Y = new TextBox();
        this._control2Y = new TextBox();
        this._control2X = new TextBox();
        this._control2Label = new Label();
        this._table = new TableLayoutPanel();
        this._table.SuspendLayout();
        this.SuspendLayout();
        // 
        // _pointY
        // 
        this._pointY.Anchor = AnchorStyles.Left;
        this._pointY.Location = new Point(305, 46);
        this._pointY.Margin = new Padding(1);
        this._pointY.Name = "_pointY";
        this._pointY.Size = new Size(90, 20);
        this._pointY.TabIndex = 10;
        this._pointY.Text = "0.";
        this._pointY.Validating += new System.ComponentModel.CancelEventHandler(this.pointY_Validating);
        // 
        // _pointX
        // 
        this._pointX.Anchor = AnchorStyles.Left;
        this._pointX.Location = new Point(213, 46);
        this._pointX.Margin = new Padding(1);
        this._pointX.Name = "_pointX";
        this._pointX.Size = new Size(90, 20);
        this._pointX.TabIndex = 9;
        this._pointX.Text = "0.";
        this._pointX.Validating += new System.ComponentModel.CancelEventHandler(this.pointX_Validating);
        // 
        // _indexLabel
        // 
        this._indexLabel.Anchor = AnchorStyles.Left;
        this._indexLabel.Location = new Point(1, 5);
        this._indexLabel.Margin = new Padding(1, 1, 0, 1);
        this._indexLabel.Name = "_indexLabel";
        this._indexLabel.Size = new Size(40, 13);
        this._indexLabel.TabIndex = 0;
        this._indexLabel.TextAlign = ContentAlignment.MiddleLeft;
        this._indexLabel.MouseDown += new MouseEventHandler(this.ListItem_MouseDown);
        // 
        // _typeBox
        // 
        this._typeBox.DrawMode = DrawMode.OwnerDrawFixed;
        this._typeBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this._typeBox.Location = new Point(42, 1);
        this._typeBox.Margin = new Padding(1);
        this._typeBox.Name = "_typeBox";
        this._typeBox.IncludeEmptyValue = false;
        this._typeBox.Size = new Size(112, 21);
        this._typeBox.TabIndex = 1;
        this._typeBox.SelectedIndexChanged += new System.EventHandler(this.typeBox_SelectedIndexChanged);
        // 
        // _closedBox
        // 
        this._closedBox.Anchor = AnchorStyles.Left;
        this._closedBox.AutoSize = true;
        this._closedBox.Location = new Point(398, 4);
        this._closedBox.Margin = new Padding(2, 1, 1, 1);
        this._closedBox.Name = "_closedBox";
        this._closedBox.Size = new Size(15, 14);
        this._closedBox.TabIndex = 11;
        this._closedBox.CheckedChanged += new System.EventHandler(this.closedBox_CheckedChanged);
        // 
        // _pointLabel
        // 
        this._pointLabel.Anchor = AnchorStyles.Left;
        this._pointLabel.Location = new Point(156, 49);
        this._pointLabel.Margin = new Padding(1, 1, 0, 1);
        this._pointLabel.Name = "_pointLabel";
        this._pointLabel.Size = new Size(56, 13);
        this._pointLabel.TabIndex = 8;
        this._pointLabel.Text = "Point:";
        this._pointLabel.TextAlign = ContentAlignment.MiddleLeft;
        this._pointLabel.MouseDown += new MouseEventHandler(this.ListItem_MouseDown);
        // 
        // _control1X
        // 
        this._control1X.Anchor = AnchorStyles.Left;
        this._control1X.Location = new Point(213, 1);
        this._control1X.Margin = new Padding(1);
        this._control1X.Name = "_control1X";
        this._control1X.Size = new Size(90, 20);
        this._control1X.TabIndex = 3;
        this._control1X.Text = "0.";
        this._control1X.Validating += new System.ComponentModel.CancelEventHandler(this.control1X_Validating);
        // 
        // _control1Label
        // 
        this._control1Label.Anchor = AnchorStyles.Left;
        this._control1Label.Location = new Point(156, 5);
        this._control1Label.Margin = new Padding(1, 1, 0, 1);
        this._control1Label.Name = "_control1Label";
        this._control1Label.Size = new Size(56, 13);
        this._control1Label.TabIndex = 2;
        this._control1Label.Text = "Control1:";
        this._control1Label.TextAlign = ContentAlignment.MiddleLeft;
        this._control1Label.MouseDown += new MouseEventHandler(this.ListItem_MouseDown);
        // 
        // _control1Y
        // 
        this._control1Y.Anchor = AnchorStyles.Left;
        this._control1Y.Location = new Point(305, 1);
        this._control1Y.Margin = new Padding(1);
        this._control1Y.Name = "_control1Y";
        this._control1Y.Size = new Size(90, 20);
        this._control1Y.TabIndex = 4;
        this._control1Y.Text = "0.";
        this._control1Y.Validating += new System.ComponentModel.CancelEventHandler(this.control1Y_Validating);
        // 
        // _control2Y
        // 
        this._control2Y.Anchor = AnchorStyles.Left;
        this._control2Y.Location = new Point(305, 24);
        this._control2Y.Margin = new Padding(1);
        this._control2Y.Name = "_control2Y";
        this._control2Y.Size = new Size(90, 20);
        this._control2Y.TabIndex = 7;
        this._control2Y.Text = "0.";
        this._control2Y.Validating += new System.ComponentModel.CancelEventHandler(this.control2Y_Validating);
        // 
        // _control2X
        // 
        this._control2X.Anchor = AnchorStyles.Left;
        this._control2X.Location = new Point(213, 24);
        this._control2X.Margin = new Padding(1);
        this._control2X.Name = "_control2X";
        this._control2X.Size = new Size(90, 20);
        this._control2X.TabIndex = 6;
        this._control2X.Text = "0.";
        this._control2X.Validating += new System.ComponentModel.CancelEventHandler(this.control2X_Validating);
        // 
        // _control2Label
        // 
        this._control2Label.Anchor = AnchorStyles.Left;
        this._control2Label.Location = new Point(156, 27);
        this._control2Label.Margin = new Padding(1, 1, 0, 1);
        this._control2Label.Name = "_control2Label";
        this._control2Label.Size = new Size(56, 13);
        this._control2Label.TabIndex = 5;
        this._control2Label.Text = "Control2:";
        this._control2Label.TextAlign = ContentAlignment.MiddleLeft;
        this._control2Label.MouseDown += new MouseEventHandler(this.ListItem_MouseDown);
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
        this._table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0f));
        this._table.Controls.Add(this._indexLabel, 0, 0);
        this._table.Controls.Add(this._pointY, 4, 2);
        this._table.Controls.Add(this._pointLabel, 2, 2);
        this._table.Controls.Add(this._pointX, 3, 2);
        this._table.Controls.Add(this._typeBox, 1, 0);
        this._table.Controls.Add(this._closedBox, 5, 0);
        this._table.Controls.Add(this._control1Label, 2, 0);
        this._table.Controls.Add(this._control2Y, 4, 1);
        this._table.Controls.Add(this._control1X, 3, 0);
        this._table.Controls.Add(this._control2X, 3, 1);
        this._table.Controls.Add(this._control1Y, 4, 0);
        this._table.Controls.Add(this._control2Label, 2, 1);
        this._table.Dock = DockStyle.Fill;
        this._table.Location = new Point(1, 1);
        this._table.Margin = new Padding(0);
        this._table.Name = "_table";
        this._table.RowCount = 3;
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.RowStyles.Add(new RowStyle());
        this._table.Size = new Size(414, 67);
        this._table.TabIndex = 12;
        this._table.MouseDown += new MouseEventHandler(this.ListItem_MouseDown);
        // 
        // SegmentControl
        // 
        this.AutoSize = true;
        this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.Controls.Add(this._table);
        this.Margin = new Padding(0);
        this.Name = "SegmentControl";
        this.Padding = new Padding(1);
        this.Size = new Size(416, 69);
        this._table.ResumeLayout(false);
        this._table.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion " Windows Form Designer generated code "

    /// <summary>
    /// Accepts sign, decimal point and exponent in the current culture, so "1e3" gives 1000 and
    /// "abc" gives def. A double beyond float range, such as 1e40, becomes infinity when it is
    /// cast.
    /// </summary>
    private static float ParseFloat(string s, float def)
    {
        double d;
        if (!double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.CurrentInfo, out d)) return def;
        return (float)d;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    public void SetClosedBoxVisible(bool seg)
    {
        _closedBox.Visible = seg;
    }

    public void SetTypeEnabled(bool enabled)
    {
        // Passing true enables the type picker.
        _typeBox.Enabled = enabled;
    }

    /// <summary>
    /// Passing true offers Move along with Line and Curve. Passing false leaves only Line and
    /// Curve.
    /// </summary>
    public void SetTypeOptions(bool enabled)
    {
        if (enabled)
        {
            _typeBox.SetItems(new object[] { SegmentType.Move, SegmentType.Line, SegmentType.Curve });
        }
        else
        {
            _typeBox.SetItems(new object[] { SegmentType.Line, SegmentType.Curve });
        }
    }

    public SegmentType GetSegmentType() => (SegmentType)_typeBox.EnumValue;

    public void SetSegmentType(SegmentType segmentType)
    {
        _typeBox.EnumValue = segmentType;
    }

    public void SetIndex(int index)
    {
        _indexLabel.Text = index.ToString(System.Globalization.CultureInfo.CurrentCulture);
    }

    private float PointX => ParseFloat(_pointX.Text, p0.X);
    private float PointY => ParseFloat(_pointY.Text, p0.Y);
    private float Control1X => ParseFloat(_control1X.Text, p1.X);
    private float Control1Y => ParseFloat(_control1Y.Text, p1.Y);
    private float Control2X => ParseFloat(_control2X.Text, p2.X);
    private float Control2Y => ParseFloat(_control2Y.Text, p2.Y);

    /// <summary>
    /// Builds header captions aligned to the left edges of the first-row controls, with the total
    /// width ending at the Closed box's right edge. The Control1 label column gets an empty
    /// caption.
    /// </summary>
    public override SpanTable GetEditor() => new SpanTable(_closedBox.Right, new LabelSlot[] {
            new LabelSlot(_indexLabel.Left, "Index"),
            new LabelSlot(_typeBox.Left, "Type"),
            new LabelSlot(_control1Label.Left, ""),
            new LabelSlot(_control1X.Left, "X"),
            new LabelSlot(_control1Y.Left, "Y"),
            new LabelSlot(_closedBox.Left, "Closed"),
        });

    /// <summary>
    /// Reads the text boxes through the parsing properties rather than p0, p1 and p2, so edits that
    /// have not been validated yet are included, and bad text falls back to the stored values. Move
    /// uses only the point. Line adds Closed. Curve uses both control points as well.
    /// </summary>
    public Segment BuildSegment()
    {
        var tp = (SegmentType)_typeBox.EnumValue;
        var c1 = new Vector(Control1X, Control1Y);
        var c2 = new Vector(Control2X, Control2Y);
        var p = new Vector(PointX, PointY);
        switch (tp)
        {
            case SegmentType.Move:
                return new Segment(p);
            case SegmentType.Line:
                return new Segment(p, _closedBox.Checked);
            case SegmentType.Curve:
                return new Segment(c1, c2, p, _closedBox.Checked);
        }
        // Any SegmentType value other than the three handled above ends here.
        throw new InvalidOperationException("Invalid SegmentType.");
    }

    /// <summary>
    /// Stores the vectors before writing the text, so they become the fallbacks for later parsing.
    /// The layout is adjusted last, from the loaded type.
    /// </summary>
    public void LoadSegment(Segment value)
    {
        var type = value.Type;
        _typeBox.EnumValue = type;
        p1 = value.Control1;
        p2 = value.Control2;
        p0 = value.Point;
        _control1X.Text = p1.X.ToString(System.Globalization.CultureInfo.CurrentCulture);
        _control1Y.Text = p1.Y.ToString(System.Globalization.CultureInfo.CurrentCulture);
        _control2X.Text = p2.X.ToString(System.Globalization.CultureInfo.CurrentCulture);
        _control2Y.Text = p2.Y.ToString(System.Globalization.CultureInfo.CurrentCulture);
        _pointX.Text = p0.X.ToString(System.Globalization.CultureInfo.CurrentCulture);
        _pointY.Text = p0.Y.ToString(System.Globalization.CultureInfo.CurrentCulture);
        _closedBox.Checked = value.Closed;
        ShowSegment(type);
    }

    /// <summary>
    /// Move and Line share the single-row layout, while Curve needs the two control rows.
    /// </summary>
    private void ShowSegment(SegmentType tp)
    {
        switch (tp)
        {
            case SegmentType.Move:
                ShowPoint();
                break;
            case SegmentType.Line:
                ShowPoint();
                break;
            case SegmentType.Curve:
                ShowCurve();
                break;
        }
    }

    private void ShowPoint()
    {
        // Returns early when the control rows are already hidden, so the point row is never
        // shifted twice.
        if (!_control1Label.Visible)
            return;
        _control1Label.Visible = false;
        _control1X.Visible = false;
        _control1Y.Visible = false;
        _control2Label.Visible = false;
        _control2X.Visible = false;
        _control2Y.Visible = false;
        SuspendLayout();
        // Keeps the gap between the point row's bottom and the item's bottom, so the new Height is
        // the moved row's bottom plus the same gap.
        var h = Height - _pointLabel.Bottom;
        _pointLabel.Top = _control1Label.Top;
        _pointX.Top = _control1X.Top;
        _pointY.Top = _control1Y.Top;
        Height = _pointLabel.Bottom + h;
        ResumeLayout();
        Invalidate();
    }

    private void ShowCurve()
    {
        if (_control1Label.Visible)
            return;
        _control1Label.Visible = true;
        _control1X.Visible = true;
        _control1Y.Visible = true;
        _control2Label.Visible = true;
        _control2X.Visible = true;
        _control2Y.Visible = true;
        SuspendLayout();
        // Two row pitches. With the designer's label tops of 5 and 27, d is 44, and the point
        // label moves to 49.
        int d = 2 * (_control2Label.Top - _control1Label.Top);
        int h = Height - _pointLabel.Bottom;
        _pointLabel.Top = _control1Label.Top + d;
        _pointX.Top = _control1X.Top + d;
        _pointY.Top = _control1Y.Top + d;
        Height = _pointLabel.Bottom + h;
        ResumeLayout();
        Invalidate();
    }

    /// <summary>
    /// e.Cancel is never set, so bad text never keeps focus in the box and is replaced by the
    /// previous value. The other five handlers follow the same pattern.
    /// </summary>
    private void pointX_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
        p0.X = PointX;
        _pointX.Text = p0.X.ToString(System.Globalization.CultureInfo.CurrentCulture);
        NotifyHost();
    }

    private void pointY_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
        p0.Y = PointY;
        _pointY.Text = p0.Y.ToString(System.Globalization.CultureInfo.CurrentCulture);
        NotifyHost();
    }

    private void control1X_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
        p1.X = Control1X;
        _control1X.Text = p1.X.ToString(System.Globalization.CultureInfo.CurrentCulture);
        NotifyHost();
    }

    private void control1Y_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
        p1.Y = Control1Y;
        _control1Y.Text = p1.Y.ToString(System.Globalization.CultureInfo.CurrentCulture);
        NotifyHost();
    }

    private void control2X_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
        p2.X = Control2X;
        _control2X.Text = p2.X.ToString(System.Globalization.CultureInfo.CurrentCulture);
        NotifyHost();
    }

    private void control2Y_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
        p2.Y = Control2Y;
        _control2Y.Text = p2.Y.ToString(System.Globalization.CultureInfo.CurrentCulture);
        NotifyHost();
    }

    private void typeBox_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // Changes the layout before the host is notified.
        ShowSegment((SegmentType)_typeBox.EnumValue);
        NotifyHost();
    }

    private void closedBox_CheckedChanged(object sender, System.EventArgs e)
    {
        NotifyHost();
    }

    /// <summary>
    /// Labels and the table background do not take focus themselves, so a click on them focuses the
    /// whole item.
    /// </summary>
    private void ListItem_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        Focus();
    }
}
