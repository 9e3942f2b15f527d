/*
 * Edits one ImageFill style inside a designer form. Reset2 copies the fill's image name, opacity,
 * bounds type, bounds, location flag and wrap mode into the child controls while _updating is set.
 * After that, each control's change or Validating handler writes its single value back into _fill
 * and then calls the parent editor's ShowLiteLimitation. The list of images comes from the root
 * picture of the parent editor. Choosing the add-image entry opens a bitmap editor and registers
 * the chosen image through the picture's RootDesigner. SetFill swaps in the fill to edit, and
 * Reset2 then loads the controls from it.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;

using System.Drawing.Drawing2D;
using System.ComponentModel.Design;

using ImageData = Belvefen.Drawing.ImageData;
using ImageDataCollection = Belvefen.Drawing.ImageDataCollection;
using FRectangle = Belvefen.Drawing.FRectangle;
using Vector = Belvefen.Drawing.Vector;
using FSize = Belvefen.Drawing.FSize;
using ImageFill = Belvefen.Drawing.Styles.ImageFill;
using ImageBoundsType = Belvefen.Drawing.Styles.ImageBoundsType;
using Strings = Belvefen.Drawing.Design.Strings;
using RootDesigner = Belvefen.Drawing.Design.RootDesigner;
using ImageDataEditor = Belvefen.Drawing.Design.ImageDataEditor;


internal sealed class ImageFillControl : StyleEditorControl
{
    /// <summary>
    /// The fill edited in place; it starts as a fresh ImageFill and is replaced only when SetFill
    /// receives an ImageFill.
    /// </summary>
    private ImageFill _fill;
    /// <summary>
    /// The image name last read from the fill by Reset2.
    /// </summary>
    private string _externalImage;
    /// <summary>
    /// While true, every change handler returns at once, so values set from code are not written
    /// back into _fill.
    /// </summary>
    private bool _updating = true;


    private Label _imageLabel;
    private Label _wrapModeLabel;
    private EnumComboBox _wrapModeBox;
    private IContainer _components = null;
    private Label _opacityLabel;
    private OpacityControl _opacityControl;
    private CheckBox _matchElementLocationBox;
    private EnumComboBox _boundsTypeBox;
    private Label _boundsTypeLabel;
    private System.Windows.Forms.TextBox _widthBox;
    private System.Windows.Forms.TextBox _xBox;
    private Label _boundsLabel;
    private Label _xLabel;
    private Label _widthLabel;
    private System.Windows.Forms.TextBox _yBox;
    private System.Windows.Forms.TextBox _heightBox;
    private Label _yLabel;
    private Label _heightLabel;
    private SampleComboBox _imageNameBox;
    private TableLayoutPanel _table;

    public ImageFillControl()
    {
        // Set before InitializeComponent and the EnumType assignments, so any change events they
        // raise are ignored.
        _updating = true;
        InitializeComponent();

        _fill = new ImageFill();
        _externalImage = "";

        // The bounds type box offers no empty entry, which lets its change handler cast EnumValue
        // straight to ImageBoundsType; the wrap mode box keeps its default and maps a null value
        // to ResetWrapMode.
        _boundsTypeBox.IncludeEmptyValue = false;
        _boundsTypeBox.EnumType = typeof(ImageBoundsType);

        _wrapModeBox.EnumType = typeof(System.Drawing.Drawing2D.WrapMode);

        _updating = false;
    }

    internal protected override Belvefen.Drawing.Styles.Fill GetFill()
    {
        return _fill;
    }

    internal protected override void SetFill(Belvefen.Drawing.Styles.Fill fill)
    {
        ImageFill imgFill = fill as ImageFill;

        // Any other kind of Fill is ignored and the previous fill stays in place.
        if (imgFill != null)
        {
            _fill = imgFill;
        }
    }

    public override void Reset2()
    {
        try
        {
            // The try/finally block clears _updating even if loading a value throws.
            _updating = true;

            _externalImage = _fill.ImageData;

            if (string.IsNullOrEmpty(_externalImage))
            {
                // Index 0 is the default entry that PopulateImageNames adds first, so a null or
                // empty name shows as the default.
                _imageNameBox.SelectedIndex = 0;
            }
            else
            {
                ImageData data = null;

                foreach (ImageData test in GetAvailableImages())
                {
                    if (test.Name == _externalImage)
                    {
                        data = test;

                        break;
                    }
                }

                // A name that matches no available image is shown as free text with nothing
                // selected, so the name stays visible and editable.
                if (data == null)
                {
                    _imageNameBox.SelectedIndex = -1;
                    _imageNameBox.Text = _externalImage;
                }
                else
                {
                    _imageNameBox.SelectedItem = data;
                }
            }

            _opacityControl.SetOpacity(_fill.Opacity);
            _boundsTypeBox.EnumValue = _fill.BoundsType;

            {
                FRectangle bounds = _fill.Bounds;
                // Numbers are formatted with the current culture.
                _xBox.Text = bounds.X.ToString(System.Globalization.CultureInfo.CurrentCulture); ;
                _yBox.Text = bounds.Y.ToString(System.Globalization.CultureInfo.CurrentCulture); ;
                _widthBox.Text = bounds.Width.ToString(System.Globalization.CultureInfo.CurrentCulture); ;
                _heightBox.Text = bounds.Height.ToString(System.Globalization.CultureInfo.CurrentCulture); ;
            }

            _matchElementLocationBox.Checked = _fill.MatchElementLocation;
            // A wrap mode that was never set shows as the null (empty) entry rather than the
            // enum's default.
            _wrapModeBox.EnumValue = _fill.WrapModeIsSet ? _fill.WrapMode : (object)null;
            base.Reset2();
        }
        finally
        {
            _updating = false;
        }
    }

    public override void SetToolTip(ToolTip toolTips)
    {
        string newline = Environment.NewLine;
        toolTips.SetToolTip(_imageNameBox, "Select or add an ImageData");
        toolTips.SetToolTip(_boundsTypeBox, "Determines the coordinate system for the Bounds: " + newline +
            "RelativeToImage specifies multiples of the image width and height;" + newline +
            "RelativeToElement specifies multiples of the Element width and height; " + newline +
            "Absolute specifies page coordinates.");
        toolTips.SetToolTip(_xBox,
            "Enter the x coordinate of the upper left coordinate of the image." + newline +
            "This number is either relative (a multiple of the image width " + newline +
            "or Element width) or absolute, depending on the BoundsType.");
        toolTips.SetToolTip(_yBox,
            "Enter the y coordinate of the upper left coordinate of the image." + newline +
            "This number is either relative (a multiple of the image width" + newline +
            "or Element width) or absolute, depending on the BoundsType.");
        toolTips.SetToolTip(_widthBox,
            "Enter the display width of the image. This number is either relative" + newline +
            "(a multiple of the original image width or Element width) or absolute," + newline + 
            "depending on the BoundsType.");
        toolTips.SetToolTip(_heightBox,
            "Enter the display height of the image. This number is either relative" + newline +
            "(a multiple of the original image height or Element height) or absolute," + newline +
            "depending on the BoundsType.");
        toolTips.SetToolTip(_matchElementLocationBox,
            "If checked, the upper-left corner of the image will track the upper-left corner of the Element" +
            " displaying this Fill.");
        toolTips.SetToolTip(_wrapModeBox, "Select a WrapMode, which specifies how the image is tiled");
    }

    private IDesignerHost GetDesigner()
    {
        // A parent of another type makes this cast throw; a null parent yields a null host.
        DesignerFormBase editor = (DesignerFormBase)GetParentEditor();

        return editor?.GetDesignerHost();
    }

    private Belvefen.Drawing.Picture GetImageElement()
    {
        DesignerFormBase editor = (DesignerFormBase)GetParentEditor();

        return editor?.GetRootPicture();
    }

    private ImageDataCollection GetImageDataObjects()
    {
        Belvefen.Drawing.Picture el = GetImageElement();

        return el?.ImageDataObjects;
    }

    private ImageData[] GetAvailableImages()
    {
        Belvefen.Drawing.Picture el = GetImageElement();

        if (el == null)
        {
            // An empty array lets callers loop without a null check when no root picture exists.
            return new ImageData[0];
        }

        return el.ImageDataObjects.GetAvailableImageDataObjects();
    }

    internal void PopulateImageNames()
    {
        // Item order is the default string, then each available ImageData, then the add-image
        // string; Reset2 and OnNameChanged depend on this layout.
        _imageNameBox.Items.Clear();

        _imageNameBox.Items.Add(Strings.DefaultString);

        foreach (ImageData data in GetAvailableImages())
        {
            _imageNameBox.Items.Add(data);
        }

        _imageNameBox.Items.Add(Strings.AddImage);
    }

    private void OnNameChanged(object sender, System.EventArgs e)
    {
        if (_updating)
        {
            return;
        }

        ImageData[] names = GetAvailableImages();
        // The only string items are the default and add-image sentinels; all other items are
        // ImageData objects, handled in the else branch.
        string name = _imageNameBox.SelectedItem as string;

        // change from default?
        if (name != null)
        {
            if (name == Strings.DefaultString)
            {
                // The default entry maps to an empty image name.
                name = "";
            }
            else if (name == Strings.AddImage)
            {
                // Without an image collection there is no picture to add to, so the fill is left
                // unchanged.
                if (GetImageDataObjects() == null)
                {
                    return;
                }

                name = AddLocalImage();

                // An empty name means the editor was cancelled or the image could not be
                // registered; the fill keeps its old image.
                if (string.IsNullOrEmpty(name))
                {
                    GetParentEditor().ShowLiteLimitation();

                    return;
                }
            }

            _fill.SetImageDataName(name, names);
            GetParentEditor().ShowLiteLimitation();
        }
        else
        {
            // try to set by imagedata
            ImageData data = _imageNameBox.SelectedItem as ImageData;

            if (data != null)
            {
                _fill.SetImageDataName(data.Name, names);
                GetParentEditor().ShowLiteLimitation();
            }
        }
    }

    // return the name of the new imagedata object
    private string AddLocalImage()
    {
        Image image;

        NamedBitmapEditor editor = new NamedBitmapEditor();

        // edit the image
        image = null;

        try
        {
            image = (Image)editor.EditValue(((DesignerFormBase)GetParentEditor()).GetServiceProvider(), null);
        }
        catch (ArgumentException)
        {
            // do nothing
        }

        if (image == null)
        {
            return "";
        }

        string name = editor.GetFileName();

        // add it to the imagedata containers
        IDesignerHost host = GetDesigner();

        if (host == null)
        {
            return "";
        }

        // get the picture and add it
        Belvefen.Drawing.Picture image_el = GetImageElement();

        if (image_el != null)
        {
            object designer = host.GetDesigner(image_el);

            if (designer is RootDesigner)
            {
                RootDesigner eldesigner = ((RootDesigner)designer);

                ImageData data = eldesigner.AddImageData(name, image);

                PopulateImageNames();

                return data.Name;
            }
        }

        return "";
    }

    private void _imageNameBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (_updating)
        {
            return;
        }

        // Commits a name typed by hand when focus leaves the box; unlike the other handlers, this
        // one tolerates a null parent editor.
        _fill.SetImageDataName(_imageNameBox.Text, GetAvailableImages());
        GetParentEditor()?.ShowLiteLimitation();
    }

    private void _wrapModeBox_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        if (_updating)
        {
            return;
        }

        object value = ((EnumComboBox)sender).EnumValue;

        // The empty entry clears the wrap mode, so WrapModeIsSet reads false in the next Reset2.
        if (value == null)
        {
            _fill.ResetWrapMode();
        }
        else
        {
            _fill.WrapMode = (System.Drawing.Drawing2D.WrapMode)value;
        }

        GetParentEditor().ShowLiteLimitation();
    }

    private void OnOpacityChanged(object sender, System.EventArgs e)
    {
        if (_updating)
        {
            return;
        }

        _fill.Opacity = _opacityControl.GetOpacity();
        GetParentEditor().ShowLiteLimitation();
    }

    private void _boundsTypeBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_updating)
        {
            return;
        }

        ImageBoundsType value = (ImageBoundsType)_boundsTypeBox.EnumValue;
        Vector oldLocation = _fill.Bounds.Location;
        FSize oldSize = _fill.Bounds.Size;

        // Moving into Absolute multiplies location and size by 100, and moving out divides by 100;
        // for example, relative bounds (0.5, 0.5, 1 x 1) become absolute (50, 50, 100 x 100).
        // Switching between the two relative types leaves the numbers unchanged.
        if (value == ImageBoundsType.Absolute && _fill.BoundsType != ImageBoundsType.Absolute)
        {
            _fill.Bounds = new FRectangle(oldLocation * 100f, oldSize * 100d);
        }
        else if (value != ImageBoundsType.Absolute && _fill.BoundsType == ImageBoundsType.Absolute)
        {
            _fill.Bounds = new FRectangle(oldLocation / 100f, oldSize / 100d);
        }
        // The new type is assigned only after the conversion, because both branches compare
        // against the old BoundsType.
        _fill.BoundsType = value;
        GetParentEditor().ShowLiteLimitation();
    }

    private void _xBox_Validating(object sender, CancelEventArgs e)
    {
        if (_updating)
        {
            return;
        }

        FRectangle bounds = _fill.Bounds;

        // Only X is replaced and the other three values are copied from the current bounds; the
        // current X is passed as the fallback argument.
        _fill.Bounds = new FRectangle(ParseFloatOrDefault(sender, bounds.X, false), bounds.Y, bounds.Width, bounds.Height);
        GetParentEditor().ShowLiteLimitation();
    }

    private void _yBox_Validating(object sender, CancelEventArgs e)
    {
        if (_updating)
        {
            return;
        }

        FRectangle bounds = _fill.Bounds;

        _fill.Bounds = new FRectangle(bounds.X, ParseFloatOrDefault(sender, bounds.Y, false), bounds.Width, bounds.Height);
        GetParentEditor().ShowLiteLimitation();
    }

    private void _widthBox_Validating(object sender, CancelEventArgs e)
    {
        if (_updating)
        {
            return;
        }

        FRectangle bounds = _fill.Bounds;

        // Width and height pass true as the last argument to ParseFloatOrDefault, while X and Y
        // pass false.
        _fill.Bounds = new FRectangle(bounds.X, bounds.Y, ParseFloatOrDefault(sender, bounds.Width, true), bounds.Height);
        GetParentEditor().ShowLiteLimitation();
    }

    private void _heightBox_Validating(object sender, CancelEventArgs e)
    {
        if (_updating)
        {
            return;
        }

        FRectangle bounds = _fill.Bounds;

        _fill.Bounds = new FRectangle(bounds.X, bounds.Y, bounds.Width, ParseFloatOrDefault(sender, bounds.Height, true));
        GetParentEditor().ShowLiteLimitation();
    }


    private void OnMatchLocationChanged(object sender, System.EventArgs e)
    {
        if (_updating)
        {
            return;
        }

        _fill.MatchElementLocation = _matchElementLocationBox.Checked;
        GetParentEditor().ShowLiteLimitation();
    }

    private void _imageNameBox_DrawItem(object sender, ItemDrawArgs e)
    {
        ImageData data = e.GetValue() as ImageData;

        // Sentinel strings and images without a SystemImage get no preview.
        if (data == null || data.SystemImage == null)
        {
            return;
        }

        Rectangle bounds = e.Bounds;
        // Shrinking by one pixel on the right and bottom keeps the preview inside the item
        // rectangle.
        bounds.Width = bounds.Width - 1;
        bounds.Height = bounds.Height - 1;

        ImageDataEditor.DrawImage(e.Graphics, data.SystemImage, bounds, true);
    }


    #region Component Designer generated code

    protected override void Dispose(bool disposing)
    {
        // The components container is disposed only on an explicit Dispose, not during
        // finalization.
        if (disposing && _components != null)
        {
            _components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds a 5-column, 7-row table whose rows, from the top, hold the image name, opacity,
    /// bounds type, X and Y, Width and Height, the match-location box and wrap mode, and wires each
    /// control to its handler; layout stays suspended until every control is added.
    /// </summary>
    private void InitializeComponent()
    {
        _imageLabel = new Label();
        _wrapModeLabel = new Label();
        _wrapModeBox = new EnumComboBox();
        _opacityControl = new OpacityControl();
        _opacityLabel = new Label();
        _matchElementLocationBox = new CheckBox();
        _boundsTypeBox = new EnumComboBox();
        _boundsTypeLabel = new Label();
        _widthBox = new System.Windows.Forms.TextBox();
        _xBox = new System.Windows.Forms.TextBox();
        _boundsLabel = new Label();
        _xLabel = new Label();
        _widthLabel = new Label();
        _yBox = new System.Windows.Forms.TextBox();
        _heightBox = new System.Windows.Forms.TextBox();
        _yLabel = new Label();
        _heightLabel = new Label();
        _imageNameBox = new SampleComboBox();
        _table = new TableLayoutPanel();
        _table.SuspendLayout();
        SuspendLayout();
        //
        // _imageLabel
        //
        _imageLabel.Anchor = AnchorStyles.Left;
        _imageLabel.AutoSize = true;
        _imageLabel.Location = new Point(1, 5);
        _imageLabel.Margin = new Padding(1, 1, 0, 1);
        _imageLabel.Name = "_imageLabel";
        _imageLabel.Size = new Size(62, 13);
        _imageLabel.TabIndex = 0;
        _imageLabel.Text = "ImageData:";
        _imageLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // _wrapModeLabel
        //
        _wrapModeLabel.Anchor = AnchorStyles.Left;
        _wrapModeLabel.AutoSize = true;
        _wrapModeLabel.Location = new Point(1, 138);
        _wrapModeLabel.Margin = new Padding(1, 1, 0, 1);
        _wrapModeLabel.Name = "_wrapModeLabel";
        _wrapModeLabel.Size = new Size(63, 13);
        _wrapModeLabel.TabIndex = 17;
        _wrapModeLabel.Text = "WrapMode:";
        _wrapModeLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // _wrapModeBox
        //
        _wrapModeBox.Anchor = AnchorStyles.Left;
        _table.SetColumnSpan(_wrapModeBox, 4);
        _wrapModeBox.DrawMode = DrawMode.OwnerDrawFixed;
        _wrapModeBox.DropDownStyle = ComboBoxStyle.DropDownList;
        _wrapModeBox.Location = new Point(72, 134);
        _wrapModeBox.Margin = new Padding(1);
        _wrapModeBox.Name = "_wrapModeBox";
        _wrapModeBox.Size = new Size(160, 21);
        _wrapModeBox.TabIndex = 18;
        _wrapModeBox.SelectedIndexChanged += new EventHandler(_wrapModeBox_SelectedIndexChanged);
        //
        // _opacityControl
        //
        _opacityControl.Anchor = AnchorStyles.Left;
        _opacityControl.AutoSize = true;
        _opacityControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        _table.SetColumnSpan(_opacityControl, 4);
        _opacityControl.Location = new Point(71, 23);
        _opacityControl.Margin = new Padding(0);
        _opacityControl.Name = "_opacityControl";
        _opacityControl.SetOpacity(1.0f);
        _opacityControl.Size = new Size(210, 24);
        _opacityControl.TabIndex = 4;
        _opacityControl.OpacityChanged+=new EventHandler(OnOpacityChanged);
        //
        // _opacityLabel
        //
        _opacityLabel.Anchor = AnchorStyles.Left;
        _opacityLabel.AutoSize = true;
        _opacityLabel.Location = new Point(1, 28);
        _opacityLabel.Margin = new Padding(1, 1, 0, 1);
        _opacityLabel.Name = "_opacityLabel";
        _opacityLabel.Size = new Size(46, 13);
        _opacityLabel.TabIndex = 3;
        _opacityLabel.Text = "Opacity:";
        _opacityLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // _matchElementLocationBox
        //
        _matchElementLocationBox.Anchor = AnchorStyles.Left;
        _matchElementLocationBox.AutoSize = true;
        _table.SetColumnSpan(_matchElementLocationBox, 4);
        _matchElementLocationBox.Location = new Point(72, 115);
        _matchElementLocationBox.Margin = new Padding(1, 1, 0, 1);
        _matchElementLocationBox.Name = "_matchElementLocationBox";
        _matchElementLocationBox.Size = new Size(141, 17);
        _matchElementLocationBox.TabIndex = 16;
        _matchElementLocationBox.Text = "Match Element Location";
        _matchElementLocationBox.CheckedChanged += new EventHandler(OnMatchLocationChanged);
        //
        // _boundsTypeBox
        //
        _boundsTypeBox.Anchor = AnchorStyles.Left;
        _table.SetColumnSpan(_boundsTypeBox, 4);
        _boundsTypeBox.DrawMode = DrawMode.OwnerDrawFixed;
        _boundsTypeBox.DropDownStyle = ComboBoxStyle.DropDownList;
        _boundsTypeBox.Location = new Point(72, 48);
        _boundsTypeBox.Margin = new Padding(1);
        _boundsTypeBox.Name = "_boundsTypeBox";
        _boundsTypeBox.Size = new Size(160, 21);
        _boundsTypeBox.TabIndex = 6;
        _boundsTypeBox.SelectedIndexChanged += new EventHandler(_boundsTypeBox_SelectedIndexChanged);
        //
        // _boundsTypeLabel
        //
        _boundsTypeLabel.Anchor = AnchorStyles.Left;
        _boundsTypeLabel.AutoSize = true;
        _boundsTypeLabel.Location = new Point(1, 52);
        _boundsTypeLabel.Margin = new Padding(1, 1, 0, 1);
        _boundsTypeLabel.Name = "_boundsTypeLabel";
        _boundsTypeLabel.Size = new Size(70, 13);
        _boundsTypeLabel.TabIndex = 5;
        _boundsTypeLabel.Text = "BoundsType:";
        _boundsTypeLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // _widthBox
        //
        _widthBox.Anchor = AnchorStyles.Left;
        _widthBox.Location = new Point(111, 93);
        _widthBox.Margin = new Padding(1);
        _widthBox.Name = "_widthBox";
        _widthBox.Size = new Size(80, 20);
        _widthBox.TabIndex = 13;
        _widthBox.Validating += new CancelEventHandler(_widthBox_Validating);
        //
        // _xBox
        //
        _xBox.Anchor = AnchorStyles.Left;
        _xBox.Location = new Point(111, 71);
        _xBox.Margin = new Padding(1);
        _xBox.Name = "_xBox";
        _xBox.Size = new Size(80, 20);
        _xBox.TabIndex = 9;
        _xBox.Validating += new CancelEventHandler(_xBox_Validating);
        //
        // _boundsLabel
        //
        _boundsLabel.Anchor = AnchorStyles.Left;
        _boundsLabel.AutoSize = true;
        _boundsLabel.Location = new Point(1, 74);
        _boundsLabel.Margin = new Padding(1, 1, 0, 1);
        _boundsLabel.Name = "_boundsLabel";
        _boundsLabel.Size = new Size(46, 13);
        _boundsLabel.TabIndex = 7;
        _boundsLabel.Text = "Bounds:";
        _boundsLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // _xLabel
        //
        _xLabel.Anchor = AnchorStyles.Left;
        _xLabel.AutoSize = true;
        _xLabel.Location = new Point(72, 74);
        _xLabel.Margin = new Padding(1, 1, 0, 1);
        _xLabel.Name = "_xLabel";
        _xLabel.Size = new Size(17, 13);
        _xLabel.TabIndex = 8;
        _xLabel.Text = "X:";
        _xLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // _widthLabel
        //
        _widthLabel.Anchor = AnchorStyles.Left;
        _widthLabel.AutoSize = true;
        _widthLabel.Location = new Point(72, 96);
        _widthLabel.Margin = new Padding(1, 1, 0, 1);
        _widthLabel.Name = "_widthLabel";
        _widthLabel.Size = new Size(38, 13);
        _widthLabel.TabIndex = 12;
        _widthLabel.Text = "Width:";
        _widthLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // _yBox
        //
        _yBox.Anchor = AnchorStyles.Left;
        _yBox.Location = new Point(235, 71);
        _yBox.Margin = new Padding(1);
        _yBox.Name = "_yBox";
        _yBox.Size = new Size(80, 20);
        _yBox.TabIndex = 11;
        _yBox.Validating += new CancelEventHandler(_yBox_Validating);
        //
        // _heightBox
        //
        _heightBox.Anchor = AnchorStyles.Left;
        _heightBox.Location = new Point(235, 93);
        _heightBox.Margin = new Padding(1);
        _heightBox.Name = "_heightBox";
        _heightBox.Size = new Size(80, 20);
        _heightBox.TabIndex = 15;
        _heightBox.Validating += new CancelEventHandler(_heightBox_Validating);
        //
        // _yLabel
        //
        _yLabel.Anchor = AnchorStyles.Left;
        _yLabel.AutoSize = true;
        _yLabel.Location = new Point(193, 74);
        _yLabel.Margin = new Padding(1, 1, 0, 1);
        _yLabel.Name = "_yLabel";
        _yLabel.Size = new Size(17, 13);
        _yLabel.TabIndex = 10;
        _yLabel.Text = "Y:";
        _yLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // _heightLabel
        //
        _heightLabel.Anchor = AnchorStyles.Left;
        _heightLabel.AutoSize = true;
        _heightLabel.Location = new Point(193, 96);
        _heightLabel.Margin = new Padding(1, 1, 0, 1);
        _heightLabel.Name = "_heightLabel";
        _heightLabel.Size = new Size(41, 13);
        _heightLabel.TabIndex = 14;
        _heightLabel.Text = "Height:";
        _heightLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // _imageNameBox
        //
        _imageNameBox.Anchor = AnchorStyles.Left;
        _table.SetColumnSpan(_imageNameBox, 4);
        _imageNameBox.DrawMode = DrawMode.OwnerDrawFixed;
        _imageNameBox.Location = new Point(72, 1);
        _imageNameBox.Margin = new Padding(1);
        _imageNameBox.Name = "_imageNameBox";
        _imageNameBox.DrawBorder = false;
        _imageNameBox.HighlightBackground = true;
        _imageNameBox.Size = new Size(336, 21);
        _imageNameBox.TabIndex = 0;
        _imageNameBox.SampleDraw+=new CapSelectionHandler(_imageNameBox_DrawItem);
        _imageNameBox.SelectedIndexChanged += new EventHandler(OnNameChanged);
        _imageNameBox.Validating += new CancelEventHandler(_imageNameBox_Validating);
        //
        // _table
        //
        _table.AutoSize = true;
        _table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        _table.ColumnCount = 5;
        _table.ColumnStyles.Add(new ColumnStyle());
        _table.ColumnStyles.Add(new ColumnStyle());
        _table.ColumnStyles.Add(new ColumnStyle());
        _table.ColumnStyles.Add(new ColumnStyle());
        _table.ColumnStyles.Add(new ColumnStyle());
        _table.Controls.Add(_imageLabel, 0, 0);
        _table.Controls.Add(_wrapModeBox, 1, 6);
        _table.Controls.Add(_heightBox, 4, 4);
        _table.Controls.Add(_wrapModeLabel, 0, 6);
        _table.Controls.Add(_widthBox, 2, 4);
        _table.Controls.Add(_matchElementLocationBox, 1, 5);
        _table.Controls.Add(_heightLabel, 3, 4);
        _table.Controls.Add(_boundsTypeBox, 1, 2);
        _table.Controls.Add(_widthLabel, 1, 4);
        _table.Controls.Add(_xBox, 2, 3);
        _table.Controls.Add(_yBox, 4, 3);
        _table.Controls.Add(_imageNameBox, 1, 0);
        _table.Controls.Add(_xLabel, 1, 3);
        _table.Controls.Add(_yLabel, 3, 3);
        _table.Controls.Add(_boundsLabel, 0, 3);
        _table.Controls.Add(_boundsTypeLabel, 0, 2);
        _table.Controls.Add(_opacityLabel, 0, 1);
        _table.Controls.Add(_opacityControl, 1, 1);
        _table.Location = new Point(0, 0);
        _table.Margin = new Padding(0);
        _table.Name = "_table";
        _table.RowCount = 7;
        _table.RowStyles.Add(new RowStyle());
        _table.RowStyles.Add(new RowStyle());
        _table.RowStyles.Add(new RowStyle());
        _table.RowStyles.Add(new RowStyle());
        _table.RowStyles.Add(new RowStyle());
        _table.RowStyles.Add(new RowStyle());
        _table.RowStyles.Add(new RowStyle());
        _table.Size = new Size(409, 156);
        _table.TabIndex = 19;
        //
        // ImageFillControl
        //
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Controls.Add(_table);
        Margin = new Padding(0);
        Name = "ImageFillControl";
        Size = new Size(409, 156);
        _table.ResumeLayout(false);
        _table.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
