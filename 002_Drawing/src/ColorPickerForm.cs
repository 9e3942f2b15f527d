using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Belvefen.Drawing.Styles.Design.ColorEditing;

/// <summary>
/// Displays a <see cref="ColorUI"/>.
/// </summary>
internal sealed class ColorPickerForm : Form {
	#region Fields

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ColorUI colorUI;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private EventHandler colorSelectedEvent;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private DesignerFormBase owner;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Container components;

	#endregion

	/// <summary>
	/// Initializes a new instance of the <see cref="ColorPickerForm"/> class.
	/// </summary>
	/// <param name="owner">The <see cref="Control"/> whose font is used.</param>
	public ColorPickerForm(Control owner) {

		// The font is copied before InitializeComponent so the color UI is created and sized with
		// the owner's font.
		this.Font = owner.Font;

		this.InitializeComponent();

		// The form is two pixels larger than the color UI in each direction, one pixel on each
		// side, e.g. a 200 by 150 UI gives a 202 by 152 form.
		this.Size = new Size(2 + this.colorUI.Width, 2 + this.colorUI.Height);
	}

	#region Methods

	/// <summary>
	/// Initializes the component.
	/// </summary>
	private void InitializeComponent() {
		this.colorUI = new ColorUI();
		this.SuspendLayout();
		//
		// colorUI
		//
		this.colorUI.Name = "colorUI";
		this.colorUI.TabIndex = 0;
		this.colorUI.Resize += this.ColorUI_Resize;
		this.colorUI.SelectedColorChanged += this.ColorUI_SelectedColorChanged;
		//
		// ColorUIForm
		//
		this.ControlBox = false;
		this.Controls.Add(this.colorUI);
		this.FormBorderStyle = FormBorderStyle.None;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "ColorUIForm";
		this.ShowInTaskbar = false;
		this.StartPosition = FormStartPosition.Manual;
		this.ResumeLayout(false);
	}

	/// <summary>
	/// Adds an event handler which is called when the selected color is accepted.
	/// </summary>
	/// <param name="handler">The <see cref="EventHandler"/> to add.</param>
	public void AddAccepted(EventHandler handler) {
		this.colorSelectedEvent += handler;
	}

	/// <summary>
	/// Removes an event handler which is called when the selected color is accepted.
	/// </summary>
	/// <param name="handler">The <see cref="EventHandler"/> to remove.</param>
	public void RemoveAccepted(EventHandler handler) {
		this.colorSelectedEvent -= handler;
	}

	/// <summary>
	/// Shows the form below the given control.
	/// </summary>
	/// <param name="control">The <see cref="Control"/> below which the form is shown.</param>
	/// <param name="owner">The <see cref="DesignerFormBase"/> which gets the focus back.</param>
	public void ShowAt(Control control, DesignerFormBase owner) {
		// Started first: Start sizes the color UI, and ColorUI_Resize moves Left by the growth,
		// which would push a form already placed off to the left of the control.
		this.colorUI.Start();
		// The position is converted through the parent because Left and Bottom are in the parent's
		// client coordinates, which puts the form just under the control's bottom edge.
		this.Location = control.Parent.PointToScreen(new Point(control.Left, control.Bottom));
		// Cancel is the default result, so any hide that does not pass through OnColorSelected
		// counts as a cancel.
		this.DialogResult = DialogResult.Cancel;
		// The owner is kept so OnDeactivate can give it the focus back; it is replaced on each
		// call.
		this.owner = owner;
		base.Show();
	}

	/// <summary>
	/// Releases the resources used by the form.
	/// </summary>
	/// <param name="disposing"><c>true</c> to release managed resources; otherwise, <c>false</c>.</param>
	protected override void Dispose(Boolean disposing) {
		if (disposing) {
			this.components?.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Gets a value indicating whether a color has been selected.
	/// </summary>
	/// <returns><c>true</c> if set; otherwise, <c>false</c>.</returns>
	public Boolean GetColorSelected() {
		return this.colorUI.ColorSelected;
	}

	/// <summary>
	/// Sets a value indicating whether a color has been selected.
	/// </summary>
	/// <param name="value"><c>true</c> if set; otherwise, <c>false</c>.</param>
	public void SetColorSelected(Boolean value) {
		this.colorUI.ColorSelected = value;
	}

	/// <summary>
	/// Gets the selected color.
	/// </summary>
	/// <returns>The selected color.</returns>
	public Color GetSelectedColor() {
		return this.colorUI.SelectedColor;
	}

	/// <summary>
	/// Sets the selected color.
	/// </summary>
	/// <param name="value">The selected color.</param>
	public void SetSelectedColor(Color value) {
		this.colorUI.SelectedColor = value;
	}

	/// <summary>
	/// Accepts the selected color and raises the event which is called when it is accepted.
	/// </summary>
	private void OnColorSelected() {
		// The result is set and the form hidden before handlers run, so handlers that read
		// DialogResult see OK.
		this.DialogResult = DialogResult.OK;
		this.Hide();
		this.colorSelectedEvent?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// Raises the <see cref="Control.MouseDown"/> event.
	/// </summary>
	/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
	protected override void OnMouseDown(MouseEventArgs e) {
		base.OnMouseDown(e);

		// A left click on the form itself, outside the color UI, cancels the selection.
		if (e is not null && e.Button == MouseButtons.Left)
			this.CancelSelection();
	}

	/// <summary>
	/// Cancels the selection and hides the form.
	/// </summary>
	public void CancelSelection() {
		this.DialogResult = DialogResult.Cancel;
		this.Hide();
	}

	/// <summary>
	/// Called when the edges are dragged to resize the color UI.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">An <see cref="EventArgs"/> instance containing the event data.</param>
	private void ColorUI_Resize(Object? sender, EventArgs e) {

		// The old width is needed to keep the right edge fixed: if the UI grows 20 pixels wider,
		// Left moves 20 pixels to the left.
		int oldWidth = this.Width;
		this.Size = new Size(2 + this.colorUI.Width, 2 + this.colorUI.Height);
		this.Left -= this.Width - oldWidth;
	}

	/// <summary>
	/// Calls the <see cref="OnColorSelected"/> method to handle the selected color change.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">An <see cref="EventArgs"/> instance containing the event data.</param>
	private void ColorUI_SelectedColorChanged(Object? sender, EventArgs e) {
		// Every change of the selected color accepts it at once and closes the form.
		this.OnColorSelected();
	}

	/// <summary>
	/// Handles the control losing focus.
	/// </summary>
	/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
	protected override void OnDeactivate(EventArgs e) {
		base.OnDeactivate(e);

		// Losing the focus hides the form without changing DialogResult, so it stays Cancel unless
		// a color was accepted first.
		this.Hide();

		// Give the focus back to the owner, if there is one, unless it is already active
		if (this.owner is not null && !ReferenceEquals(ActiveForm, this.owner))
			this.owner.Activate();
	}

	#endregion
}
