using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belvefen.Drawing
{
    /// <summary>
    /// Represents a shape consisting of 2 or more control points.
    /// </summary>
    [Designer("Belvefen.Drawing.Design.MultiPointShapeDesigner, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c")]
    public abstract class MultiPointShape : Shape, ICloseable
    {
        private GraphicsPath internalPath;
        private bool pathInvalid;
        private FRectangle bounds;
        private bool boundsInvalid;

        /// <summary>
        /// Gets or sets a value indicating whether the first and the last point are connected.
        /// </summary>
        public abstract bool Closed { get; set; }

        internal abstract FRectangle CalculateBounds();

        /// <summary>
        /// Gets or sets a collection of points that resemble this shape's geometry.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public abstract IAnchorPointCollection AnchorPoints { get; }

        /// <summary>
        /// Rebuilds the graphics path that describes the shape's geometry.
        /// </summary>
        /// <param name="path">The path to be filled; it may be replaced by a new instance.</param>
        protected abstract void UpdatePath(ref GraphicsPath path);

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiPointShape">MultiPointShape</see> class with
        /// no points.
        /// </summary>
        protected MultiPointShape()
        {
            // Force update.
            pathInvalid = true;
            boundsInvalid = true;
        }

        /// <summary>
        /// Initializes a copy of another <see cref="MultiPointShape">MultiPointShape</see> instance.
        /// </summary>
        /// <param name="original">The original instance to copy from.</param>
        protected MultiPointShape(MultiPointShape original)
            : base(original)
        {
            // Force update.
            pathInvalid = true;
            boundsInvalid = true;
        }

        /// <summary>
        /// Immediately disposes the shape.
        /// </summary>
        public override void Dispose()
        {
            if (internalPath != null)
            {
                internalPath.Dispose();
                internalPath = null;
            }
            pathInvalid = true;
            boundsInvalid = true;
            base.Dispose();
        }

        internal sealed override bool AllowsTextRendering()
        {
            return Closed;
        }

        /// <summary>
        /// Gets or sets the position of the control's upper-left point.
        /// </summary>
        public sealed override Vector Location
        {
            get
            {
                return this.Bounds.Location;
            }
            set
            {
                if (this.Location != value)
                    AnchorPoints.Translate(value - Bounds.Location);
            }
        }

        /// <summary>
        /// Gets or sets the size of this instance.
        /// </summary>
        public sealed override FSize Size
        {
            get
            {
                return this.Bounds.Size;
            }
            set
            {
                if (this.Size != value)
                    SetBounds(new FRectangle(this.Location, value));
            }
        }

        void SetBounds(FRectangle targetBounds)
        {
            AnchorPoints.Scale(new ScalingTranslation(Bounds, targetBounds));
        }

        /// <summary>
        /// Gets or sets the bounds of the shape.
        /// </summary>
        public sealed override FRectangle Bounds
        {
            get
            {
                if (this.boundsInvalid)
                {
                    this.bounds = CalculateBounds();
                    this.boundsInvalid = false;
                }
                return this.bounds;
            }
            set
            {
                if (this.Bounds != value)
                    SetBounds(value);
            }
        }

        /// <summary>
        /// Gets the cached path.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("Use GetGraphicsPath instead.")]
        public GraphicsPath Path
        {
            get { return RefreshTransformCache(); }
        }

        internal new GraphicsPath RefreshTransformCache()
        {
            if (this.pathInvalid)
            {
                if (this.internalPath == null)
                    this.internalPath = new GraphicsPath();
                this.internalPath.Reset();
                UpdatePath(ref internalPath);
                this.pathInvalid = false;
            }
            return this.internalPath;
        }

        /// <summary>
        /// Performs any pending transformations and resets the <see cref="Matrix">Matrix</see> to the identity matrix.
        /// </summary>
        /// <remarks><see cref="ApplyTransformation" /> can be used to ensure that transformations such as <see cref="Translate" />, <see cref="Rotate" />, or
        /// <see cref="Scale" /> are performed on the element before undertaking any other operations with the element's underlying data
        /// (ie. <see cref="Bounds" /> or <see cref="AnchorPoints" />).</remarks>
        public void ApplyTransformation()
        {
            // Test for identity transform.
            if (!this.IsTransformed)
                return;
            AnchorPoints.Transform(Matrix);
            ResetTransformation();
        }

        internal protected sealed override void ConvertPage(GraphicsUnit unit, float scale, Scaling conversion)
        {
            // For certain transformers, an identity transformation is required, but we must not just skip conversion.
            if (conversion.IsIdentity)
                return;
            base.ConvertPage(unit, scale, conversion);
            AnchorPoints.Scale((ScalingTranslation)conversion);
        }

        internal protected sealed override void DrawFill(DrawContext context)
        {
            if (IsEmptyShape(context))
                return;
            context.Graphics.FillPath(context.Brush, GetActualPath(context));
        }

        protected override void DrawEdge(DrawContext context)
        {
            if (IsEmptyShape(context))
                return;
            context.Graphics.DrawPath(context.Pen, GetActualPath(context));
        }

        bool IsEmptyShape(DrawContext context)
        {
            FRectangle bounds = Bounds;
            context.SnapRectangle(ref bounds);
            return bounds.IsEmpty;
        }

        GraphicsPath GetActualPath(DrawContext context)
        {
            if (context.GetPixelSnapMode() == Styles.PixelSnapMode.None)
                return this.RefreshTransformCache();
            Shape.SharedGraphicsPath.Reset();
            Shape.SharedGraphicsPath.AddPath(this.RefreshTransformCache(), false);
            context.SnapPath(Shape.SharedGraphicsPath, Bounds);
            return Shape.SharedGraphicsPath;
        }

        internal virtual void UpdateGraphicsPath(ChangeKind change)
        {
            pathInvalid = true;
            boundsInvalid = true;
            NotifyChange(change);
        }
    }
}
