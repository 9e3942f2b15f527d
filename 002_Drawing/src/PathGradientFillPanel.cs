/*
 * Edits a path-gradient fill: text boxes, combos and a trackbar for path shape, bounds, focus
 * point, focus scaling and quality each write straight into the live pathGradientFill. Reset2
 * copies the fill back into the controls under the shared updating flag, so refreshing them does
 * not loop back into the handlers. A PointHandle placed on the editor's canvases lets the user
 * drag the focus point, and HitTest converts that drag back into fill coordinates. An optional
 * element path from SetFillPathProvider turns the Element choice into a Custom path, both in
 * CreateGradientFill and in the path-type combo samples.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

internal sealed class PathGradientFillPanel : GradientFillControl
{
    /// <summary>
    /// The fill being edited. GetFill hands out this same instance, and the handlers change it in
    /// place.
    /// </summary>
    private PathGradientFill pathGradientFill;
    /// <summary>
    /// Clone of the freshly built default fill, kept only so MeasureContentSize can lay the panel
    /// out with default values.
    /// </summary>
    private readonly PathGradientFill cachPathGradientFill;
    /// <summary>
    /// Path supplied by an IFillPathProvider parent and disposed by this panel when replaced. While
    /// it is null, the Element choice falls back to a rectangle.
    /// </summary>
    private System.Drawing.Drawing2D.GraphicsPath pointingPath;
    /// <summary>
    /// A single handle for the focus point, shared by both canvases passed to OnRangeChanged.
    /// </summary>
    private readonly PointHandle pointingTracker;
    private IContainer components;

    public PathGradientFillPanel()
    {
        // updating stays true while the controls and combos are set up, and is cleared before
        // Reset2, which does nothing while the flag is set.
        updating = true;
        InitializeComponent();

        pathTypeBox.IncludeEmptyValue = false;
        pathTypeBox.EnumType = typeof (PathType);
        // Custom is removed from the choices; the user picks Element instead, and the fill is
        // turned into a Custom path when the element supplies a path.
        pathTypeBox.RemoveItems(new object[] {PathType.Custom});
        // Element is only the initial selection; Reset2 below replaces it with the fill's own
        // PathType.
        pathTypeBox.EnumValue = PathType.Element;

        qualityBox.EnumType = typeof (PathGradientQuality);

        pointingTracker = new PointHandle();
        updating = false;
        pathGradientFill = new PathGradientFill();
        pathGradientFill.GradientType = GradientType.Path;
        // Taken right after construction, so it holds the default path-gradient settings.
        cachPathGradientFill = (PathGradientFill) pathGradientFill.Clone();
        // The angle, defined-by and length controls of the base are hidden on this panel.
        HideControls(new Control[]
        {
            angleLabel, angleBar, angleBox, angleTypeBox, definedByLabel, definedByPanel, lengthLabel, lengthBox
        });

        // Fills the controls from the new fill before any handler is attached.
        Reset2();

        // Handlers are attached only now, so the initial Reset2 cannot reach them. The text boxes
        // use Validating, so a typed value is applied when the box loses focus, not on each
        // keystroke.
        pathTypeBox.SelectedIndexChanged += OnModelGraphicTypeChanged;
        ((SampleComboBox) pathTypeBox).SampleDraw += OnPathTypePropertyChanged;
        coordinateTypeBox.SelectedIndexChanged += OnBoundLocationChanged;
        xBox.Validating += OnXChanged;
        yBox.Validating += OnYChanged;
        widthBox.Validating += OnWChanged;
        heightBox.Validating += OnHChanged;
        focusPointXBox.Validating += OnFXChanged;
        focusPointYBox.Validating += OnFYChanged;
        focusScalingBar.Scroll += OnScalingChanged;
        focusScalingXBox.Validating += OnSXChanged;
        focusScalingYBox.Validating += OnSYChanged;
        qualityBox.SelectedIndexChanged += OnQualityPropertyChanged;
    }

    protected internal override Fill GetFill()
    {
        return pathGradientFill;
    }

    protected internal override void SetFill(Fill value)
    {
        // Anything that is not a PathGradientFill, null included, resets the current fill in place
        // and keeps its instance. A matching fill is adopted by reference. The controls are not
        // refreshed here.
        var fill = value as PathGradientFill;
        if (fill == null)
        {
            pathGradientFill.Reset();
            return;
        }
        pathGradientFill = fill;
    }

    public Size MeasureContentSize()
    {
        // Swaps in the default clone, repopulates and lays out the controls to read the size, then
        // restores the real fill in finally. The editor state therefore comes back even if layout
        // throws, and Size is read before the finally block runs.
        var type = pathGradientFill;
        try
        {
            pathGradientFill = cachPathGradientFill;
            Reset2();
            PerformLayout();
            return Size;
        }
        finally
        {
            pathGradientFill = type;
            Reset2();
        }
    }

    public void SetFillPathProvider(IFillParent fillParent)
    {
        // Any previous path is disposed first, so switching providers does not keep the old one
        // alive.
        if (pointingPath != null)
        {
            pointingPath.Dispose();
            pointingPath = null;
        }

        // A parent that is not an IFillPathProvider leaves pointingPath null, which makes Element
        // render as a rectangle.
        var parent = fillParent as IFillPathProvider;
        if (parent == null)
            return;

        pointingPath = parent.GetGraphicsPath();
    }

    public override void SetToolTip(ToolTip toolTip)
    {
        base.SetToolTip(toolTip);
        // Each editing control gets its own help text, with lines joined by the platform newline.
        var e = Environment.NewLine;
        toolTip.SetToolTip(
            xBox,
            "Enter the x coordinate of the upper left coordinate of the gradient rectangle." + e +
            "This number is either relative (a multiple of the Element Width offset" + e +
            "from the Element left edge) or absolute, depending on the CoordinateType.");
        toolTip.SetToolTip(
            yBox,
            "Enter the y coordinate of the upper left coordinate of the gradient rectangle." + e +
            "This number is either relative (a multiple of the Element Height offset" + e +
            "from the Element top edge) or absolute, depending on the CoordinateType.");
        toolTip.SetToolTip(
            widthBox,
            "Enter the Width of the gradient rectangle. This number is either relative" + e +
            "(a multiple of the Element Width) or absolute, depending on the CoordinateType.");
        toolTip.SetToolTip(
            heightBox,
            "Enter the Height of the gradient rectangle. This number is either relative" + e +
            "(a multiple of the Element Height) or absolute, depending on the CoordinateType.");
        toolTip.SetToolTip(focusPointXBox,
                           "Enter the x coordinate of the focal point, where the EndColor is strongest." + e +
                           "This number is either relative (a multiple of the Element Width offset" + e +
                           "from the Element left edge) or absolute, depending on the CoordinateType.");
        toolTip.SetToolTip(focusPointYBox,
                           "Enter the y coordinate of focal point, where the EndColor is strongest." + e +
                           "This number is either relative (a multiple of the Element Height offset" + e +
                           "from the Element top edge) or absolute, depending on the CoordinateType.");
        toolTip.SetToolTip(focusScalingXBox,
                           "Enter the x scaling factor for the focus shape, a number from 0 to 1." + e +
                           "As this number is increased, the size of the focus shape increases." + e +
                           "The focus shape is a smaller version of the gradient path.");
        toolTip.SetToolTip(focusScalingYBox,
                           "Enter the y scaling factor for the focus shape, a number from 0 to 1." + e +
                           "As this number is increased, the size of the focus shape increases." + e +
                           "The focus shape is a smaller verion of the gradient path.");
        toolTip.SetToolTip(focusScalingBar,
                           "Select the scaling factors for the focus shape, a number from 0 to 1." + e +
                           "As this number is increased, the size of the focus shape increases." + e +
                           "The focus shape is a smaller version of the gradient path.");
        toolTip.SetToolTip(qualityBox,
                           "Select the quality of the gradient. Low is fastest and uses less memory," + e +
                           "but may produce artifacts at edges when greatly zoomed. High is slower, uses more" + e +
                           "memory, but has less artifacts. Highest draws the slowest," + e +
                           "but uses no extra memory for caching, and provides maximum resolution.");
        toolTip.SetToolTip(pathTypeBox, "Select the shape used to produce the fill.");
    }

    public override void Reset2()
    {
        base.Reset2();
        // Returns at once while a refresh is already running, so nested calls do nothing.
        if (updating)
            return;

        // While updating is set, handlers that check it ignore the SelectedIndexChanged and Scroll
        // events raised by the assignments below.
        updating = true;
        try
        {
            pathTypeBox.EnumValue = pathGradientFill.PathType;
            pathTypeBox.Invalidate();
            var bounds = pathGradientFill.Bounds;
            xBox.Text = bounds.X.ToString(System.Globalization.CultureInfo.CurrentCulture);
            yBox.Text = bounds.Y.ToString(System.Globalization.CultureInfo.CurrentCulture);
            widthBox.Text = bounds.Width.ToString(System.Globalization.CultureInfo.CurrentCulture);
            heightBox.Text = bounds.Height.ToString(System.Globalization.CultureInfo.CurrentCulture);
            focusPointXBox.Text = pathGradientFill.FocusPoint.X.ToString(System.Globalization.CultureInfo.CurrentCulture);
            focusPointYBox.Text = pathGradientFill.FocusPoint.Y.ToString(System.Globalization.CultureInfo.CurrentCulture);
            // The trackbar shows only the X scaling, in hundredths and truncated: 0.355 becomes
            // 35.
            focusScalingBar.Value = (int) (pathGradientFill.FocusScaling.X*100);
            focusScalingXBox.Text = pathGradientFill.FocusScaling.X.ToString(System.Globalization.CultureInfo.CurrentCulture);
            focusScalingYBox.Text = pathGradientFill.FocusScaling.Y.ToString(System.Globalization.CultureInfo.CurrentCulture);
            // An unset quality shows as the empty entry, which OnQualityPropertyChanged maps back
            // to ResetQuality.
            qualityBox.EnumValue = pathGradientFill.QualityIsSet ? (object) pathGradientFill.Quality : null;
        }
        finally
        {
            updating = false;
        }
        // Null-conditional, so a refresh with no parent editor still completes; the other handlers
        // call GetParentEditor without this check.
        GetParentEditor()?.ShowLiteLimitation();
    }

    protected override GradientFill CreateGradientFill(FRectangle modelBounds)
    {
        // Works on a clone, so the edited fill keeps its own settings. The result always ends up
        // absolute, with Bounds equal to modelBounds.
        var newFill = (PathGradientFill)pathGradientFill.Clone();

        // A relative focus point is resolved directly inside modelBounds.
        if (pathGradientFill.CoordinateType == FillCoordinateType.Relative)
        {
            newFill.CoordinateType = FillCoordinateType.Absolute;
            newFill.Bounds = modelBounds;
            newFill.FocusPoint = newFill.FocusPoint.RelativeToAbsolutePoint(modelBounds);
        }
        else
        {
            // An absolute focus point is first made relative to the fill's own bounds and then
            // resolved in modelBounds, which keeps its proportional place. This must run before
            // Bounds is overwritten on the next line.
            newFill.FocusPoint = newFill.FocusPoint.AbsoluteToRelativePoint(newFill.Bounds).
                RelativeToAbsolutePoint(modelBounds);
            newFill.Bounds = modelBounds;
        }

        if (newFill.PathType == PathType.Element)
        {
            // An Element fill without a supplied path falls back to a rectangle; with one, it
            // becomes a Custom fill holding a copy of that path.
            if (pointingPath == null)
                newFill.PathType = PathType.Rectangle;
            else
            {
                newFill.PathType = PathType.Custom;
                newFill.PathPoints.CopyFrom(pointingPath);
                newFill.Bounds = modelBounds;
            }
        }
        return newFill;
    }

    private void OnModelGraphicTypeChanged(object sender, EventArgs e)
    {
        // Ignored while Reset2 sets the combo; otherwise SaveToAppearance reads the new path type
        // from it.
        if (updating)
            return;
        SaveToAppearance();
    }

    private void OnPathTypePropertyChanged(object sender, ItemDrawArgs e)
    {
        // Draws one combo entry by painting a throwaway fill of that entry's path type into the
        // item rectangle, with the rest of the current fill settings.
        var newValue = (PathType) e.GetValue();
        var newFill = (PathGradientFill) pathGradientFill.Clone();
        // The preview works in relative coordinates, except for the element path, which is placed
        // in absolute item coordinates below.
        newFill.CoordinateType = FillCoordinateType.Relative;
        switch (newValue)
        {
            case PathType.Element:
                if (pointingPath == null)
                    newFill.PathType = PathType.Rectangle;
                else
                {
                    newFill.PathType = PathType.Custom;
                    newFill.CoordinateType = FillCoordinateType.Absolute;
                    newFill.PathPoints.CopyFrom(pointingPath);
                    // The copied element path is mapped by a ScalingTranslation built from the
                    // fill's bounds and the item rectangle, then drawn with the focus at the
                    // bounds' centre and tiled wrapping.
                    var scalor = new ScalingTranslation(newFill.Bounds, (FRectangle) e.Bounds, true);
                    newFill.PathPoints.Transform((FMatrix) scalor);
                    newFill.FocusPoint = newFill.Bounds.Center;
                    newFill.WrapMode = System.Drawing.Drawing2D.WrapMode.Tile;
                }
                break;
            // Custom is not offered in the combo, but if it is drawn it previews as a rectangle.
            case PathType.Custom:
                newFill.PathType = PathType.Rectangle;
                break;
            default:
                newFill.PathType = newValue;
                break;
        }
        if (newFill.PathType != PathType.Custom)
        {
            // Non-custom previews ignore the edited bounds and focus and use the class defaults
            // instead.
            newFill.Bounds = PathGradientFill.DefaultBounds;
            newFill.FocusPoint = PathGradientFill.DefaultFocusPoint;
            if (newFill.PathType == PathType.EnclosedEllipse)
            {
                var bounds = newFill.Bounds;
                // The bounds grow by one item pixel expressed in relative units: a 40-pixel-wide
                // item gives 1.0/40 = 0.025 horizontally.
                bounds.Inflate(1.0f/e.Bounds.Width, 1.0f/e.Bounds.Height);
                newFill.Bounds = bounds;
            }
        }

        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        using (var brush = newFill.ToBrush((FRectangle) e.Bounds))
        {
            // The shape filled matches the path type: the custom path, an ellipse, or the whole
            // item rectangle.
            if (newFill.PathType == PathType.Custom)
            {
                using (var path = newFill.PathPoints.ToGraphicsPath())
                    e.Graphics.FillPath(brush, path);
            }
            else if (newFill.PathType == PathType.EnclosedEllipse)
                e.Graphics.FillEllipse(brush, e.Bounds);
            else
                e.Graphics.FillRectangle(brush, e.Bounds);
        }
        // The clone existed only for drawing and is disposed once painted.
        newFill.Dispose();
    }

    private void OnBoundLocationChanged(object sender, EventArgs e)
    {
        // When the combo and the fill's coordinate type disagree, bounds and focus point are
        // rescaled by a fixed factor of 100. For example, relative bounds at (0.1, 0.2) with focus
        // (0.5, 0.5) become bounds at (10, 20) and focus (10+50, 20+50) = (60, 70). Going back
        // subtracts (10, 20) and divides by 100, which gives (0.5, 0.5) again.
        var coordinateType = (FillCoordinateType) coordinateTypeBox.EnumValue;
        var ptBoundLocation = pathGradientFill.Bounds.Location;
        var sizeBoundLocation = pathGradientFill.Bounds.Size;

        var scale = 100f;
        if (coordinateType == FillCoordinateType.Absolute &&
            pathGradientFill.CoordinateType == FillCoordinateType.Relative)
        {
            pathGradientFill.Bounds = new FRectangle(ptBoundLocation*scale, sizeBoundLocation*(double) scale);
            pathGradientFill.FocusPoint = ptBoundLocation*scale + pathGradientFill.FocusPoint*scale;
        }
        else if (coordinateType == FillCoordinateType.Relative &&
                 pathGradientFill.CoordinateType == FillCoordinateType.Absolute)
        {
            pathGradientFill.Bounds = new FRectangle(ptBoundLocation/scale, sizeBoundLocation/(double) scale);
            pathGradientFill.FocusPoint = (pathGradientFill.FocusPoint - ptBoundLocation)/scale;
        }
        // This handler does not assign the fill's CoordinateType; it only rescales the values and
        // then calls SaveToAppearance.
        SaveToAppearance();
    }

    private void OnXChanged(object sender, CancelEventArgs e)
    {
        var topLeft = pathGradientFill.Bounds;
        // The current X is the fallback passed to ParseFloatOrDefault. Only X changes; the other
        // three components are copied from the current bounds.
        var left = ParseFloatOrDefault(sender, topLeft.X, false);
        pathGradientFill.Bounds = new FRectangle(left, topLeft.Y, topLeft.Width, topLeft.Height);
        GetParentEditor().ShowLiteLimitation();
    }

    private void OnYChanged(object sender, CancelEventArgs e)
    {
        var topLeft = pathGradientFill.Bounds;
        var top = ParseFloatOrDefault(sender, topLeft.Y, false);
        pathGradientFill.Bounds = new FRectangle(topLeft.X, top, topLeft.Width, topLeft.Height);
        GetParentEditor().ShowLiteLimitation();
    }

    private void OnWChanged(object sender, CancelEventArgs e)
    {
        var topLeft = pathGradientFill.Bounds;
        // The width and height handlers pass true as the last argument of ParseFloatOrDefault,
        // while the X and Y handlers pass false.
        var right = ParseFloatOrDefault(sender, topLeft.Width, true);
        pathGradientFill.Bounds = new FRectangle(topLeft.X, topLeft.Y, right, topLeft.Height);
        GetParentEditor().ShowLiteLimitation();
    }

    private void OnHChanged(object sender, CancelEventArgs e)
    {
        var topLeft = pathGradientFill.Bounds;
        var bottom = ParseFloatOrDefault(sender, topLeft.Height, true);
        pathGradientFill.Bounds = new FRectangle(topLeft.X, topLeft.Y, topLeft.Width, bottom);
        GetParentEditor().ShowLiteLimitation();
    }

    private void OnFXChanged(object sender, CancelEventArgs e)
    {
        var focusPoint = pathGradientFill.FocusPoint;
        // Each focus edit replaces one coordinate and keeps the other, in whichever coordinate
        // type the fill uses.
        var right = ParseFloatOrDefault(sender, focusPoint.X, false);
        pathGradientFill.FocusPoint = new Vector(right, focusPoint.Y);
        GetParentEditor().ShowLiteLimitation();
    }

    private void OnFYChanged(object sender, CancelEventArgs e)
    {
        var focusPoint = pathGradientFill.FocusPoint;
        var bottom = ParseFloatOrDefault(sender, focusPoint.Y, false);
        pathGradientFill.FocusPoint = new Vector(focusPoint.X, bottom);
        GetParentEditor().ShowLiteLimitation();
    }

    protected override void SaveToAppearance()
    {
        // Skipped while Reset2 fills the controls or when no fill exists.
        if (updating || pathGradientFill == null)
            return;
        // The combo's path type is copied into the fill before the base saves.
        pathGradientFill.PathType = (PathType) pathTypeBox.EnumValue;
        base.SaveToAppearance();
    }

    internal override void OnRangeChanged(AntiAliasCanvas first, AntiAliasCanvas second)
    {
        // The same handle instance goes on both canvases, so one focus point shows in each.
        first.Elements.Add(pointingTracker);
        second.Elements.Add(pointingTracker);
    }

    internal override void ApplyChanges()
    {
        // Absolute focus points go through the editor's scaling into canvas space; relative ones
        // are resolved against the sample bounds.
        pointingTracker.SetPosition(pathGradientFill.CoordinateType == FillCoordinateType.Absolute
            ? GetParentEditor().GetScaling().TransformPoint(pathGradientFill.FocusPoint)
            : pathGradientFill.FocusPoint.RelativeToAbsolutePoint(GetParentEditor().GetSampleBounds()));
    }

    internal override bool HitTest(ItemRendererBase item, Point point)
    {
        var handle = item as PointHandle;
        // Only the focus handle reacts. A point equal to the handle's current position returns
        // false, because nothing moved.
        if (handle == null || handle.GetElement() == (Vector) point)
            return false;

        // The handle moves first, then the focus point is derived from it, reversing ApplyChanges:
        // relative fills use the sample bounds, absolute fills use the inverse of the editor
        // scaling.
        handle.SetPosition((Vector) point);
        Vector focusPoint;
        if (pathGradientFill.CoordinateType != FillCoordinateType.Absolute)
            focusPoint = handle.GetElement().AbsoluteToRelativePoint(GetParentEditor().GetSampleBounds());
        else
        {
            var transformation = GetParentEditor().GetScaling();
            transformation = transformation.Inverse;
            focusPoint = transformation.TransformPoint((Vector) point);
        }
        pathGradientFill.FocusPoint = focusPoint;
        // Setting Text does not raise Validating, so the boxes show the new focus point without
        // feeding it back through OnFXChanged and OnFYChanged.
        focusPointXBox.Text = pathGradientFill.FocusPoint.X.ToString(System.Globalization.CultureInfo.CurrentCulture);
        focusPointYBox.Text = pathGradientFill.FocusPoint.Y.ToString(System.Globalization.CultureInfo.CurrentCulture);
        return true;
    }

    internal override ItemRendererBase GetElementAt(Rectangle clip, Point point)
    {
        // The handle is moved to the point and returned only when the clip rectangle does not
        // intersect its bounds; otherwise the method returns null.
        if (!clip.IntersectsWith(pointingTracker.GetBounds()))
        {
            HitTest(pointingTracker, point);
            return pointingTracker;
        }
        return null;
    }

    private void OnScalingChanged(object sender, EventArgs e)
    {
        if (updating)
            return;

        // The trackbar's 0 to 100 maps to a fraction, so 35 gives 0.35, which is passed to the
        // single-value Scaling constructor. The X and Y text boxes are not refreshed here.
        var quality = focusScalingBar.Value/100.0f;
        pathGradientFill.FocusScaling = new Scaling(quality);
        GetParentEditor().ShowLiteLimitation();
    }

    private void OnSXChanged(object sender, CancelEventArgs e)
    {
        if (updating)
            return;
        var focusScaling = pathGradientFill.FocusScaling;
        // ParseFraction falls back to the current X, and Y is kept unchanged.
        pathGradientFill.FocusScaling = new Scaling(ParseFraction(focusScalingXBox.Text, focusScaling.X), focusScaling.Y);
        GetParentEditor().ShowLiteLimitation();
    }

    private void OnSYChanged(object sender, CancelEventArgs e)
    {
        if (updating)
            return;
        var focusScaling = pathGradientFill.FocusScaling;
        // ParseFraction falls back to the current Y, and X is kept unchanged.
        pathGradientFill.FocusScaling = new Scaling(focusScaling.X, ParseFraction(focusScalingYBox.Text, focusScaling.Y));
        GetParentEditor().ShowLiteLimitation();
    }

    private void OnQualityPropertyChanged(object sender, EventArgs e)
    {
        if (updating)
            return;
        object quality = qualityBox.EnumValue;
        // The empty entry goes through ResetQuality; any chosen value is stored directly.
        if (quality == null)
            pathGradientFill.ResetQuality();
        else
            pathGradientFill.Quality = (PathGradientQuality) quality;
        GetParentEditor().ShowLiteLimitation();
    }

    protected override void Dispose(bool disposing)
    {
        // components is disposed only on the disposing path, and only when it exists.
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
    }
}
