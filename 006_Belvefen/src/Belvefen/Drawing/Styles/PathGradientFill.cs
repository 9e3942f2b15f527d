namespace Belvefen.Drawing.Styles
{
	#region Namespaces

	using System;
	using System.ComponentModel;

	#endregion Namespaces

    /// <summary>
    /// Specifies the manner in which a path is converted into a PathGradientFill. 
    /// </summary>
	public enum PathType
    {
		/// <summary>
		/// The fill is based on the containing element.  
		/// This is the default.
		/// </summary>
		Element,

        /// <summary>
        /// Path specified by a set of points.
        /// </summary>
        Custom,

        /// <summary>
        /// Path around a rectangle inscribed within the bounding rectangle of the object.
        /// </summary>
        EnclosedEllipse,

        /// <summary>
        /// Path around the ellipse that inscribes the bounding rectangle of the object.
        /// </summary>
        EnclosingEllipse,

        /// <summary>
        /// Path that is a circle with its center at the center of the bounding rectangle of the object and its radius one half the distance between the sides of the rectangle.
        /// </summary>
        EnclosingCircle,

        /// <summary>
        /// Path around a bounding rectangle.
        /// </summary>
        Rectangle
    }

    /// <summary>
    /// Relative rendering quality of a path gradient fill. 
    /// </summary>
	public enum PathGradientQuality
    {
        /// <summary>
        /// Low quality.
        /// </summary>
        Low, 

        /// <summary>
        /// Medium quality.
        /// </summary>
        Medium, 

        /// <summary>
        /// High quality.
        /// </summary>
        High, 

        /// <summary>
        /// Highest quality.
        /// </summary>
        Highest
    }

    /// <summary>
    /// Provides the basic functions to inherit the properties and methods to fill a shape with a path gradient.
    /// </summary>
	/// <seealso cref="GradientFill"/>
	/// <seealso cref="FillCollection"/>
	/// <seealso cref="LinearGradientFill"/>
	[Serializable, TypeConverter(typeof(Design.PathGradientFillConverter))]
	public sealed class PathGradientFill : GradientFill, IPathOwner
    {
        /// <summary>
        /// Default value of the corresponding property.
        /// </summary>
        public static readonly FRectangle DefaultBounds = new FRectangle (0f, 0f, 1f, 1f);

        /// <summary>
        /// Default value of the corresponding property.
        /// </summary>
        public static readonly Vector DefaultFocusPoint = new Vector (0.5f, 0.5f);

        /// <summary>
        /// Default value of the corresponding property.
        /// </summary>
        public const PathType DefaultPathType = PathType.Element;

        /// <summary>
        /// Default value of the corresponding property.
        /// </summary>
        public const PathGradientQuality DefaultQuality = PathGradientQuality.Medium;

        private static System.Drawing.Drawing2D.GraphicsPath tempPath = new System.Drawing.Drawing2D.GraphicsPath();

        private static readonly Scaling DefaultFocusScaling = new Scaling (0f, 0f);

        private static readonly System.Drawing.Color[] surroundColors = new System.Drawing.Color[1];

        private static readonly System.Drawing.Drawing2D.ColorBlend colorBlend = new System.Drawing.Drawing2D.ColorBlend();

        private static readonly System.Drawing.Color[] interpolationColors16 = new System.Drawing.Color[256];

        private static readonly System.Drawing.Color[] interpolationColors8 = new System.Drawing.Color[511];

        private static FRectangle elementBounds;

        private PathType pathType;

        private Scaling focusScaling;

        private Vector focusPoint;

        private PathPointCollection points;

        private FRectangle bounds;

        private PathGradientQuality quality;

		#region Constructor(s)

		#region Copy Constructor(s)

		internal PathGradientFill(PathGradientFill original)
		: base((GradientFill)original)
		{
            this.Initialize();
            this.pathType = original.PathType;

            if (original.BlendFocusIsSet) this.BlendFocus = original.BlendFocus;
            if (original.WrapModeIsSet) this.WrapMode = original.WrapMode;

            // Points and bounds are alternatives. Custom points take precedence, matching
            // ShouldSerializeBounds.
            if (original.ShouldSerializePathPoints ())
                original.PathPoints.CopyTo (this.PathPoints);
            else if (original.ShouldSerializeBounds ())
                this.bounds = original.Bounds;

            if (original.ShouldSerializeFocusPoint ())
                this.focusPoint = original.FocusPoint;
            if (original.ShouldSerializeFocusScaling ())
                this.focusScaling = original.FocusScaling;
            if (original.QualityIsSet) this.Quality = original.quality;
		}
		#endregion Copy Constructor(s)

        /// <summary>
        /// Initializes a new instance of the PathGradientFill class.
        /// </summary>
        public PathGradientFill()
        {
            this.Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the PathGradientFill class with the specified gradient type.
        /// </summary>
        /// <param name="gradientType">Manner in which the colors are distributed.</param>
        public PathGradientFill(GradientType gradientType)
        : base(gradientType)
        {
            this.Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the PathGradientFill class with the specified coordinate type and gradient type.
        /// </summary>
        /// <param name="coordinateType">Coordinate type of the fill.</param>
        /// <param name="gradientType">Manner in which the colors are distributed.</param>
        public PathGradientFill(FillCoordinateType coordinateType, GradientType gradientType)
        : base(coordinateType, gradientType)
        {
            this.Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the PathGradientFill class with the specified opacities.
        /// </summary>
        /// <param name="startOpacity">Opacity of the start color.</param>
        /// <param name="endOpacity">Opacity of the end color.</param>
        public PathGradientFill(float startOpacity, float endOpacity)
        : this()
        {
            this.StartOpacity = startOpacity;
            this.EndOpacity = endOpacity;
        }

        /// <summary>
        /// GDI+ cannot build a gradient over a zero-area rectangle. A degenerate rectangle is
        /// widened around its original center. A point becomes a 1x1 square. A zero-width line gets
        /// a width of one sixteenth of its height, for example height 32 gives width 2 and X shifts
        /// by 1.
        /// </summary>
        private static FRectangle ValidateBounds (FRectangle r)
        {
            if (r.Width == 0 && r.Height == 0)
            {
                r.Width = 1;
                r.Height = 1;
                r.X -= 0.5f;
                r.Y -= 0.5f;
            }
            else if (r.Width == 0)
            {
                r.Width = r.Height / 16;
                r.X -= r.Width / 2;
            }
            else if (r.Height == 0)
            {
                r.Height = r.Width / 16;
                r.Y -= r.Height / 2;
            }
            return r;
        }

        private void Initialize ()
        {
            this.pathType = PathType.Element;
            this.bounds = DefaultBounds;
            this.RecalculateBounds = true;
            // Assigned to the field directly, so the BlendFocus set flag stays clear.
            this.blendFocus = 1;
            this.focusPoint = DefaultFocusPoint;
            this.focusScaling = DefaultFocusScaling;
            this.quality = PathGradientQuality.Medium;

            // Tile is set through the raw bits, so WrapModeIsSet is not marked.
            base.SetWrapModeBits (System.Drawing.Drawing2D.WrapMode.Tile);
        }

        internal override float GetDefaultBlendFocus()
        {
            return 1;
        }

        /// <summary>
        /// Gets or sets the bounding rectangle of the gradient fill.
        /// </summary>
        /// <seealso cref="PathType"/>
        /// <seealso cref="PathPoints"/>
        public FRectangle Bounds
        {
            get
            {
                // Custom bounds are derived from the points on demand. RecalculateBounds is set
                // whenever the anchors change.
                if (this.PathType == PathType.Custom && points != null && RecalculateBounds)
                {
                    bounds = points.GetBounds();
                    this.RecalculateBounds = false;
                }
                return this.bounds; 
            }
            set 
            {
                if (value == Bounds) return;

                // For Custom paths, setting the bounds scales the points instead of storing the
                // rectangle. The bounds are then recomputed from the points.
                if (this.PathType == PathType.Custom && points != null)
                {
                    points.Scale (new ScalingTranslation (this.Bounds, value));
                    return;
                }

                this.bounds = value;
				base.NotifyChildChanged (ChangeKind.Geometry);
            }
        }

		internal bool ShouldSerializeBounds()
        {
            // Custom bounds come from the points, so they are never serialized.
            return bounds != DefaultBounds && PathType != PathType.Custom;
        }

        /// <summary>
        /// Gets or sets the location of the focus for a PathGradientFill within the PathGradientFill's bounding rectangle.
        /// </summary>
        /// <seealso cref="FocusScaling"/>
        public Vector FocusPoint
        {
            get { return this.focusPoint; }
            set
            {
                if (this.focusPoint == value) return;
                this.focusPoint = value;
                base.NotifyChildChanged (ChangeKind.Geometry);
            }
        }

		internal bool ShouldSerializeFocusPoint()
        {
            return focusPoint != DefaultFocusPoint;
        }

        /// <summary>
        /// Gets or sets a Scaling that specifies the focus for a PathGradientFill object, relative to its bounding rectangle.
        /// </summary>
        /// <seealso cref="FocusPoint"/>
        public Scaling FocusScaling
        {
            get 
            {
                return this.focusScaling;
            }
            set
            {
                if (this.focusScaling == value) return;
                this.focusScaling = value;
                base.NotifyChildChanged (ChangeKind.Geometry);
            }
        }

		internal bool ShouldSerializeFocusScaling()
        {
            return focusScaling != DefaultFocusScaling;
        }

        private void ResetFocusScaling()
        {
            this.focusScaling = DefaultFocusScaling;
        }

        /// <summary>
        /// Gets the points specifying the PathGradientFill geometry.
        /// </summary>
        [DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
        public PathPointCollection PathPoints
        {
            get
            {
                if (this.points == null)
                    this.points = new PathPointCollection (this);
                return this.points;
            }
        }

		internal bool ShouldSerializePathPoints()
        {
            // Points are only serialized for a Custom path that encloses an area, which takes at
            // least three points.
            return PathType == PathType.Custom && points != null && points.Count > 2;
        }

        private bool RecalculateBounds
        {
            get { return (bits & 128) != 0; }
            set { SetBit (128, value); }
        }

        /// <summary>
        /// Gets the anchor points of the gradient path.
        /// </summary>
        [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
        public IAnchorPointCollection AnchorPoints
        {
            get { return this.Segments; }
        }

        /// <summary>
        /// Gets the shape content, in the form of a collection of segments.
        /// </summary>
        [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
        [Category("Geometry")]
        public SegmentCollection Segments
        {
            get { return PathPoints.Segments; }
        }

        /// <summary>
        /// Anchor edits invalidate the cached Custom bounds before listeners are notified.
        /// </summary>
        void IPathOwner.ProcessPathPointChange(ChangeKind change)
        {
            RecalculateBounds = true;
            base.NotifyChildChanged (ChangeKind.Geometry);
        }
		#endregion Constructor(s)

        /// <summary>
        /// Gets or sets the manner in which the path is converted to a PathGradientFill.
        /// </summary>
        /// <remarks>
        /// When set to Element, the gradient occupies the space within the bounding rectangle of the container.  The shape of the gradient matches the shape of the container.  
        /// Other PathTypes are specified in terms of a bounding rectangle which is independent of the shape of the container.
        /// </remarks>
        /// <seealso cref="Bounds"/>
        /// <seealso cref="PathPoints"/>
        [DefaultValue(PathType.Element)]
        public PathType PathType
        {
            get { return this.pathType; }
            set
            {
                if (value == this.PathType) return;

                this.pathType = value;
				base.NotifyChildChanged (ChangeKind.Geometry);
            }
        }

        /// <summary>
        /// Gets or sets the quality rendering of a path gradient fill.
        /// </summary>
        public PathGradientQuality Quality
        {
            get { return this.quality; }
            set 
            {
                bool changed = false;

                if (value != this.quality)
                {
                    this.quality = value;
                    changed = true;
                }

                // Any assignment, even of an equal value, marks Quality as explicitly set.
                SetFlag (SetFlags.Quality, changed);
            }
        }

        internal bool ShouldSerializeQuality() { return this.QualityIsSet; }

        /// <summary>
        /// There is an explicitly specified value for Quality, either through the property setter or by Intersect.
        /// </summary>
        public bool QualityIsSet { get { return base.IsFlagSet (SetFlags.Quality); } }

        /// <summary>
        /// Resets Quality to its inherited value.
        /// </summary>
        /// <seealso cref="QualityIsSet"/>
        public void ResetQuality() { Reset (SetFlags.Quality); }

		/// <summary>
		/// Gets a value indicating whether or not the PathGradientFill has the default attribute values.
		/// </summary>
		public override bool IsDefault
		{
			get 
            {
                return base.IsDefault &&
                    this.PathType == PathType.Element &&
                    this.bounds == DefaultBounds &&
                    this.FocusPoint == DefaultFocusPoint &&
                    this.FocusScaling == DefaultFocusScaling &&
                    !this.QualityIsSet;
            }
		}

        internal override System.Drawing.Drawing2D.PenType GetPenType()
        {
            return System.Drawing.Drawing2D.PenType.PathGradient;
        }

		/// <summary>
		/// Represents the specified Fill as a new instance.
		/// </summary>
		/// <returns>A new Fill object equivalent to this one.</returns>
		public override Appearance Clone()
		{
			return new PathGradientFill(this);
		}

		#region Internal Methods

		internal override Fill ResolveFill(Fill current, DrawContextBase context)
		{
			// A default fill adds nothing, so the inherited fill is kept as it is.
			if (this.IsDefault) 
                return (Fill)current.Clone ();

            PathGradientFill srcFill = current as PathGradientFill;
            if (srcFill == null) 
                return new PathGradientFill (this);

            PathGradientFill destFill = new PathGradientFill();

            destFill.PathType = this.PathType;
            if (this.ShouldSerializePathPoints ())
                this.PathPoints.CopyTo (destFill.PathPoints);
            else
                destFill.Bounds = this.Bounds;
            destFill.FocusPoint = this.FocusPoint;
            destFill.FocusScaling = this.FocusScaling;
            // An explicit local Quality wins over the inherited one. If neither is set, Quality
            // stays unset.
            if (QualityIsSet)
                destFill.Quality = this.Quality;
            else if (srcFill.QualityIsSet)
                destFill.Quality = srcFill.Quality;
             
            this.MergeInto(srcFill, destFill);
            return destFill;
		}
		#endregion Internal Methods

        #region Public Methods

        /// <summary>
        /// Recursively reduces instances to an intersection with a graphic appearance.
        /// </summary>
        /// <param name="appearance">Appearance with which to intersect.</param>
        public override void Intersect (Appearance appearance)
        {
            PathGradientFill pgf = appearance as PathGradientFill;
            if (pgf == null) { this.Reset(); return; }

            base.Intersect (appearance);
            if (this.PathType != pgf.PathType)
                this.PathType = DefaultPathType;
            // Custom bounds are derived from the points, so only non-Custom bounds are compared.
            if (this.PathType != PathType.Custom && this.Bounds != pgf.Bounds)
                this.Bounds = DefaultBounds;
            if (this.FocusPoint != pgf.FocusPoint)
                this.FocusPoint = DefaultFocusPoint;
            if (this.FocusScaling != pgf.FocusScaling)
                this.ResetFocusScaling ();
            // Quality survives an intersection only when both sides set it to the same value.
            if (!this.QualityIsSet || !pgf.QualityIsSet || this.Quality != pgf.Quality) 
                this.ResetQuality();
        }

		/// <summary>
		/// Restores all Fill properties to their default values.
		/// </summary>
		public override void Reset()
		{
            base.Reset ();
            this.PathType = DefaultPathType;
            this.Bounds = DefaultBounds;
            this.FocusPoint = DefaultFocusPoint;
            this.ResetFocusScaling ();
            this.ResetQuality();
		}
        
        /// <summary>
        /// Determines whether a Fill is equivalent to this PathFill.
        /// </summary>
        /// <param name="fill">Fill with which to compare.</param>
        /// <returns>A value indicating whether the two fill are effectively the same.</returns>
        public override bool Equivalent (Fill fill)
        {
            PathGradientFill pgf = fill as PathGradientFill;
            if (pgf == null || !base.Equivalent (fill)) return false;

            if (pgf.PathType != this.PathType) return false;
            // Custom paths compare their points. Other types compare their bounds.
            if (pgf.PathType == PathType.Custom && !pgf.PathPoints.Equivalent (this.PathPoints)) return false;
            if (pgf.PathType != PathType.Custom && pgf.Bounds != this.Bounds) return false;
            if (pgf.FocusPoint != this.FocusPoint) return false;
            if (pgf.FocusScaling != this.FocusScaling) return false;
            if (pgf.QualityIsSet != this.QualityIsSet) return false;
            if (this.QualityIsSet && pgf.Quality != this.Quality) return false;

            return true;
        }
        #endregion Public Methods

        #region Methods (Protected)
        internal override uint ComputeHash (uint hash)
        {
            hash = base.ComputeHash (hash);
            // Only Quality is mixed in here. Geometry is left to Equivalent.
            if (QualityIsSet)
                hash = ChainedHashTable.MixByte (hash, (byte)this.quality);
            return hash;
        }
        #endregion Methods (Protected)

        #region Methods (Internal)

        internal override bool IsParentOwned()
        {
            // The fill depends on its owner when it uses relative coordinates or the owner's own
            // outline.
            return this.CoordinateType == FillCoordinateType.Relative || this.PathType == PathType.Element;
        }

        ///<summary>
        ///Converts a PathGradientFill into a Brush.
        ///</summary>
        /// <param name="rectangle">The rectangle that specifies the boundary to be used for calculating start and end points of the gradient if the coordinates are relative.</param>
        /// <returns>The converted Brush; or null if an error occurred during the conversion.</returns>
        public override System.Drawing.Brush ToBrush(FRectangle rectangle)
        {
            // The rectangle is passed through a static field that ResolvePageBounds reads for
            // BoundsSource.Explicit. This is not reentrant across threads.
            elementBounds = rectangle;
            bool shared;
            System.Drawing.Brush brush = this.CreateBrush ((DrawContext)null, BoundsSource.Explicit, out shared);
            // A texture brush from the cache is shared. It is cloned so that the caller can
            // dispose its own copy without disposing the cached one.
            if (!shared) return brush;
            return (System.Drawing.Brush)brush.Clone ();
        }

        internal override System.Drawing.Brush CreateBrush (DrawContext context, BoundsSource source, out bool shared)
        {
            shared = false;

            FRectangle pr = ResolvePageBounds (context, source);

            FRectangle bounds;
            if (CoordinateType == FillCoordinateType.Relative)
                bounds = ValidateBounds (Bounds.RelativeToAbsoluteRectangle (pr));
            else
                bounds = ValidateBounds (Bounds);

            float penWidth;
            // When the outer color is visible, the bounds grow by about one device pixel in world
            // units, so the edge color reaches the outline instead of stopping just inside it.
            if (StartColor.A != 0)
            {
                if (context == null) penWidth = 1;
                else penWidth = context.GetWorldScale ();
                bounds.Inflate (penWidth, penWidth);
            }

            ShapeGeometry pth = null;

            switch (this.PathType)
            {
                case PathType.Element:
                    if (context == null) pth = new RoundedRectangleShape (bounds);
                    else
                    {
                        Shape shape = context.GetCurrentLeaf () as Shape;
                        if (shape == null) { pth = EllipseShape.CreateCircumscribed (bounds); break; }                        
                        pth = shape.CreateGeometry ();
                        // Geometry that cannot be filled, such as an open line, falls back to the
                        // circumscribed ellipse.
                        if (pth.IsFillable)
                        {
                            // The element's geometry is in its fill bounds. It is rescaled to the
                            // validated and possibly inflated gradient bounds.
                            ScalingTranslation st = new ScalingTranslation (context.GetElementFillBounds (), bounds);
                            if (!st.IsIdentity) pth.Transform (st);
                        }
                        else pth = EllipseShape.CreateCircumscribed (bounds);
                    }
                    break;
                case PathType.Custom:
                    // Custom needs at least three points to enclose an area. Otherwise the
                    // circumscribed ellipse of the bounds is used.
                    if (points == null || points.Count < 3) pth = EllipseShape.CreateCircumscribed (bounds);
                    else if (CoordinateType == FillCoordinateType.Relative)
                    {
                        pth = new PathShape (points, points.GetBounds ());
                        // Relative custom points lie in the unit square (DefaultBounds) and are
                        // stretched onto the page bounds.
                        pth.Transform (new ScalingTranslation (DefaultBounds, pr));
                    }
                    else pth = new PathShape (points, points.GetBounds ());
                    break;
                case PathType.EnclosedEllipse: pth = new EllipseShape (bounds); break;
                case PathType.EnclosingEllipse:pth = EllipseShape.CreateCircumscribed (bounds); break;
                case PathType.EnclosingCircle:
                    // The radius is the half-diagonal, so the circle passes through the corners of
                    // the bounds. For example, 6 x 8 gives radius 5.
                    Vector vector = bounds.Center - bounds.Location;
                    float radius = (float)vector.Length;
                    Vector radii = new Vector (radius, radius);
                    pth = new EllipseShape (new FRectangle (bounds.Center - radii, bounds.Center + radii));
                    break;
                case PathType.Rectangle: pth = new RoundedRectangleShape (bounds); break;
            }

            // Below one device pixel a gradient cannot show, so a solid brush in the center color
            // is returned instead.
            if (context != null)
            {
                FRectangle boundsPixels = context.WorldToDeviceMatrix.TransformRectangle (pth.GetBounds ());
                if (boundsPixels.Width <= 1 || boundsPixels.Height <= 1)
                    return new System.Drawing.SolidBrush (EndColor);
            }

            // Below Highest, a cached bitmap texture is tried first. Highest always builds a live
            // PathGradientBrush.
            if (context != null && Quality != PathGradientQuality.Highest)
            {
                System.Drawing.TextureBrush textureBrush = this.TextureBrush (context, pr, pth, source);
                // The texture brush belongs to the render cache, so the caller is told it is
                // temporary. ToBrush clones it for that reason.
                if (textureBrush != null) { shared = true; return textureBrush; }
            }

            return this.PathGradientBrush (ResolveFocusPoint (pr), pth);
        }

        private Vector ResolveFocusPoint (FRectangle pr)
        {
            if (CoordinateType == FillCoordinateType.Relative)
                return FocusPoint.RelativeToAbsolutePoint (pr);
            else
                return FocusPoint;
        }

        private System.Drawing.Drawing2D.PathGradientBrush PathGradientBrush (Vector centerPoint, ShapeGeometry pth)
        {
            // tempPath is a shared static buffer. It is reset before use, and the
            // PathGradientBrush constructor takes its points when the brush is built.
            PathGradientFill.tempPath.Reset();
            pth.AppendTo (PathGradientFill.tempPath);
            // PathGradientBrush needs at least three points. Shorter geometry falls back to an
            // ellipse around its bounds.
            if (PathGradientFill.tempPath.PointCount < 3)
            {
                PathGradientFill.tempPath.Reset ();
                EllipseShape.CreateCircumscribed (pth.GetBounds ()).AppendTo (PathGradientFill.tempPath);
            }

            System.Drawing.Drawing2D.PathGradientBrush brush = new System.Drawing.Drawing2D.PathGradientBrush (PathGradientFill.tempPath);
            brush.CenterPoint  = (System.Drawing.PointF)centerPoint;
            brush.FocusScales  = new System.Drawing.PointF (this.focusScaling.X, this.focusScaling.Y);
            // The gradient runs from StartColor on the outline to EndColor at the focus. This is
            // why StartColor.A is the value that decides the padding and inflation elsewhere.
            brush.CenterColor  = this.EndColor;
            // The shared single-element array gives the whole outline one color.
            PathGradientFill.surroundColors [0] = this.StartColor;
            brush.SurroundColors = PathGradientFill.surroundColors;

            switch (this.GradientType)
            {
                case GradientType.TwoColor: if (this.ShouldSerializeBlendFactors ()) brush.Blend = this.BlendFactors.Convert (); break;
                case GradientType.TwoColorBell:
                    brush.SetSigmaBellShape (this.BlendFocus, this.BlendFocusScale);
                    this.ApplyGammaCorrection (brush);
                    break;
                case GradientType.TwoColorTriangular: brush.SetBlendTriangularShape (this.BlendFocus, this.BlendFocusScale); break;
                case GradientType.MultipleColor: if (this.ShouldSerializeGradientColors()) brush.InterpolationColors = this.GradientColors.Convert(); break;
            }

            // Clamp is never assigned here. Only the other wrap modes are passed to the brush.
            if (WrapMode != System.Drawing.Drawing2D.WrapMode.Clamp) brush.WrapMode = WrapMode;
            return brush;
        }

        private void ApplyGammaCorrection (System.Drawing.Drawing2D.PathGradientBrush brush)
        {
            if (!this.GammaCorrection) return;
            // Interpolating gamma is skipped when either end is fully transparent.
            if (this.EndColor.A == 0 || this.StartColor.A == 0) return;

            System.Drawing.Drawing2D.Blend blend = brush.Blend;
            float [] factors = blend.Factors;
            System.Drawing.Color [] interpolationColors;
            // For the common blend sizes, 256 and 511 factors, static color buffers are reused.
            // Other sizes allocate a new array.
            if (factors.Length == 256) interpolationColors = PathGradientFill.interpolationColors16;
            else if (factors.Length == 511) interpolationColors = PathGradientFill.interpolationColors8;
            else interpolationColors = new System.Drawing.Color [factors.Length];
            uint start = (uint)this.StartColor.ToArgb();
            uint end = (uint)this.EndColor.ToArgb();
            for (int i = 0; i < factors.Length; ++i)
            {
                interpolationColors [i] = ColorUtility.BlendArgb (start, end, factors [i]);
            }
            PathGradientFill.colorBlend.Colors = interpolationColors;
            PathGradientFill.colorBlend.Positions = blend.Positions;
            brush.InterpolationColors = PathGradientFill.colorBlend;
        }

        private FRectangle ResolvePageBounds (DrawContext context, BoundsSource source)
        {
            // Explicit bounds come from ToBrush. Without a context, a fixed 100x100 page is
            // assumed.
            if (source == BoundsSource.Explicit) return elementBounds;
            if (context == null) return new FRectangle (0, 0, 100, 100);
            switch (source)
            {
                case BoundsSource.ElementStroke: return context.GetElementStrokeBounds ();
                case BoundsSource.ElementFill: return context.GetElementFillBounds ();
                case BoundsSource.TextStroke: return context.GetTextStrokeBounds ();
                case BoundsSource.Text:
                    // For Element paths, text is filled using the element's fill bounds.
                    if (this.pathType == PathType.Element) return context.GetElementFillBounds ();
                    else return context.GetDrawTextBounds ();
                default: return context.GetElementFillBounds ();
            }
        }

        private System.Drawing.TextureBrush TextureBrush (DrawContext context, FRectangle pageBounds, ShapeGeometry pth, BoundsSource source)
        {
            // Only relative fills are cached as textures, because their bitmap depends only on the
            // shape and not on its page position.
            if (this.CoordinateType == FillCoordinateType.Absolute) return null;
            LeafElement element = context.GetCurrentLeaf ();
            if (element == null) return null;

            // The element is too small, it's more wasteful to create a special bitmap than rendering the texture.
            System.Drawing.Rectangle pb = element.PixelBounds;
            // Below 256 device pixels, for example 16 x 16, rendering directly is cheaper than
            // building a bitmap.
            if (pb.Width * pb.Height < 256) return null;

            FRectangle elementBounds = pth.GetBounds ();

            FMatrix matrix = context.WorldToDeviceMatrix;
            Scaling scaling = new Scaling (matrix.XBasis.Length, matrix.YBasis.Length);
            FSize size = elementBounds.Size * scaling;
            if (size.Width * size.Height < 256) return null;

            FSize elementBitmapSize = this.GetRectangleBitmapSize (size);

            Vector centerPoint = this.ResolveFocusPoint (pageBounds);

            // The path and focus are moved into bitmap space, with the origin at 0,0 and the
            // budgeted size.
            ScalingTranslation st = new ScalingTranslation (elementBounds, new FRectangle (Vector.Empty, elementBitmapSize));
            if (!st.IsIdentity)
            {
                pth.Transform (st);
                centerPoint = st.TransformPoint (centerPoint);
            }

            BitmapCache cacheData = context.GetCacheProperty ();
            if (cacheData == null) cacheData = element.ReadValue ();
            GradientCacheEntry data = cacheData.GetCacheEntry ((BitmapSlot)source);

            TextureBrushEntry texData = null;
            System.Drawing.Bitmap newTexture = null;

            if (data != null)
            {
                // On a cache hit the stored texture is reused. On a miss the old bitmap is kept
                // for possible reuse.
                if (data.Matches (pth, centerPoint, this)) { texData = data.GetBrushEntry (); return this.TextureBrush (context, data, texData, elementBounds); }
                else { newTexture = cacheData.TakeBitmap ((BitmapSlot)source); data = null; }
            }

            data = GradientCache.Acquire (pth, centerPoint, this);
            elementBitmapSize = data.GetSize ();
            texData = data.GetBrushEntry ();
            if (texData == null)
            {
                int texWidth = CoordMath.Round (elementBitmapSize.Width);
                int texHeight = CoordMath.Round (elementBitmapSize.Height);

                if (newTexture != null)
                {
                    // The old bitmap is reused only if it is at least as large as needed and no
                    // more than 64 pixels larger on either side. Otherwise it is released.
                    if (newTexture.Width < texWidth || newTexture.Width - texWidth > 64 || newTexture.Height < texHeight || newTexture.Height - texHeight > 64)
                    {
                        newTexture.Dispose (); newTexture = null;
                    }
                }
                if (newTexture == null) newTexture = new System.Drawing.Bitmap (texWidth, texHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage (newTexture))
                {
                    graphics.Clear (System.Drawing.Color.Transparent);
                    using (System.Drawing.Drawing2D.PathGradientBrush br = this.PathGradientBrush (centerPoint, pth))
                        graphics.FillRectangle (br, (System.Drawing.RectangleF)pth.GetBounds());
                }
                texData = data.CreateBrushEntry (newTexture);
            }
            else
            {
                // A shared entry already holds a bitmap, so the leftover one is released.
                if (newTexture != null) newTexture.Dispose();
                newTexture = texData.GetBitmap ();
            }
            cacheData.SetEntry ((BitmapSlot)source, texData);
            return this.TextureBrush (context, data, texData, elementBounds);
        }

        private FSize GetRectangleBitmapSize (FSize size)
        {
            float w = size.Width;
            float h = size.Height;
            float maxArea;
            switch (Quality)
            {
                case PathGradientQuality.Medium: maxArea = 256 * 256; break;
                case PathGradientQuality.High: maxArea = 384 * 384; break;
                // Low and Highest land here. Highest never reaches this method, because
                // CreateBrush skips the texture path for it, so in practice this is the Low
                // budget: half resolution with a 2 pixel floor on each side.
                default:
                    maxArea = 128 * 128;
                    w /= 2;
                    if (w < 2) w = 2;
                    h /= 2;
                    if (h < 2) h = 2;
                    break;
            }
            if ((w * h) > maxArea)
            {
                // Fits the bitmap to maxArea while keeping the aspect ratio: y = sqrt(w*maxArea/h)
                // becomes the new width and maxArea/y the new height. Example: 1024 x 256 at
                // Medium (65536) gives y = 512 and x = 128, so 512 x 128.
                float y = (float)System.Math.Sqrt (w * maxArea / h);
                float x = maxArea / y;
                // If either side would fall below 2 pixels it is pinned at 2 and the other side is
                // rescaled so the area stays near maxArea.
                if (y < 2) { w = 2; x *= (y / w); }
                else w = y;
                if (x < 2) { h = 2; w *= (x / h); }
                else h = x;
            }
            // With an opaque start color the texture gets half a pixel of padding, a quarter pixel
            // on each side. The matching TextureBrush overload cuts that padding back out with
            // padLength 0.25 and size minus 0.5.
            if (this.StartColor.A != 0)
            {
                w += 0.5f; h += 0.5f;
            }
            return new FSize (w, h);
        }

        private System.Drawing.TextureBrush TextureBrush (DrawContext context, GradientCacheEntry dataPair, TextureBrushEntry data, FRectangle pageBounds)
        {
            System.Drawing.TextureBrush brush = data.GetBrush (WrapMode);
            Scaling deviceScaling = context.PageToDeviceScaling;
            Scaling scaling = deviceScaling.Inverse;
            // The cached bitmap is in device pixels. The inverse page-to-device scaling brings it
            // back to page units before it is fitted onto pageBounds.
            if (!scaling.IsIdentity)
                brush.ScaleTransform (scaling.X, scaling.Y, System.Drawing.Drawing2D.MatrixOrder.Append);

            FRectangle textureBounds;
            // A transparent start color has no padding, so the cache entry's own texture bounds
            // are used as they are.
            if (StartColor.A == 0)
                textureBounds = dataPair.GetBounds ();
            else
            {
                // Must match the 0.5 added in GetRectangleBitmapSize, so the padded edge of the
                // texture lines up with the page bounds.
                float padLength = 0.25f;
                FSize size = dataPair.GetSize ();
                textureBounds = new FRectangle (padLength, padLength, size.Width - 0.5f, size.Height - 0.5f);
            }

            FRectangle deviceTextureBounds = textureBounds * scaling;

            // Maps the texture rectangle onto the shape's bounds. Both transforms are appended so
            // they apply after the inverse device scaling.
            ScalingTranslation st = new ScalingTranslation (deviceTextureBounds, pageBounds);
            if (!st.IsIdentity)
            {
                brush.ScaleTransform (st.ScaleX, st.ScaleY, System.Drawing.Drawing2D.MatrixOrder.Append);
                brush.TranslateTransform (st.TranslationX, st.TranslationY, System.Drawing.Drawing2D.MatrixOrder.Append);
            }
            return brush;
        }
        #endregion Methods (Public)

        /// <summary>
        /// Scales the Shape's geometry by the specified factor. 
        /// </summary>
        /// <param name="scaling">Value by which to scale the points.</param>
        public override void ScaleCoordinates (Scaling scaling)
        {
            if (this.CoordinateType == FillCoordinateType.Absolute)
            {
                // if the fill type is custom, we don't need scaling since the points are going to be scaled
                if (this.points != null) this.points.Scale ((ScalingTranslation)scaling);
                // Absolute fills scale stored geometry. Custom bounds are excluded because they
                // follow the scaled points.
                if (this.PathType != PathType.Custom) this.Bounds *= scaling;
            }
        }
	}
}
