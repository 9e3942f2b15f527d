/*
 * Tracks the drawing state for one render pass: a stack of Graphics surfaces, stacks of stroke,
 * fill, text appearance and render appearance styles, a matrix stack, clip frames, flag states and
 * parent pixel bounds. Each ValidateAppearance overload combines the new style with the top of its
 * stack and pushes the result, and the matching Pop method disposes that top and removes it. Pens,
 * brushes and the font are built from the top style on first read, and pushes, pops and matrix
 * changes drop or flag them for rebuilding. The world-to-device matrix and its inverse are
 * recomputed whenever the top matrix or the page-to-device scaling changes, and pixel snapping
 * maps coordinates through them to land on device pixels. ResetState returns every stack to the
 * shared static defaults, and Dispose runs it before releasing the stacks.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using Belvefen.Drawing.Styles;

namespace Belvefen.Drawing
{
  public sealed partial class DrawContext : DrawContextBase, IDisposable
  {
    #region Internal fields

    /// <summary>
    /// Shared by every context. ResetStroke pushes this exact instance, and the Pen getter compares
    /// by reference against it to hand out the static defaultPen instead of building a new pen.
    /// </summary>
    internal static readonly Stroke defaultStroke = CreateDefaultStroke();

    /// <summary>
    /// Compared by reference in the Brush getter so that the default fill always maps to the static
    /// defaultBrush.
    /// </summary>
    internal static readonly Belvefen.Drawing.Styles.Fill defaultFill = new SolidFill(SolidFill.DefaultColor);

    /// <summary>
    /// Pushed by ResetRenderAppearance as the bottom of the render appearance stack, so
    /// anti-aliasing is on unless a pushed appearance changes it.
    /// </summary>
    internal static readonly RenderAppearance defaultRenderAppearance =
      new RenderAppearance(SmoothingMode.AntiAlias, PixelOffsetMode.None, CompositingQuality.AssumeLinear);
    
    /// <summary>
    /// Bottom of the text appearance stack after a reset; the Font, TextBrush and
    /// ResetTextAppearance paths compare against this instance by reference.
    /// </summary>
    internal static readonly TextAppearance defaultTextAppearance = CreateDefaultTextAppearance();
    /// <summary>
    /// While true, GetElementStrokeBounds and GetElementFillBounds answer from the stored text
    /// bounds instead of the current leaf's bounds.
    /// </summary>
    internal bool InTextMode;
    /// <summary>
    /// While true, ValidateAppearance(Fill), PopFill and ResetFill return without touching the
    /// brush stack, so each fill push and its pop must happen under the same value of this flag or
    /// the stack goes out of balance.
    /// </summary>
    internal bool fillSuppressed;
    /// <summary>
    /// Holds the last result of ComposeFlagsStored or ComposeInverseFlagsStored; those methods do
    /// not change the flag stack.
    /// </summary>
    internal ElementFlags lastComposed;

    #endregion

    #region Private fields

    /// <summary>
    /// These static pens, brushes and the font are built once from the defaults and shared by all
    /// contexts, which is why ResetPen, ResetBrush, ResetTextBrush and ResetTextPen skip disposing
    /// them by comparing references.
    /// </summary>
    private static readonly Pen defaultPen = defaultStroke.ToPen();
    private static readonly Brush defaultBrush = defaultFill.ToBrush();
    private static readonly Brush defaultTextBrush = CreateDefaultTextBrush();

    private static readonly Pen defaultTextPen = defaultTextAppearance.ToPen();
    private static readonly Font defaultFont = defaultTextAppearance.ToFont();
    /// <summary>
    /// Surfaces pushed by PushGraphics; the top is mirrored in graphics. Dispose sets this field to
    /// null and checks it on entry, so a second Dispose call does nothing.
    /// </summary>
    private Stack graphicsStack = new Stack();
    private Graphics graphics;
    /// <summary>
    /// Declared after the default fields because static field initializers run in textual order and
    /// the constructor's ResetState reads defaultStroke, defaultPen, defaultTextBrush and the other
    /// defaults above.
    /// </summary>
    internal static readonly DrawContext PrimaryContext = new DrawContext();
    internal static readonly DrawContext SecondaryContext = new DrawContext();
    /// <summary>
    /// Null after every reset. AddClipRectangle, AddOuterClipRectangle and IntersectsClipRegion use
    /// it directly, so SetClipRegionState must supply it first; PushClip and PopClip skip it when
    /// null.
    /// </summary>
    private ClipRegionState clippingData;
    /// <summary>
    /// One frame per PushClip, holding the Graphics clip region as it was before that push together
    /// with two device rectangles.
    /// </summary>
    private ClipFrameStack clipManager;
    private LeafElement currentElement;
    /// <summary>
    /// Scale from page units to device pixels; it forms the last factor of both the system matrix
    /// and the FMatrix pair built by UpdateMatrices.
    /// </summary>
    private Scaling pageToDeviceScaling = Scaling.Identity;
    private ElementGroup drawListPreparer;
    private ElementStateStack contextFlags;
    /// <summary>
    /// After ResetState this stack is empty, so EnterEmptyPixelBounds must run before
    /// GetParentPixelBounds or SetParentPixelBounds.
    /// </summary>
    private RectangleStack parentPixelBounds;
    
    private PathHitRegion hitTester;
    /// <summary>
    /// The top of strokeStack is the effective Stroke; stroke caches the Pen built from it, and
    /// null means the next Pen read rebuilds it.
    /// </summary>
    private Stack strokeStack = new Stack();
    /// <summary>
    /// Together with savedStrokeLineJoinIsSet, holds the one line join saved by ApplyRoundLineJoin;
    /// there is a single slot, so those calls do not nest.
    /// </summary>
    private LineJoin strokeLineJoin = LineJoin.Round;
    private bool savedStrokeLineJoinIsSet;
    private Pen stroke;
    /// <summary>
    /// False means the cached pen's width must be recomputed on the next Pen read;
    /// SetWorldXpageToDeviceMatrix clears it whenever the transform changes.
    /// </summary>
    private bool strokeShouldApplyScaling;
    private Stack brushStack = new Stack();
    private Brush brush;
    /// <summary>
    /// Set through CreateBrush's out parameter; while true ResetBrush drops the brush without
    /// disposing it.
    /// </summary>
    private bool brushIsShared;
    private Stack renderAppearanceStack = new Stack();
    /// <summary>
    /// Copied from the top render appearance on each push, pop and reset; all the snapping methods
    /// branch on it.
    /// </summary>
    private PixelSnapMode pixelSnapMode = PixelSnapMode.None;

    private MatrixStack matrixManager;
    /// <summary>
    /// Cached product of the Graphics transform and the page scaling, returned by
    /// WorldToDeviceSystemMatrix. worldXpageToDeviceMatrixIsSet marks it valid and is cleared on
    /// any change to the transform, the scaling or the picture units.
    /// </summary>
    private Matrix saved_worldXpageToDeviceMatrix;
    private Matrix worldXpageToDeviceMatrix;
    private bool worldXpageToDeviceMatrixIsSet;
    /// <summary>
    /// Float forms of the full world-to-device transform and its inverse, kept in step by
    /// UpdateMatrices; the snapping code converts through both.
    /// </summary>
    private FMatrix worldToDeviceMatrix = FMatrix.Identity;
    private FMatrix deviceToWorldMatrix = FMatrix.Identity;

    private TextContentNode textOutputter;
    private BitmapCache cache;

    private Stack textAppearanceStack = new Stack();
    private Brush textBrush;
    /// <summary>
    /// ResetTextBrush disposes the cached text brush only when this is false, then clears it.
    /// </summary>
    private bool textBrushMustBeDisposed;
    private Pen textPen;
    private bool textPenShouldApplyScaling;
    private Font textFont;
    /// <summary>
    /// Text fill bounds stored by DrawText or SetDrawTextBounds; in text mode they stand in for the
    /// element bounds.
    /// </summary>
    private FRectangle fillBounds;
    /// <summary>
    /// Running device offsets changed by AddDeviceTranslation and SubtractDeviceTranslation; this
    /// code stores them but does not feed them into any matrix.
    /// </summary>
    private int deviceTranslationX = 0;
    private int deviceTranslationY = 0;

    #endregion

    /// <summary>
    /// Allocates fresh stacks and then calls ResetState, which pushes the default styles; without
    /// that, the Stroke, Fill, TextAppearance and RenderAppearance getters would peek at empty
    /// stacks.
    /// </summary>
    internal DrawContext()
    {
      this.graphicsStack = new Stack();
      this.clipManager = new ClipFrameStack();
      this.contextFlags = new ElementStateStack();
      this.parentPixelBounds = new RectangleStack();
      this.strokeStack = new Stack();
      this.brushStack = new Stack();
      this.textAppearanceStack = new Stack();
      this.renderAppearanceStack = new Stack();
      this.matrixManager = new MatrixStack();
      this.saved_worldXpageToDeviceMatrix = new Matrix();
      this.worldToDeviceMatrix = FMatrix.Identity;
      this.deviceToWorldMatrix = FMatrix.Identity;
      this.pageToDeviceScaling = Scaling.Identity;

      this.ResetState();
    }

    /// <summary>
    /// The disposal flag is discarded because the brush lives in a static field for the whole
    /// process; null is passed where a context would otherwise go.
    /// </summary>
    private static Brush CreateDefaultTextBrush()
    {
      bool disposeRequired;
      return defaultTextAppearance.GetBrush(null, out disposeRequired);
    }

    private static Stroke CreateDefaultStroke()
    {
      return new Stroke {Width = 0};
    }

    private static TextAppearance CreateDefaultTextAppearance()
    {
      TextAppearance ret = new TextAppearance(TextAppearance.DefaultColor);
      ret.RenderingHint = TextRenderingHint.SystemDefault;
      return ret;
    }

    /// <summary>
    /// Clears every stack and cache back to defaults. Each reset runs under its own try, so one
    /// failure does not stop the others. The matrix reset runs first because the later resets use
    /// the cached matrices, and the clip frames are popped while the surface is still held.
    /// </summary>
    internal override void ResetState()
    {
      // The try blocks below let each stack reset run even if an earlier one throws.
      base.ResetState();

      try { ResetMatrix(); } catch { }
      try { ResetPageUnitScale(); } catch { }
      try { ResetClip(); } catch { }
      try { ResetGraphics(); } catch { }
      try { ResetFlags(); } catch { }
      try { ResetParentPixelBounds(); } catch { }
      try { ResetStroke(); } catch { }
      try { ResetFill(); } catch { }
      try { ResetTextAppearance(); } catch { }
      try { ResetRenderAppearance(); } catch { }

      // These plain property resets are not wrapped in try blocks, so an exception from any of
      // them propagates, but only after all the stack resets above have run.
      clippingData = null;
      ResetPrepareDrawListProperty();
      ResetHitPathProperty();
      ResetTextProperty();
      ResetCacheProperty();
      ResetDeviceTranslation();
      currentElement = null;
      this.fillSuppressed = false;
      this.InTextMode = false;
    }

    /// <summary>
    /// ResetState must run while the stacks still exist because every reset method uses them. Only
    /// saved_worldXpageToDeviceMatrix is disposed here, since it is the one matrix this class
    /// allocates itself.
    /// </summary>
    public void Dispose()
    {
      if (graphicsStack == null)
      {
        return;
      }

      ResetState();

      this.graphicsStack = null;
      this.clipManager = null;
      this.contextFlags = null;
      this.parentPixelBounds = null;
      this.strokeStack = null;
      this.brushStack = null;
      this.textAppearanceStack = null;
      this.renderAppearanceStack = null;
      this.matrixManager = null;
      this.saved_worldXpageToDeviceMatrix.Dispose();
      this.saved_worldXpageToDeviceMatrix = null;
    }

    internal ClipRegionState GetClipRegionState()
    {
      return clippingData;
    }

    internal void SetClipRegionState(ClipRegionState data)
    {
      clippingData = data;
    }

    internal void AddClipRectangle(System.Drawing.Rectangle clipRectangle)
    {
      clippingData.ClipTo(clipRectangle);
    }

    internal void AddOuterClipRectangle(System.Drawing.Rectangle clipRectangle)
    {
      clippingData.ClipToOuter(clipRectangle);
    }

    public bool IntersectsClipRegion(System.Drawing.Rectangle deviceRectangle)
    {
      return clippingData.IntersectsClip(deviceRectangle);
    }

    /// <summary>
    /// True while at least one surface is on the graphics stack.
    /// </summary>
    public bool InDisplayPass
    {
      get
      {
        return graphics != null;
      }
    }

    public Graphics Graphics
    {
      get
      {
        return graphics;
      }
    }

    /// <summary>
    /// A nested surface takes on the current surface's page unit and page scale so that both
    /// measure in the same units. The unit is written only when it differs, while the scale is
    /// always copied. The current render and text appearances then apply their settings to the new
    /// surface before it becomes the top.
    /// </summary>
    internal void PushGraphics(Graphics graphics)
    {
      if (this.graphics != null)
      {
        GraphicsUnit oldGraphicsUnit = this.graphics.PageUnit;
        if (oldGraphicsUnit != graphics.PageUnit)
        {
          graphics.PageUnit = oldGraphicsUnit;
        }

        graphics.PageScale = this.graphics.PageScale;
      }

      RenderAppearance.ModifyGraphics(graphics);
      TextAppearance.ModifyGraphics(graphics);

      graphicsStack.Push(graphics);
      this.graphics = graphics;
    }

    /// <summary>
    /// Pops the top surface and falls back to the one below, or to null when none is left, which
    /// ends the display pass. Stack.Pop throws InvalidOperationException on an empty stack.
    /// </summary>
    internal void PopPicture()
    {
      graphicsStack.Pop();
      if (graphicsStack.Count == 0)
      {
        graphics = null;
      }
      else
      {
        graphics = (Graphics)graphicsStack.Peek();
      }
    }

    private void ResetGraphics()
    {
      graphicsStack.Clear();
      graphics = null;
    }

    internal LeafElement GetCurrentLeaf()
    {
      return currentElement;
    }

    internal void SetCurrentLeaf(LeafElement element)
    {
      this.currentElement = element;
    }

    /// <summary>
    /// The current leaf's bounds are snapped according to pixelSnapMode and then widened by the
    /// current stroke. In text mode the stored text bounds are used instead, and with no leaf the
    /// result is FRectangle.Empty.
    /// </summary>
    internal FRectangle GetElementStrokeBounds()
    {
      if (InTextMode)
      {
        return GetTextStrokeBounds();
      }

      Element element = this.GetCurrentLeaf();

      if (element == null)
      {
        return FRectangle.Empty;
      }
      else
      {
        FRectangle bounds = element.Bounds;
        SnapRectangle(ref bounds);
        Stroke.InflateBounds(this, ref bounds);
        return bounds;
      }
    }

    /// <summary>
    /// Maps a rectangle given relative to the stroke bounds into absolute coordinates inside them.
    /// </summary>
    internal FRectangle RelativeToAbsoluteStrokeBounds(FRectangle relativeRectangle)
    {
      return relativeRectangle.RelativeToAbsoluteRectangle(this.GetElementStrokeBounds());
    }

    /// <summary>
    /// Same as the stroke bounds but without stroke inflation; in text mode it returns the stored
    /// fillBounds.
    /// </summary>
    internal FRectangle GetElementFillBounds()
    {
      if (InTextMode)
      {
        return this.GetDrawTextBounds();
      }

      Element element = this.GetCurrentLeaf();

      if (element == null)
      {
        return FRectangle.Empty;
      }
      else
      {
        FRectangle bounds = element.Bounds;
        SnapRectangle(ref bounds);
        return bounds;
      }
    }

    internal FRectangle RelativeToAbsoluteFillBounds(FRectangle relativeRectangle)
    {
      return relativeRectangle.RelativeToAbsoluteRectangle(this.GetElementFillBounds());
    }

    internal FRectangle GetDrawTextBounds()
    {
      return this.fillBounds;
    }

    internal void SetDrawTextBounds(FRectangle drawTextBounds)
    {
      this.fillBounds = drawTextBounds;
    }

    /// <summary>
    /// With no text stroke, the stroke bounds equal the fill bounds. Otherwise a copy of fillBounds
    /// is widened, and the stored field stays unchanged.
    /// </summary>
    internal FRectangle GetTextStrokeBounds()
    {
      Belvefen.Drawing.Styles.Stroke stroke = this.TextAppearance.Stroke;
      if (stroke == null)
      {
        return this.fillBounds;
      }

      FRectangle bounds = this.fillBounds;
      stroke.InflateBounds(this, ref bounds);

      return bounds;
    }

    /// <summary>
    /// Returns the world length of roughly one device unit. With no transform, or an identity top
    /// matrix, it takes the larger of 1/X and 1/Y of the page scaling. Otherwise it adds and
    /// subtracts the two basis vectors and divides the square root of 2 by the longer result.
    /// Example: a uniform scale of 2 gives bases (2,0) and (0,2); both (2,2) and (-2,2) have length
    /// 2.828, and 1.414/2.828 gives 0.5.
    /// </summary>
    internal float GetWorldScale()
    {
      if (worldXpageToDeviceMatrix == null || matrixManager.GetTopFMatrix().IsIdentity)
      {
        return ScalingParamWithoutMatrix;
      }

      Vector vertical, horizontal, tmp;
      FMatrix world = this.WorldToDeviceMatrix;
      vertical = world.XBasis;
      horizontal = world.YBasis;
      double theDivisor = CoordMath.Sqrt2;
      tmp = vertical + horizontal;
      double sum = tmp.Length;
      tmp = horizontal - vertical;
      return (float)(theDivisor / Math.Max(sum, tmp.Length));
    }

    private float ScalingParamWithoutMatrix
    {
      get {
        // Example: a scaling of (2,4) gives 0.5 and 0.25, and the larger value, 0.5, is returned.
        float horizontal = 1 / pageToDeviceScaling.X;
        float vertical = 1 / pageToDeviceScaling.Y;
        return (horizontal > vertical) ? horizontal : vertical;
      }
    }

    /// <summary>
    /// Applies the picture's unit and scale to the current surface without deriving the scaling
    /// from the DPI, then uses the scaling the picture itself reports. It needs a current Graphics.
    /// </summary>
    internal void PushPicture(Picture picture)
    {
      ApplyPictureUnits(picture, false);
      SetPageToDeviceScaling(picture.GetPageToDeviceScaling());
    }

    /// <summary>
    /// A Display unit or a scale of 1 leaves the surface's existing values alone. The cached system
    /// matrix is invalidated either way, because the unit and scale change what the Graphics draws.
    /// The scaling is derived from the unit, the scale and the surface DPI only when asked.
    /// </summary>
    internal void ApplyPictureUnits(Picture picture, bool configurePageToDeviceScaling)
    {
      GraphicsUnit pageUnit = picture.PageUnit;
      if (pageUnit != System.Drawing.GraphicsUnit.Display) {
        graphics.PageUnit = pageUnit;
      }

      float pageScale = picture.PageScale;
      if (pageScale != 1)
      {
        graphics.PageScale = pageScale;
      }

      if (worldXpageToDeviceMatrixIsSet)
      {
        worldXpageToDeviceMatrixIsSet = false;
      }

      if (configurePageToDeviceScaling)
      {
        SetPageToDeviceScaling(CoordMath.GetPageToDeviceScaling(pageUnit, pageScale, new Scaling(graphics.DpiX, graphics.DpiY)));
      }
    }

    /// <summary>
    /// Puts the surface back to Display units at scale 1, ignoring any GDI+ error, and resets the
    /// scaling to identity even when there is no surface.
    /// </summary>
    internal void ResetPageUnitScale()
    {
      if (graphics != null)
      {
        try
        {
          if (graphics.PageUnit != GraphicsUnit.Display)
          {
            graphics.PageUnit = GraphicsUnit.Display;
          }

          graphics.PageScale = 1;
        }
        catch { }
      }

      SetPageToDeviceScaling(Scaling.Identity);
    }

    public Scaling PageToDeviceScaling
    {
      get
      {
        return pageToDeviceScaling;
      }
    }

    /// <summary>
    /// An equal value returns early so that the cached matrices survive; any other value
    /// invalidates the system matrix and recomputes the FMatrix pair.
    /// </summary>
    private void SetPageToDeviceScaling(Scaling value)
    {
      if (this.pageToDeviceScaling == value)
      {
        return;
      }

      this.pageToDeviceScaling = value;

      if (worldXpageToDeviceMatrixIsSet)
      {
        worldXpageToDeviceMatrixIsSet = false;
      }

      UpdateMatrices();
    }

    internal ElementGroup GetPrepareDrawList()
    {
      return this.drawListPreparer;
    }

    internal void SetPrepareDrawList(ElementGroup prepareDrawListProcessor)
    {
      this.drawListPreparer = prepareDrawListProcessor;
    }

    private void ResetPrepareDrawListProperty()
    {
      this.drawListPreparer = null;
    }

    /// <summary>
    /// ComposeFlags, ComposeInverseFlags, SaveFlags and RestoreFlags each call a Push method on the
    /// flag stack, and ClearFlags pops its top, so callers pair them.
    /// </summary>
    internal ElementFlags ComposeFlags(ElementFlags flags)
    {
      return contextFlags.PushTransformed(flags);
    }

    internal ElementFlags ComposeInverseFlags(ElementFlags flags)
    {
      return contextFlags.PushMerged(flags);
    }

    internal void SaveFlags()
    {
      contextFlags.PushStampedState();
    }

    internal void RestoreFlags()
    {
      contextFlags.PushPendingState();
    }

    internal void ClearFlags()
    {
      contextFlags.Pop();
    }

    /// <summary>
    /// Unlike ComposeFlags, this leaves the flag stack as it is; it merges with the current state
    /// and records the result in lastComposed.
    /// </summary>
    internal ElementFlags ComposeFlagsStored(ElementFlags flags)
    {
      return this.lastComposed = flags.Merge(contextFlags.GetCurrent());
    }

    internal ElementFlags ComposeInverseFlagsStored(ElementFlags flags)
    {
      return this.lastComposed = flags.Intersect(contextFlags.GetCurrent());
    }

    private void ResetFlags()
    {
      contextFlags.Clear();
    }

    internal System.Drawing.Rectangle GetParentPixelBounds()
    {
      return parentPixelBounds.Peek();
    }

    internal void SetParentPixelBounds(System.Drawing.Rectangle deviceParentPixelBounds)
    {
      // Unions into the top entry instead of replacing it, so successive children widen the
      // enclosing extent that began as Rectangle.Empty in EnterEmptyPixelBounds.
      this.parentPixelBounds.Union(deviceParentPixelBounds);
    }

    internal void EnterEmptyPixelBounds()
    {
      this.parentPixelBounds.Push(System.Drawing.Rectangle.Empty);
    }

    internal void ExitPixelBounds()
    {
      this.parentPixelBounds.Pop();
    }

    private void ResetParentPixelBounds()
    {
      parentPixelBounds.Clear();
    }

    internal PathHitRegion GetHitPath()
    {
      return hitTester;
    }

    internal void SetHitPath(PathHitRegion hitTester)
    {
      this.hitTester = hitTester;
    }

    internal void ResetHitPathProperty()
    {
      hitTester = null;
    }

    internal TextContentNode GetTextLayoutProperty()
    {
      return textOutputter;
    }

    internal void SetTextLayoutProperty(TextContentNode textOutputter)
    {
      this.textOutputter = textOutputter;
    }

    internal void ResetTextProperty()
    {
      textOutputter = null;
    }

    internal BitmapCache GetCacheProperty() {
      return this.cache;
    }

    internal void SetCacheProperty(BitmapCache cache) {
      this.cache = cache;
    }

    internal void ResetCacheProperty() {
      this.cache = null;
    }

    /// <summary>
    /// A stroke with content drops the cached pen on every read so that it is rebuilt. The default
    /// stroke maps to the shared defaultPen. A new pen gets its width set with initial true; a
    /// cached pen whose scaling flag was cleared by a transform change gets its width recomputed.
    /// </summary>
    public Pen Pen
    {
      get
      {
        Belvefen.Drawing.Styles.Stroke stroke = this.Stroke;

        if (stroke.HasContent())
        {
          ResetPen();
        }

        if (this.stroke == null)
        {
          if (stroke == defaultStroke)
          {
            this.stroke = defaultPen;
          }
          else
          {
            this.stroke = stroke.CreatePen(this);
          }

          UpdatePen(stroke, this.stroke, true, out this.strokeShouldApplyScaling);
        }
        else if (!this.strokeShouldApplyScaling)
        {
          UpdatePen(stroke, this.stroke, false, out this.strokeShouldApplyScaling);
        }

        return this.stroke;
      }
    }

    /// <summary>
    /// The width is scaled by GetEffectiveWidth only when a transform is set, the stroke does not
    /// transform its own width, and its width is nonzero. Otherwise a reused pen is reset to the
    /// plain width, while a new pen keeps the width it was created with. The flag always ends true,
    /// so later reads skip this until the transform changes again.
    /// </summary>
    private void UpdatePen(Belvefen.Drawing.Styles.Stroke stroke, Pen pen, bool initial, out bool shouldApplyScaling)
    {
      if (this.worldXpageToDeviceMatrix == null || stroke.TransformWidth || stroke.Width == 0)
      {
        if (!initial)
        {
          pen.Width = stroke.Width;
        }
      }
      else
      {
        pen.Width = stroke.GetEffectiveWidth(this);
      }

      shouldApplyScaling = true;
    }

    public Belvefen.Drawing.Styles.Stroke Stroke
    {
      get
      {
        return (Belvefen.Drawing.Styles.Stroke)strokeStack.Peek();
      }
    }

    internal override void ValidateAppearance(Belvefen.Drawing.Styles.Stroke stroke)
    {
      // The pushed stroke is the new stroke combined with the current top, so values it leaves
      // unset come from outer levels. The cached pen is dropped so that the next Pen read reflects
      // the push.
      strokeStack.Push(stroke.MergeWith(Stroke, this));
      ResetPen();
    }

    /// <summary>
    /// Disposes the top stroke before popping it, so a stroke pushed here must not be used after
    /// its pop.
    /// </summary>
    internal void PopStroke()
    {
        Stroke.Dispose();
      strokeStack.Pop();
      ResetPen();
    }

    /// <summary>
    /// defaultPen is assigned after ResetPen so that the next Pen read reuses it without building a
    /// new one.
    /// </summary>
    private void ResetStroke()
    {
      strokeStack.Clear();
      strokeStack.Push(defaultStroke);
      ResetPen();
      stroke = defaultPen;
    }

    /// <summary>
    /// Forces round joins on both the top stroke style and any cached pen, saving the previous join
    /// and whether it was set explicitly. RestoreLineJoin must follow while the same stroke is
    /// still on top.
    /// </summary>
    internal void ApplyRoundLineJoin()
    {
      Belvefen.Drawing.Styles.Stroke stroke = this.Stroke;
      this.savedStrokeLineJoinIsSet = stroke.LineJoinIsSet;
      this.strokeLineJoin = stroke.LineJoin;
      this.Stroke.LineJoin = LineJoin.Round;
      if (this.stroke != null)
      {
        this.stroke.LineJoin = LineJoin.Round;
      }
    }

    /// Undoes ApplyRoundLineJoin.
    internal void RestoreLineJoin()
    {
      // The join is cleared first and then reapplied only if it was explicitly set, so an
      // inherited join stays inherited. The cached pen, however, always gets the saved join.
      Stroke.ResetLineJoin();
      if (this.savedStrokeLineJoinIsSet)
      {
        this.Stroke.LineJoin = this.strokeLineJoin;
      }
      if (this.stroke != null)
      {
        this.stroke.LineJoin = this.strokeLineJoin;
      }
    }

    /// <summary>
    /// The shared defaultPen is never disposed, since every context uses it.
    /// </summary>
    private void ResetPen()
    {
      if (stroke != null && stroke != defaultPen)
      {
        stroke.Dispose();
      }

      stroke = null;
    }

    internal bool IsStrokeInvisible()
    {
      return Stroke.IsInvisible;
    }

    /// <summary>Returns the effective, inherited stroke suitable for the given element
    /// style.</summary>
    public Belvefen.Drawing.Styles.Stroke GetDisplayedStroke(string styleName)
    {
      return (Belvefen.Drawing.Styles.Stroke) GetDisplayedInheritedAppearance(styleName, StyleKind.Stroke);
    }

    /// <summary>
    /// The local stroke is pushed only for the lookup. The finally block pops it, so the stack is
    /// unchanged even when the lookup throws.
    /// </summary>
    public Belvefen.Drawing.Styles.Stroke GetDisplayedStroke(string styleName, Belvefen.Drawing.Styles.Stroke localStroke)
    {
      if (localStroke != null)
      {
        ValidateAppearance(localStroke);
      }

      try {
        return (Belvefen.Drawing.Styles.Stroke) GetDisplayedInheritedAppearance(styleName, StyleKind.Stroke);
      } finally {
        if (localStroke != null) {
          PopStroke();
        }
      }
    }

    /// <summary>
    /// Built lazily; a parent-owned fill rebuilds the brush on every read. brushIsShared is
    /// set by the fill when the brush is created.
    /// </summary>
    public Brush Brush
    {
      get
      {
        Belvefen.Drawing.Styles.Fill fill = this.Fill;

        if (fill.IsParentOwned())
        {
          ResetBrush();
        }

        if (this.brush == null)
        {
          // The default fill always maps to the shared static brush, which ResetBrush never
          // disposes.
          if (fill == defaultFill)
          {
            this.brush = defaultBrush;
          }
          else
          {
            this.brush = fill.CreateBrush(this, BoundsSource.ElementFill, out this.brushIsShared);
          }
        }

        return this.brush;
      }
    }

    public Belvefen.Drawing.Styles.Fill Fill
    {
      get
      {
        return (Belvefen.Drawing.Styles.Fill)brushStack.Peek();
      }
    }

    /// <summary>
    /// While fill is suppressed the call is ignored and nothing is pushed; otherwise the new fill
    /// is resolved against the current top, pushed, and the cached brush dropped.
    /// </summary>
    internal override void ValidateAppearance(Belvefen.Drawing.Styles.Fill fill)
    {
      if (fillSuppressed)
      {
        return;
      }

      brushStack.Push(fill.ResolveFill(Fill, this));
      ResetBrush();
    }

    /// <summary>
    /// Suppression skips the pop too, which keeps the pair balanced only if the flag did not change
    /// between push and pop.
    /// </summary>
    internal void PopFill()
    {
      if (fillSuppressed) {
        return;
      }
      Fill.Dispose();
      brushStack.Pop();
      ResetBrush();
    }

    /// <summary>
    /// ResetState clears fillSuppressed only after it calls this method, so a reset made while fill
    /// is suppressed leaves the fill stack as it was.
    /// </summary>
    internal void ResetFill()
    {
      if (fillSuppressed)
      {
        return;
      }

      brushStack.Clear();
      brushStack.Push(defaultFill);
      ResetBrush();
      brush = defaultBrush;
    }

    /// <summary>
    /// Brushes marked shared and the static default brush are dropped without disposing; the shared
    /// mark is cleared for the next brush.
    /// </summary>
    private void ResetBrush()
    {
      if (brush != null && !brushIsShared && brush != defaultBrush)
      {
        brush.Dispose();
      }

      brush = null;

      if (brushIsShared)
      {
        brushIsShared = false;
      }
    }

    internal bool IsFillInvisible()
    {
      return Fill.IsInvisible;
    }

    /// <summary>Returns the effective, inherited fill suitable for the given element
    /// style.</summary>
    public Belvefen.Drawing.Styles.Fill GetDisplayedFill(string styleName)
    {
      return GetDisplayedFill(styleName, null);
    }

    /// <summary>
    /// Same temporary push and pop in a finally block as GetDisplayedStroke, here on the fill stack
    /// and subject to fillSuppressed.
    /// </summary>
    public Belvefen.Drawing.Styles.Fill GetDisplayedFill(string styleName, Belvefen.Drawing.Styles.Fill localFill)
    {
      if (localFill != null)
      {
        ValidateAppearance(localFill);
      }

      try {
        return (Belvefen.Drawing.Styles.Fill)GetDisplayedInheritedAppearance(styleName, StyleKind.Fill);
      } finally {
        if (localFill != null) {
          PopFill();
        }
      }
    }

    /// <summary>
    /// Same lazy pattern as Brush: an appearance with content forces a rebuild on every read, the
    /// default appearance maps to the static brush, and any other appearance builds one and reports
    /// through textBrushMustBeDisposed.
    /// </summary>
    public Brush TextBrush
    {
      get
      {
        Belvefen.Drawing.Styles.TextAppearance textAppearance = this.TextAppearance;

        if (textAppearance.HasContent())
        {
          ResetTextBrush();
        }

        if (this.textBrush == null)
        {
          if (textAppearance == defaultTextAppearance)
          {
            this.textBrush = defaultTextBrush;
          }
          else
          {
            this.textBrush = textAppearance.GetBrush(this, out this.textBrushMustBeDisposed);
          }
        }

        return this.textBrush;
      }
    }

    /// <summary>
    /// With no text stroke the shared defaultTextPen is returned and the cached textPen is left
    /// untouched. Otherwise the width follows the same UpdatePen rule as Pen, tracked by its own
    /// scaling flag.
    /// </summary>
    public Pen TextPen
    {
      get
      {
        Belvefen.Drawing.Styles.Stroke stroke = this.TextAppearance.Stroke;

        if (stroke == null)
        {
          return defaultTextPen;
        }

        if (stroke.HasContent())
        {
          ResetTextPen();
        }

        if (this.textPen == null)
        {
          this.textPen = stroke.CreatePenForContext(this);

          UpdatePen(stroke, this.textPen, true, out this.textPenShouldApplyScaling);
        }
        else if (!this.textPenShouldApplyScaling)
        {
          UpdatePen(stroke, this.textPen, false, out this.textPenShouldApplyScaling);
        }

        return this.textPen;
      }
    }

    /// <summary>
    /// The font is cached until a text appearance push, pop or reset sets it to null. Those paths
    /// do not dispose it, and a non-default appearance gets its font from FontCache.
    /// </summary>
    public Font Font
    {
      get
      {
        if (this.textFont == null)
        {
          Belvefen.Drawing.Styles.TextAppearance textAppearance = this.TextAppearance;
          if (textAppearance == defaultTextAppearance)
          {
            this.textFont = defaultFont;
          }
          else
          {
            this.textFont = FontCache.GetFont(textAppearance);
          }
        }

        return this.textFont;
      }
    }

    public Belvefen.Drawing.Styles.TextAppearance TextAppearance
    {
      get
      {
        return (Belvefen.Drawing.Styles.TextAppearance)textAppearanceStack.Peek();
      }
    }

    /// <summary>
    /// Merges with the current top, pushes, and applies the result's settings to the current
    /// surface, which is null outside a display pass. The brush, pen and font caches are then
    /// dropped so they follow the new top.
    /// </summary>
    internal override void ValidateAppearance(Belvefen.Drawing.Styles.TextAppearance textAppearance)
    {
      Belvefen.Drawing.Styles.TextAppearance newTextAppearance = textAppearance.Merge(this.TextAppearance, this);

      this.textAppearanceStack.Push(newTextAppearance);

      newTextAppearance.ModifyGraphics(this.graphics);

      ResetTextBrush();
      ResetTextPen();
      this.textFont = null;
    }

    /// <summary>
    /// After the pop, the appearance now on top re-applies its settings so the surface matches the
    /// stack again.
    /// </summary>
    internal void PopTextAppearance()
    {
      TextAppearance.Dispose();

      this.textAppearanceStack.Pop();

      ResetTextBrush();
      ResetTextPen();
      this.textFont = null;

      TextAppearance.ModifyGraphics(this.graphics);
    }

    /// <summary>
    /// The caches are set straight to the static defaults so that the first reads after a reset
    /// build nothing.
    /// </summary>
    internal void ResetTextAppearance()
    {
      this.textAppearanceStack.Clear();
      this.textAppearanceStack.Push(defaultTextAppearance);

      ResetTextBrush();
      ResetTextPen();
      this.textBrush = defaultTextBrush;
      this.textPen = defaultTextPen;
      this.textFont = defaultFont;

      defaultTextAppearance.ModifyGraphics(this.graphics);
    }

    private void ResetTextBrush()
    {
      if (this.textBrush != null && !this.textBrushMustBeDisposed && this.textBrush != defaultTextBrush)
      {
        this.textBrush.Dispose();
      }

      this.textBrush = null;

      if (this.textBrushMustBeDisposed)
      {
        this.textBrushMustBeDisposed = false;
      }
    }

    private void ResetTextPen()
    {
      if (this.textPen != null && this.textPen != defaultTextPen)
      {
        this.textPen.Dispose();
      }

      this.textPen = null;
    }

    /// <summary>Returns the effective, inherited text appearance suitable for the given element
    /// style.</summary> 
    public Belvefen.Drawing.Styles.TextAppearance GetDisplayedTextAppearance(string styleName)
    {
      return (Belvefen.Drawing.Styles.TextAppearance) GetDisplayedInheritedAppearance(styleName, StyleKind.TextAppearance);
    }

    public Belvefen.Drawing.Styles.TextAppearance GetDisplayedTextAppearance(string styleName, Belvefen.Drawing.Styles.TextAppearance localTextAppearance)
    {
      if (localTextAppearance != null)
      {
        ValidateAppearance(localTextAppearance);
      }

      try {
        return (Belvefen.Drawing.Styles.TextAppearance) GetDisplayedInheritedAppearance(styleName, StyleKind.TextAppearance);
      } finally {
        if (localTextAppearance != null) {
          PopTextAppearance();
        }
      }
    }

    public FRectangle GetFullTextBounds(string text, FRectangle layoutRectangle)
    {
      return this.TextAppearance.MeasureText(this, text, layoutRectangle);
    }

    /// <summary>
    /// LayoutText reports fill bounds first and stroke bounds second; this method keeps the second.
    /// </summary>
    internal FRectangle MeasureStrokeBounds(string text, FRectangle layoutRectangle)
    {
      FRectangle dummy, ret;
      this.TextAppearance.LayoutText(this, text, layoutRectangle, out dummy, out ret);
      return ret;
    }

    /// <summary>
    /// The reference point is snapped first when pixel snapping is on, so the measured result
    /// matches what DrawText at the same point produces.
    /// </summary>
    internal FRectangle MeasureStrokeBoundsAt(string text, Vector point)
    {
      FRectangle dummy, ret;
      this.TextAppearance.LayoutTextAt(this, text, GetSnappedReferencePoint(point), out dummy, out ret);
      return ret;
    }

    internal FRectangle MeasureFillBounds(string text, FRectangle layoutRectangle)
    {
      FRectangle strokeBounds, fillBounds;
      this.TextAppearance.LayoutText(this, text, layoutRectangle, out fillBounds, out strokeBounds);
      return fillBounds;
    }

    internal FRectangle  MeasureFillBoundsAt(string text, Vector point)
    {
      FRectangle strokeBounds, fillBounds;
      this.TextAppearance.LayoutTextAt(this, text, GetSnappedReferencePoint(point), out fillBounds, out strokeBounds);
      return fillBounds;
    }

    /// <summary>
    /// Returns the device pixel rectangle that covers the stroke bounds, and hands back the fill
    /// bounds for the matching DrawText call.
    /// </summary>
    public System.Drawing.Rectangle GetTextPixelBounds(string text, FRectangle layoutRectangle, out FRectangle fillBounds)
    {
      FRectangle strokeBounds;
      this.TextAppearance.LayoutText(this, text, layoutRectangle, out fillBounds, out strokeBounds);
      return GetTextPixelBoundsPrivate(strokeBounds);
    }

    public System.Drawing.Rectangle GetTextPixelBounds(string text, Vector point, out FRectangle fillBounds, out FRectangle strokeBounds)
    {
      this.TextAppearance.LayoutTextAt(this, text, GetSnappedReferencePoint(point), out fillBounds, out strokeBounds);
      return GetTextPixelBoundsPrivate(strokeBounds);
    }

    /// <summary>
    /// The device rectangle grows by 2.5 on each side before it is converted to pixels. Example:
    /// device bounds at (10,10) sized 20 by 20 become (7.5,7.5) sized 25 by 25.
    /// </summary>
    private System.Drawing.Rectangle GetTextPixelBoundsPrivate(FRectangle rectangle)
    {
      FRectangle deviceBounds = WorldToDeviceMatrix.TransformRectangle(rectangle);
      deviceBounds.Inflate(2.5f, 2.5f);
      return CoordMath.RectangleDeviceToPixel(deviceBounds);
    }

    /// <summary>Draws text appropriately for the current element style in a manner consistent with
    /// the last call to GetTextPixelBounds.</summary>
    /// <include file="Doc.xml" path="/Comments/string[@name='diAboutUnsupportedText']" />
    public void DrawText(string text, FRectangle layoutRectangle, FRectangle fillBounds)
    {
      // The fill bounds are stored before drawing so that text-mode bounds queries made during the
      // draw return them.
      this.fillBounds = fillBounds;
      this.TextAppearance.DrawText(this, text, layoutRectangle);
    }

    /// <summary>Draws text appropriately for the current element style, in a manner
    /// consistent with the last call to GetTextPixelBounds.</summary>
    /// <include file="Doc.xml" path="/Comments/string[@name='diAboutUnsupportedText']" />
    public void DrawText(string text, Vector point, FRectangle fillBounds)
    {
      this.fillBounds = fillBounds;
      this.TextAppearance.DrawTextAt(this, text, GetSnappedReferencePoint(point));
    }

    /// <summary>
    /// Changes the top text appearance in place instead of pushing a copy. Example: with only
    /// FillText set and a visible stroke, the fill stays visible and the stroke is swapped for a
    /// transparent one; with OutlineText set, StrokeVisible is forced true.
    /// </summary>
    internal void ApplyTextFlags(TextFlags filling)
    {
      TextAppearance appearance = this.TextAppearance;

      appearance.FillVisible = ((filling & TextFlags.FillText) != 0);

      if (appearance.StrokeVisible && ((filling & TextFlags.OutlineText) == 0))
      {
        appearance.Stroke = new Belvefen.Drawing.Styles.Stroke(Color.Transparent);
      }
      else if ((filling & TextFlags.OutlineText) != 0)
      {
        appearance.StrokeVisible = true;
      }
    }

    /// <summary>
    /// Reads the current surface, so it needs a display pass.
    /// </summary>
    internal Scaling GetDeviceDpi()
    {
      return new Scaling(this.graphics.DpiX, this.graphics.DpiY);
    }

    public RenderAppearance RenderAppearance
    {
      get
      {
        return (RenderAppearance)renderAppearanceStack.Peek();
      }
    }

    /// <summary>
    /// Combines with the current top, pushes, applies the result to the surface, and copies its
    /// snap mode so that snapping follows the innermost render appearance.
    /// </summary>
    internal override void ValidateAppearance(RenderAppearance renderAppearance)
    {
      RenderAppearance newRenderAppearance = renderAppearance.Union(this.RenderAppearance);
      this.renderAppearanceStack.Push(newRenderAppearance);

      newRenderAppearance.ModifyGraphics(this.graphics);
      this.pixelSnapMode = newRenderAppearance.PixelSnapMode;
    }

    /// <summary>
    /// After the pop, the new top's settings and snap mode are restored on the surface.
    /// </summary>
    internal void PopRenderAppearance()
    {
      RenderAppearance.Dispose();
      this.renderAppearanceStack.Pop();
      RenderAppearance renderAppearance = this.RenderAppearance;

      renderAppearance.ModifyGraphics(this.graphics);
      this.pixelSnapMode = renderAppearance.PixelSnapMode;
    }

    private void ResetRenderAppearance()
    {
      this.renderAppearanceStack.Clear();
      this.renderAppearanceStack.Push(defaultRenderAppearance);

      defaultRenderAppearance.ModifyGraphics(this.graphics);
      this.pixelSnapMode = defaultRenderAppearance.PixelSnapMode;
    }

    /// <summary>Returns the effective, inherited render appearance suitable for the given element
    /// style.</summary>
    public RenderAppearance GetDisplayedRenderAppearance(string styleName)
    {
      return (RenderAppearance)GetDisplayedInheritedAppearance(styleName, StyleKind.RenderAppearance);
    }

    public RenderAppearance GetDisplayedRenderAppearance(string styleName, RenderAppearance localRenderAppearance)
    {
      if (localRenderAppearance != null)
      {
        ValidateAppearance(localRenderAppearance);
      }

      try
      {
        return (RenderAppearance)GetDisplayedInheritedAppearance(styleName, StyleKind.RenderAppearance);
      }
      finally
      {
        if (localRenderAppearance!=null)
        {
          PopRenderAppearance();
        }
      }
    }

    /// <summary>
    /// When a non-empty name finds a style, its appearances are validated onto the stacks just long
    /// enough to clone the requested top, and the finally block invalidates them again. An empty
    /// name or a missing style clones the current top as it is, and an unknown kind returns null.
    /// </summary>
    private Appearance GetDisplayedInheritedAppearance(string styleName, StyleKind appearanceType)
    {
      Style externalStyle = null;
      if (!string.IsNullOrEmpty(styleName))
      {
        externalStyle = FindStyle(styleName);
      }

      if (externalStyle != null)
      {
        externalStyle.ValidateAppearances((DrawContextBase)this);
      }

      try
      {
        switch (appearanceType)
        {
          case StyleKind.Fill:
            return Fill.Clone();
          case StyleKind.Stroke:
            return Stroke.Clone();
          case StyleKind.TextAppearance:
            return TextAppearance.Clone();
          case StyleKind.RenderAppearance:
            return RenderAppearance.Clone();
          default:
            return null;
        }
      }
      finally
      {
        if (externalStyle != null)
        {
          externalStyle.InvalidateAppearances(this);
        }
      }
    }

    /// <summary>
    /// Needs a surface. The current clip region is saved in the new frame before it is intersected
    /// with userBounds in world coordinates. A zero width or height keeps the device rectangle
    /// passed to the frame and clippingData at Empty; otherwise it is the transformed userBounds
    /// turned into clip bounds.
    /// </summary>
    internal void PushClip(System.Drawing.Rectangle deviceBounds, FRectangle userBounds)
    {
      Check.Operation(this.graphics != null);
      System.Drawing.Rectangle rectangleToRemove = System.Drawing.Rectangle.Empty;
      if (userBounds.Width != 0 && userBounds.Height != 0)
      {
        rectangleToRemove = CoordMath.RectangleToClipBounds(this.WorldToDeviceMatrix.TransformRectangle(userBounds));
      }
      Region clip = this.graphics.Clip;
      this.graphics.IntersectClip((RectangleF)userBounds);
      if (clippingData != null)
      {
        clippingData.SetClipRectangles(deviceBounds, rectangleToRemove);
      }

      clipManager.Push(clip, deviceBounds, rectangleToRemove);
    }

    /// <summary>
    /// Restores the region saved by the matching PushClip. clippingData then takes the rectangles
    /// of the frame now on top, or has them reset when no frame is left, and the popped frame's
    /// Visible rectangle is returned.
    /// </summary>
    internal System.Drawing.Rectangle PopClip()
    {
      ClipFrame data = clipManager.Pop();
      graphics.ResetClip();
      graphics.Clip = data.ClipRegion;

      if (clippingData != null)
      {
        if (clipManager.Count() > 0)
        {
          ClipFrame unit = clipManager.Peek();
          clippingData.SetClipRectangles(unit.Bounds, unit.Visible);
        }
        else
        {
          clippingData.ResetClipRectangles();
        }
      }

      return data.Visible;
    }

    private void ResetClip()
    {
      while (clipManager.Count() > 0)
      {
        PopClip();
      }
    }

    /// <summary>
    /// Empty when no clip region state has been supplied.
    /// </summary>
    public System.Drawing.Rectangle ClipRectangle
    {
      get
      {
        if (clippingData == null)
        {
          return System.Drawing.Rectangle.Empty;
        }
        else
        {
          return clippingData.GetClipBounds();
        }
      }
    }

    /// <summary>
    /// The matrix stack returns the matrix to install, which then goes to the surface and into the
    /// FMatrix pair; each push needs a matching PopTransformation.
    /// </summary>
    public void PushTransformation(FMatrix matrix)
    {
      SetWorldXpageToDeviceMatrix(matrixManager.PushMatrix(matrix));
    }

    internal void ApplyTransformInfo(ElementTransform transform)
    {
      SetWorldXpageToDeviceMatrix(matrixManager.PushScalingTranslation(transform));
    }

    /// <summary>
    /// When the stack becomes empty the transform is set to null, which resets the surface
    /// transform and leaves only the page scaling in the FMatrix pair.
    /// </summary>
    public void PopTransformation()
    {
      matrixManager.Pop();

      if (matrixManager.GetDepth() == 0)
      {
        SetWorldXpageToDeviceMatrix(null);
      }
      else
      {
        SetWorldXpageToDeviceMatrix(matrixManager.GetTopMatrix());
      }
    }

    /// <summary>
    /// When no matrix is installed, UpdateMatrices still runs so that the FMatrix pair matches the
    /// current scaling.
    /// </summary>
    private void ResetMatrix()
    {
      matrixManager.PopAll();
      if (worldXpageToDeviceMatrix != null)
      {
        SetWorldXpageToDeviceMatrix(null);
      }
      else
      {
        UpdateMatrices();
      }
    }

    /// <summary>
    /// Surface errors are ignored. The cached system matrix and both pen scaling flags are cleared
    /// so that the next Pen and TextPen reads recompute widths for the new transform.
    /// </summary>
    private void SetWorldXpageToDeviceMatrix(Matrix value)
    {
      worldXpageToDeviceMatrix = value;

      if (graphics != null)
      {
        try
        {
          if (value == null)
          {
            graphics.ResetTransform();
          }
          else
          {
            graphics.Transform = value;
          }
        }
        catch { }
      }

      if (worldXpageToDeviceMatrixIsSet)
      {
        worldXpageToDeviceMatrixIsSet = false;
      }
      if (strokeShouldApplyScaling)
      {
        strokeShouldApplyScaling = false;
      }
      if (this.textPenShouldApplyScaling)
      {
        textPenShouldApplyScaling = false;
      }

      UpdateMatrices();
    }

    /// <summary>Based on what Graphics treats as the transformation stack. Useful when scaling
    /// strokes.</summary>
    public Matrix WorldToDeviceSystemMatrix
    {
      get
      {
        // Rebuilt only after invalidation: reset to identity, the transform appended, then the
        // page scaling appended. The same instance is reused, reset on each rebuild and disposed
        // by Dispose, so callers should not dispose it or rely on it after the state changes.
        if (!worldXpageToDeviceMatrixIsSet)
        {
          saved_worldXpageToDeviceMatrix.Reset();
          if (worldXpageToDeviceMatrix != null)
          {
            saved_worldXpageToDeviceMatrix.Multiply(worldXpageToDeviceMatrix, MatrixOrder.Append);
          }

          if (!pageToDeviceScaling.IsIdentity)
          {
            saved_worldXpageToDeviceMatrix.Scale(pageToDeviceScaling.X, pageToDeviceScaling.Y, MatrixOrder.Append);
          }

          worldXpageToDeviceMatrixIsSet = true;
        }

        return saved_worldXpageToDeviceMatrix;
      }
    }

    public FMatrix WorldToDeviceMatrix
    {
      get
      {
        return worldToDeviceMatrix;
      }
    }

    private FMatrix DeviceToWorldMatrix
    {
      get
      {
        return this.deviceToWorldMatrix;
      }
    }

    /// <summary>
    /// With an empty matrix stack, the scaling alone forms both directions. Example: a scaling of
    /// (2,2) gives world-to-device 2 and device-to-world 0.5. Otherwise the top matrix is composed
    /// with the scaling and the result inverted.
    /// </summary>
    private void UpdateMatrices()
    {
      if (matrixManager.GetDepth() == 0)
      {
        worldToDeviceMatrix = (FMatrix)pageToDeviceScaling;
        deviceToWorldMatrix = (FMatrix)pageToDeviceScaling.Inverse;
      }
      else
      {
        worldToDeviceMatrix = matrixManager.GetTopFMatrix() * pageToDeviceScaling;
        deviceToWorldMatrix = worldToDeviceMatrix.Inverse;
      }
    }

    /// <summary>
    /// Unlike WorldToDeviceMatrix, this leaves out the page scaling and is identity with no
    /// transform.
    /// </summary>
    public FMatrix WorldToPageMatrix
    {
      get
      {
        if (matrixManager.GetDepth() == 0)
        {
          return FMatrix.Identity;
        }

        return matrixManager.GetTopFMatrix();
      }
    }

    public int DeviceTranslationX
    {
      get
      {
        return this.deviceTranslationX;
      }
    }

    public int DeviceTranslationY
    {
      get
      {
        return this.deviceTranslationY;
      }
    }

    /// <summary>
    /// Adds to the running offsets; callers undo it with SubtractDeviceTranslation using the same
    /// values.
    /// </summary>
    internal void AddDeviceTranslation(int x, int y)
    {
      this.deviceTranslationX += x;
      this.deviceTranslationY += y;
    }

    internal void SubtractDeviceTranslation(int x, int y)
    {
      this.deviceTranslationX -= x;
      this.deviceTranslationY -= y;
    }

    private void ResetDeviceTranslation()
    {
      this.deviceTranslationX = 0;
      this.deviceTranslationY = 0;
    }

    internal PixelSnapMode GetPixelSnapMode()
    {
      return this.pixelSnapMode;
    }

    /// <summary>
    /// VectorCenter snaps the center and places each corner at its snapped offset from that center,
    /// so the size is rounded independently of where the rectangle sits. Other non-None modes snap
    /// the two corners separately.
    /// </summary>
    internal void SnapRectangle(ref FRectangle rectangle)
    {
      if (pixelSnapMode == PixelSnapMode.None)
      {
        return;
      }

      if (pixelSnapMode == PixelSnapMode.VectorCenter)
      {
        Vector center = rectangle.Center;
        Vector center2 = this.OptimizeVector(center);
        rectangle = new FRectangle(OptimizeOffset(rectangle.Location, center, center2), OptimizeOffset(rectangle.RightBottom, center, center2));
      }
      else
      {
        rectangle = Optimize(rectangle);
      }
    }

    /// <summary>
    /// Any mode other than None snaps the point directly, VectorCenter included, since a single
    /// point has no center to measure from.
    /// </summary>
    private Vector GetSnappedReferencePoint(Vector referencePoint)
    {
      if (pixelSnapMode != PixelSnapMode.None)
      {
        return this.OptimizeVector(referencePoint);
      }

      return referencePoint;
    }

    /// <summary>
    /// The vector modes snap the points and refill the same path object through Reset and AddPath,
    /// so the caller's reference stays valid. BoundsAbsolute maps the whole path from its area to
    /// the snapped area. It returns false only for a zero-sized area under BoundsAbsolute, leaving
    /// the path untouched; None leaves the path alone and returns true.
    /// </summary>
    internal bool SnapPath(GraphicsPath path, FRectangle area)
    {
      switch (pixelSnapMode)
      {
        case PixelSnapMode.VectorAbsolute:
        case PixelSnapMode.VectorCenter:
        {
          PointF[] points = path.PathPoints;
          Byte[] types = path.PathTypes;
          OptimizeArray(points, types, area.Center);
          GraphicsPath optimizedPath = new GraphicsPath(points, types);
          try
          {
            path.Reset();
            path.AddPath(optimizedPath, false);
          }
          finally
          {
            optimizedPath.Dispose();
          }
        }
        break;
        case PixelSnapMode.BoundsAbsolute:
        {
          FRectangle optimizedArea = Optimize(area);
          if (area.Width == 0 && area.Height == 0)
          {
            return false;
          }

          if (optimizedArea != area)
          {
            ScalingTranslation specificMatrixManager = new ScalingTranslation(area, optimizedArea);
            using (Matrix matrix = specificMatrixManager.GetMatrix())
            {
              path.Transform(matrix);
            }
          }
        }
        break;
      }

      return true;
    }

    /// <summary>
    /// Masking the type with 7 keeps the point type and drops the marker bits. Each non-Bezier
    /// point is snapped and its shift remembered. Bezier points come in threes: the first control
    /// point moves with the previous anchor's shift, the second waits, and the end point is
    /// snapped, its shift then applied to the second control point. Example: if an anchor moves by
    /// (-0.3,0), the next first control point moves by (-0.3,0) too, which keeps the curve's
    /// tangents.
    /// </summary>
    private void OptimizeArray(PointF[] points, byte[] pathTypes, Vector referencePoint)
    {
      int vectorCounter = 0;
      PointF originalPoint1, optimizedPoint2;
      bool snapToCenter = pixelSnapMode == PixelSnapMode.VectorCenter;
      PointF newReferencePoint = PointF.Empty;
      Vector optimizedReferencePoint = OptimizeVector(referencePoint);

      for (int i = 0; i < points.Length; i++)
      {
        optimizedPoint2 = originalPoint1 = points[i];
        if ((pathTypes[i] & 7) != (int)PathPointType.Bezier)
        {
          if (!snapToCenter)
          {
            optimizedPoint2 = (PointF)OptimizeVector((Vector)originalPoint1);
          }
          else
          {
            optimizedPoint2 = (PointF)OptimizeOffset((Vector)originalPoint1, referencePoint, optimizedReferencePoint);
          }
            
          newReferencePoint = new PointF(optimizedPoint2.X - originalPoint1.X, optimizedPoint2.Y - originalPoint1.Y);
        }
        else
        {
          ++vectorCounter;
          if (vectorCounter == 1)
          {
            optimizedPoint2 = new PointF(originalPoint1.X + newReferencePoint.X, originalPoint1.Y + newReferencePoint.Y);
          }
          else if (vectorCounter == 2)
          {
            optimizedPoint2 = originalPoint1;
          }
          else if (vectorCounter == 3)
          {
            // Returning the counter to 0 only at the third point assumes Bezier points arrive in
            // complete triples.
            vectorCounter = 0;
            if (!snapToCenter)
            {
              optimizedPoint2 = (PointF)OptimizeVector((Vector)originalPoint1);
            }
            else
            {
              optimizedPoint2 = (PointF)OptimizeOffset((Vector)originalPoint1, referencePoint, optimizedReferencePoint);
            }
            
            newReferencePoint = new PointF(optimizedPoint2.X - originalPoint1.X, optimizedPoint2.Y - originalPoint1.Y);
            originalPoint1 = points[i - 1];
            points[i - 1] = new PointF(originalPoint1.X + newReferencePoint.X, originalPoint1.Y + newReferencePoint.Y);
          }
        }
        points[i] = optimizedPoint2;
      }
    }

    /// <summary>
    /// Each corner is snapped on its own, so the width and height may change by a fraction of a
    /// pixel.
    /// </summary>
    private FRectangle Optimize(FRectangle rectangle)
    {
      Vector optimizedLocation, optimizedRightBottom;
      optimizedLocation = OptimizeVector(rectangle.Location);
      optimizedRightBottom = OptimizeVector(rectangle.RightBottom);
      return new FRectangle(optimizedLocation, optimizedRightBottom);
    }

    /// <summary>
    /// Maps to device space, rounds each coordinate through CoordMath.DeviceToPixel, and maps back
    /// with the inverse, so the result is in world units but lies on a device pixel position.
    /// </summary>
    private Vector OptimizeVector(Vector vector)
    {
      vector = WorldToDeviceMatrix.TransformPoint(vector);
      return this.deviceToWorldMatrix.TransformPoint(new Vector((float)CoordMath.DeviceToPixel(vector.X), (float)CoordMath.DeviceToPixel(vector.Y)));
    }

    /// <summary>
    /// Snaps the offset from the reference as a vector and adds it to the already snapped reference
    /// point.
    /// </summary>
    private Vector OptimizeOffset(Vector point, Vector referencePoint, Vector optimizedReferencePoint)
    {
      return optimizedReferencePoint + OptimizeVectorWithoutMove(point - referencePoint);
    }

    /// <summary>
    /// TransformVector is used in both directions instead of TransformPoint, so the offset is
    /// rounded in device size while its position is handled by OptimizeOffset.
    /// </summary>
    private Vector OptimizeVectorWithoutMove(Vector referencePoint)
    {
      referencePoint = WorldToDeviceMatrix.TransformVector(referencePoint);
      return this.deviceToWorldMatrix.TransformVector(new Vector((float)CoordMath.DeviceToPixel(referencePoint.X), (float)CoordMath.DeviceToPixel(referencePoint.Y)));
    }
  }
}
