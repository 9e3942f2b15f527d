using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Asks for the name of a new Group to become the active group. The caller decides whether the
/// name can be used; an empty or taken name lets the container name the Group.
/// </summary>
internal sealed class NewGroupForm : Form
{
	private Label nameLabel;
	private TextBox nameBox;
	private Button okButton;
	private Button cancelButton;

	public NewGroupForm()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Gets the name typed, without leading or trailing white space.
	/// </summary>
	public string StringResult
	{
		get { return nameBox.Text.Trim(); }
	}

	private void InitializeComponent()
	{
		this.nameLabel = new Label();
		this.nameBox = new TextBox();
		this.okButton = new Button();
		this.cancelButton = new Button();
		this.SuspendLayout();

		//
		// nameLabel
		//
		this.nameLabel.AutoSize = true;
		this.nameLabel.Location = new Point(9, 12);
		this.nameLabel.Name = "nameLabel";
		this.nameLabel.TabIndex = 0;
		this.nameLabel.Text = "Group &name:";

		//
		// nameBox
		//
		this.nameBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
		this.nameBox.Location = new Point(12, 30);
		this.nameBox.Name = "nameBox";
		this.nameBox.Size = new Size(266, 20);
		this.nameBox.TabIndex = 1;

		//
		// okButton
		//
		this.okButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
		this.okButton.DialogResult = DialogResult.OK;
		this.okButton.Location = new Point(134, 62);
		this.okButton.Name = "okButton";
		this.okButton.Size = new Size(69, 23);
		this.okButton.TabIndex = 2;
		this.okButton.Text = "OK";

		//
		// cancelButton
		//
		this.cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
		this.cancelButton.DialogResult = DialogResult.Cancel;
		this.cancelButton.Location = new Point(209, 62);
		this.cancelButton.Name = "cancelButton";
		this.cancelButton.Size = new Size(69, 23);
		this.cancelButton.TabIndex = 3;
		this.cancelButton.Text = "Cancel";

		//
		// NewGroupForm
		//
		this.AcceptButton = this.okButton;
		this.CancelButton = this.cancelButton;
		this.ClientSize = new Size(290, 97);
		this.Controls.Add(this.nameLabel);
		this.Controls.Add(this.nameBox);
		this.Controls.Add(this.okButton);
		this.Controls.Add(this.cancelButton);
		this.FormBorderStyle = FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "NewGroupForm";
		this.ShowInTaskbar = false;
		this.StartPosition = FormStartPosition.CenterParent;
		this.Text = "New Group";
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
