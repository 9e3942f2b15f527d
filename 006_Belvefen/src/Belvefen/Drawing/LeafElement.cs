/*
 * Defines the base for childless elements. Drawing happens in two passes. Draw and CanDraw each
 * read flags composed from elementState. They put the element in detached mode, run property
 * steps, do the work the flags select, and then clear state bits in a finally block.
 * RefreshTransformCache and FitTextToBounds both borrow DrawContext.SecondaryContext and reset it
 * when done, so they leave nothing pushed on it. DrawHit and CanDraw turn an exception thrown by
 * DrawCore into a false result.
 */
using System.Diagnostics;

namespace Belvefen.Drawing
{
    using System;
    using System.Drawing;
    /// <summary>
    /// Provides a base class for elements that have no child elements.
    /// </summary>
    public abstract class LeafElement : Element
    {
        /// <summary>
        /// Shared by all instances and created on first use by RefreshTransformCache. It serves
        /// only as a surface for Graphics.FromImage, so the element can be drawn for measuring
        /// without a real device.
        /// </summary>
        private static Bitmap anyGraphics;

        /// <summary>
        /// Called by Draw only when the composed flags are path based, and after the inner clip
        /// rectangle has been added.
        /// </summary>
        internal abstract void RenderBody(DrawContext context);

        /// <summary>
        /// Draws the element's content.
        /// </summary>
        protected abstract void DrawCore(DrawContext context);

        /// <summary>
        /// Initializes a new instance of the LeafElement class.
        /// </summary>
        protected LeafElement()
            : base(ElementFlags.PrimaryStyle)
        {
        }

        /// <summary>
        /// Initializes a new instance of the LeafElement class with the specified LeafElement.
        /// </summary>
        protected LeafElement(LeafElement original)
            : base(original, original.elementState.WithPrimary())
        {
        }

        /// <summary>
        /// Gets a value indicating whether the element has children.
        /// </summary>
        public sealed override bool IsComposite
        {
            // The override is sealed, so no subclass can report children.
            get { return false; }
        }

        internal BitmapCache ReadValue()
        {
            // The cast goes through object so the compiler accepts it; at run time it throws
            // InvalidCastException if the node is not a BitmapCache.
            return (BitmapCache)(object)EnsurePropertyNode(17);
        }

        /// <summary>
        /// Gets the rectangle that represents the pixels affected by drawing this element (in the device's coordinate system), assuming the element has focus.
        /// </summary>
        internal new System.Drawing.Rectangle RefreshTransformCache()
        {
            if (anyGraphics == null)
            {
                anyGraphics = new Bitmap(2, 2, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            }
            // The Graphics is disposed after measuring, but the bitmap is kept for later calls.
            using (Graphics g = Graphics.FromImage(anyGraphics))
            {
                // The secondary context is shared. ResetState in the finally block clears the
                // pushed graphics and current leaf even if drawing throws, so FitTextToBounds and
                // later calls start from a clean context.
                DrawContext context = DrawContext.SecondaryContext;
                try
                {
                    context.PushGraphics(g);
                    context.SetCurrentLeaf(this);
                    DrawWithAncestors(context);
                    // Runs after DrawWithAncestors has applied state to the context. Unless a
                    // subclass overrides ComputePixelBounds, the result is Rectangle.Empty.
                    return ComputePixelBounds(context);
                }
                finally
                {
                    context.ResetState();
                }
            }
        }

        internal sealed override void Draw(DrawContext context)
        {
            ElementFlags formatState = context.ComposeFlagsStored(elementState);
            try
            {
                // Paired with ClearPending in the finally block, so the pending bits are cleared
                // even when rendering throws.
                elementState.SetDetachedMode(true);
                RenderProperties(context);
                // Shifts pixelBounds by the context's device translation, unless the bounds are
                // empty.
                if (formatState.IsSpanBound())
                    OffsetPixelBounds(context);
                if (formatState.IsHitPending())
                    PostRender(context);
                bool clips = formatState.IsErrorFlagged();
                if (formatState.IsPathBased())
                {
                    // The clip rectangle is added only when the element is path based; the outer
                    // one is added whenever the flag is set.
                    if (clips)
                        context.AddClipRectangle(this.pixelBounds);
                    // The inner clip rectangle, if any, is added before RenderBody runs. The outer
                    // clip rectangle is added only after the body is rendered.
                    RenderBody(context);
                }
                if (clips)
                    context.AddOuterClipRectangle(this.pixelBounds);
            }
            finally
            {
                // Runs whether or not the steps above threw, so property state set up by
                // RenderProperties is always finished.
                PrepareProperties(context);
                elementState.ClearPending();
            }
        }

        /// <summary>
        /// Gets the rectangle that represents the pixels affected by drawing this element (in the device's coordinate system), assuming the element has focus.
        /// </summary>
        internal virtual System.Drawing.Rectangle ComputePixelBounds(DrawContext context)
        {
            return System.Drawing.Rectangle.Empty;
        }

        internal sealed override bool CanDraw(DrawContext context)
        {
            // CanDraw uses the inverse composition, while Draw uses ComposeFlagsStored.
            ElementFlags formatState = context.ComposeInverseFlagsStored(elementState);
            try
            {
                elementState.SetDetachedMode(true);
                DrawProperties(context);
                context.SetCurrentLeaf(this);
                if (formatState.IsPartialPathBased())
                    context.SetParentPixelBounds(this.pixelBounds);
                bool visible;
                // Without the primary-region flag, the clip test is skipped and the element counts
                // as visible.
                if (formatState.IsPrimaryRegion())
                    visible = context.IntersectsClipRegion(this.pixelBounds);
                else
                    visible = true;
                if (formatState.IsDetailRegion() && visible)
                {
                    try
                    {
                        // DrawCore runs only when the detail-region flag is set and the element
                        // passed the clip test. In every other case the method still returns true.
                        DrawCore(context);
                    }
                    catch
                    {
                        // Only exceptions from DrawCore become false. Exceptions from
                        // DrawProperties or the context calls propagate after the finally block
                        // runs.
                        return false;
                    }
                }
                return true;
            }
            finally
            {
                // Undoes DrawProperties, clears the current leaf and clears the selection bits,
                // the same cleanup EndPass does.
                FinishProperties(context);
                context.SetCurrentLeaf(null);
                elementState.ClearSelectionBits();
            }
        }

        /// <summary>
        /// Calls to this method are compiled only when VISUALIZE_PIXEL_BOUNDS is defined, and its
        /// body is empty.
        /// </summary>
        [Conditional("VISUALIZE_PIXEL_BOUNDS")]
        internal static void ShowPixelBounds(DrawContext context, System.Drawing.Rectangle pixelBounds)
        {
        }

        /// <summary>
        /// Calls are compiled when either symbol is defined.
        /// </summary>
        [Conditional("VISUALIZE_PIXEL_BOUNDS"), Conditional("VISUALIZE_TEXT_BOUNDS")]
        internal static void FillDebugRectangle(DrawContext context, System.Drawing.Rectangle pixelBounds)
        {
            Graphics g = context.Graphics;
            System.Drawing.Drawing2D.GraphicsState state = g.Save();
            float oldScale = g.PageScale;
            try
            {
                // Display units, scale 1 and an identity transform make the device-coordinate
                // rectangle fill exactly those pixels, in red at alpha 100 of 255.
                g.PageUnit = GraphicsUnit.Display;
                g.PageScale = 1;
                g.ResetTransform();
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
                using (Brush brush = new SolidBrush(System.Drawing.Color.FromArgb(100, 255, 0, 0)))
                {
                    g.FillRectangle(brush, pixelBounds);
                }
            }
            finally
            {
                // The saved state and the page scale are both restored, so the caller's Graphics
                // settings are left as they were.
                g.Restore(state);
                g.PageScale = oldScale;
            }
        }

        static internal FRectangle FitTextToBounds(
            ElementSource dummy,
            Styles.TextFlags dummyBounds,
            Graphics graphics,
            FRectangle destinationBox,
            Picture picture,
            bool maintainAspectRatio,
            out ScalingTranslation metrics)
        {
            // Throws InvalidCastException unless dummy is a LeafElement.
            LeafElement element = (LeafElement)(object)dummy;
            metrics = ScalingTranslation.Identity;
            FRectangle box;
            // These four settings are restored in the finally block. The transform is not restored
            // but reset to identity there.
            System.Drawing.Text.TextRenderingHint hint = graphics.TextRenderingHint;
            System.Drawing.Drawing2D.PixelOffsetMode offsetMode = graphics.PixelOffsetMode;
            System.Drawing.Drawing2D.SmoothingMode smoothingMode = graphics.SmoothingMode;
            System.Drawing.Drawing2D.CompositingQuality compositingQuality = graphics.CompositingQuality;
            DrawContext context = DrawContext.SecondaryContext;
            try
            {
                context.PushGraphics(graphics);
                context.SetCurrentLeaf(element);
                element.DrawContextFor(picture, context);
                if (picture != null)
                {
                    context.PushPicture(picture);
                    metrics = (ScalingTranslation)picture.GetPageToDeviceScaling();
                    // The destination box is divided by the page-to-device scaling, which converts
                    // it into the picture's page space. metrics starts as that scaling.
                    destinationBox /= metrics;
                }
                // The fallback text is used when dummy is not an ITextContainer or its Text is
                // null or empty.
                string sample = "Sample";
                ITextContainer textContainer = dummy as ITextContainer;
                if (textContainer != null && !String.IsNullOrEmpty(textContainer.Text))
                {
                    sample = textContainer.Text;
                }
                box = dummy.GetShapeMeasuredTextBounds(context, dummyBounds, sample);
                if (box.IsEmpty)
                    return box;
                if (box.Width == 0)
                {
                    // A zero dimension becomes a quarter of the other one, centred on the old
                    // edge. For example, height 40, width 0 and X 10 give width 10 and X 5,
                    // spanning 5 to 15.
                    box.Width = box.Height / 4;
                    box.X -= box.Width / 2;
                }
                else if (box.Height == 0)
                {
                    box.Height = box.Width / 4;
                    box.Y -= box.Height / 2;
                }
                ScalingTranslation translation;
                if (maintainAspectRatio)
                {
                    translation = new ScalingTranslation(box, destinationBox, true);
                }
                else
                {
                    // Without aspect ratio handling, the box is not scaled. It is only moved so
                    // its centre lands on the destination's centre.
                    translation = new ScalingTranslation(1, 1, destinationBox.Center - box.Center);
                }
                context.PushTransformation(translation);
                // The final transform is pushed onto the context before painting. Composing it
                // into metrics lets the returned box be expressed with both the transform and the
                // picture scaling applied.
                metrics = translation * metrics;
                dummy.ShapeClipAndPaint(context, dummyBounds, sample, box);
                return box * metrics;
            }
            finally
            {
                // Resets the transform to identity rather than restoring the caller's transform,
                // then clears the shared context and restores the saved settings.
                graphics.ResetTransform();
                context.ResetState();
                graphics.TextRenderingHint = hint;
                graphics.PixelOffsetMode = offsetMode;
                graphics.SmoothingMode = smoothingMode;
                graphics.CompositingQuality = compositingQuality;
            }
        }

        virtual internal void OffsetPixelBounds(DrawContext context)
        {
            // Empty bounds are left as they are, so Rectangle.Empty stays empty.
            if (!this.pixelBounds.IsEmpty)
            {
                this.pixelBounds.Offset(
                    context.DeviceTranslationX,
                    context.DeviceTranslationY);
            }
        }

        [Conditional("VISUALIZE_HIT_PATH")]
        private void VisualizeHitPath(DrawContext context)
        {
            // Compiled only with VISUALIZE_HIT_PATH. If the node is missing or has no outline
            // path, nothing is drawn.
            PathHitRegion hitPath = (PathHitRegion)(object)GetPropertyNode(5);
            if (hitPath != null && hitPath.GetOutlinePath() != null)
            {
                Graphics g = context.Graphics;
                System.Drawing.Drawing2D.GraphicsState state = g.Save();
                float oldScale = g.PageScale;
                try
                {
                    g.PageUnit = GraphicsUnit.Display;
                    g.PageScale = 1;
                    g.ResetTransform();
                    // After the reset, the outline is drawn in display units, shifted by the
                    // region's stored offsets.
                    g.TranslateTransform(
                        (float)hitPath.GetOffsetX(),
                        (float)hitPath.GetOffsetY()
                        );
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
                    using (Brush brush = new SolidBrush(System.Drawing.Color.FromArgb(100, 255, 0, 0)))
                    {
                        g.FillPath(brush, hitPath.GetOutlinePath());
                    }
                }
                finally
                {
                    g.Restore(state);
                    g.PageScale = oldScale;
                }
            }
        }

        /// <summary>
        /// Empty hook. Draw calls it only when the hit-pending flag is set.
        /// </summary>
        virtual internal void PostRender(DrawContext context)
        {
        }

        internal sealed override void ClearDrawState()
        {
            // Clears the same pending bits that Draw clears in its finally block.
            elementState.ClearPending();
        }

        internal sealed override void EndPass()
        {
            // Clears the same selection bits that CanDraw clears in its finally block.
            elementState.ClearSelectionBits();
        }

        internal sealed override bool DrawHit(DrawContext context, ElementChain chain)
        {
            // Unlike CanDraw, this runs DrawCore without flag or clip checks and does not use
            // chain. An exception from DrawProperties or DrawCore yields false.
            bool success = true;
            try
            {
                DrawProperties(context);
                context.SetCurrentLeaf(this);
                DrawCore(context);
            }
            catch
            {
                success = false;
            }
            finally
            {
                FinishProperties(context);
                context.SetCurrentLeaf(null);
            }
            return success;
        }

        internal sealed override bool CollectHits(Vector point, ElementCollection container)
        {
            Element throwawayHit;
            // container is not used. The matching element is discarded and only FindHitElement's
            // result is returned.
            return FindHitElement(point, out throwawayHit);
        }
    }
}
