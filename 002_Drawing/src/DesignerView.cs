/*
 * Hosts the design surface for a drawing by placing the root picture inside an internal "View"
 * picture, adding a foreground picture after it, and hooking the view's clip-region, background
 * and overlay drawing events. A viewState field (Idle, Scrolled, Invalidated) coordinates
 * repaints. InvalidateView marks the view Invalidated, ViewComputeClipRegion widens the clip to
 * cover the previous adornments, and ViewDrawOverlay rebuilds the adornment list through
 * AddAdornments, paints it and returns to Idle. HitTest and HitTestHandle search that same list,
 * so hit testing follows the last rebuilt overlay. Flags such as showBounds, showTransformGrips
 * and interactiveMode decide which adornments are built.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Belvefen.Drawing.Packages;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

internal sealed partial class DesignerView : RootDesignerViewBase
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly RootDesigner rootDesigner;
    /// <summary>
    /// Adornments built by the last Invalidated overlay pass, in the order they were added; the hit
    /// tests walk it backwards, so the last added adornment is tested first.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ArrayList selectionAdornments;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Picture view;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool suspended;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool showTransformGrips;
    /// <summary>
    /// Saved grip setting that is restored when interactive mode ends or when Resume follows
    /// Suspend.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool previousShowTransformGrips;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool showBounds;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool showSelectionRectangle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool interactiveMode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TransformHandleAdorner combinedElementTransformManipulator;
    /// <summary>
    /// Decides how the next clip computation and overlay pass behave; ViewDrawOverlay sets it back
    /// to Idle on every exit.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ViewState viewState;
    /// <summary>
    /// Union of the selected elements' bounds in root-picture coordinates, recomputed by
    /// AddAdornments and GetElementsBounds.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FRectangle multiSelectionBounds;
    /// <summary>
    /// Set by InitLayout; until then OnResize leaves the view's clip rectangle alone.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool layoutComplete;
    /// <summary>
    /// The active tool; its ruler visibility and thickness shrink both ViewPort and the clip set in
    /// OnResize.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private GridSettings gridSettings;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Picture foreground;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool keepSelection;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool showHandles;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int handleSize;

    public DesignerView(RootDesigner owner)
    {
        this.AllowDrop = true;

        this.rootDesigner = owner;
        this.selectionAdornments = new ArrayList();
        // The active tool is created before the view picture, so ViewPort and OnResize can query
        // rulers as soon as they run.
        this.SetActiveTool(new GridSettings(this));
        // An absolute transformation reference with a zero vector anchors the view to the control;
        // SetRootPicture later adds the root picture as its child.
        this.view = new Picture
        {
            Name = "View", Control = this, TransformationReference = TransformationReference.CreateAbsolute(Vector.Empty)
        };
        this.view.ComputeClipRegion += this.ViewComputeClipRegion;
        this.view.DrawBackground += this.ViewDrawBackground;
        this.view.DrawOverlay += this.ViewDrawOverlay;

        this.viewState = ViewState.Idle;
        this.showBounds = true;
        this.showTransformGrips = true;
        // Mirrors the grip flag so that leaving interactive mode without having entered it
        // restores grips as shown.
        this.previousShowTransformGrips = this.showTransformGrips;
        this.showSelectionRectangle = true;
        this.interactiveMode = false;
        this.combinedElementTransformManipulator = new TransformHandleAdorner(this);
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly Cursor SelectCursor = LoadEmbeddedCursor("Select");
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly Cursor DefaultCursor = LoadEmbeddedCursor("Default");
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly Cursor RotateCursor = LoadEmbeddedCursor("Rotate");
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly Cursor ShearCursor = LoadEmbeddedCursor("Shear");
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly Cursor MovePointCursor = LoadEmbeddedCursor("MovePoint");

    /// <summary>
    /// Builds the manifest resource name from the cursor name, so "Rotate" becomes
    /// "Belvefen.Drawing.Design.Rotate.cur", and creates the cursor from that stream; the finally
    /// block closes the stream even when cursor construction throws.
    /// </summary>
    private static Cursor LoadEmbeddedCursor(string name)
    {
        string resourceName = "Belvefen.Drawing.Design." + name + ".cur";
        Stream stream = null;
        Cursor cursor = null;
        try
        {
            stream = typeof(DesignerView).Assembly.GetManifestResourceStream(resourceName);
            cursor = new Cursor(stream);
        }
        finally
        {
            if (stream != null)
            {
                stream.Close();
            }
        }

        return cursor;
    }

    public void SetRootPicture(Picture picture)
    {
        // Replaces the view's contents with the given picture, then a fresh empty foreground
        // picture added after it.
        this.view.Elements.Clear();
        this.view.Elements.Add(picture);
        this.SetForeground(new Picture());
        this.view.Elements.Add(this.GetShadowPicture());
        this.AutoScrollPicture = true;
    }

    protected override void Dispose(bool disposing)
    {
        // Detaches the designer's picture from the view first. The active tool and then the view
        // are disposed, and both are cleared, so a repeated call skips them.
        this.view.Elements.Remove(this.rootDesigner.Picture);
        base.Dispose(disposing);

        if (this.GetActiveTool() != null)
        {
            this.GetActiveTool().Dispose();
            this.SetActiveTool(null);
        }

        if (this.view != null)
        {
            this.view.Dispose();
            this.view = null;
        }
    }

    public Picture GetRootPicture() => this.rootDesigner.Picture;

    /// <summary>
    /// Hides an inherited member of this name with new and returns the view's scrolling mode.
    /// </summary>
    public new ScrollingMode GetSelectionRectangle() => this.view.ScrollingMode;

    public void SetScrollingMode(ScrollingMode value) => this.view.ScrollingMode = value;

    public GridSettings GetActiveTool() => this.gridSettings;

    private void SetActiveTool(GridSettings value) => this.gridSettings = value;

    public GraphicsUnit GetPageUnit() => this.view.PageUnit;

    public void SetPageUnit(GraphicsUnit value)
    {
        // Setting the same unit does nothing; a real change resets zoom to identity and pan to
        // zero before repainting.
        if (this.view.PageUnit != value)
        {
            this.view.PageUnit = value;
            this.Zoom = Scaling.Identity;
            this.ResetPan();
            this.InvalidateRoot();
        }
    }

    public float GetPageScale() => this.view.PageScale;

    public void SetPageScale(float value)
    {
        // Same pattern as SetPageUnit: an unchanged scale is a no-op, and a new one resets zoom
        // and pan.
        if (this.view.PageScale != value)
        {
            this.view.PageScale = value;
            this.Zoom = Scaling.Identity;
            this.ResetPan();
            this.InvalidateRoot();
        }
    }

    private void ResetPan()
    {
        // Repaints only when the pan actually moves.
        if (this.Pan != Vector.Empty)
        {
            this.Pan = Vector.Empty;
            this.InvalidateRoot();
        }
    }

    protected override void OnZoomChanged()
    {
        base.OnZoomChanged();
        // Repaints, then refreshes the zoom percentage shown in the toolbar.
        this.InvalidateRoot();
        this.UpdateZoomStatus();
    }

    public void ZoomToFit()
    {
        Rectangle bounds = this.GetZoomBounds();
        // A zero-width or zero-height selection bound (no selection, or only the root picture)
        // leaves the zoom unchanged.
        if (bounds.Width > 0 && bounds.Height > 0)
        {
            // Converts the selection's pixel bounds back into root-picture child coordinates with
            // the inverse child-to-device matrix before zooming to them.
            this.ZoomTo(this.GetRootPicture().GetChildToDeviceMatrix().Inverse * (FRectangle)bounds);
        }
    }

    public void CenterOnSelection()
    {
        if (this.GetRootPicture() == null)
        {
            return;
        }

        Rectangle bounds = this.GetZoomBounds();
        // With no usable selection bound, the whole root picture is centered instead.
        if (bounds.IsEmpty)
        {
            bounds = this.GetRootPicture().PixelBounds;
        }

        // Proceeds when either dimension is nonzero, so a zero-width line still gets centered.
        if (bounds.Width > 0 || bounds.Height > 0)
        {
            Vector center = this.GetRootPicture().RectangleDeviceToChild((FRectangle)bounds).Center;
            FRectangle currentViewPort = this.GetRootPicture().RectangleDeviceToChild(this.ViewPort);
            if ((currentViewPort.Height == 0) || (currentViewPort.Width == 0))
            {
                return;
            }

            // The new pan places the selection center in the middle of the visible area. For
            // example, center (500,300) with a 400x200 viewport gives pan (300,200).
            Vector newPan = center - new Vector((SizeF)currentViewPort.Size) / 2;
            Vector panDistance = newPan - this.Pan;
            // A move shorter than 2 units is ignored, so near-identical pans cause no repaint.
            if (panDistance.Length < 2)
            {
                return;
            }

            this.Pan = newPan;
            this.InvalidateRoot();
        }
    }

    private Rectangle GetZoomBounds()
    {
        Rectangle bounds = Rectangle.Empty;
        ISelectionService selectionService = this.rootDesigner.GetSelectionService();
        // A single selection yields an empty rectangle when it is not an Element or is the root
        // picture itself; otherwise every enumerated selected element is unioned, and an empty
        // enumeration also gives an empty rectangle.
        if (selectionService.SelectionCount == 1)
        {
            Element primary = selectionService.PrimarySelection as Element;
            if ((primary == null) || primary == this.GetRootPicture())
            {
                return bounds;
            }

            bounds = GetElementBounds(primary);
        }
        else
        {
            bool first = true;
            RootDesigner.SelectedElementsView.SelectedElementEnumerator enumerator = this.rootDesigner.GetSelectionWrapper().GetSelectedEnumerator();
            while (enumerator.MoveNext())
            {
                Element element = enumerator.CurrentElement();
                if (first)
                {
                    bounds = GetElementBounds(element);
                    first = false;
                }
                else
                {
                    bounds = Rectangle.Union(bounds, GetElementBounds(element));
                }
            }
        }

        return bounds;
    }

    internal static Rectangle GetElementBounds(Element element)
    {
        // Hidden elements have no pixel bounds to use, so their device bounds are converted to
        // pixels instead.
        return element.Visible ? element.PixelBounds : CoordMath.RectangleDeviceToPixel(element.DeviceBounds);
    }

    internal void UpdateZoomStatus()
    {
        // Shows horizontal scaling as a percentage with two decimals, so 1.5 becomes "150.00%" in
        // the current culture.
        ToolbarUtility.UpdateZoomLevel(string.Format(CultureInfo.CurrentCulture, "{0:F2}%", this.view.Scaling.X * 100F));
    }

    protected override FRectangle ViewPort
    {
        get
        {
            FRectangle viewPort = base.ViewPort;
            // Visible rulers take space from the top and left. For example, an 800x600 area with
            // 20-pixel rulers becomes 780x580 starting at (20,20).
            if (this.GetActiveTool().IsRulerVisible())
            {
                int rulerThickness = this.GetActiveTool().GetRulerThickness();
                viewPort.Width -= rulerThickness;
                viewPort.Height -= rulerThickness;
                viewPort.Location = new Vector(rulerThickness, rulerThickness);
            }

            return viewPort;
        }
    }

    internal FRectangle GetViewPort() => this.ViewPort;

    protected override void OnPanChanged()
    {
        base.OnPanChanged();
        // Rulers follow the pan so their marks stay aligned with the picture.
        this.GetActiveTool().ScrollRulers();
    }

    protected override void OnScrolled()
    {
        base.OnScrolled();
        // Only an Idle view becomes Scrolled, so the next clip pass just shifts adornments; an
        // already Invalidated view keeps its full rebuild.
        if (this.viewState == ViewState.Idle)
        {
            this.view.Invalidate();
            this.viewState = ViewState.Scrolled;
        }
    }

    public Picture GetShadowPicture() => this.foreground;

    private void SetForeground(Picture value) => this.foreground = value;

    public bool GetAdornmentsEnabled() => this.showTransformGrips;

    public void SetAdornmentsEnabled(bool value)
    {
        // An unchanged value does nothing, which avoids a repaint.
        if (this.showTransformGrips == value)
        {
            return;
        }

        this.showTransformGrips = value;
        this.InvalidateView();
    }

    public bool IsInteractiveMode() => this.interactiveMode;

    public void SetInteractiveMode(bool value)
    {
        if (this.interactiveMode == value)
        {
            return;
        }

        this.interactiveMode = value;
        // Entering saves the grip setting and hides bounds, grips and the selection rectangle.
        // Leaving restores grips from the saved value and shows bounds and the rectangle again.
        if (value)
        {
            this.showBounds = false;
            this.previousShowTransformGrips = this.showTransformGrips;
            this.showTransformGrips = false;
            this.showSelectionRectangle = false;
        }
        else
        {
            this.showBounds = true;
            this.showTransformGrips = this.previousShowTransformGrips;
            this.showSelectionRectangle = true;
        }

        this.InvalidateView();
    }

    public bool GetKeepSelection() => this.keepSelection;

    public void SetKeepSelection(bool value) => this.keepSelection = value;

    public bool GetShowHandles() => this.showHandles;

    public void SetShowHandles(bool value) => this.showHandles = value;

    public void SetHandleSize(int value) => this.handleSize = value;

    public int GetHandleSize() => this.handleSize;

    private bool HasActiveGroup()
    {
        // True when the designer's current parent is something other than the root picture and its
        // bounds are valid; AddAdornments then casts that parent to Group for its frame.
        return this.rootDesigner.GetCurrentParent() != this.GetRootPicture() && this.rootDesigner.GetCurrentParent().IsBoundsValid;
    }

    public void Suspend()
    {
        // Saves the grip setting, hides every adornment kind and leaves interactive mode.
        this.previousShowTransformGrips = this.showTransformGrips;
        this.suspended = true;
        this.showTransformGrips = false;
        this.showBounds = false;
        this.showSelectionRectangle = false;
        this.interactiveMode = false;
        this.InvalidateView();
    }

    public void Resume()
    {
        // Resume without a prior Suspend does nothing. Otherwise it restores grips from the saved
        // setting and turns bounds and the selection rectangle back on.
        if (!this.suspended)
        {
            return;
        }

        this.showTransformGrips = this.previousShowTransformGrips;
        this.showBounds = true;
        this.showSelectionRectangle = true;
        this.interactiveMode = false;
        this.suspended = false;
        this.InvalidateView();
    }

    public FRectangle GetElementsBounds()
    {
        // Rebuilds and stores the union of all selected elements' root-relative bounds; an empty
        // selection gives FRectangle.Empty.
        this.multiSelectionBounds = FRectangle.Empty;
        bool first = true;
        RootDesigner.SelectedElementsView.SelectedElementEnumerator enumerator = this.rootDesigner.GetSelectionWrapper().GetSelectedEnumerator();
        while (enumerator.MoveNext())
        {
            Element element = enumerator.CurrentElement();
            this.multiSelectionBounds = this.GetBounds(this.multiSelectionBounds, element, ref first);
        }

        return this.multiSelectionBounds;
    }

    /// <summary>
    /// Keys that the designer's command handling accepts are treated by WinForms as input keys for
    /// this control rather than dialog keys.
    /// </summary>
    protected override bool IsInputKey(Keys keyData) => this.rootDesigner.ProcessCommandKey(keyData);

    // Handles the control's resize event.
    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        this.InvalidateView();
        // Before InitLayout has run, only the invalidation happens.
        if (!this.layoutComplete)
        {
            return;
        }

        // Update the clip region.
        FSize clientSize = (FSize)this.ClientSize;
        // Starts from the full client area in device pixels and removes ruler space the same way
        // ViewPort does.
        Vector clipLocation = Vector.Empty;
        if (this.GetActiveTool().IsRulerVisible())
        {
            int rulerThickness = this.GetActiveTool().GetRulerThickness();
            clientSize.Width -= rulerThickness;
            clientSize.Height -= rulerThickness;
            clipLocation = new Vector(rulerThickness, rulerThickness);
        }

        FRectangle clip = new FRectangle(clipLocation, clientSize);
        // A client area no larger than the rulers keeps the previous clip rectangle.
        if ((clip.Width <= 0) || (clip.Height <= 0))
        {
            return;
        }

        // The view stores its clip in page coordinates, so the device rectangle is converted
        // first.
        this.view.ClipRectangle = this.view.RectangleDeviceToPage(clip);
    }

    protected override void InitLayout()
    {
        base.InitLayout();
        // From now on, resizes also update the view's clip rectangle.
        this.layoutComplete = true;
    }

    internal override void ResetSelectionRectangle()
    {
        base.ResetSelectionRectangle();
    }

    private void InvalidateRoot()
    {
        // Marks the overlay for a rebuild and repaints the whole client area.
        this.InvalidateView();
        this.InvalidateClient();
    }

    public void InvalidateView()
    {
        // Only the first call after a paint invalidates and recomputes the scrollable area; later
        // calls are no-ops until ViewDrawOverlay resets the state to Idle.
        if (this.viewState != ViewState.Invalidated)
        {
            this.view.Invalidate();
            this.viewState = ViewState.Invalidated;
            this.InvalidateScrollableArea();
        }
    }

    /// <summary>
    /// Repaints at once, adornments included, so a tool's live changes show while the mouse moves.
    /// </summary>
    public void RefreshControl()
    {
        this.InvalidateView();
        // Update paints the invalidated area synchronously instead of waiting for the message
        // queue.
        this.Update();
    }

    internal void InvalidateClient()
    {
        this.view.Invalidate(new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height));
    }

    internal void InvalidateRegion(Rectangle invalidateRectangle)
    {
        this.view.Invalidate(invalidateRectangle);
    }

    private void ViewComputeClipRegion(object sender, DrawEventArgs e)
    {
        // After a scroll, existing adornments are only moved by the device translation and the
        // state returns to Idle, leaving the clip as the scroll produced it.
        if (this.viewState == ViewState.Scrolled)
        {
            if ((e.DeviceTranslationX != 0) || (e.DeviceTranslationY != 0))
            {
                foreach (ItemRendererBase adornment in this.selectionAdornments)
                {
                    adornment.Resize(e.DeviceTranslationX, e.DeviceTranslationY);
                }
            }

            this.viewState = ViewState.Idle;
            return;
        }

        // Before a rebuild, each old adornment's bounds, shifted by any translation, are added to
        // the clip so the areas where old adornments were get repainted too.
        if (this.viewState == ViewState.Invalidated)
        {
            int deviceTranslationX = e.DeviceTranslationX;
            int deviceTranslationY = e.DeviceTranslationY;

            foreach (ItemRendererBase adornment in this.selectionAdornments)
            {
                Rectangle invalidateRect = adornment.GetBounds();
                if ((deviceTranslationX != 0) || (deviceTranslationY != 0))
                {
                    invalidateRect.Offset(deviceTranslationX, deviceTranslationY);
                }

                e.UnionClipRegion(invalidateRect);
            }
        }
    }

    private void ViewDrawBackground(object sender, DrawEventArgs e) => this.GetActiveTool().DrawBackground(e);

    private void ViewDrawOverlay(object sender, DrawEventArgs e)
    {
        // Adornment building and status bar updates require the UI thread.
        ThreadHelper.ThrowIfNotOnUIThread("DrawOverlay");
        try
        {
            this.AddAdornments(e);

            // Nothing is painted when the clip is empty or when every adornment kind is off and no
            // group is active. The finally block still resets the state.
            if (e.ClipRectangle.IsEmpty
            || (!this.showBounds
            && !this.showTransformGrips
            && !this.showSelectionRectangle
            && !this.interactiveMode
            && !this.HasActiveGroup()))
            {
                return;
            }

            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.None;
            graphics.PixelOffsetMode = PixelOffsetMode.Default;
            // Adornments are painted in device pixels, so page unit and scale are reset to display
            // units at scale 1.
            graphics.PageUnit = GraphicsUnit.Display;
            graphics.PageScale = 1;

            // Uses HighSpeed while base.HasSelection() or Dragging is true, and GammaCorrected
            // otherwise.
            graphics.CompositingQuality = base.HasSelection() || this.Dragging ? CompositingQuality.HighSpeed : CompositingQuality.GammaCorrected;

            FRectangle clipRectangle = this.view.ClipRectangle * this.view.GetPageToDeviceScaling();

            // A rebuilt overlay replaces the clip with the view's clip rectangle and resets it
            // afterwards; otherwise the existing clip is only narrowed.
            if (this.viewState == ViewState.Invalidated)
            {
                graphics.SetClip((RectangleF)clipRectangle);
            }
            else
            {
                graphics.IntersectClip((RectangleF)clipRectangle);
            }

            try
            {
                foreach (ItemRendererBase adornment in this.selectionAdornments)
                {
                    try
                    {
                        adornment.Paint(graphics);
                    }
#pragma warning disable CA1031 // Do not catch general exception types
                    catch { }
#pragma warning restore CA1031 // Do not catch general exception types
                }
            }
            finally
            {
                if (this.viewState == ViewState.Invalidated)
                {
                    graphics.ResetClip();
                }
            }
        }
        finally
        {
            this.viewState = ViewState.Idle;
        }
    }

    private void AddAdornments(DrawEventArgs e)
    {
        // Only an Invalidated view rebuilds the list; Scrolled and Idle passes reuse the existing
        // adornments.
        if (this.viewState != ViewState.Invalidated)
        {
            return;
        }

        ThreadHelper.ThrowIfNotOnUIThread("AddAdornments");
        this.selectionAdornments.Clear();

        // The active group's frame is added first, so hit tests check it last.
        if (this.HasActiveGroup())
        {
            this.AddAdornment(new GroupFrameAdornment((Group)this.rootDesigner.GetCurrentParent()), e);
        }

        IComponent primaryElement;
        ICollection selectedComponents;
        // Without base.HasSelection(), the selection service supplies the primary item and the
        // wrapper supplies the items. Otherwise the pending images are used with no primary, and
        // if there are none nothing more is built.
        if (!base.HasSelection())
        {
            primaryElement = (IComponent)this.rootDesigner.GetSelectionService().PrimarySelection;
            selectedComponents = this.rootDesigner.GetSelectionWrapper();
        }
        else
        {
            primaryElement = null;
            selectedComponents = this.rootDesigner.GetPendingImages();
            if (selectedComponents == null)
            {
                return;
            }
        }

        bool multiComponenet = selectedComponents.Count > 1;

        this.multiSelectionBounds = FRectangle.Empty;

        float rotationAngle = 0, shearAngle = 0;

        // Get the adornment kinds shared by the selection.
        AdornerKind actions = AdornerKind.All;

        // Set to true for checking first selection or not.
        bool first = true;

        foreach (Element element in selectedComponents)
        {
            // The root picture never gets adornments of its own.
            if (element == this.GetRootPicture())
            {
                continue;
            }

            actions &= ElementDesigner.GetEditCapabilities(element);

            if (multiComponenet)
            {
                this.multiSelectionBounds =
                    this.GetBounds(this.multiSelectionBounds, element, ref first);

                // Rotation and shear for the combined grips come from the primary element's matrix
                // relative to the root picture.
                if (!base.HasSelection() && (element == primaryElement))
                {
                    FMatrix e2c = element.GetElementToAncestorMatrix(this.GetRootPicture());
                    rotationAngle = (float)e2c.RotationAngle;
                    shearAngle = (float)e2c.ShearAngle;
                }
            }
            else if (this.showTransformGrips && !base.HasSelection()
                     && ((actions & AdornerKind.ShowTransformation) != 0)
                     && !TransformHandleAdorner.SetElement(element))
            {
                this.combinedElementTransformManipulator.BindToElement(element);
                this.rootDesigner.SetDragOffset(this.combinedElementTransformManipulator.GetAnchor());
                this.rootDesigner.SetSelectionRotation(this.combinedElementTransformManipulator.GetRotation());
                this.rootDesigner.SetSelectionShear(this.combinedElementTransformManipulator.GetShear());
                this.AddAdornment(this.combinedElementTransformManipulator, e);
            }

            if (this.showBounds)
            {
                this.AddAdornment(this.CreateAdornment(element, primaryElement, multiComponenet), e);
            }

            // With handles off, each multi-point shape gets its own anchor editor; with handles
            // on, one editor for the designer's origin points is added after the loop.
            if (this.interactiveMode && !this.GetShowHandles())
            {
                MultiPointShape pointShape = element as MultiPointShape;
                if (pointShape != null)
                {
                    this.AddAdornment(new AnchorPointEditor(
                        pointShape, this.GetKeepSelection(), this.GetHandleSize()), e);
                }
            }
        }

        if (multiComponenet)
        {
            if (!base.HasSelection() && this.showTransformGrips && ((actions & AdornerKind.ShowTransformation) != 0))
            {
                // The edit mode decides where the combined grips sit. Individual binds to the
                // primary element, Bounds wraps the union using the primary's angles, and
                // ConvexHull anchors at the designer's drag offset.
                switch (this.rootDesigner.GetEditMode())
                {
                    case EditMode.Individual:
                        this.combinedElementTransformManipulator.BindToElement(primaryElement as Element);
                        this.rootDesigner.SetDragOffset(this.combinedElementTransformManipulator.GetAnchor());
                        break;

                    case EditMode.Bounds:
                        this.combinedElementTransformManipulator.PositionAroundBounds(this.multiSelectionBounds, rotationAngle, shearAngle);
                        this.rootDesigner.SetDragOffset(this.combinedElementTransformManipulator.GetAnchor());
                        break;

                    case EditMode.ConvexHull:
                        // While snapping is suspended, ConvexHull keeps the current drag offset as
                        // the anchor instead of repositioning within the union.
                        if (this.rootDesigner.IsSnapSuspended())
                        {
                            this.combinedElementTransformManipulator.SetAnchor(this.rootDesigner.GetDragOffset(), rotationAngle, shearAngle);
                        }
                        else
                        {
                            this.combinedElementTransformManipulator.PositionAt(this.multiSelectionBounds, this.rootDesigner.GetDragOffset(), rotationAngle, shearAngle);
                        }

                        break;
                }

                this.rootDesigner.SetSelectionRotation(this.combinedElementTransformManipulator.GetRotation());
                this.rootDesigner.SetSelectionShear(this.combinedElementTransformManipulator.GetShear());
                this.AddAdornment(this.combinedElementTransformManipulator, e);
            }

            if (this.showBounds)
            {
                // A single resize frame around the whole union, mapped to device space, is limited
                // to the shared capabilities.
                this.AddAdornment(new ResizeAdorner(
                    this.GetRootPicture().GetChildToDeviceMatrix() * this.multiSelectionBounds,
                    this.multiSelectionBounds, actions), e);
            }
        }

        if (this.interactiveMode && this.GetShowHandles())
        {
            this.AddAdornment(new AnchorPointEditor(
                this.rootDesigner.GetOriginPoints(), this.GetRootPicture().GetChildToDeviceMatrix()), e);
        }

        if (base.HasSelection())
        {
            if (this.showSelectionRectangle)
            {
                this.AddAdornment(new SelectionRectangle(base.GetSelectionRectangle()), e);
            }
        }
        else
        {
            // The status bar shows the union for a multiple selection and the primary element
            // otherwise.
            if (multiComponenet)
            {
                this.UpdateStatusBar(this.multiSelectionBounds);
                return;
            }

            this.UpdateStatusBar(primaryElement);
        }
    }

    private FRectangle GetBounds(FRectangle rect, Element element, ref bool first)
    {
        FRectangle elementBounds = element.GetRelativeBounds(this.GetRootPicture());

        // The first call returns the element's bounds alone and clears the flag, so the starting
        // rectangle is never included in the union.
        if (first)
        {
            first = false;
            return elementBounds;
        }

        return FRectangle.Union(rect, elementBounds);
    }

    private ItemRendererBase CreateAdornment(Element element, IComponent component, bool multiComponent)
    {
        PointText pointText1 = element as PointText;
        // In a multiple selection each element gets a frame that marks whether it is the primary
        // item. Point text uses its own frame type.
        if (multiComponent)
        {
            bool primary = element == component;
            if (pointText1 != null)
            {
                return new TextFrameAdornment(
                    pointText1, primary);
            }

            return new ElementFrameAdornment(element, primary);
        }

        if (pointText1 != null)
        {
            // A single point text gets an overlay whose bounds are its pixel bounds converted into
            // root-picture child coordinates.
            FRectangle relativeEstimatedBounds = this.GetRootPicture().RectangleDeviceToChild((FRectangle)GetElementBounds(pointText1));
            return new PointTextOverlay(
                pointText1, relativeEstimatedBounds);
        }

        return new ResizeAdorner(
            element, element.GetRelativeBounds(this.GetRootPicture()));
    }

    internal void UpdateStatusBar(IComponent primaryElement)
    {
        Element element = primaryElement as Element;
        // Non-elements and the root picture leave the status bar unchanged.
        if ((element == null) || (element == this.GetRootPicture()))
        {
            return;
        }

        ThreadHelper.ThrowIfNotOnUIThread("UpdateStatusBar");
        this.UpdateStatusBar(element.GetRelativeBounds(this.GetRootPicture()));
    }

    private void UpdateStatusBar(FRectangle dimension)
    {
        ThreadHelper.ThrowIfNotOnUIThread("UpdateStatusBar");
        // The status bar takes whole numbers, so each coordinate and size is rounded with
        // CoordMath.Round.
        int x = CoordMath.Round(dimension.X);
        int y = CoordMath.Round(dimension.Y);
        int cx = CoordMath.Round(dimension.Width);
        int cy = CoordMath.Round(dimension.Height);
        // A host other than Visual Studio (a DesignSurface) offers no DTE and no status bar.
        this.rootDesigner.GetDteService()?.StatusBar.SetXYWidthHeight(x, y, cx, cy);
    }

    private void AddAdornment(ItemRendererBase adornment, DrawEventArgs e)
    {
        this.selectionAdornments.Add(adornment);
        // Adds the new adornment's bounds to the clip so its area is repainted in this pass.
        e.UnionClipRegion(adornment.GetBounds());
    }

    protected override FRectangle ComputeScrollableArea(FRectangle current, FRectangle content, Vector pan)
    {
        // An explicit scrollable area on the root picture replaces the measured content.
        if (this.GetRootPicture().ScrollableAreaIsSet)
        {
            content = this.GetRootPicture().ScrollableArea;
        }

        // The result always reaches from the origin to the viewport's bottom-right corner in page
        // units, so the visible area stays scrollable.
        return FRectangle.Union(
           base.ComputeScrollableArea(current, content, pan),
           new FRectangle(Vector.Empty, this.GetRootPicture().VectorDeviceToPage(this.ViewPort.RightBottom)));
    }

    public ElementKind HitTest(Point p, out Element element, out ItemRendererBase handleAdornment)
    {
        element = null;
        handleAdornment = null;

        // Adornments are checked from last added to first; the first non-None result wins.
        for (int i = this.selectionAdornments.Count; i-- > 0;)
        {
            ElementHitTestBase selectionAdornment = this.selectionAdornments[i] as ElementHitTestBase;
            if (selectionAdornment is null)
            {
                continue;
            }

            ElementKind result = selectionAdornment.HitTest(p);
            if (result == ElementKind.None)
            {
                continue;
            }

            element = selectionAdornment.GetElement();

            // Only resize, move, rotate and shear hits report the adornment as a handle; other
            // hits return just the element and kind.
            if ((result.GetPrimary() == HandleKind.Resize)
            || (result.GetPrimary() == HandleKind.Move)
            || (result.GetPrimary() == HandleKind.Rotate)
            || (result.GetPrimary() == HandleKind.Shear))
            {
                handleAdornment = selectionAdornment;
            }

            return result;
        }

        // When no adornment is hit, the designer's own hit test decides, and any element found
        // counts as an Element hit.
        HitTestResult hitTestResult = this.rootDesigner.HitTestPoint(p);

        if (hitTestResult.Element != null)
        {
            element = hitTestResult.Element;
            return ElementKind.Element;
        }

        return ElementKind.None;
    }

    public ElementKind HitTestHandle(Point p, out int handleIndex)
    {
        handleIndex = -1;
        // Only anchor point editors are checked, newest first; handleIndex carries the index
        // reported by the editor that hits.
        for (int i = this.selectionAdornments.Count; i-- > 0;)
        {
            AnchorPointEditor selectionAdornment = this.selectionAdornments[i] as AnchorPointEditor;
            if (selectionAdornment == null)
            {
                continue;
            }

            ElementKind result = selectionAdornment.HitTest(p, out handleIndex);
            if (result != ElementKind.None)
            {
                return result;
            }
        }

        return ElementKind.None;
    }
}
