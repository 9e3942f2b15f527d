using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using System.Linq;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

/// <summary>
/// A <see cref="Form"/> for editing <see cref="Fill"/> properties.
/// </summary>
internal sealed class FillEditorForm : DesignerFormBase {
	#region Fields

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Single opacity;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IFillParent? fillParent;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FRectangle sampleClientRectangle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ScalingTranslation sampleTranslation;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ItemRendererBase? selectedStep;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ToolTip? toolTip;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private EventHandler? fillChangedEvent;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Boolean updating;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ToolTip? comboBoxToolTip;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IContainer components;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Button resetButton;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Button okButton;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Button cancelButton;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ErrorProvider errorProvider;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TabControl tabControl;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TabPage solidPage;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private SolidFillControl solidFillControl;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TabPage imagePage;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ImageFillControl imageFillControl;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TabPage hatchPage;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private HatchFillControl hatchFillControl;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TabPage linearGradientPage;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private AntiAliasCanvas sampleWhite;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private AntiAliasCanvas sampleBlack;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TabPage pathGradientPage;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private PathGradientFillPanel pathGradientFillControl;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private LinearGradientFillEditor linearGradientFillControl;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private FlowLayoutPanel buttonPanel;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TableLayoutPanel samplePanel;

	#endregion

	/// <summary>
	/// Initializes a new instance of the <see cref="FillEditorForm"/> class.
	/// </summary>
	public FillEditorForm() {
		this.InitializeComponent();
		this.SetUpdating(false);

		// Opacity starts at 1 and is restored into the edited fill whenever the tab changes.
		this.opacity = 1.0F;
	}

	#region Methods

	/// <summary>
	/// Hit-tests the sample at the mouse position and sets the matching cursor.
	/// </summary>
	/// <param name="sender">The sample canvas.</param>
	/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
	/// <returns>The item under the mouse, or <c>null</c>.</returns>
	private static ItemRendererBase? HandleLeftButton(AntiAliasCanvas sender, MouseEventArgs e) {

		ItemRendererBase step;
		ElementKind kind = sender.HitTest(new Point(e!.X, e.Y), out step);

		// Only the MovePoint element kind gets the move cursor; every other hit, and a miss,
		// gets the cross.
		sender.Cursor = kind == ElementKind.MovePoint ? DesignerView.MovePointCursor : Cursors.Cross;

		return step;
	}

	/// <summary>
	/// Releases the resources used by the form.
	/// </summary>
	/// <param name="disposing"><c>true</c> to release managed resources; otherwise, <c>false</c>.</param>
	protected override void Dispose(Boolean disposing) {
		if (disposing) {
			this.fillChangedEvent = null;
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Shows the form to edit a <see cref="Fill"/>.
	/// </summary>
	/// <param name="serviceProvider">The <see cref="IServiceProvider"/>.</param>
	/// <param name="appearance">The <see cref="Fill"/>.</param>
	/// <param name="fillParent">The <see cref="IFillParent"/>.</param>
	/// <returns>A <see cref="DialogResult"/>.</returns>
	public DialogResult EditFill(IServiceProvider? serviceProvider, Fill? appearance, IFillParent? fillParent) {

		base.SetServiceProvider(serviceProvider);

		this.fillParent = fillParent;
		this.imageFillControl.PopulateImageNames();
		this.pathGradientFillControl.SetFillPathProvider(fillParent);

		// A missing or default fill resets every page instead of selecting one, so the page
		// already selected stays active.
		if (appearance is null || appearance.IsDefault)
			this.ResetPages();
		else {
			this.SelectPage(appearance);

			// Not going to try to edit the actual object, as it could be read-only.
			this.GetCurrentEditor().SetFill((Fill)appearance.Clone());
			this.ShowLiteLimitation();
		}

		DialogResult result;
		try {
			// While the dialog is open the parent shows the fill being edited, so its own drawing
			// can preview it.
			if (fillParent is not null)
				fillParent.Fill = this.GetCurrentEditor().GetFill();

			result = this.PerformShowDialog();
		}
		finally {
			// The original fill is always restored, even on OK or an exception; the caller has to
			// read the result from this form.
			if (fillParent is not null)
				fillParent.Fill = appearance;
		}
		// FillChanged is raised after every edit session, whatever the dialog result.
		this.fillChangedEvent?.Invoke(this, EventArgs.Empty);
		return result;
	}

	/// <summary>
	/// Displays the form.
	/// </summary>
	/// <returns>A <see cref="DialogResult"/>.</returns>
	private DialogResult PerformShowDialog() {
		// Each showing replaces the tooltip, so the earlier one is cleared and disposed first to
		// avoid keeping two.
		if (this.toolTip is not null) {
			this.toolTip.RemoveAll();
			this.toolTip.Dispose();
		}
		this.toolTip = new ToolTip();
		this.SetToolTip(this.toolTip);
		// The auto-pop delay is 1.75 times the default; for example, 5000 ms becomes 8750 ms.
		this.toolTip.AutoPopDelay = (Int32)(this.toolTip.AutoPopDelay * 1.75);
		this.toolTip.SetToolTip(this.sampleWhite, "A sample of the current Fill");
		this.toolTip.SetToolTip(this.sampleBlack, "A sample of the current Fill");
		this.toolTip.SetToolTip(this.resetButton, "Reset the Fill to its default state");

		this.solidFillControl.SetToolTip(this.toolTip);
		this.hatchFillControl.SetToolTip(this.toolTip);
		this.imageFillControl.SetToolTip(this.toolTip);
		this.linearGradientFillControl.SetToolTip(this.toolTip);
		this.pathGradientFillControl.SetToolTip(this.toolTip);

		try {
			return base.GetEditorService().ShowDialog(this);
		}
		finally {
			// This cleanup runs even if ShowDialog throws; the service provider and parent are
			// cleared so the form keeps no reference to them between sessions.
			this.UpdatePage();
			base.SetServiceProvider(null);
			this.fillParent = null;
		}
	}

	/// <summary>
	/// Gets the <see cref="System.Windows.Forms.ToolTip"/>.
	/// </summary>
	/// <returns>The <see cref="System.Windows.Forms.ToolTip"/>.</returns>
	public ToolTip? GetToolTip() {
		return this.comboBoxToolTip;
	}

	/// <summary>
	/// Sets the <see cref="System.Windows.Forms.ToolTip"/>.
	/// </summary>
	/// <param name="toolTip">The <see cref="System.Windows.Forms.ToolTip"/>.</param>
	private void SetToolTip(ToolTip? toolTip) {
		this.comboBoxToolTip = toolTip;
	}

	/// <summary>
	/// Selects a page.
	/// </summary>
	/// <param name="appearance">The <see cref="Fill"/>.</param>
	private void SelectPage(Fill appearance) {
		// The match is on the exact type, so a subclass of a listed fill selects no page and the
		// current one stays.
		Type type = (appearance as Object)!.GetType();

		if (type == typeof(SolidFill))
			this.tabControl.SelectedTab = this.solidPage;
		else if (type == typeof(ImageFill))
			this.tabControl.SelectedTab = this.imagePage;
		else if (type == typeof(HatchFill))
			this.tabControl.SelectedTab = this.hatchPage;
		else if (type == typeof(LinearGradientFill))
			this.tabControl.SelectedTab = this.linearGradientPage;
		else if (type == typeof(PathGradientFill))
			this.tabControl.SelectedTab = this.pathGradientPage;
	}

	/// <summary>
	/// Calculates the size.
	/// </summary>
	/// <param name="e">An <see cref="EventArgs"/> instance containing the event data.</param>
	protected override void OnLoad(EventArgs e) {
		base.OnLoad(e);

		// Need to shrink and stretch
		Point pathGradient = this.pathGradientPage.PointToScreen(Point.Empty);
		Point form = this.PointToScreen(Point.Empty);

		// The offsets from the form's client origin to the path gradient page give the tab header
		// height and the side border width.
		Int32 deltaHeight = pathGradient.Y - form.Y;
		Int32 deltaWidth = pathGradient.X - form.X;

		Size size = this.pathGradientFillControl.MeasureContentSize();
		// A page whose content is larger than that measure, such as a two-colour linear gradient
		// with its bounds rows, widens the size too, so no page clips its controls.
		foreach (TabPage page in this.tabControl.TabPages) {
			Size content = page.Controls[0].PreferredSize;
			size = new Size(Math.Max(size.Width, content.Width), Math.Max(size.Height, content.Height));
		}

		// The tab control is sized to that content plus the header and 5 pixels, so
		// every page has room for it.
		Int32 tabHeight = deltaHeight + size.Height + 5;
		Int32 sampleHeight = Math.Max(this.samplePanel.Height, this.samplePanel.MinimumSize.Height);

		// The height adds 2 pixels between the tabs and the samples and 1 pixel on each side of
		// the button panel; for example, 300 + 2 + 124 + 1 + 25 + 1 = 453.
		Int32 height = tabHeight + 2 + sampleHeight + 1 + this.buttonPanel.Height + 1;
		Int32 width = size.Width + 2 * deltaWidth;

		this.ClientSize = new Size(width, height);

		this.tabControl.Height = tabHeight;
		this.samplePanel.Top = tabHeight + 2;
		this.samplePanel.Height = this.buttonPanel.Top - 1 - this.samplePanel.Top;
		// The samples are anchored on all sides only after placement, so when the form is resized
		// they take up the change in height.
		this.samplePanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

		Rectangle bounds = Screen.FromControl(this).WorkingArea;

		// If the form would extend past the bottom of the working area, it is moved up by the
		// overlap.
		if (this.Bottom > bounds.Bottom)
			this.Top -= this.Bottom - bounds.Bottom;

		this.GetCurrentEditor().OnRangeChanged(this.sampleWhite, this.sampleBlack);

		this.ShowLiteLimitation();
	}

	/// <summary>
	/// Update the Display.
	/// </summary>
	internal void ShowLiteLimitation() {

		// The updating flag stops this method from re-entering while an editor is changed from
		// inside it.
		if (this.IsUpdating())
			return;

		this.SetUpdating(true);

		this.opacity = this.GetDesignerHost().Opacity;

		this.GetCurrentEditor().Reset2();

		// A default fill has nothing to preview, so both samples are disabled; Sample_Paint also
		// draws nothing for it.
		if (this.GetDesignerHost().IsDefault) {
			this.sampleWhite.Enabled = false;
			this.sampleBlack.Enabled = false;
		}
		else {
			this.sampleWhite.Enabled = true;
			this.sampleBlack.Enabled = true;

			this.Refresh();
		}

		this.resetButton.Enabled = !this.GetDesignerHost().IsDefault;

		this.SetUpdating(false);
		// The event is raised after the flag is cleared, so handlers may call back into this
		// method.
		this.fillChangedEvent?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// Resets the pages.
	/// </summary>
	private void ResetPages() {
		this.SetUpdating(true);

		foreach (var page in this.tabControl.TabPages) {
			// Each tab page is expected to hold its StyleEditorControl as its first control;
			// otherwise the cast gives null and this throws.
			TabPage tabPage = (TabPage)page!;
			StyleEditorControl pageControl = tabPage.Controls[0] as StyleEditorControl;
			pageControl.GetFill().Reset();
			pageControl.Reset2();
		}

		this.SetUpdating(false);

		this.Refresh();
		this.resetButton.Enabled = !this.GetDesignerHost().IsDefault;
	}

	/// <summary>
	/// Redraws the samples.
	/// </summary>
	private void Refresh() {
		this.sampleWhite.Invalidate();
		this.sampleBlack.Invalidate();
	}

	/// <summary>
	/// Updates the current page.
	/// </summary>
	private void UpdatePage() {
		this.GetCurrentEditor().RefreshDisplay();
	}

	/// <summary>
	/// Gets the editor of the selected page.
	/// </summary>
	/// <returns>The <see cref="StyleEditorControl"/> of the selected page.</returns>
	private StyleEditorControl GetCurrentEditor() {
		return this.tabControl.SelectedTab.Controls[0] as StyleEditorControl;
	}

	/// <summary>
	/// Initializes the component.
	/// </summary>
	private void InitializeComponent() {
		this.components = new Container();
		this.resetButton = new Button();
		this.okButton = new Button();
		this.cancelButton = new Button();
		this.sampleWhite = new AntiAliasCanvas();
		this.errorProvider = new ErrorProvider(this.components);
		this.tabControl = new TabControl();
		this.solidPage = new TabPage();
		this.solidFillControl = new SolidFillControl();
		this.hatchPage = new TabPage();
		this.hatchFillControl = new HatchFillControl();
		this.imagePage = new TabPage();
		this.imageFillControl = new ImageFillControl();
		this.linearGradientPage = new TabPage();
		this.linearGradientFillControl = new LinearGradientFillEditor();
		this.pathGradientPage = new TabPage();
		this.pathGradientFillControl = new PathGradientFillPanel();
		this.sampleBlack = new AntiAliasCanvas();
		this.buttonPanel = new FlowLayoutPanel();
		this.samplePanel = new TableLayoutPanel();
		((ISupportInitialize)this.errorProvider).BeginInit();
		this.tabControl.SuspendLayout();
		this.solidPage.SuspendLayout();
		this.hatchPage.SuspendLayout();
		this.imagePage.SuspendLayout();
		this.linearGradientPage.SuspendLayout();
		this.pathGradientPage.SuspendLayout();
		this.buttonPanel.SuspendLayout();
		this.samplePanel.SuspendLayout();
		this.SuspendLayout();
		//
		// resetButton
		//
		this.resetButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.resetButton.Location = new Point(155, 1);
		this.resetButton.Margin = new Padding(1);
		this.resetButton.Name = "_resetButton";
		this.resetButton.Size = new Size(75, 23);
		this.resetButton.TabIndex = 5;
		this.resetButton.Text = "Reset";
		this.resetButton.Click += this.ResetButton_Click;
		//
		// okButton
		//
		this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.okButton.DialogResult = DialogResult.OK;
		this.okButton.Location = new Point(1, 1);
		this.okButton.Margin = new Padding(1);
		this.okButton.Name = "_okButton";
		this.okButton.Size = new Size(75, 23);
		this.okButton.TabIndex = 3;
		this.okButton.Text = "OK";
		//
		// cancelButton
		//
		this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.cancelButton.DialogResult = DialogResult.Cancel;
		this.cancelButton.Location = new Point(78, 1);
		this.cancelButton.Margin = new Padding(1);
		this.cancelButton.Name = "_cancelButton";
		this.cancelButton.Size = new Size(75, 23);
		this.cancelButton.TabIndex = 4;
		this.cancelButton.Text = "Cancel";
		//
		// sampleWhite
		//
		this.sampleWhite.BackColor = Color.White;
		this.sampleWhite.Dock = DockStyle.Fill;
		this.sampleWhite.Location = new Point(1, 1);
		this.sampleWhite.Margin = new Padding(1);
		this.sampleWhite.Name = "_sampleWhite";
		this.sampleWhite.ContextMenuEnabled = false;
		this.sampleWhite.Size = new Size(283, 122);
		this.sampleWhite.TabIndex = 2;
		this.sampleWhite.FilteredMouseMove += this.Sample_MouseMove;
		this.sampleWhite.Paint += this.Sample_Paint;
		this.sampleWhite.MouseDown += this.Sample_MouseDown;
		this.sampleWhite.MouseLeave += this.Sample_MouseLeave;
		this.sampleWhite.MouseUp += this.Sample_MouseUp;
		//
		// errorProvider
		//
		this.errorProvider.ContainerControl = this;
		this.errorProvider.DataMember = "";
		//
		// tabControl
		//
		this.tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.tabControl.Controls.Add(this.solidPage);
		this.tabControl.Controls.Add(this.hatchPage);
		this.tabControl.Controls.Add(this.imagePage);
		this.tabControl.Controls.Add(this.linearGradientPage);
		this.tabControl.Controls.Add(this.pathGradientPage);
		this.tabControl.Location = new Point(0, 0);
		this.tabControl.Margin = new Padding(0);
		this.tabControl.Name = "_tabControl";
		this.tabControl.Padding = new Point(4, 2);
		this.tabControl.SelectedIndex = 0;
		this.tabControl.Size = new Size(570, 288);
		this.tabControl.TabIndex = 0;
		this.tabControl.SelectedIndexChanged += this.TabControl_SelectedIndexChanged;
		//
		// solidPage
		//
		this.solidPage.Controls.Add(this.solidFillControl);
		this.solidPage.Location = new Point(4, 20);
		this.solidPage.Margin = new Padding(0);
		this.solidPage.Name = "_solidPage";
		this.solidPage.Size = new Size(562, 264);
		this.solidPage.TabIndex = 0;
		this.solidPage.Text = "Solid";
		//
		// solidFillControl
		//
		this.solidFillControl.AutoSize = true;
		this.solidFillControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.solidFillControl.Location = new Point(0, 0);
		this.solidFillControl.Margin = new Padding(0);
		this.solidFillControl.Name = "_solidFillControl";
		this.solidFillControl.Size = new Size(456, 26);
		this.solidFillControl.TabIndex = 0;
		//
		// hatchPage
		//
		this.hatchPage.Controls.Add(this.hatchFillControl);
		this.hatchPage.Location = new Point(4, 20);
		this.hatchPage.Margin = new Padding(0);
		this.hatchPage.Name = "_hatchPage";
		this.hatchPage.Size = new Size(562, 264);
		this.hatchPage.TabIndex = 2;
		this.hatchPage.Text = "Hatch";
		//
		// hatchFillControl
		//
		this.hatchFillControl.AutoSize = true;
		this.hatchFillControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.hatchFillControl.Location = new Point(0, 0);
		this.hatchFillControl.Margin = new Padding(0);
		this.hatchFillControl.Name = "_hatchFillControl";
		this.hatchFillControl.Size = new Size(572, 75);
		this.hatchFillControl.TabIndex = 0;
		//
		// imagePage
		//
		this.imagePage.Controls.Add(this.imageFillControl);
		this.imagePage.Location = new Point(4, 20);
		this.imagePage.Margin = new Padding(0);
		this.imagePage.Name = "_imagePage";
		this.imagePage.Size = new Size(562, 264);
		this.imagePage.TabIndex = 1;
		this.imagePage.Text = "Image";
		//
		// imageFillControl
		//
		this.imageFillControl.AutoSize = true;
		this.imageFillControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.imageFillControl.Location = new Point(0, 0);
		this.imageFillControl.Margin = new Padding(0);
		this.imageFillControl.Name = "_imageFillControl";
		this.imageFillControl.Size = new Size(409, 158);
		this.imageFillControl.TabIndex = 0;
		//
		// linearGradientPage
		//
		this.linearGradientPage.Controls.Add(this.linearGradientFillControl);
		this.linearGradientPage.Location = new Point(4, 20);
		this.linearGradientPage.Margin = new Padding(0);
		this.linearGradientPage.Name = "_linearGradientPage";
		this.linearGradientPage.Size = new Size(562, 264);
		this.linearGradientPage.TabIndex = 3;
		this.linearGradientPage.Text = "Linear Gradient";
		//
		// linearGradientFillControl
		//
		this.linearGradientFillControl.AutoSize = true;
		this.linearGradientFillControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.linearGradientFillControl.Location = new Point(0, 0);
		this.linearGradientFillControl.Margin = new Padding(0);
		this.linearGradientFillControl.Name = "_linearGradientFillControl";
		this.linearGradientFillControl.Size = new Size(543, 262);
		this.linearGradientFillControl.TabIndex = 0;
		//
		// pathGradientPage
		//
		this.pathGradientPage.Controls.Add(this.pathGradientFillControl);
		this.pathGradientPage.Location = new Point(4, 20);
		this.pathGradientPage.Margin = new Padding(0);
		this.pathGradientPage.Name = "_pathGradientPage";
		this.pathGradientPage.Size = new Size(562, 264);
		this.pathGradientPage.TabIndex = 4;
		this.pathGradientPage.Text = "Path Gradient";
		//
		// pathGradientFillControl
		//
		this.pathGradientFillControl.AutoSize = true;
		this.pathGradientFillControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.pathGradientFillControl.Location = new Point(0, 0);
		this.pathGradientFillControl.Margin = new Padding(0);
		this.pathGradientFillControl.Name = "_pathGradientFillControl";
		this.pathGradientFillControl.Size = new Size(559, 265);
		this.pathGradientFillControl.TabIndex = 0;
		//
		// sampleBlack
		//
		this.sampleBlack.BackColor = Color.Black;
		this.sampleBlack.Dock = DockStyle.Fill;
		this.sampleBlack.Location = new Point(286, 1);
		this.sampleBlack.Margin = new Padding(1);
		this.sampleBlack.Name = "_sampleBlack";
		this.sampleBlack.ContextMenuEnabled = false;
		this.sampleBlack.Size = new Size(283, 122);
		this.sampleBlack.TabIndex = 2;
		this.sampleBlack.FilteredMouseMove += this.Sample_MouseMove;
		this.sampleBlack.Paint += this.Sample_Paint;
		this.sampleBlack.MouseDown += this.Sample_MouseDown;
		this.sampleBlack.MouseLeave += this.Sample_MouseLeave;
		this.sampleBlack.MouseUp += this.Sample_MouseUp;
		//
		// buttonPanel
		//
		this.buttonPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.buttonPanel.AutoSize = true;
		this.buttonPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.buttonPanel.Controls.Add(this.okButton);
		this.buttonPanel.Controls.Add(this.cancelButton);
		this.buttonPanel.Controls.Add(this.resetButton);
		this.buttonPanel.Location = new Point(340, 414);
		this.buttonPanel.Margin = new Padding(0);
		this.buttonPanel.Name = "_buttonPanel";
		this.buttonPanel.Size = new Size(231, 25);
		this.buttonPanel.TabIndex = 6;
		this.buttonPanel.WrapContents = false;
		//
		// samplePanel
		//
		this.samplePanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.samplePanel.ColumnCount = 2;
		this.samplePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
		this.samplePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
		this.samplePanel.Controls.Add(this.sampleWhite, 0, 0);
		this.samplePanel.Controls.Add(this.sampleBlack, 1, 0);
		this.samplePanel.Location = new Point(0, 290);
		this.samplePanel.Margin = new Padding(0);
		this.samplePanel.MinimumSize = new Size(0, 70);
		this.samplePanel.Name = "_samplePanel";
		this.samplePanel.RowCount = 1;
		this.samplePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
		this.samplePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
		this.samplePanel.Size = new Size(570, 124);
		this.samplePanel.TabIndex = 7;
		//
		// FillForm
		//
		this.AcceptButton = this.okButton;
		this.AutoScaleDimensions = new SizeF(6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.CancelButton = this.cancelButton;
		this.ClientSize = new Size(570, 438);
		this.Controls.Add(this.samplePanel);
		this.Controls.Add(this.buttonPanel);
		this.Controls.Add(this.tabControl);
		this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
		this.Name = "FillForm";
		this.ShowInTaskbar = false;
		this.Text = "Fill Properties";
		((ISupportInitialize)this.errorProvider).EndInit();
		this.tabControl.ResumeLayout(false);
		this.solidPage.ResumeLayout(false);
		this.solidPage.PerformLayout();
		this.hatchPage.ResumeLayout(false);
		this.hatchPage.PerformLayout();
		this.imagePage.ResumeLayout(false);
		this.imagePage.PerformLayout();
		this.linearGradientPage.ResumeLayout(false);
		this.linearGradientPage.PerformLayout();
		this.pathGradientPage.ResumeLayout(false);
		this.pathGradientPage.PerformLayout();
		this.buttonPanel.ResumeLayout(false);
		this.samplePanel.ResumeLayout(false);
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	#endregion

	#region Event Handlers

	/// <summary>
	/// Handles reset clicks.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
	private void ResetButton_Click(Object? sender, EventArgs e) {
		this.GetDesignerHost().Reset();
		this.ShowLiteLimitation();
	}

	/// <summary>
	/// Draws the sample.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="e">A <see cref="PaintEventArgs"/> that contains the event data.</param>
	private void Sample_Paint(Object? sender, PaintEventArgs e) {

		if (this.GetDesignerHost().IsDefault)
			return;

		Control sampleControl = (Control)sender!;
		// The fill is drawn 5 pixels in from each edge, minus 1 more pixel; for example, a
		// 283-pixel-wide canvas gives a 272-pixel-wide area.
		Int32 inset = 5;
		Int32 width = sampleControl.Width - (2 * inset) - 1;
		Int32 height = sampleControl.Height - (2 * inset) - 1;

		// The drawn bounds and scaling are stored so the editors can map mouse points onto the
		// sample through GetSampleBounds and GetScaling.
		this.sampleClientRectangle = this.GetDesignerHost().DrawFillSample(e.Graphics, new FRectangle(inset, inset, width, height), base.GetRootPicture(), out this.sampleTranslation);

		this.GetCurrentEditor().ApplyChanges();
	}

	/// <summary>
	/// Applies the fill of the selected page to the samples.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="e">An <see cref="EventArgs"/> instance containing the event data.</param>
	private void TabControl_SelectedIndexChanged(Object? sender, EventArgs e) {
		// The saved opacity is written into the newly selected page's fill, so it carries across
		// fill types.
		this.GetDesignerHost().Opacity = this.opacity;

		// The parent's preview switches to the fill of the newly selected page type.
		if (this.fillParent is not null)
			this.fillParent.Fill = this.GetCurrentEditor().GetFill();

		// The editable elements of the previous page are cleared before the new editor adds its
		// own.
		this.sampleWhite.Elements.Clear();
		this.sampleBlack.Elements.Clear();
		this.GetCurrentEditor().OnRangeChanged(this.sampleWhite, this.sampleBlack);
		this.Refresh();
		this.ShowLiteLimitation();
	}

	/// <summary>
	/// Handles left button down clicks.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
	private void Sample_MouseDown(Object? sender, MouseEventArgs e) {

		AntiAliasCanvas picBox = sender as AntiAliasCanvas;
		this.selectedStep = HandleLeftButton(picBox, e);

		// If the canvas hit test misses, the current editor gets a second chance to find an
		// element under the mouse.
		if (this.selectedStep is null) {
			ItemRendererBase? step = this.GetCurrentEditor().GetElementAt(picBox.ClientRectangle, new Point(e.X, e.Y));

			if (step is not null) {
				this.selectedStep = step;
				this.Refresh();
			}
		}
	}

	/// <summary>
	/// Move the selected point.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
	private void Sample_MouseMove(Object? sender, MouseEventArgs e) {

		if (this.selectedStep is not null) {
			// Redraws happen only when the editor reports that the drag changed something.
			if (this.GetCurrentEditor().HitTest(this.selectedStep, new Point(e.X, e.Y))) {
				this.Refresh();
			}
		}
		else
			_ = HandleLeftButton((AntiAliasCanvas)sender!, e);
	}

	/// <summary>
	/// Deselect.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="e">An <see cref="EventArgs"/> instance containing the event data.</param>
	private void Sample_MouseLeave(Object? sender, EventArgs e) {
		// Leaving the canvas ends the drag, so a button released outside it cannot leave a point
		// selected.
		this.selectedStep = null;
	}

	/// <summary>
	/// Deselect.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
	private void Sample_MouseUp(Object? sender, MouseEventArgs e) {
		this.selectedStep = null;
	}

	#endregion

	#region Properties

	/// <summary>
	/// Gets the edited <see cref="Fill"/>.
	/// </summary>
	/// <returns>The edited <see cref="Fill"/>.</returns>
	public Fill GetDesignerHost() {
		return this.GetCurrentEditor().GetFill();
	}

	/// <summary>
	/// Gets the color of the solid fill page.
	/// </summary>
	/// <returns>The <see cref="System.Drawing.Color"/>.</returns>
	public Color GetRootPicture() {
		return this.solidFillControl.GetColor();
	}

	/// <summary>
	/// Sets the color of the solid fill page.
	/// </summary>
	/// <param name="color">The <see cref="System.Drawing.Color"/>.</param>
	public void SetSolidColor(Color color) {
		this.solidFillControl.SetColor(color);
	}

	/// <summary>
	/// Gets a value indicating whether the display is being updated.
	/// </summary>
	/// <returns>A <see cref="Boolean"/> value.</returns>
	internal Boolean IsUpdating() {
		return this.updating;
	}

	/// <summary>
	/// Sets a value indicating whether the display is being updated.
	/// </summary>
	/// <param name="value">A <see cref="Boolean"/> value.</param>
	private void SetUpdating(Boolean value) {
		this.updating = value;
	}

	/// <summary>
	/// Gets the bounds of the last drawn sample.
	/// </summary>
	/// <returns>The <see cref="FRectangle"/>.</returns>
	internal FRectangle GetSampleBounds() {
		return this.sampleClientRectangle;
	}

	/// <summary>
	/// Gets the scaling of the last drawn sample.
	/// </summary>
	/// <returns>The <see cref="ScalingTranslation"/>.</returns>
	internal ScalingTranslation GetScaling() {
		return this.sampleTranslation;
	}

	#endregion

	#region Events

	/// <summary>
	/// Event accessor that is fired when the <see cref="Fill"/> changes.
	/// </summary>
	[Category("Sample")]
	[Description("The Fill has changed, and samples should be refreshed.")]
	public event EventHandler FillChanged {
		add => this.fillChangedEvent += value;
		remove => this.fillChangedEvent -= value;
	}

	#endregion
}
