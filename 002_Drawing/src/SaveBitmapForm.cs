/*
 * Shows a resizable preview of one element and lets the user save it as a PNG file. The
 * constructor takes the background colour from the element's canvas, and the paint handler draws
 * the element scaled into the preview panel. The save button writes the preview panel's Buffer to
 * a file the user picks. The size label shows the panel's current dimensions after each resize.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using Belvefen.Drawing;

internal sealed class SaveBitmapForm : Form
{
    private Button cancelButton;
    private Button saveButton;
    private AntiAliasCanvas samplePanel;
    private Label sizeLabel;

    private readonly Element element;

    /// <summary>
    /// Padding added around the element bounds, so the preview shows a little of the surrounding
    /// area.
    /// </summary>
    private FSize sampleMargin = new FSize(10f, 10f);

    public SaveBitmapForm(Element element)
    {
        Check.ArgumentNotNull(element, "element");
        this.element = element;

        InitializeComponent();

        {
            // The panel takes the active tool's back colour only when the canvas is a
            // DesignerView; otherwise it keeps the white set in InitializeComponent.
            DesignerView canvas = element.GetCanvas() as DesignerView;
            if (canvas != null)
            {
                samplePanel.BackColor = canvas.GetActiveTool().GetBackColor();
            }
        }

        // InitializeComponent disables the panel, so it is enabled again here once setup is done.
        samplePanel.Enabled = true;
    }

    private void InitializeComponent()
    {
        this.cancelButton = new Button();
        this.saveButton = new Button();
        this.samplePanel = new AntiAliasCanvas();
        this.sizeLabel = new Label();
        this.SuspendLayout();
    
        //
        // cancelButton
        //
        this.cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Location = new Point(439, 355);
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.Size = new Size(63, 20);
        this.cancelButton.TabIndex = 9;
        this.cancelButton.Text = "Cancel";
                
        //
        // saveButton
        //
        this.saveButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
        this.saveButton.Location = new Point(371, 355);
        this.saveButton.Name = "saveButton";
        this.saveButton.Size = new Size(62, 20);
        this.saveButton.TabIndex = 8;
        this.saveButton.Text = "Save...";
        this.saveButton.Click += new EventHandler(this.saveButton_Click);
    
        //
        // samplePanel
        //
        this.samplePanel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
        this.samplePanel.AntiAlias = false;
        this.samplePanel.BackColor = Color.White;
        this.samplePanel.Enabled = false;
        this.samplePanel.Location = new Point(0, 0);
        this.samplePanel.Name = "samplePanel";
        this.samplePanel.ContextMenuEnabled = false;
        this.samplePanel.Size = new Size(514, 349);
        this.samplePanel.TabIndex = 7;
        this.samplePanel.Paint += new PaintEventHandler(this.samplePanel_Paint);
        this.samplePanel.Resize += new EventHandler(this.samplePanel_Resize);
    
        //
        // sizeLabel
        //
        this.sizeLabel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
        this.sizeLabel.AutoSize = true;
        this.sizeLabel.Location = new Point(12, 359);
        this.sizeLabel.Name = "sizeLabel";
        this.sizeLabel.Size = new Size(30, 13);
        this.sizeLabel.TabIndex = 0;
        this.sizeLabel.Text = "Size:";

        //
        // SaveBitmapForm
        //
        this.AcceptButton = this.saveButton;
        this.AutoScaleBaseSize = new Size(5, 13);
        this.CancelButton = this.cancelButton;
        this.ClientSize = new Size(514, 382);
        this.Controls.Add(this.samplePanel);
        this.Controls.Add(this.saveButton);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.sizeLabel);
        this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
        MinimumSize = new Size(160, 80);
        this.Name = "SaveBitmapForm";
        this.ShowInTaskbar = false;
        this.Text = "Save as Bitmap";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
        
    private void samplePanel_Paint(object sender, PaintEventArgs e)
    {
        AntiAliasCanvas panel = sender as AntiAliasCanvas;

        FRectangle displayRectangle = element.DeviceBounds;
        displayRectangle.Inflate(sampleMargin);
        {
            DesignerView canvas = element.GetCanvas() as DesignerView;
            if (canvas != null)
            {
                // Clips the padded bounds to the visible viewport.
                displayRectangle = FRectangle.Intersect(canvas.GetViewPort(), displayRectangle);
            }
        }
        // Skips drawing when the region has neither width nor height.
        if (displayRectangle.Width == 0f && displayRectangle.Height == 0f)
        {
            return;
        }

        FSize samplePanelSize = (FSize)panel.Size;
        // Maps the region onto the whole panel, starting at its origin.
        ScalingTranslation transformation = new ScalingTranslation(displayRectangle, new FRectangle(Vector.Empty, samplePanelSize), true);

        Graphics graphics = e.Graphics;
        element.RenderTo(graphics, transformation);
    }
        
    private void saveButton_Click(object sender, EventArgs e)
    {
        SaveFileDialog id = new SaveFileDialog();
        try
        {
            id.Filter = "PNG Files(*.png)|*.png";
            id.Title = "Save bitmap of " + element.Name;
            id.FileName = System.IO.Path.ChangeExtension(element.Name, ".png");
            if (id.ShowDialog() == DialogResult.OK)
            {
                try {
                    samplePanel.Buffer.Save(id.FileName, System.Drawing.Imaging.ImageFormat.Png);
                } catch (Exception ex) {
                    MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                this.Close();
            }
        }
        finally
        {
            // Disposes the dialog even if showing it or saving throws.
            id.Dispose();
        }
    }

    private void samplePanel_Resize(object sender, EventArgs e)
    {
        // At the initial layout this reads "514 x 349".
        this.sizeLabel.Text = string.Format("{0} x {1}", samplePanel.Width, samplePanel.Height);
    }
}
