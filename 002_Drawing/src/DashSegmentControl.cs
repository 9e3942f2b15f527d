using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Belvefen.Drawing.Styles;

/// <summary>
/// Edits a single dash segment: the length of the dash and of the space after it.
/// </summary>
internal sealed class DashSegmentControl : UserControl
{
	/// <summary>
	/// Initializes a new instance of DashSegmentControl
	/// </summary>
	public DashSegmentControl()
	{
		InitializeComponent();
		// The text boxes already say 1, so starting from a 1-by-1 segment keeps the boxes and the
		// stored segment in agreement before any caller sets one.
		SetSegment(new DashSegment(1, 1));
	}

	#region Control Designer Region

	private TextBox _dashBox;
	private TextBox _spaceBox;
	private IContainer _components;
	private ToolTip _toolTip;
	private TableLayoutPanel _table;

	/// <summary>
	/// InitializeComponent
	/// </summary>
	private void InitializeComponent()
	{
		_components = new System.ComponentModel.Container();
		this._dashBox = new System.Windows.Forms.TextBox();
		this._spaceBox = new System.Windows.Forms.TextBox();
		this._toolTip = new System.Windows.Forms.ToolTip(this._components);
		this._table = new System.Windows.Forms.TableLayoutPanel();
		this._table.SuspendLayout();
		this.SuspendLayout();
		// 
		// _dashBox
		// 
		this._dashBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		this._dashBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this._dashBox.Location = new System.Drawing.Point(1, 1);
		this._dashBox.Margin = new System.Windows.Forms.Padding(1);
		this._dashBox.Name = "_dashBox";
		this._dashBox.Size = new System.Drawing.Size(105, 20);
		this._dashBox.TabIndex = 0;
		this._dashBox.Text = "1";
		this._toolTip.SetToolTip(this._dashBox, "Enter the length of the dash");
		this._dashBox.Validating += DashBoxValidating;
		// 
		// _spaceBox
		// 
		this._spaceBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		this._spaceBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this._spaceBox.Location = new System.Drawing.Point(108, 1);
		this._spaceBox.Margin = new System.Windows.Forms.Padding(1);
		this._spaceBox.Name = "_spaceBox";
		this._spaceBox.Size = new System.Drawing.Size(105, 20);
		this._spaceBox.TabIndex = 1;
		this._spaceBox.Text = "1";
		this._toolTip.SetToolTip(this._spaceBox, "Enter the length of the space after the dash");
		this._spaceBox.Validating += SpaceBoxValidating;
		// 
		// _table
		// 
		this._table.AutoSize = true;
		this._table.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		this._table.ColumnCount = 2;
		this._table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
		this._table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
		this._table.Controls.Add(this._dashBox, 0, 0);
		this._table.Controls.Add(this._spaceBox, 1, 0);
		this._table.Dock = System.Windows.Forms.DockStyle.Fill;
		this._table.Location = new System.Drawing.Point(0, 0);
		this._table.Margin = new System.Windows.Forms.Padding(0);
		this._table.Name = "_table";
		this._table.RowCount = 1;
		this._table.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this._table.Size = new System.Drawing.Size(214, 22);
		this._table.TabIndex = 2;
		// 
		// DashSegmentControl
		// 
		this.AutoSize = true;
		this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		this.Controls.Add(this._table);
		this.Margin = new System.Windows.Forms.Padding(0);
		this.Name = "DashSegmentControl";
		this.Size = new System.Drawing.Size(214, 22);
		this._table.ResumeLayout(false);
		this._table.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	/// <summary>
	/// Parse a value from a string in current culture format
	/// </summary>
	/// <param name="value">
	/// Value to parse as a float.
	/// </param>
	/// <param name="defaultValue">
	/// Default value returned if <paramref name="value"/> cannot be parsed.
	/// </param>
	/// <returns>
	/// A System.Single.
	/// </returns>
	private static float ParseValue(string value, float defaultValue)
	{
		double result;
		// Zero and unparsable text both fall back to the default, and a negative entry is stored
		// as its magnitude, so "-2.5" becomes 2.5 and "0" keeps the previous length.
		if (double.TryParse(value, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out result) && result != 0)
		{
			return (float)Math.Abs(result);
		}

		return defaultValue;
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">
	/// <c>true</c> to release both managed and unmanaged resources; <c>false</c>
	/// to release only unmanaged resources.
	/// </param>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			_components?.Dispose();
		}
		base.Dispose(disposing);
	}
	#endregion

	#region Private Members

	private DashPatternForm Form
	{
		// The cast assumes this control is hosted on a DashPatternForm; on any other form it
		// throws, and with no parent form it yields null.
		get { return (DashPatternForm)ParentForm; }
	}

	private DashSegment dashSegment;

	#endregion

	#region Public Members

	/// <summary>
	/// GetDash
	/// </summary>
	/// <returns></returns>
	private float GetDash()
	{
		// The fallback is the segment's current dash, so bad input keeps the last good value
		// instead of resetting it.
		return ParseValue(_dashBox.Text, dashSegment.Dash);
	}

	/// <summary>
	/// GetSpace
	/// </summary>
	/// <returns></returns>
	private float GetSpace()
	{
		return ParseValue(_spaceBox.Text, dashSegment.Space);
	}

	/// <summary>
	/// GetSegment
	/// </summary>
	/// <returns></returns>
	public DashSegment GetSegment()
	{
		// A new segment is built from the box text each call, so a caller sees typed values even
		// before Validating has run.
		return new DashSegment(GetDash(), GetSpace());
	}

	/// <summary>
	/// Assign the object we will use to show our information
	/// and allow it to be changed.
	/// </summary>
	/// <param name="ds">
	/// The DashSegment the control is to display.
	/// </param>
	public void SetSegment(DashSegment ds)
	{
		// The segment is stored, not copied, so the Validating handlers change the caller's own
		// instance.
		dashSegment = ds;

		_dashBox.Text = dashSegment.Dash.ToString(CultureInfo.CurrentCulture);
		_spaceBox.Text = dashSegment.Space.ToString(CultureInfo.CurrentCulture);
	}

	#endregion

	#region Event Handlers

	/// <summary>
	/// Event handler for our Dash Text Box's Validating event. Stores the entered
	/// dash length in the segment, keeping the previous length when the text is not
	/// a non-zero number, shows the stored value and refreshes the parent form.
	/// </summary>
	/// <param name="sender">
	/// Object calling this event; usually is our Text Box which raised the event.
	/// </param>
	/// <param name="e">
	/// CancelEventArgs as passed in the Validating event.
	/// </param>
	private void DashBoxValidating(object sender, CancelEventArgs e)
	{
		dashSegment.Dash = GetDash();

		// Rewriting the box shows the value actually kept, so rejected or negative text is
		// replaced by the stored number.
		_dashBox.Text = dashSegment.Dash.ToString(CultureInfo.CurrentCulture);
		// The sample on the parent form is redrawn only after the segment holds the new value.
		Form.RefreshSample();
	}

	/// <summary>
	/// Event handler for our Space Text Box's Validating event. Stores the entered
	/// space length in the segment, keeping the previous length when the text is not
	/// a non-zero number, shows the stored value and refreshes the parent form.
	/// </summary>
	/// <param name="sender">
	/// Object calling this event; usually is our Text Box which raised the event.
	/// </param>
	/// <param name="e">
	/// CancelEventArgs as passed in the Validating event.
	/// </param>
	private void SpaceBoxValidating(object sender, CancelEventArgs e)
	{
		dashSegment.Space = GetSpace();

		// Rewriting the box shows the value actually kept, so rejected or negative text is
		// replaced by the stored number.
		_spaceBox.Text = dashSegment.Space.ToString(CultureInfo.CurrentCulture);
		Form.RefreshSample();
	}

	/// <summary>
	/// Event handler called when the focus is entered into a UserControl.
	/// </summary>
	/// <param name="eventArgs">
	/// EventArgs for the focus entered
	/// </param>
	protected override void OnEnter(EventArgs eventArgs)
	{
		base.OnEnter(eventArgs);
		// Form is null while the control has no parent form, so entering focus then does nothing
		// extra.
		Form?.SetActiveSegment(this);
	}

	#endregion
}
