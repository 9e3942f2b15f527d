using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Belvefen.Drawing {
  /// <summary>
  /// Represents a <see cref="Picture"/> with scrollable borders, zooming, panning and direct event access.
  /// </summary>
  [Designer("Belvefen.Drawing.Design.CanvasDesigner, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c"), DesignerCategory("UserControl")]
  public class Canvas : UserControl, IDisplaySurface, IIdleListener {

    /// <summary>
    /// 2^30 - 1. This is the integer span every scroll bar is set to, so positions are fractions of
    /// this value. It leaves headroom below int.MaxValue for the Ceiling in UpdateScrollBar and for
    /// adding LargeChange.
    /// </summary>
    private const int ScrollMaximum = 1073741823;

    private Picture picture;
    private static readonly object mouseEnterEvent = new object();
    private static readonly object mouseLeaveEvent = new object();
    private static readonly object mouseDownEvent = new object();
    private static readonly object mouseUpEvent = new object();
    private static readonly object mouseWheelEvent = new object();
    private static readonly object clickEvent = new object();
    private static readonly object doubleClickEvent = new object();
    private static readonly object mouseHoverEvent = new object();

    /// <summary>
    /// Initializes a new instance of the <see cref="Canvas"/> class.
    /// </summary>
    public Canvas() {
      // The Opaque and UserPaint styles make this control paint every pixel itself, so the
      // background must come from OnPaint.
      BackColor = Color.FromKnownColor(KnownColor.Window);
      SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.StandardDoubleClick | ControlStyles.AllPaintingInWmPaint, true);
      idleHandler = new EventHandler(OnApplicationIdle);
      pictureVerticalAlignment = VerticalAlignment.Top;
      PicturePadding = DefaultPicturePadding;
    }

    [Category("Mouse"), Description("Occurs when the mouse pointer enters the Picture.")]
    public event InputEventHandler PictureMouseEnter {
      add { Events.AddHandler(mouseEnterEvent, value); }
      remove { Events.RemoveHandler(mouseEnterEvent, value); }
    }
    [Category("Mouse"), Description("Occurs when the mouse pointer leaves the Picture.")]
    public event InputEventHandler PictureMouseLeave {
      add { Events.AddHandler(mouseLeaveEvent, value); }
      remove { Events.RemoveHandler(mouseLeaveEvent, value); }
    }
    [Category("Mouse"), Description("Occurs when the mouse pointer is over the Picture and a mouse button is pressed.")]
    public event ElementMouseEventHandler PictureMouseDown {
      add { Events.AddHandler(mouseDownEvent, value); }
      remove { Events.RemoveHandler(mouseDownEvent, value); }
    }
    [Category("Mouse"), Description("Occurs when the mouse pointer is moved over the Picture.")]
    public event ElementMouseEventHandler PictureMouseMove;
    [Category("Mouse"), Description("Occurs when the mouse pointer is over the Picture and a mouse button is released.")]
    public event ElementMouseEventHandler PictureMouseUp {
      add { Events.AddHandler(mouseUpEvent, value); }
      remove { Events.RemoveHandler(mouseUpEvent, value); }
    }
    [Category("Mouse"), Description("Occurs when the mouse pointer is over the Picture and the mouse wheel moves.")]
    public event ElementMouseEventHandler PictureMouseWheel {
      add { Events.AddHandler(mouseWheelEvent, value); }
      remove { Events.RemoveHandler(mouseWheelEvent, value); }
    }
    [Category("Mouse"), Description("Occurs when the mouse pointer hovers over the Picture.")]
    public event InputEventHandler PictureMouseHover {
      add { Events.AddHandler(mouseHoverEvent, value); }
      remove { Events.RemoveHandler(mouseHoverEvent, value); }
    }
    [Category("Action"), Description("Occurs when the Picture is clicked.")]
    public event InputEventHandler PictureClick {
      add { Events.AddHandler(clickEvent, value); }
      remove { Events.RemoveHandler(clickEvent, value); }
    }
    [Category("Action"), Description("Occurs when the Picture is double clicked.")]
    public event InputEventHandler PictureDoubleClick {
      add { Events.AddHandler(doubleClickEvent, value); }
      remove { Events.RemoveHandler(doubleClickEvent, value); }
    }

    private static readonly Size defaultPicturePadding = new Size(20, 20);

    /// <summary>
    /// Gets the default padding placed between <see cref="Picture"/> bounds and <see cref="Canvas"/> sides.
    /// </summary>
    public static Size DefaultPicturePadding {
      get { return defaultPicturePadding; }
    }

    // Paint a control's background, giving special heed to BackgroundImage
    internal static void PaintBackground(Control c, Graphics g) {
      if (c.BackgroundImage != null) {
        using (TextureBrush tb = new TextureBrush(c.BackgroundImage, System.Drawing.Drawing2D.WrapMode.Tile)) {
          // compensate for scroll-offset and container-offset, which will be zero unless AutoScroll and user has scrolled
          System.Drawing.Drawing2D.Matrix txf = tb.Transform;
          System.Drawing.Rectangle displayRectangle = c.DisplayRectangle;
          // This shifts the tile origin by the display rectangle offset, so the tiled image moves
          // with the content.
          txf.Translate(displayRectangle.X, displayRectangle.Y);
          tb.Transform = txf;
          // pixel offset mode and smoothing don't actually make sense for filling background but do nevertheless:
          System.Drawing.Drawing2D.PixelOffsetMode oldOffsetMode = g.PixelOffsetMode;
          System.Drawing.Drawing2D.SmoothingMode oldSmoothingMode = g.SmoothingMode;
          try {
            // Only non-default modes are changed and later restored. The finally block mirrors
            // this, so the caller's Graphics state is returned exactly.
            if (oldOffsetMode != System.Drawing.Drawing2D.PixelOffsetMode.None)
              g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
            if (oldSmoothingMode != System.Drawing.Drawing2D.SmoothingMode.None)
              g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            g.FillRectangle(tb, displayRectangle);
          }
          finally {
            if (oldOffsetMode != System.Drawing.Drawing2D.PixelOffsetMode.None)
              g.PixelOffsetMode = oldOffsetMode;
            if (oldSmoothingMode != System.Drawing.Drawing2D.SmoothingMode.None)
              g.SmoothingMode = oldSmoothingMode;
          }
        }
      }
      else {
        g.Clear(c.BackColor);
      }
    }

    /// <summary>
    /// Maps a float range onto the fixed integer span 0..ScrollMaximum, so the bar's resolution
    /// does not depend on the picture's size or zoom. The bar is hidden when the range is zero or
    /// when everything already fits, which also avoids dividing by zero below.
    /// </summary>
    static void UpdateScrollBar(ScrollBar sb, float minimum, float maximum, float visible, float value) {
      float range = maximum - minimum;
      if (range == 0 || range <= visible) {
        sb.Visible = false;
        return;
      }
      sb.Visible = true;
      // LargeChange is the visible share of the range scaled to the integer span. For example,
      // visible 250 of range 1000 gives 0.25 * 1073741823, rounded up to 268435456. Ceiling keeps
      // it at least 1 while anything is visible.
      sb.LargeChange = (int) Math.Ceiling((visible / range) * ScrollMaximum);
      sb.SmallChange = sb.LargeChange / 100;
      // The value is clamped at 0 only from below. A visible area left of or above the scrollable
      // area would otherwise give a negative value, which ScrollBar.Value rejects with an
      // exception.
      float val = ((value - minimum) / range) * ScrollMaximum;
      sb.Value = (int) ((val < 0) ? 0 : val);
    }

    /// <summary>
    /// Releases the unmanaged resources used by the System.Windows.Forms.Control
    /// and its child controls and optionally releases the managed resources.
    /// </summary>
    protected override void Dispose(bool disposing) {
      // If a mouse-move or drag-over flush is still queued, this control is removed from the Display idle list
      // before teardown. The idle handler is unhooked as well; Application.Idle is static and
      // would otherwise keep this control reachable.
      if (mouseMovePending || dragOverPending)
        Display.RemoveIdleMouseProvider(this);
      dragOverPending = false;
      if (mouseMovePending) {
        Application.Idle -= idleHandler;
        mouseMovePending = false;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Gets or sets the <see cref="Belvefen.Drawing.Picture"/> to be displayed in this Canvas.
    /// </summary>
    [Category("Picture"), Description("The Picture displayed by this Canvas."), DefaultValue(null), TypeConverter(typeof(ReferenceConverter))]
    public Picture Picture {
      get { return picture; }
      set {
        // Assigning the same picture does nothing, which avoids re-running the auto scroll and
        // auto size.
        if (picture == value)
          return;
        // cripple the old picture if still hooked up to us
        if (picture != null && picture.Control == this) {
          Picture old = picture;
          picture = null;
          old.Control = null;
        }
        // remember new picture
        picture = value;
        // cripple new picture from other canvas and hook up
        if (picture != null) {
          // Attaching a picture here takes it from whatever control held it, since Control is a
          // single reference.
          picture.Control = this;
          AutoScrollToPicture();
        }
        // apply decorative behavior
        ApplyAutoSize();
        Invalidate();
      }
    }

    private bool autoScrollPicture;

    /// <summary>
    /// Gets or sets whether the Canvas will allow the user to scroll the Picture when part of the Picture extends past the Canvas boundaries.
    /// </summary>
    [Category("Picture"), DefaultValue(false), Description("Specifies whether the Canvas will allow the user to scroll the Picture when part of the Picture extends past the Canvas boundaries.")]
    public bool AutoScrollPicture {
      get { return autoScrollPicture; }
      set {
        if (autoScrollPicture == value)
          return;
        autoScrollPicture = value;
        if (autoScrollPicture) {
          AutoScrollToPicture();
        }
        else if (hScrollBar != null) {
          hScrollBar.Visible = false;
          vScrollBar.Visible = false;
        }
      }
    }

    private void AutoScrollToPicture() {
      if (picture != null && autoScrollPicture) {
        // This moves the picture's top-left bounds corner to the padding offset. For example, with
        // bounds at (-50, 30) and padding (20, 20), the translation becomes (70, -10).
        picture.Translation = -picture.Bounds.Location + new Vector(PicturePadding.Width, PicturePadding.Height);
        InvalidateScrollableArea();
      }
    }

    /// <summary>
    /// Gets or sets the padding between the control and the automatically scrolled <see cref="Picture"/>.
    /// </summary>
    [Obsolete("Use PicturePadding instead."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public new Size AutoScrollMargin {
      get { return base.AutoScrollMargin; }
      set {
        // This sets both the picture padding and the base margin, so the base getter keeps
        // returning what was set.
        PicturePadding = value;
        base.AutoScrollMargin = value;
      }
    }

    HScrollBar hScrollBar;
    VScrollBar vScrollBar;

    private void InstantiateScrollBars() {

      hScrollBar = new HScrollBar();
      vScrollBar = new VScrollBar();
      SuspendLayout();
      Size clientSize = ClientSize;
      // The bars are placed along the bottom and right edges with the corner square left free.
      // Anchoring keeps them there on resize.
      hScrollBar.Top = clientSize.Height - hScrollBar.Height;
      hScrollBar.Width = clientSize.Width - vScrollBar.Width;
      hScrollBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      hScrollBar.Minimum = 0;
      hScrollBar.Maximum = ScrollMaximum;
      hScrollBar.ValueChanged += OnHorizontalScrollValueChanged;
      hScrollBar.Scroll += OnScrollBarScroll;
      vScrollBar.Left = clientSize.Width - vScrollBar.Width;
      vScrollBar.Height = clientSize.Height - hScrollBar.Height;
      vScrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
      vScrollBar.Minimum = 0;
      vScrollBar.Maximum = ScrollMaximum;
      vScrollBar.ValueChanged += OnVerticalScrollValueChanged;
      vScrollBar.Scroll += OnScrollBarScroll;
      Controls.Add(vScrollBar);
      Controls.Add(hScrollBar);
      ResumeLayout(false);
    }

    void OnHorizontalScrollValueChanged(object sender, EventArgs args) {
      // This guard is set while ApplyScrollableArea writes bar values itself. Without it, that
      // write would come back here as a user scroll and move the pan again.
      if (updatingScrollBars)
        return;
      // This converts the integer bar position back into picture units as a fraction of the
      // scrollable width. For example, a value of ScrollMaximum/2 on an area 800 wide gives x =
      // 400, measured from the area's left edge. The Y part is kept as it is.
      float x = (hScrollBar.Value * scrollableArea.Width) / ScrollMaximum;
      ScrollTo(new Vector(x, GetScrollPosition().Y));
    }

    void OnScrollBarScroll(object sender, ScrollEventArgs args) {
      if (args.Type == ScrollEventType.EndScroll)
        scrolling = false;
    }

    void OnVerticalScrollValueChanged(object sender, EventArgs args) {
      if (updatingScrollBars)
        return;
      float y = (vScrollBar.Value * scrollableArea.Height) / ScrollMaximum;
      ScrollTo(new Vector(GetScrollPosition().X, y));
    }

    internal System.Drawing.Rectangle GetViewPortBounds() {
      // The viewport excludes the scroll bars. This returns the full client area including them,
      // truncated to whole pixels.
      FRectangle vp = ViewPort;
      if (vScrollBar != null && autoScrollPicture) {
        vp.Width += vScrollBar.Width;
        vp.Height += hScrollBar.Height;
      }
      return new System.Drawing.Rectangle((int) vp.X, (int) vp.Y, (int) vp.Width, (int) vp.Height);
    }

    /// <summary>
    /// Gets the client rectangle currently occupied by the image preview.
    /// </summary>
    [Browsable(false)]
    protected virtual FRectangle ViewPort {
      get {
        Vector loc = Vector.Empty;
        FSize size = ClientSize;
        if (vScrollBar != null && autoScrollPicture) {
          size.Width -= vScrollBar.Width;
          size.Height -= hScrollBar.Height;
        }
        return new FRectangle(loc, size);
      }
    }

    private FRectangle GetVisibleArea() {
      if (picture == null)
        return FRectangle.Empty;
      else
        return picture.RectangleDeviceToChild(ViewPort);
    }

    /// <summary>
    /// Gets or sets the translation of the Picture in the Canvas.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Vector Pan {
      get { return GetVisibleArea().Location; }
      set {
        if (SetPan(value))
          InvalidateScrollableArea();
      }
    }

    private bool SetPan(Vector pan) {
      if (picture == null)
        return false;
      // Pan is the picture point shown at the viewport's top-left, in child units. The translation
      // is that point scaled to page units and subtracted from the viewport origin.
      Vector p = picture.VectorDeviceToPage(ViewPort.Location) - (picture.Scaling * pan);
      // Returns false when nothing changes, so callers skip invalidation and the OnPanChanged and
      // OnScrolled callbacks.
      if (picture.Translation == p)
        return false;
      picture.Translation = p;
      OnPanChanged();
      return true;
    }

    /// <summary>
    /// Overridable; a callback that occurs when the panning has been changed.
    /// </summary>
    protected virtual void OnPanChanged() {
    }

    /// <summary>
    /// Informs the Canvas that the area in which the user is allowed to scroll the Picture has been changed.
    /// </summary>
    public void InvalidateScrollableArea() {
      scrollableAreaInvalid = true;
      if (picture != null)
        picture.Invalidate();
    }

    private bool scrollableAreaInvalid;

    /// <summary>
    /// The scroll position is relative to the scrollable area's origin. This matches the 0-based
    /// scroll bar span.
    /// </summary>
    private Vector GetScrollPosition() {
      return Pan - scrollableArea.Location;
    }

    private void ScrollTo(Vector pos) {
      if (!scrolling)
        scrolling = true;
      if (SetPan(pos + scrollableArea.Location)) {
        OnScrolled();
      }
    }

    private bool scrolling;

    /// <summary>
    /// Overridable.
    /// </summary>
    protected virtual void OnScrolled() {
    }

    internal void UpdateScrollableArea() {
      // This runs only after InvalidateScrollableArea has flagged a change. The flag stays set
      // when the method returns early, so a later call retries once the view or bounds are usable.
      if (!scrollableAreaInvalid || picture == null)
        return;
      FRectangle visible = GetVisibleArea();
      FRectangle bounds = picture.ScrollableArea;
      // An empty ScrollableArea on the picture means the picture's own bounds are used.
      if (bounds.IsEmpty)
        bounds = picture.Bounds;
      if (visible.Width <= 0 || visible.Height <= 0 || bounds.IsEmpty)
        return;
      // Padding is given in device pixels and converted to child units, so it stays constant on
      // screen at any zoom.
      Vector padding = picture.VectorDeviceToChild(new Vector(PicturePadding.Width, PicturePadding.Height));
      ApplyScrollableArea(ComputeScrollableArea(visible, bounds, padding));
    }

    /// <summary>
    /// Computes the scrollable area.
    /// </summary>
    /// <param name="visible">The visible area of the picture.</param>
    /// <param name="bounds">The picture's bounds.</param>
    /// <param name="padding">The picture's padding.</param>
    protected virtual FRectangle ComputeScrollableArea(FRectangle visible, FRectangle bounds, Vector padding) {
      // The area is the padded bounds united with the visible area, so the current view always
      // lies inside the scrollable range.
      bounds.Inflate(padding.X, padding.Y);
      return FRectangle.Union(bounds, visible);
    }

    /// <summary>
    /// Gets the area in which the user is allowed to scroll the Picture (while still being able to see the entire picture).
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public FRectangle ScrollableArea {
      get { return scrollableArea; }
    }

    FRectangle scrollableArea;

    private void ApplyScrollableArea(FRectangle scrollable) {
      FRectangle visible = GetVisibleArea();
      // The area is stored even when auto scroll is off, so ScrollableArea stays current for
      // callers.
      scrollableArea = scrollable;
      if (!autoScrollPicture || picture == null) {
        scrollableAreaInvalid = false;
        return;
      }
      picture.TransformationReference = TransformationReference.CreateAbsolute(Vector.Empty);
      updatingScrollBars = true;
      try {
        if (hScrollBar == null)
          InstantiateScrollBars();
        UpdateScrollBar(hScrollBar, scrollableArea.Left, scrollableArea.Right, visible.Width, visible.Left);
        UpdateScrollBar(vScrollBar, scrollableArea.Top, scrollableArea.Bottom, visible.Height, visible.Top);
        // The bars' lengths are fitted to what is visible. When both show, the corner is left
        // free; a lone bar spans the full side.
        if (vScrollBar.Visible && hScrollBar.Visible) {
          hScrollBar.Width = Width - vScrollBar.Width;
          vScrollBar.Height = Height - hScrollBar.Height;
        }
        else if (vScrollBar.Visible && !hScrollBar.Visible) {
          vScrollBar.Height = Height;
        }
        else if (!vScrollBar.Visible && hScrollBar.Visible) {
          hScrollBar.Width = Width;
        }
      }
      finally {
        updatingScrollBars = false;
      }
      scrollableAreaInvalid = false;
    }

    /// <summary>
    /// Gets or sets the zoom level of the Picture.
    /// </summary>
    /// <remarks>Panning is maintained as closely as possible when the zooming is changed.</remarks>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual Scaling Zoom {
      get {
        if (picture != null)
          return picture.Scaling;
        else
          return Scaling.Identity;
      }
      set {
        if (picture == null || picture.Scaling == value)
          return;
        FRectangle viewPort = ViewPort;
        // Keeps the picture point at the viewport's centre fixed across the zoom change. That
        // point is captured under the old scaling, the new scaling is applied, and then a
        // transform is rebuilt that maps a viewport-sized window around it onto the viewport.
        Vector vpMiddle = new Vector(viewPort.Width, viewPort.Height) / 2f;
        Vector center = picture.PointDeviceToChild(viewPort.Location + vpMiddle);
        picture.ResetTransformation();
        picture.TransformationReference = TransformationReference.CreateAbsolute(Vector.Empty);
        picture.Scaling = value;
        // This is the half-viewport size re-measured under the new scaling, in child units.
        Vector relativeVpMiddle = Picture.VectorDeviceToChild(vpMiddle);
        Vector p1 = center - relativeVpMiddle;
        Vector p2 = center + relativeVpMiddle;
        FRectangle target = new FRectangle(p1, p2);
        Picture.ResetTransformation();
        Picture.TransformBy(new ScalingTranslation(target, Picture.RectangleDeviceToPage(viewPort)));
        InvalidateScrollableArea();
        OnZoomChanged();
      }
    }

    /// <summary>
    /// The designer serializes Zoom only when it is not the identity.
    /// </summary>
    private bool ShouldSerializeZoom() {
      return !Zoom.IsIdentity;
    }

    /// <summary>
    /// Sets the zoom to identity.
    /// </summary>
    public void ResetZoom() {
      Zoom = Scaling.Identity;
    }

    /// <summary>
    /// Overridable; called when the zoom level has been changed.
    /// </summary>
    protected virtual void OnZoomChanged() {
    }

    /// <summary>
    /// Changes the zoom to best fit a given rectangle in the Canvas.
    /// </summary>
    /// <param name="target">An area in device coordinates of the Canvas.</param>
    public void ZoomTo(FRectangle target) {
      ZoomTo(target, .05f);
    }

    /// <summary>
    /// Changes the zoom to best fit a given rectangle in the Canvas.
    /// </summary>
    /// <param name="target">An area in device coordinates of the Canvas.</param>
    /// <param name="paddingFraction">The fraction of the Canvas view size to use as padding.</param>
    public void ZoomTo(FRectangle target, float paddingFraction) {
      // Both the target and the viewport are taken in page units. The smaller of the two scale
      // factors is used for both axes, so the whole target fits without distortion.
      FRectangle source = this.picture.RectangleDeviceToPage(ViewPort);
      ScalingTranslation st = new ScalingTranslation(target, source);
      if (st.ScaleX < st.ScaleY)
        st.ScaleY = st.ScaleX;
      else
        st.ScaleX = st.ScaleY;
      Vector center = target.Location + new Vector(target.Size) / 2f;
      picture.ResetTransformation();
      picture.TransformationReference = TransformationReference.CreateAbsolute(Vector.Empty);
      // The scale is shrunk by paddingFraction. For example, 0.05 leaves a 5% margin split around
      // the fitted target.
      picture.Scaling = st.Scaling * (1 - paddingFraction);
      // This places the target's centre, after scaling, at the middle of the viewport.
      picture.Translation = -(center * picture.Scaling - new Vector(source.Size) / 2f) + source.Location;
      InvalidateScrollableArea();
      OnZoomChanged();
    }

    /// <summary>
    /// Gets or sets whether the Picture is automatically scaled and moved to fit within this Canvas.
    /// </summary>
    [DefaultValue(false), Description("Specifies whether the Picture is automatically scaled and moved to fit within this Canvas."), Category("Picture")]
    public bool AutoSizePicture {
      get { return autoSizePicture; }
      set {
        if (value == autoSizePicture)
          return;
        autoSizePicture = value;
        ApplyAutoSize();
      }
    }

    /// <summary>
    /// Gets or sets the Padding property, in device coordinates.
    /// </summary>
    [Obsolete("Use PicturePadding instead."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Size AutoSizePadding {
      get { return PicturePadding; }
      set { PicturePadding = value; }
    }

    /// <summary>
    /// Specifies the padding between the Picture and the Canvas itself, in device coordinates.
    /// </summary>
    /// <remarks>This property is used when <see cref="AutoSizePicture"/> and <see cref="AutoScrollPicture"/> are true.</remarks>
    [Browsable(true), Category("Picture"), Description("Specifies, in device coordinates, the padding around the Picture when AutoSizePicture or AutoScrollPicture are true.")]
    public Size PicturePadding {
      get { return picturePadding; }
      set {
        if (value == picturePadding)
          return;
        picturePadding = value;
        ApplyAutoSize();
        AutoScrollToPicture();
      }
    }

    private bool ShouldSerializePicturePadding() {
      return PicturePadding != DefaultPicturePadding;
    }

    private void ResetPicturePadding() {
      PicturePadding = DefaultPicturePadding;
    }

    private VerticalAlignment pictureVerticalAlignment;
    private Size picturePadding;

    /// <summary>
    /// Gets or sets the behavior of aligning picture vertically when <see cref="AutoSizePicture"/> is true.
    /// </summary>
    [DefaultValue(VerticalAlignment.Top), Description("Specifies the vertical alignment of the Picture when AutoSizePicture is true."), Category("Picture")]
    public VerticalAlignment PictureVerticalAlignment {
      get { return pictureVerticalAlignment; }
      set {
        if (value == pictureVerticalAlignment)
          return;
        pictureVerticalAlignment = value;
        ApplyAutoSize();
      }
    }

    private bool autoSizePicture;

    private void ApplyAutoSize() {
      if (Picture == null || !autoSizePicture)
        return;
      // calculate padding
      float ndx;
      // This is the space left inside the padding. For example, a 400x300 client with 20x20
      // padding gives 360x260.
      ndx = ClientSize.Width - PicturePadding.Width * 2;
      float ndy;
      ndy = ClientSize.Height - (PicturePadding.Height) * 2;
      // only do this if it makes sense
      if (ndx < 10 || ndy < 10)
        return;
      // clean up current transformations
      Picture.ResetTransformation();
      picture.TransformationReference = TransformationReference.CreateAbsolute(Vector.Empty);


      // calculate desired aspect ratio
      float pictureAspectRatio;
      FRectangle raw = Picture.DeviceBounds;
      // A picture under one pixel wide or high is skipped, which also keeps the ratio below from
      // dividing by zero.
      if (raw.Width < 1 || raw.Height < 1)
        return;
      pictureAspectRatio = raw.Width / raw.Height;
      // calculate allowed aspect ratio
      float hmm = ndx / ndy;
      // When the picture is relatively wider than the space, it fills the width and takes the
      // alignment's share of the spare height. For example, ratio 2 in 360x260 gives height 180,
      // and Center puts it at y = 40.
      if (pictureAspectRatio > hmm) {
        float ndh = ndx / pictureAspectRatio;
        float remainingHeight = ndy - ndh;
        float posX = 0;
        float posY;
        switch (pictureVerticalAlignment) {
          case VerticalAlignment.Top:
            posY = 0;
            break;
          case VerticalAlignment.Center:
            posY = remainingHeight / 2;
            break;
          case VerticalAlignment.Bottom:
            posY = remainingHeight;
            break;
          default:
            posY = 0; // fallback
            break;
        }
        // pretend it's in device coordinates right away
        Picture.DeviceBounds = new FRectangle(posX, posY, ndx, ndh);
      }
      else if (hmm > pictureAspectRatio) {
        // When the picture is relatively taller, it fills the height and is always centred
        // horizontally; the vertical alignment is not used here.
        float ndw = ndy * pictureAspectRatio;
        float remainingWidth = ndx - ndw;
        Picture.DeviceBounds = new FRectangle(remainingWidth / 2, 0, ndw, ndy);
      }
      else {
        Picture.DeviceBounds = new FRectangle(0, 0, ndx, ndy);
      }
      // apply padding
      if (!PicturePadding.IsEmpty) {
        raw = Picture.DeviceBounds;
        Picture.DeviceBounds = raw + new Vector(PicturePadding.Width, PicturePadding.Height);
      }
    }

    /// <summary>
    /// This member overrides Control_OnResize.
    /// </summary>
    protected override void OnResize(EventArgs e) {
      // Auto size runs before the area is invalidated, so the scrollable area is recomputed from
      // the resized layout.
      ApplyAutoSize();
      InvalidateScrollableArea();
      base.OnResize(e);
    }

    /// <summary>
    /// This member overrides Control-OnBackgroundImageChanged.
    /// </summary>
    protected override void OnBackgroundImageChanged(EventArgs e) {
      base.OnBackgroundImageChanged(e);
      if (picture != null)
        Picture.Invalidate(ClientRectangle);
    }

    /// <summary>This member overrides Control-OnBackColorChanged.</summary>
    protected override void OnBackColorChanged(EventArgs e) {
      base.OnBackColorChanged(e);
      if (picture != null)
        Picture.Invalidate(ClientRectangle);
    }

    MouseEventArgs pendingMouseMove;
    EventHandler idleHandler;

    /// <summary>
    /// This member overrides Control.OnMouseDown.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e) {
      // A button press drops any queued move. The idle event then never reports a position older
      // than the press.
      pendingMouseMove = null;
      base.OnMouseDown(e);
    }

    /// <summary>
    /// This member overrides Control.OnMouseMove.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e) {
      // Only the latest move is kept. A burst of moves between idle periods yields one
      // IdleMouseMove carrying the last position.
      pendingMouseMove = e;
      // The mouseMovePending flag ensures the idle handler is added once; a second subscription
      // would deliver the same move twice. The Display idle registration is made only when no drag-over has already
      // requested it, so both streams share one request.
      if (!mouseMovePending) {
        mouseMovePending = true;
        Application.Idle += idleHandler;
        if (!dragOverPending) {
          Display.AddIdleMouseProvider(this);
        }
      }
      base.OnMouseMove(e);
    }

    /// <summary>
    /// This member overrides Control.OnMouseUp.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e) {
      // This has the same reason as OnMouseDown: a stale move is not delivered after the button is
      // released.
      pendingMouseMove = null;
      base.OnMouseUp(e);
    }

    /// <summary>
    /// Flushes both throttled streams at once when Display signals. Drag-over is delivered only
    /// with a recorded position, and its pending flag is cleared even when there is none.
    /// </summary>
    void IIdleListener.CheckMouseIdle() {
      if (mouseMovePending)
        OnApplicationIdle(null, EventArgs.Empty);
      if (dragOverPending) {
        if (lastDragArgs != null)
          OnClientIdleDragOver(lastDragArgs);
        dragOverPending = false;
      }
    }

    /// <summary>
    /// The flag is cleared and the handler removed before raising the event, so a move arriving
    /// during the handler queues a fresh delivery instead of being lost.
    /// </summary>
    void OnApplicationIdle(object sender, EventArgs args) {
      mouseMovePending = false;
      Application.Idle -= idleHandler;
      if (pendingMouseMove != null) {
        OnIdleMouseMove(pendingMouseMove);
        pendingMouseMove = null;
      }
    }

    /// <summary>
    /// Overridable; this is simply a event provider that throws out redundant or non-important events.
    /// </summary>
    protected virtual void OnIdleMouseMove(MouseEventArgs e) {
      if (IdleMouseMove != null)
        IdleMouseMove(this, e);
    }

    bool dragging;
    bool mouseMovePending;
    bool dragOverPending;
    bool updatingScrollBars;
    DragEventArgs lastDragArgs;

    /// <summary>
    /// Gets a value indicating whether this instance is in DragOver state.
    /// </summary>
    [Browsable(false)]
    public bool Dragging {
      get { return dragging; }
    }

    /// <summary>
    /// This member overrides Control.OnDragEnter.
    /// </summary>
    protected override void OnDragEnter(DragEventArgs drgevent) {
      dragging = true;
      // Clearing lastDragArgs makes the first DragOver after entry always queue an idle event.
      lastDragArgs = null;
      base.OnDragEnter(drgevent);
    }

    /// <summary>
    /// This member overrides Control.OnDragOver.
    /// </summary>
    protected override void OnDragOver(DragEventArgs drgevent) {
      Check.ArgumentNotNull(drgevent, "drgevent");
      // DragEventArgs from Windows Forms carry screen coordinates; handlers here receive client
      // coordinates.
      DragEventArgs nf = ToClientDragEventArgs(drgevent);
      OnClientDragOver(nf);
      // The effect chosen by the client-coordinate handler is copied back to the original args,
      // because Windows Forms reads the effect from the args it passed in.
      drgevent.Effect = nf.Effect;
      // A new idle drag-over is queued only if the pointer moved since the last recorded drag
      // args, or none are recorded yet. Repeated DragOver at the same point does not re-queue.
      if (!dragOverPending) {
        if (lastDragArgs == null || lastDragArgs.X != nf.X || lastDragArgs.Y != nf.Y) {
          dragOverPending = true;
          if (!mouseMovePending)
            Display.AddIdleMouseProvider(this);
        }
      }
      lastDragArgs = nf;
      base.OnDragOver(drgevent);
    }

    /// <summary>
    /// Called when the mouse moves over the client in drag & drop mode; occurs in the client coordinate system.
    /// (Implement drag & drop in this method.)
    /// (Do not call base.)
    /// </summary>
    protected virtual void OnClientDragOver(DragEventArgs args) {
      if (ClientDragOver != null)
        ClientDragOver(this, args);
    }

    /// <summary>
    /// A dragover event whose events are filtered to only include a few.
    /// </summary>
    protected virtual void OnClientIdleDragOver(DragEventArgs args) {
      if (ClientIdleDragOver != null)
        ClientIdleDragOver(this, args);
    }

    /// <summary>
    /// This member overrides Control.OnDragLeave.
    /// </summary>
    protected override void OnDragLeave(EventArgs e) {
      dragging = false;
      lastDragArgs = null;
      base.OnDragLeave(e);
    }

    /// <summary>
    /// This member overrides Control.OnDragDrop.
    /// </summary>
    protected override void OnDragDrop(DragEventArgs drgevent) {
      Check.ArgumentNotNull(drgevent, "drgevent");
      dragging = false;
      lastDragArgs = null;
      // Cancels a queued idle drag-over so it cannot fire after the drop.
      dragOverPending = false;
      base.OnDragDrop(drgevent);
      DragEventArgs nf = ToClientDragEventArgs(drgevent);
      OnClientDragDrop(nf);
      drgevent.Effect = nf.Effect;
    }

    /// <summary>
    /// Called when a drag and drop action is dropped onto the client; occurs in the client coordinate system.
    /// (Implement drag & drop in this method.)
    /// (Do not call base.)
    /// </summary>
    protected virtual void OnClientDragDrop(DragEventArgs args) {
      if (ClientDragDrop != null)
        ClientDragDrop(this, args);
    }

    private DragEventArgs ToClientDragEventArgs(DragEventArgs drgevent) {
      Point p = PointToClient(new Point(drgevent.X, drgevent.Y));
      return new DragEventArgs(drgevent.Data, drgevent.KeyState, p.X, p.Y, drgevent.AllowedEffect, drgevent.Effect);
    }

    /// <summary>
    /// A mouse move event provider that filters out redundant and excessive mouse events, improving performance.
    /// </summary>
    [Category("Mouse"), Description("A mouse move event provider that filters out redundant and excessive mouse events, improving performance.")]
    public event MouseEventHandler IdleMouseMove;

    /// <summary>
    /// A drag over event specified in client coordinates.
    /// </summary>
    [Category("DragDrop"), Description("A drag over event specified in client coordinates.")]
    public event DragEventHandler ClientDragOver;
    /// <summary>
    /// A drag over event provider that filters out excessive drag events, improving performance.
    /// </summary>
    [Category("DragDrop"), Description("A drag over event provider that filters out excessive drag events, improving performance.")]
    public event DragEventHandler ClientIdleDragOver;
    /// <summary>
    /// A DragDrop event specified in client coordinates.
    /// </summary>
    [Category("DragDrop"), Description("A DragDrop event specified in client coordinates.")]
    public event DragEventHandler ClientDragDrop;

    /// <summary>
    /// Raises the <see cref="PictureMouseEnter"/> event.
    /// </summary>
    public virtual void OnPictureMouseEnter(InputEventArgs args) {
      InputEventHandler eh = Events[mouseEnterEvent] as InputEventHandler;
      if (eh != null) {
        eh(this, args);
      }
    }

    /// <summary>
    /// Raises the <see cref="PictureMouseLeave"/> event.
    /// </summary>
    public virtual void OnPictureMouseLeave(InputEventArgs args) {
      InputEventHandler eh = Events[mouseLeaveEvent] as InputEventHandler;
      if (eh != null) {
        eh(this, args);
      }
    }

    /// <summary>
    /// Raises the <see cref="PictureMouseDown"/> event.
    /// </summary>
    public virtual void OnPictureMouseDown(ElementMouseEventArgs args) {
      ElementMouseEventHandler eh = Events[mouseDownEvent] as ElementMouseEventHandler;
      if (eh != null) {
        eh(this, args);
      }
    }

    /// <summary>
    /// Raises the <see cref="PictureMouseMove"/> event.
    /// </summary>
    public virtual void OnPictureMouseMove(ElementMouseEventArgs args) {
      if (PictureMouseMove != null)
        PictureMouseMove(this, args);
    }

    /// <summary>
    /// Raises the <see cref="PictureMouseUp"/> event.
    /// </summary>
    public virtual void OnPictureMouseUp(ElementMouseEventArgs args) {
      ElementMouseEventHandler eh = Events[mouseUpEvent] as ElementMouseEventHandler;
      if (eh != null) {
        eh(this, args);
      }
    }

    /// <summary>
    /// Raises the <see cref="PictureMouseWheel"/> event.
    /// </summary>
    public virtual void OnPictureMouseWheel(ElementMouseEventArgs args) {
      ElementMouseEventHandler eh = Events[mouseWheelEvent] as ElementMouseEventHandler;
      if (eh != null) {
        eh(this, args);
      }
    }

    /// <summary>
    /// Raises the <see cref="PictureMouseHover"/> event.
    /// </summary>
    public virtual void OnPictureMouseHover(InputEventArgs args) {
      InputEventHandler eh = Events[mouseHoverEvent] as InputEventHandler;
      if (eh != null) {
        eh(this, args);
      }
    }

    /// <summary>
    /// Raises the <see cref="PictureClick"/> event.
    /// </summary>
    public virtual void OnPictureClick(InputEventArgs args) {
      InputEventHandler eh = Events[clickEvent] as InputEventHandler;
      if (eh != null) {
        eh(this, args);
      }
    }

    /// <summary>
    /// Raises the <see cref="PictureDoubleClick"/> event.
    /// </summary>
    public virtual void OnPictureDoubleClick(InputEventArgs args) {
      InputEventHandler eh = Events[doubleClickEvent] as InputEventHandler;
      if (eh != null) {
        eh(this, args);
      }
    }

    /// <summary>
    /// This member overrides Control.OnPaint.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e) {
      Check.ArgumentNotNull(e, "e");
      // Without a picture the background is painted here; with one, nothing is drawn by this
      // method. The Opaque style means the system does not erase the background.
      if (picture == null) {
        PaintBackground(this, e.Graphics);
      }
      base.OnPaint(e);
    }
  }
}
