using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

/// <summary>
/// Edits an opacity from 0 to 1 with a slider and a percentage text box kept in step. The
/// OpacityChanged event is raised for changes made by the user; SetOpacity does not raise it.
/// </summary>
[DefaultEvent("OpacityChanged")]
internal class OpacityControl : UserControl
{
	private TrackBar bar;
	private TextBox box;
	private Label percentLabel;
	private FlowLayoutPanel panel;
	private float opacity;
	private bool updating;

	public OpacityControl()
	{
		this.InitializeComponent();
		this.opacity = 1f;
		this.UpdateDisplay();
	}

	[Category("Action")]
	[Description("The user changed the opacity.")]
	public event EventHandler OpacityChanged;

	/// <summary>
	/// Gets the opacity, from 0 (transparent) to 1 (opaque).
	/// </summary>
	public float GetOpacity()
	{
		return this.opacity;
	}

	/// <summary>
	/// Sets the opacity, clamped to 0..1, and shows it. The change event is not raised.
	/// </summary>
	public void SetOpacity(float value)
	{
		if (float.IsNaN(value))
		{
			return;
		}
		this.opacity = Math.Max(0f, Math.Min(1f, value));
		this.UpdateDisplay();
	}

	/// <summary>
	/// Shows the current opacity in the slider and text box again, dropping any text that was
	/// typed but not accepted.
	/// </summary>
	public void UpdateDisplay()
	{
		this.updating = true;
		try
		{
			// Percentages are whole numbers on the slider; the text keeps one decimal, e.g. 0.255
			// shows as 25.5 with the slider at 26.
			this.bar.Value = (int)Math.Round(this.opacity * 100f);
			this.box.Text = (this.opacity * 100f).ToString("0.#", CultureInfo.CurrentCulture);
		}
		finally
		{
			this.updating = false;
		}
	}

	private void OnChanged()
	{
		if (this.OpacityChanged != null)
		{
			this.OpacityChanged(this, EventArgs.Empty);
		}
	}

	private void OnBarScroll(object sender, EventArgs e)
	{
		if (this.updating)
		{
			return;
		}
		float value = this.bar.Value / 100f;
		if (value == this.opacity)
		{
			return;
		}
		this.opacity = value;
		this.UpdateDisplay();
		this.OnChanged();
	}

	private void OnBoxValidating(object sender, CancelEventArgs e)
	{
		// Text that is not a number from 0 to 100 is replaced by the last accepted value.
		double percent;
		string text = this.box.Text.Trim().TrimEnd('%');
		if (!double.TryParse(text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out percent) ||
			!(percent >= 0.0 && percent <= 100.0))
		{
			this.UpdateDisplay();
			return;
		}
		float value = (float)(percent / 100.0);
		bool changed = value != this.opacity;
		this.opacity = value;
		this.UpdateDisplay();
		if (changed)
		{
			this.OnChanged();
		}
	}

	private void OnBoxKeyDown(object sender, KeyEventArgs e)
	{
		// Enter accepts the typed value at once, without leaving the box.
		if (e.KeyCode == Keys.Enter)
		{
			this.OnBoxValidating(sender, new CancelEventArgs());
			e.Handled = true;
			e.SuppressKeyPress = true;
		}
	}

	private void InitializeComponent()
	{
		this.bar = new TrackBar();
		this.box = new TextBox();
		this.percentLabel = new Label();
		this.panel = new FlowLayoutPanel();
		((ISupportInitialize)this.bar).BeginInit();
		this.panel.SuspendLayout();
		this.SuspendLayout();
		//
		// bar
		//
		this.bar.AutoSize = false;
		this.bar.Anchor = AnchorStyles.Left;
		this.bar.Margin = new Padding(1);
		this.bar.Minimum = 0;
		this.bar.Maximum = 100;
		this.bar.SmallChange = 1;
		this.bar.LargeChange = 10;
		this.bar.TickStyle = TickStyle.None;
		this.bar.Name = "_bar";
		this.bar.Size = new System.Drawing.Size(128, 24);
		this.bar.TabIndex = 0;
		this.bar.Scroll += new EventHandler(this.OnBarScroll);
		//
		// box
		//
		this.box.Anchor = AnchorStyles.Left;
		this.box.Margin = new Padding(1);
		this.box.Name = "_box";
		this.box.Size = new System.Drawing.Size(48, 20);
		this.box.TabIndex = 1;
		this.box.TextAlign = HorizontalAlignment.Right;
		this.box.Validating += new CancelEventHandler(this.OnBoxValidating);
		this.box.KeyDown += new KeyEventHandler(this.OnBoxKeyDown);
		//
		// percentLabel
		//
		this.percentLabel.Anchor = AnchorStyles.Left;
		this.percentLabel.AutoSize = true;
		this.percentLabel.Margin = new Padding(0, 1, 1, 1);
		this.percentLabel.Name = "_percentLabel";
		this.percentLabel.TabIndex = 2;
		this.percentLabel.Text = "%";
		//
		// panel
		//
		this.panel.AutoSize = true;
		this.panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.panel.Controls.Add(this.bar);
		this.panel.Controls.Add(this.box);
		this.panel.Controls.Add(this.percentLabel);
		this.panel.Location = new System.Drawing.Point(0, 0);
		this.panel.Margin = new Padding(0);
		this.panel.Name = "_panel";
		this.panel.TabIndex = 0;
		this.panel.WrapContents = false;
		//
		// OpacityControl
		//
		this.Controls.Add(this.panel);
		this.Margin = new Padding(0);
		this.Name = "OpacityControl";
		this.Size = new System.Drawing.Size(212, 26);
		((ISupportInitialize)this.bar).EndInit();
		this.panel.ResumeLayout(false);
		this.panel.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
