/*
 * Fills a list row from one ImageData and writes name edits back into that same object.
 * SetImageData sets the name box and load label and repaints the thumbnail, whose Paint handler
 * draws the image through ImageDataEditor.DrawImage. The name box's Validating handler stores the
 * trimmed name and calls NotifyHost. Mouse-downs on the thumbnail, the label and the table focus
 * the row. The constructor's InitializeComponent creates the controls that SetImageData writes to.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Image = System.Drawing.Image;
using Rectangle = System.Drawing.Rectangle;

/// <summary>
/// Item row of the ImageDataCollectionEditor: a thumbnail of one ImageData, its name, which can be
/// edited, and how it is loaded.
/// </summary>
internal sealed class ImageDataControl : ListItemControl
{
	private ImageData imageData;
	private Panel thumbnail;
	private TextBox nameBox;
	private Label loadLabel;
	private TableLayoutPanel table;

	public ImageDataControl()
	{
		this.InitializeComponent();
	}

	/// <summary>
	/// Gets the ImageData shown, with the name as last accepted.
	/// </summary>
	public ImageData GetImageData()
	{
		return this.imageData;
	}

	/// <summary>
	/// Shows the given ImageData; edits of the name are written into it.
	/// </summary>
	public void SetImageData(ImageData value)
	{
		this.imageData = value;
		this.nameBox.Text = value == null ? string.Empty : value.Name;
		this.loadLabel.Text = GetLoadText(value);
		this.thumbnail.Invalidate();
	}

	private static string GetLoadText(ImageData value)
	{
		if (value == null)
		{
			return string.Empty;
		}
		switch (value.LoadType)
		{
			case ImageLoadType.File:
				return "External: " + value.Location;
			case ImageLoadType.Dynamic:
				return "Dynamic, loaded by custom code at run-time";
			// Any LoadType other than File and Dynamic reads as Embedded.
			default:
				return "Embedded";
		}
	}

	private void OnThumbnailPaint(object sender, PaintEventArgs e)
	{
		// Dynamic images are not drawn, and neither is an image with no SystemImage, so the panel
		// shows only its white background.
		if (this.imageData == null || this.imageData.LoadType == ImageLoadType.Dynamic)
		{
			return;
		}
		Image image = this.imageData.SystemImage;
		if (image == null)
		{
			return;
		}
		// One pixel narrower and shorter so the outline stays inside the panel.
		Rectangle bounds = new Rectangle(0, 0, this.thumbnail.Width - 1, this.thumbnail.Height - 1);
		ImageDataEditor.DrawImage(e.Graphics, image, bounds, true);
	}

	private void OnNameValidating(object sender, CancelEventArgs e)
	{
		if (this.imageData == null)
		{
			return;
		}
		string name = this.nameBox.Text.Trim();
		// A blank name is not accepted; the box shows the last name again.
		if (name.Length == 0)
		{
			this.nameBox.Text = this.imageData.Name;
			return;
		}
		// The box also gets the trimmed text, so " Logo " is stored and shown as "Logo" before the
		// host is notified.
		this.imageData.Name = name;
		this.nameBox.Text = name;
		this.NotifyHost();
	}

	private void OnChildMouseDown(object sender, MouseEventArgs e)
	{
		// Clicks anywhere on the row select it.
		this.Focus();
	}

	private void InitializeComponent()
	{
		this.thumbnail = new Panel();
		this.nameBox = new TextBox();
		this.loadLabel = new Label();
		this.table = new TableLayoutPanel();
		this.table.SuspendLayout();
		this.SuspendLayout();
		//
		// thumbnail
		//
		this.thumbnail.BackColor = Color.White;
		this.thumbnail.Dock = DockStyle.Fill;
		this.thumbnail.Margin = new Padding(0);
		this.thumbnail.Name = "_thumbnail";
		this.thumbnail.Size = new Size(40, 40);
		this.thumbnail.TabIndex = 0;
		this.table.SetRowSpan(this.thumbnail, 2);
		this.HoverTips.SetToolTip(this.thumbnail, "A thumbnail of the image");
		this.thumbnail.Paint += new PaintEventHandler(this.OnThumbnailPaint);
		this.thumbnail.MouseDown += new MouseEventHandler(this.OnChildMouseDown);
		//
		// nameBox
		//
		this.nameBox.Dock = DockStyle.Fill;
		this.nameBox.Margin = new Padding(3, 1, 1, 1);
		this.nameBox.Name = "_nameBox";
		this.nameBox.TabIndex = 1;
		this.HoverTips.SetToolTip(this.nameBox, "Enter the Name of the ImageData");
		this.nameBox.Validating += new CancelEventHandler(this.OnNameValidating);
		//
		// loadLabel
		//
		this.loadLabel.AutoEllipsis = true;
		this.loadLabel.Dock = DockStyle.Fill;
		this.loadLabel.Margin = new Padding(3, 1, 1, 1);
		this.loadLabel.Name = "_loadLabel";
		this.loadLabel.TabIndex = 2;
		this.loadLabel.TextAlign = ContentAlignment.MiddleLeft;
		this.loadLabel.MouseDown += new MouseEventHandler(this.OnChildMouseDown);
		//
		// table
		//
		this.table.ColumnCount = 2;
		this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40F));
		this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
		this.table.RowCount = 2;
		this.table.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
		this.table.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
		this.table.Controls.Add(this.thumbnail, 0, 0);
		this.table.Controls.Add(this.nameBox, 1, 0);
		this.table.Controls.Add(this.loadLabel, 1, 1);
		this.table.Dock = DockStyle.Fill;
		this.table.Margin = new Padding(0);
		this.table.Name = "_table";
		this.table.TabIndex = 0;
		this.table.MouseDown += new MouseEventHandler(this.OnChildMouseDown);
		//
		// ImageDataControl
		//
		this.Controls.Add(this.table);
		this.Name = "ImageDataControl";
		this.Size = new Size(400, 44);
		this.table.ResumeLayout(false);
		this.table.PerformLayout();
		this.ResumeLayout(false);
	}
}
