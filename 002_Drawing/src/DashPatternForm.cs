/*
 * Edits a dash pattern as a list of dash-space rows in a fixed tool window. The caller passes the
 * starting segments to SetSegments. Each time the form becomes visible, the scroll panel is
 * rebuilt with one DashSegmentControl per segment, and GetSegments reads the rows back in the same
 * order. New adds a row and Delete removes the one held in currentControl, which SetActiveSegment
 * sets. The preview repaints by drawing a line with the rows' current pattern.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Belvefen.Drawing.Styles;


sealed class DashPatternForm : Form {

	/// <summary>
	/// This is the row Delete removes. It is set by SetActiveSegment, and to the last row built
	/// when the form is shown.
	/// </summary>
	DashSegmentControl currentControl;
	/// <summary>
	/// Must be non-null before the form is shown, since OnVisibleChanged reads its Length.
	/// GetSegments replaces it.
	/// </summary>
	DashSegment[] dashSegments;

	public DashPatternForm() {
		this.InitializeComponent();
	}

	void InitializeComponent() {

		components = new Container();
		_cancelButton = new Button();
		_okButton = new Button();
		_toolTip = new ToolTip(components);
		_sampleControl = new AntiAliasCanvas();
		_deleteButton = new Button();
		_newButton = new Button();
		_spaceLabel = new Label();
		_dashLabel = new Label();
		_panel = new Panel();
		_table = new TableLayoutPanel();
		_table.SuspendLayout();
		SuspendLayout();

		_cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
		_cancelButton.DialogResult = DialogResult.Cancel;
		_cancelButton.Location = new System.Drawing.Point(165, 184);
		_cancelButton.Margin = new Padding(1);
		_cancelButton.Name = "_cancelButton";
		_cancelButton.Size = new System.Drawing.Size(75, 23);
		_cancelButton.TabIndex = 7;
		_cancelButton.Text = "Cancel";
		_okButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
		_okButton.DialogResult = DialogResult.OK;
		_okButton.Location = new System.Drawing.Point(88, 184);
		_okButton.Margin = new Padding(1);
		_okButton.Name = "_okButton";
		_okButton.Size = new System.Drawing.Size(75, 23);
		_okButton.TabIndex = 6;
		_okButton.Text = "OK";
		_sampleControl.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
		_sampleControl.AntiAlias = false;
		_sampleControl.BackColor = System.Drawing.Color.White;
		_table.SetColumnSpan(_sampleControl, 3);
		_sampleControl.Location = new System.Drawing.Point(1, 153);
		_sampleControl.Margin = new Padding(1);
		_sampleControl.Name = "_sampleControl";
		_sampleControl.Size = new System.Drawing.Size(239, 29);
		_sampleControl.TabIndex = 5;
		_toolTip.SetToolTip(_sampleControl, "A preview of the DashPattern");
		_sampleControl.Paint += new PaintEventHandler(SampleControl_Paint);

		_deleteButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
		_deleteButton.Location = new System.Drawing.Point(165, 42);
		_deleteButton.Margin = new Padding(1);
		_deleteButton.Name = "_deleteButton";
		_deleteButton.Size = new System.Drawing.Size(75, 23);
		_deleteButton.TabIndex = 4;
		_deleteButton.Text = "&Delete";
		_toolTip.SetToolTip(_deleteButton, "Remove the dash-space combination that has focus.");
		_deleteButton.Click += new EventHandler(DeleteButton_Click);

		_newButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
		_newButton.Location = new System.Drawing.Point(165, 17);
		_newButton.Margin = new Padding(1);
		_newButton.Name = "_newButton";
		_newButton.Size = new System.Drawing.Size(75, 23);
		_newButton.TabIndex = 3;
		_newButton.Text = "&New";
		_toolTip.SetToolTip(_newButton, "Add a new dash-space combination.");
		_newButton.Click += new EventHandler(NewButton_Click);
		_spaceLabel.AutoSize = true;
		_spaceLabel.Dock = DockStyle.Fill;
		_spaceLabel.Location = new System.Drawing.Point(83, 2);
		_spaceLabel.Margin = new Padding(1, 2, 1, 1);
		_spaceLabel.Name = "_spaceLabel";
		_spaceLabel.Size = new System.Drawing.Size(80, 13);
		_spaceLabel.TabIndex = 1;
		_spaceLabel.Text = "Space";
		_spaceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		_dashLabel.AutoSize = true;
		_dashLabel.Dock = DockStyle.Fill;
		_dashLabel.Location = new System.Drawing.Point(1, 2);
		_dashLabel.Margin = new Padding(1, 2, 1, 1);
		_dashLabel.Name = "_dashLabel";
		_dashLabel.Size = new System.Drawing.Size(80, 13);
		_dashLabel.TabIndex = 0;
		_dashLabel.Text = "Dash";
		_dashLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		_panel.AutoScroll = true;
		_panel.BorderStyle = BorderStyle.FixedSingle;
		_table.SetColumnSpan(_panel, 2);
		_panel.Dock = DockStyle.Fill;
		_panel.Location = new System.Drawing.Point(1, 17);
		_panel.Margin = new Padding(1);
		_panel.Name = "_panel";
		_panel.Padding = new Padding(0, 0, 0, 3);
		_table.SetRowSpan(_panel, 3);
		_panel.Size = new System.Drawing.Size(162, 134);
		_panel.TabIndex = 2;
		_table.ColumnCount = 3;
		_table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
		_table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
		_table.ColumnStyles.Add(new ColumnStyle());
		_table.Controls.Add(_cancelButton, 2, 5);
		_table.Controls.Add(_okButton, 1, 5);
		_table.Controls.Add(_sampleControl, 0, 4);
		_table.Controls.Add(_deleteButton, 2, 2);
		_table.Controls.Add(_dashLabel, 0, 0);
		_table.Controls.Add(_newButton, 2, 1);
		_table.Controls.Add(_spaceLabel, 1, 0);
		_table.Controls.Add(_panel, 0, 1);
		_table.Dock = DockStyle.Fill;
		_table.Location = new System.Drawing.Point(0, 0);
		_table.Margin = new Padding(0);
		_table.Name = "_table";
		_table.RowCount = 6;
		_table.RowStyles.Add(new RowStyle());
		_table.RowStyles.Add(new RowStyle());
		_table.RowStyles.Add(new RowStyle());
		_table.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
		_table.RowStyles.Add(new RowStyle());
		_table.RowStyles.Add(new RowStyle());
		_table.Size = new System.Drawing.Size(241, 208);
		_table.TabIndex = 8;
		AcceptButton = _okButton;
		AutoScaleDimensions = new SizeF(6F, 13F);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		CancelButton = _cancelButton;
		ClientSize = new System.Drawing.Size(241, 208);
		Controls.Add(_table);
		FormBorderStyle = FormBorderStyle.FixedToolWindow;
		Name = "DashPatternForm";
		ShowInTaskbar = false;
		Text = "Customize DashPattern";
		_table.ResumeLayout(false);
		_table.PerformLayout();
		ResumeLayout(false);
	}

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ToolTip _toolTip;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Label _spaceLabel;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Label _dashLabel;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Button _newButton;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Button _deleteButton;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Panel _panel;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private TableLayoutPanel _table;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Button _cancelButton;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Button _okButton;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private AntiAliasCanvas _sampleControl;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private IContainer components;

	protected override void Dispose(bool disposing) {
		if (disposing) {
			components?.Dispose();
		}

		currentControl = null;
		base.Dispose(disposing);
	}

	public DashSegment[] GetSegments() {

		// Rows are kept newest-first at child index 0, so the loop fills the array from the back.
		// For rows added A then B, the collection is [B, A] and the result is [A, B].
		dashSegments = new DashSegment[_panel.Controls.Count];

		var k = _panel.Controls.Count;

		foreach (DashSegmentControl control in _panel.Controls) {
			dashSegments[--k] = control.GetSegment();
		}

		return dashSegments;
	}

	public void SetSegments(DashSegment[] segments) {
		dashSegments = segments;
	}

	protected override void OnVisibleChanged(EventArgs e) {

		if (Visible) {
			_panel.Controls.Clear();
			_panel.SuspendLayout();

			for (var k = 0; k < dashSegments.Length; k++) {
				var control = CreateDashPatternControl();
				control.SetSegment(dashSegments[k]);
				currentControl = control;
			}

			_panel.ResumeLayout(true);
			_deleteButton.Enabled = _panel.Controls.Count > 1;
		}

		base.OnVisibleChanged(e);
	}

	void NewButton_Click(object sender, EventArgs e) {
		CreateDashPatternControl().Focus();
		_sampleControl.Invalidate();
	}

	DashSegmentControl CreateDashPatternControl() {

		var control = new DashSegmentControl();
		control.Dock = DockStyle.Top;

		_panel.Controls.Add(control);
		// At child index 0 the new row docks after the existing ones, so it appears below them.
		_panel.Controls.SetChildIndex(control, 0);
		// Delete is enabled only while two or more rows exist.
		_deleteButton.Enabled = _panel.Controls.Count > 1;
		return control;
	}

	void DeleteButton_Click(object sender, EventArgs e) {

		if (!_panel.Controls.Contains(currentControl)) {
			return;
		}

		var control = currentControl;
		var index = _panel.Controls.IndexOf(control);

		_panel.Controls.Remove(control);
		control.Dispose();

		// Focus moves to the row now at the removed index, or to the last row if the removed one
		// was last. For example, removing index 2 of 3 focuses index 1.
		if (index >= _panel.Controls.Count) {
			index = _panel.Controls.Count - 1;
		}

		if (index >= 0) {
			_panel.Controls[index].Focus();
		}

		_deleteButton.Enabled = _panel.Controls.Count > 1;
		_sampleControl.Invalidate();
	}

	internal void SetActiveSegment(DashSegmentControl control) {
		currentControl = control;
	}

	internal void RefreshSample() {
		_sampleControl.Invalidate();
	}

	void SampleControl_Paint(object sender, PaintEventArgs e) {

		var graphics = e.Graphics;
		var mid = _sampleControl.Height / 2;
		// At the designer size of 239x29, mid is 14 and margin is (int)11.95 = 11, so the line
		// runs from x 11 to 228.
		var margin = (int)(_sampleControl.Width * .05);

		using var stroke = new Stroke(Color.Black, 4);

		stroke.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
		// GetSegments also overwrites dashSegments, so the preview shows the rows as currently
		// edited.
		stroke.DashPattern.AddRange(GetSegments());

		using var pen = stroke.ToPen();
		graphics.DrawLine(pen, margin, mid, _sampleControl.Width - margin, mid);
	}
}
