using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belvefen.Drawing
{
    /// <summary>
    /// Represents a shape defined by a plain list of points, such as a polyline or a spline.
    /// </summary>
    public abstract class SimpleMultiPointShape : MultiPointShape
    {
        /// <summary>
        /// Created with this shape as its owner and never replaced, so every change reaches
        /// UpdateGraphicsPath.
        /// </summary>
        private readonly PointCollection points;
        private bool closed;

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleMultiPointShape">SimpleMultiPointShape</see> class with
        /// no points.
        /// </summary>
        protected SimpleMultiPointShape()
        {
            this.points = new PointCollection(this);
        }

        /// <summary>
        /// Initializes a copy of another <see cref="SimpleMultiPointShape">SimpleMultiPointShape</see> instance.
        /// </summary>
        /// <param name="original">The original instance to copy from.</param>
        protected SimpleMultiPointShape(SimpleMultiPointShape original)
            : base(original)
        {
            this.points = new PointCollection(this);
            // ToArray returns a new array, so the copy never shares storage with the original.
            if (original.points.Count > 0)
                this.points.AddRange(original.points.ToArray());
            this.closed = original.closed;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the last point is connected to the first.
        /// </summary>
        [Category("Geometry")]
        [DefaultValue(false)]
        [Description("If true, the last point is connected to the first.")]
        public override bool Closed
        {
            get
            {
                return this.closed;
            }
            set
            {
                if (this.closed == value)
                    return;
                this.closed = value;
                UpdateGraphicsPath(ChangeKind.Geometry);
            }
        }

        /// <summary>
        /// Gets the points that define the geometry of this shape.
        /// </summary>
        [Category("Geometry")]
        [Description("The points that define the geometry of this shape.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("Belvefen.Drawing.Design.PointCollectionEditor, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c", typeof(System.Drawing.Design.UITypeEditor))]
        public PointCollection Points
        {
            get
            {
                return this.points;
            }
        }

        /// <summary>
        /// Gets the points, which are also the anchor points of this shape.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override IAnchorPointCollection AnchorPoints
        {
            get
            {
                return this.points;
            }
        }

        internal override FRectangle CalculateBounds()
        {
            return this.points.GetBounds();
        }

        /// <summary>
        /// Adds the outline of this shape to the <see cref="GraphicsPath">GraphicsPath</see> object.
        /// </summary>
        /// <param name="context">The context in which to base pixel size calculations.</param>
        /// <param name="path">The <see cref="GraphicsPath">GraphicsPath</see> object to which the outline is added.</param>
        /// <param name="bounds">The bounds in which the geometry is to be defined.</param>
        /// <returns>True if the element is part of the path.</returns>
        protected sealed override bool AddToGraphicsPath(DrawContext context, GraphicsPath path, FRectangle bounds)
        {
            // Fewer than two points draw nothing.
            if (this.points.Count < 2)
                return false;
            Check.ArgumentNotNull(path, "path");
            path.AddPath(RefreshTransformCache(), false);
            // The outline is scaled to fit the requested bounds when they differ from the shape's
            // own bounds.
            if (bounds != Bounds)
            {
                ScalingTranslation transform = new ScalingTranslation(Bounds, bounds);
                using (Matrix matrix = transform.GetMatrix())
                {
                    path.Transform(matrix);
                }
            }
            return context == null || context.SnapPath(path, bounds);
        }

        /// <summary>
        /// An open shape gives its two end points their own margins, for example for line caps; a
        /// closed shape has no ends, so only the join allowance applies all round.
        /// </summary>
        internal override FRectangle InflateBoundsForStroke(FRectangle box, float penWidth, bool miteredLines, float inflate, float startMargin, float endMargin)
        {
            int count = this.points.Count;
            if (count < 2)
                return box;

            if (this.closed)
            {
                box.Inflate(inflate, inflate);
                return box;
            }

            FRectangle result = FRectangle.Union(this.points.First.InflatePoint(startMargin), this.points.Last.InflatePoint(endMargin));
            // With exactly two points there is no join, so the middle is not inflated.
            if (count == 2)
                return result;

            box.Inflate(inflate, inflate);
            return FRectangle.Union(result, box);
        }
    }
}
