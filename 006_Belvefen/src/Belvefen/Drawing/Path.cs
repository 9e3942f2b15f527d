using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belvefen.Drawing
{
    /// <summary>
    /// Represents a collection of lines and curves that include <see cref="LineSegment">LineSegments</see>,
    /// <see cref="BezierSegment">BezierSegments</see>, or <see cref="ArcSegment">ArcSegments</see>. Can be stroked, filled,
    /// or used to clip an <see cref="FRectangle">FRectangle</see>.
    /// </summary>
    [Designer("Belvefen.Drawing.Design.PathDesigner, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c")]
    public sealed class Path : MultiPointShape, IPathOwner
    {
        /// <summary>
        /// The collection is created with this Path as its owner and is never replaced afterwards.
        /// </summary>
        private PathPointCollection pathPoints;

        /// <summary>
        /// Initializes a new instance of the <see cref="Path">Path</see> class without any contained points.
        /// </summary>
        /// <seealso cref="Path(PathPoint[])">Constructor methods</seealso>
        public Path()
            : this((PathPoint[])null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Path">Path</see> class with the contents of the specified array.
        /// </summary>
        /// <param name="pathPoints">The path points used to create the path.</param>
        /// <seealso cref="Path()">Parameterless constructor</seealso>
        public Path(PathPoint[] pathPoints)
        {
            this.pathPoints = new PathPointCollection(this);
            if (pathPoints != null)
                this.pathPoints.AddRange(pathPoints);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Path">Path</see> class with the contents of the specified shape.
        /// </summary>
        /// <param name="original">The original instance to copy from.</param>
        Path(Path original)
            : base(original)
        {
            // The new collection is sized to the original's count before the points are copied in.
            this.pathPoints = new PathPointCollection(this, original.pathPoints.Count);
            original.pathPoints.CopyTo(pathPoints);
        }

        private static readonly int modifiedEventKey = DelegateList.AllocateId();

        #region Property Implementation

        /// <summary>
        /// Gets or sets a value indicating whether the first and the last point are connected.
        /// </summary>
        [Category("Geometry")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("If true, the last figure will be closed when drawing the edge.")]
        [DefaultValue(false)]
        public override bool Closed
        {
            get
            {
                // A path with no points always reports that it is not closed.
                if (this.pathPoints.Count < 1)
                    return false;
                return this.pathPoints.Last.Closed;
            }
            set
            {
                if (Closed == value || this.pathPoints.Count < 1)
                    return;
                // The point is read, changed and written back because it is stored as a copy;
                // setting Last notifies the owner.
                PathPoint lastPathPoint = this.pathPoints.Last;
                lastPathPoint.Closed = value;
                this.pathPoints.Last = lastPathPoint;
            }
        }

        /// <summary>
        /// Gets the collection of points that define the geometry of this path.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PathPointCollection PathPoints
        {
            get
            {
                return this.pathPoints;
            }
        }

        /// <summary>
        /// Gets a collection of points that resemble this shape's geometry.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override IAnchorPointCollection AnchorPoints
        {
            get
            {
                return Segments;
            }
        }

        /// <summary>
        /// Gets the collection of segments that define the geometry of this path.
        /// </summary>
        ///<remarks>
        /// <para>The state of shadow points in the <b>SegmentCollection</b> is undefined.</para>
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Geometry")]
        public SegmentCollection Segments
        {
            get { return pathPoints.Segments; }
        }

        internal override FRectangle CalculateBounds()
        {
            return pathPoints.GetBounds();
        }

        #endregion

        /// <summary>
        /// Rebuilds the graphics path from the path points.
        /// </summary>
        protected override void UpdatePath(ref GraphicsPath path)
        {
            if (path != null)
                path.Dispose();
            // Any instance passed in is disposed and replaced by the one that ToGraphicsPath
            // returns.
            path = pathPoints.ToGraphicsPath();
        }

        #region Merging

        static GraphicsPath FindBestMatch(List<GraphicsPath> paths,
            Vector end1, Vector end2, out bool reverseCurrent)
        {
            GraphicsPath bestMatch = null;
            PointF[] bestPoints;
            double minDistance = double.MaxValue;
            bool exactMatch = false;
            reverseCurrent = false;
            foreach (GraphicsPath cur in paths)
            {
                bestPoints = cur.PathPoints;
                if (bestPoints.Length == 0)
                    continue;
                // A head-end match means the current path is reversed before appending, so the
                // join lies at its tail.
                if (TestPath(end1, bestPoints, ref minDistance, ref exactMatch))
                {
                    bestMatch = cur;
                    reverseCurrent = true;
                }
                if (TestPath(end2, bestPoints, ref minDistance, ref exactMatch))
                {
                    bestMatch = cur;
                    reverseCurrent = false;
                }
            }
            if (bestMatch == null)
                return null;

            // exactMatch is true when the nearest point is the candidate's tail, so the candidate
            // is reversed to start at the join.
            if (exactMatch)
                bestMatch.Reverse();
            // The chosen path is taken out of the list, so the caller becomes responsible for
            // disposing it.
            paths.Remove(bestMatch);
            return bestMatch;
        }

        static bool TestPath(Vector target, PointF[] points,
            ref double minDistance, ref bool exactMatch)
        {
            bool result = false;
            // Squared distances avoid a square root and still give the same order.
            double sqrHeadDistance = (target - (Vector)points[0]).LengthSquared;
            double sqrTailDistance = (target - (Vector)points[points.Length - 1]).LengthSquared;
            // Strict comparison means a later, equally near end does not replace an earlier one.
            if (sqrHeadDistance < minDistance)
            {
                result = true;
                minDistance = sqrHeadDistance;
                exactMatch = false;
            }
            if (sqrTailDistance < minDistance)
            {
                result = true;
                minDistance = sqrTailDistance;
                exactMatch = true;
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Adds the content of shapes to this path.
        /// </summary>
        /// <param name="shapes">The shapes to add.</param>
        public void AddShapes(Shape[] shapes)
        {
            Check.ArgumentNotNull(shapes, "shapes");
            List<GraphicsPath> duplicates;
            GraphicsPath finalPath;
            // The cached path is appended to in place and then fed back into the path points.
            GraphicsPath destinationPath = this.RefreshTransformCache();
            duplicates = new List<GraphicsPath>(shapes.Length);
            try
            {
                foreach (Shape shape in shapes)
                {
                    // Closed shapes are added as separate figures and are not chained with the
                    // others.
                    if (shape.AllowsTextRendering())
                    {
                        using (GraphicsPath shapePath = shape.GetTransformedGraphicsPath())
                        {
                            if (shapePath.PointCount > 0)
                                destinationPath.AddPath(shapePath, false);
                        }
                        continue;
                    }
                    GraphicsPath duplicate = shape.GetTransformedGraphicsPath();
                    if (duplicate.PointCount > 0)
                        duplicates.Add(duplicate);
                    else
                        duplicate.Dispose();
                }
                if (duplicates.Count > 0)
                {
                    finalPath = duplicates[0];
                    duplicates.RemoveAt(0);
                    // The first open shape is connected onto the end of the existing outline.
                    destinationPath.AddPath(finalPath, true);
                    finalPath.Dispose();
                    while (duplicates.Count > 0)
                    {
                        // Both ends of the outline are read again on every pass, because the
                        // previous pass may have reversed it or made it longer.
                        PointF[] points = destinationPath.PathPoints;
                        PointF end1 = points[0];
                        PointF end2 = points[points.Length - 1];
                        bool reverse;
                        finalPath = FindBestMatch(duplicates, (Vector)end1, (Vector)end2, out reverse);
                        // FindBestMatch only returns null when every remaining path is empty, and
                        // this method never lets an empty path into the list, so the loop still
                        // ends.
                        if (finalPath == null || finalPath.PointCount == 0)
                            continue;
                        if (reverse)
                            destinationPath.Reverse();
                        destinationPath.AddPath(finalPath, true);
                        finalPath.Dispose();
                    }
                }
                // Copying the points back raises the change events, which invalidate the cached
                // path.
                pathPoints.CopyFrom(destinationPath);
                // The result is always marked closed, even when only open shapes were merged.
                Closed = true;
            }
            finally
            {
                // Only the paths still in the list are disposed here; the ones merged were already
                // disposed inside the loop.
                foreach (GraphicsPath p in duplicates)
                    p.Dispose();
            }
        }

        /// <summary>
        /// Creates a new element that is a deep copy of the current instance.
        /// </summary>
        protected override Element CloneCore()
        {
            return new Path(this);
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
            // With fewer than two points nothing is added, and the path is not validated.
            if (PathPoints.Count < 2)
                return false;
            Check.ArgumentNotNull(path, "path");
            path.AddPath(RefreshTransformCache(), false);
            // The outline is scaled to fit the requested bounds when they differ from the shape's
            // own bounds.
            if (bounds != Bounds)
            {
                ScalingTranslation transform =
                    new ScalingTranslation(Bounds, bounds);
                using (Matrix matrix = transform.GetMatrix())
                {
                    path.Transform(matrix);
                }
            }
            // A null context skips snapping and counts as success.
            return context == null || context.SnapPath(path, bounds);
        }

        internal override ShapeGeometry CreateGeometry()
        {
            return new PathShape(PathPoints, Bounds);
        }

        /// <summary>
        /// Converts a shape into a path.
        /// </summary>
        /// <returns>The converted object.</returns>
        public override Path ConvertToPath()
        {
            return this;
        }

        #region Event Impl

        /// <summary>
        /// Get an inflated rectangle from the specified one, with appropriately inflated margins, given this geometry.
        /// </summary>
        /// <param name="box">The geometry's net bounds.</param>
        /// <param name="penWidth">The pen width that will be used to paint this geometry.</param>
        /// <param name="shape">The line shape to which this applies.</param>
        /// <param name="inflate">The inflation applying to all four sides.</param>
        /// <param name="startMargin">The margin adjacent to the line start.</param>
        /// <param name="endMargin">The margin adjacent to the line end.</param>
        /// <returns>The gross bounds.</returns>
        internal override FRectangle InflateBoundsForStroke(FRectangle box, float penWidth, bool shape, float inflate, float startMargin, float endMargin)
        {
            int count = pathPoints.Count;
            if (count < 2)
                return box;

            // The ends get their own margins, for example for line caps; with exactly two points
            // the middle is not inflated.
            FRectangle result = pathPoints.First.Point.InflatePoint(startMargin);
            result = FRectangle.Union(result, pathPoints.Last.Point.InflatePoint(endMargin));
            if (count == 2)
                return result;

            box.Inflate(inflate, inflate);
            return FRectangle.Union(result, box);
        }

        /// <summary>
        /// Occurs when the value of the <see cref="PathPoints"></see> property changes.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the PathPoints property changes.")]
        public event EventHandler PathPointsChanged
        {
            add { AddHandler(modifiedEventKey, value); }
            remove { RemoveHandler(modifiedEventKey, value); }
        }

        /// <summary>
        /// The cache is invalidated first so that handlers of the event see the new geometry.
        /// </summary>
        void IPathOwner.ProcessPathPointChange(ChangeKind change)
        {
            base.UpdateGraphicsPath(change);
            EventHandler eh = GetHandler(modifiedEventKey) as EventHandler;
            if (eh != null)
                eh(this, EventArgs.Empty);
        }

        #endregion
    }
}
