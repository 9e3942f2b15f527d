using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;


namespace Belvefen.Drawing
{
	/// <summary>
	/// Abstract base class for elements that draw an edge, a filled area and text.
	/// </summary>
	public abstract class Shape : LeafElement, IStrokeParent, IAppearanceSampler, IFillParent, FillHost, IFillPathProvider, ITextContainer, ITextAppearanceParent, ITextAppearanceDisplay, ElementSource
	{
		/// <summary>
		/// One path shared by every Shape and reset before each use; it must not be held across
		/// calls or used from two threads at once.
		/// </summary>
		internal static readonly GraphicsPath SharedGraphicsPath = new GraphicsPath();
		/// <summary>
		/// Static pen shared by all Shapes for widening hit-test outlines; SetupEdge sets its
		/// width, alignment, caps and join on every call.
		/// </summary>
		private static readonly Pen pathPen = createPen();
		/// <summary>
		/// Cached copy of the pen width, so setPathPenWidth only touches the GDI+ pen when the
		/// width actually changes.
		/// </summary>
		private static float pathPenWidth = pathPen.Width;
		internal abstract FRectangle InflateBoundsForStroke(FRectangle bounds, float penRange, bool isMiter, float tipRange, float startExtension, float endExtension);
		/// <summary>
		/// Performs the work of AddToGraphicsPath while avoiding unnecessary coordinate match
		/// calculations that would be required when calling GetTransformedGraphicsPath.
		/// </summary>
		/// <param name="context">The DrawContext handling rendering of the current Picture.</param>
		/// <param name="path">The GraphicsPath that should be updated.</param>
		/// <param name="bounds">The bounds to use during the calculation.</param>
		/// <returns>true if something was actually added to the path; otherwise false.</returns>
		protected abstract bool AddToGraphicsPath(DrawContext context, GraphicsPath path, FRectangle bounds);
		protected internal abstract void DrawFill(DrawContext context);
		protected abstract void DrawEdge(DrawContext context);
		
		/// <summary>
		/// Initializes a new instance of the Shape class.
		/// </summary>
		protected Shape()
		{
			// At least one of the edge and fill flags must stay set, otherwise the DrawAction
			// getter throws.
			elementState.SetQuaternaryMode(true);
			elementState.SetTertiaryMode(true);
		}

		/// <summary>
		/// Initializes a new instance of the Shape class with the specified stroke.
		/// </summary>
		/// <param name="stroke">The stroke to use when drawing this Shape.</param>
		protected Shape(Stroke stroke)
		{
			elementState.SetQuaternaryMode(true);
			// With only a stroke given, just the edge is drawn (DrawAction Edge).
			elementState.SetTertiaryMode(false);
			this.Stroke = stroke;
		}

		/// <summary>
		/// Initializes a new instance of the Shape class with the specified fill.
		/// </summary>
		/// <param name="fill">The fill to use when drawing this Shape.</param>
		protected Shape(Fill fill)
		{
			// With only a fill given, just the fill is drawn (DrawAction Fill).
			elementState.SetQuaternaryMode(false);
			elementState.SetTertiaryMode(true);
			this.Fill = fill;
		}

		/// <summary>
		/// Initializes a new instance of the Shape class with the specified stroke
		/// and fill.
		/// </summary>
		/// <param name="stroke">The stroke to use when drawing this Shape.</param>
		/// <param name="fill">The fill to use when drawing this Shape.</param>
		protected Shape(Stroke stroke, Fill fill) : this()
		{
			this.Stroke = stroke;
			this.Fill = fill;
		}

		/// <summary>
		/// Initializes a new instance of the Shape class with the contents of the specified Shape.
		/// </summary>
		/// <param name="original">The Shape from which the contents are to be copied.</param>
		protected Shape(Shape original) : base(original)
		{
		}

		private static Pen createPen()
		{
			Pen pathPen = new Pen(Color.Black, 3.0f);

			// increasing miter limit prevents the path "fan" artifact during a miter join
			pathPen.MiterLimit += 1.0f;
			return pathPen;
		}

		private static void setPathPenWidth(float pathPenWidth)
		{
			if (Shape.pathPenWidth != pathPenWidth)
				Shape.pathPen.Width = Shape.pathPenWidth = pathPenWidth;
		}

		/// <summary>
		/// A 1x1 device-pixel rectangle at the location, used when there is no area to measure.
		/// </summary>
		private static System.Drawing.Rectangle getDeviceBounds(Vector location, DrawContext context)
		{
			return new System.Drawing.Rectangle(
				CoordMath.PointDeviceToPixel(context.WorldToDeviceMatrix.TransformPoint(location)),
				new Size(1, 1));
		}
		#region PROPERTIES

		/// <summary>
		/// Gets or sets an enumerated value indicating whether this Shape should draw its edge, draw the
		/// filled area, or draw both.
		/// </summary>
		[
		Category("Appearance"),
		Description("Indicates whether the Shape will draw an edge, a filled area, or both."),
		DefaultValue(ShapeDrawAction.EdgeAndFill)
		]
		public ShapeDrawAction DrawAction
		{
			get
			{
				if (elementState.IsQuaternaryMode())
				{
					if (elementState.IsTertiaryMode())
						return ShapeDrawAction.EdgeAndFill;
					else
						return ShapeDrawAction.Edge;
				}
				if (elementState.IsTertiaryMode())
					return ShapeDrawAction.Fill;
				// Reached only if both flags are clear, which the constructors and setter never
				// produce.
				throw new InvalidOperationException("Shape has neither the filled nor the edged flag set.");
			}
			set
			{
				bool drawEdge = false, drawFill = false;

				// A value outside the three known cases leaves both flags false, and the next read
				// of the getter then throws.
				switch (value)
				{
					case ShapeDrawAction.Edge:
						drawEdge = true;
						break;

					case ShapeDrawAction.Fill:
						drawFill = true;
						break;

					case ShapeDrawAction.EdgeAndFill:
						drawEdge = drawFill = true;
						break;
				}

				// Skips the change notification when nothing actually changes.
				if (elementState.IsQuaternaryMode() == drawEdge && elementState.IsTertiaryMode() == drawFill)
					return;

				elementState.SetQuaternaryMode(drawEdge);
				elementState.SetTertiaryMode(drawFill);

				this.OnDrawActionChanged();
			}
		}

		internal virtual void OnDrawActionChanged()
		{
			NotifyChange(ChangeKind.DrawAction);
		}

		/// <summary>
		/// Gets or sets a Stroke that describes how to draw the outline of this Shape.
		/// </summary>
		[
		Category("Appearance"),
		Description("Modifies the appearance of edges drawn by this Shape."),
		]
		public Stroke Stroke
		{
			get
			{
				return this.GetStroke();
			}
			set
			{
				this.SetStroke(value);
			}
		}

		internal bool ShouldSerializeStroke()
		{
			// do not serialize the default Stroke, as this will prevent Strokes
			// created by Themes on parent Pictures from taking effect when
			// restored from a file.
			return Stroke != null && !Stroke.IsDefault;
		}

		private void ResetStroke()
		{
			// This works around the problem noted in ShouldSerializeStroke by allowing users to reset
			// the local Stroke through the Property Browser.
			ResetProperty(11);
		}

		void IAppearanceSampler.InvalidateStroke()
		{
			this.ResetStroke2();
		}
		
		/// <summary>
		/// Returns the stroke used by this element, taking the Picture's theme into account.
		/// </summary>
		public Stroke GetDisplayedStroke(Picture root)
		{
			return this.GetDisplayedStroke2(root);
		}

		FRectangle IAppearanceSampler.RenderSample(Graphics g, FRectangle bounds, Picture docRoot, out ScalingTranslation scaling)
		{
			return LeafElement.FitTextToBounds((ElementSource)this, TextFlags.Stroke, g, bounds, docRoot, true, out scaling);
		}

		/// <summary>
		/// Gets or sets the fill characteristics used by this Shape.
		/// </summary>
		[Category("Appearance"),
		Description("Modifies the appearance of the filled area drawn by this Shape."),
		]
		public Fill Fill
		{
			get
			{
				return this.GetFill();
			}
			set
			{
				this.SetFill(value);
			}
		}

		internal bool ShouldSerializeFill()
		{
			// do not serialize the default Fill, as this will prevent Fills
			// created by Themes on parent Pictures from taking effect when
			// restored from a file.
			return Fill != null && !Fill.IsDefault;
		}

		private void ResetFill()
		{
			// This works around the problem noted in ShouldSerializeFill by allowing users to reset
			// the local Fill through the Property Browser.
			ResetProperty(4);
		}
		void FillHost.InvalidateFill()
		{
			this.ResetFill2();
		}
		
		/// <summary>
		/// Returns the fill used by this element, taking the Picture's theme into account.
		/// </summary>
		public Fill GetDisplayedFill(Picture root)
		{
			return this.GetDisplayedFill2(root);
		}

		FRectangle FillHost.RenderSample(Graphics g, FRectangle bounds, Picture docRoot, out ScalingTranslation scaling)
		{
			return LeafElement.FitTextToBounds((ElementSource)this, TextFlags.Fill, g, bounds, docRoot, true, out scaling);
		}

		FRectangle ElementSource.GetShapeMeasuredBounds(TextFlags boundsMethod, Graphics g, FRectangle bounds, Picture docRoot, bool includeTransformations, out ScalingTranslation transform)
		{
			return LeafElement.FitTextToBounds((ElementSource)this, boundsMethod, g, bounds, docRoot, includeTransformations, out transform);
		}

		FRectangle ElementSource.GetShapeMeasuredTextBounds(DrawContext ctx, TextFlags boundsMethod, string text)
		{
			switch (boundsMethod)
			{
				case TextFlags.Fill:
					return ctx.GetElementFillBounds();
				case TextFlags.Stroke:
					return ctx.GetElementStrokeBounds();
				case TextFlags.TextStroke:
				case TextFlags.TextFill:
				case TextFlags.TextStroke | TextFlags.TextFill:
					{
						FRectangle textMeasured;
						// For the three text cases handled here, this test is true whenever
						// TextStroke is set, so the mixed case is measured by stroke.
						if ((boundsMethod & (TextFlags.Stroke | TextFlags.TextStroke)) != 0)
							textMeasured = ctx.MeasureStrokeBounds(text, Bounds);
						else
							textMeasured = ctx.MeasureFillBounds(text, Bounds);

						// A zero width or height (such as whitespace-only text) falls back to the
						// full text layout bounds.
						if (textMeasured.Width == 0 || textMeasured.Height == 0)
						{
							return ctx.GetFullTextBounds(text, Bounds);
						}
						else
							return textMeasured;
					}
				default:
					return FRectangle.Empty;
			}
		}

		void ElementSource.ShapeClipAndPaint(DrawContext context, TextFlags boundsMethod, string text, FRectangle renderBounds)
		{
			switch (boundsMethod)
			{
				case TextFlags.Fill:
					DrawFill(context);
					break;
				case TextFlags.Stroke:
					DrawEdge(context);
					return;
				case TextFlags.TextStroke:
				case TextFlags.TextFill:
				case TextFlags.TextStroke | TextFlags.TextFill:
					{
						FRectangle widerBounds = Bounds;
						// Each axis is widened on its own, so the text is laid out in the larger
						// of the shape bounds and the render bounds.
						if (renderBounds.Width > widerBounds.Width)
						{
							widerBounds.X = renderBounds.X;
							widerBounds.Width = renderBounds.Width;
						}

						if (renderBounds.Height > widerBounds.Height)
						{
							widerBounds.Y = renderBounds.Y;
							widerBounds.Height = renderBounds.Height;
						}

						context.ApplyTextFlags(boundsMethod);

						FRectangle layoutRectangle;
						// The measurement is swapped relative to the flag: a visible text stroke
						// uses fill bounds, otherwise stroke bounds.
						if (context.TextAppearance.StrokeVisible)
							layoutRectangle = context.MeasureFillBounds(text, widerBounds);
						else
							layoutRectangle = context.MeasureStrokeBounds(text, widerBounds);

						context.DrawText(text, widerBounds, layoutRectangle);
					}
					return;
			}
		}

		/// <summary>
		/// Returns a Rectangle describing the area occupied by this Shape's text when
		/// it was last drawn or measured.
		/// </summary>
		public System.Drawing.Rectangle GetTextPixelBounds()
		{
			return this.RefreshTransformCache();
		}

		internal override System.Drawing.Rectangle ComputePixelBounds(DrawContext context)
		{
			FRectangle tempd;
			return context.GetTextPixelBounds(Text, Bounds, out tempd);
		}

		GraphicsPath IFillPathProvider.GetGraphicsPath()
		{
			return GetGraphicsPath();
		}

		/// <summary>
		/// Gets or sets the appearance of text drawn by this Shape.
		/// </summary>
		[Description("Modifies the appearance of text drawn by this Shape."),
		Category("Appearance")]
		public TextAppearance TextAppearance
		{
			get
			{
				return this.GetTextAppearance();
			}
			set
			{
				this.SetTextAppearance(value);
			}
		}


		internal bool ShouldSerializeTextAppearance()
		{
			// do not serialize the default TextAppearance, as this will prevent TextAppearances
			// created by Themes on parent Pictures from taking effect when
			// restored from a file.
			return TextAppearance != null && !TextAppearance.IsDefault;
		}

		private void ResetTextAppearance()
		{
			// This works around the problem noted in ShouldSerializeTextAppearance by allowing users to reset
			// the local TextAppearance through the Property Browser.
			ResetProperty(13);
		}

		void ITextAppearanceDisplay.InvalidateTextAppearance()
		{
			base.ResetTextAppearance2();
		}
		/// <summary>
		/// Returns the text appearance used by this element, taking the Picture's theme into account.
		/// </summary>
		public TextAppearance GetDisplayedTextAppearance(Picture root)
		{
			return this.GetDisplayedTextAppearance2(root);
		}

		/// <summary>
		/// Gets or sets the text displayed by this Shape instance.
		/// </summary>
		[Category("Text"),
		Localizable(true),
		Editor("Belvefen.Drawing.Design.MultilineTextEditor, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c", typeof(System.Drawing.Design.UITypeEditor)),
		Description("The text displayed by this Shape."),
		DefaultValue("")]
		public string Text
		{
			get
			{
				TextContentNode text = (TextContentNode)base.GetPropertyNode(14);

				if (text == null)
					return "";
				else
					return text.GetText();
			}
			set
			{
				TextContentNode text = (TextContentNode)this.EnsurePropertyNode(14);
				if (text == null)
					return;

				text.SetText(value);
			}
		}

		private void ResetText()
		{
			ResetProperty(14);
		}

		internal virtual bool AllowsTextRendering()
		{
			return true;
		}
		/// <summary>
		/// Gets the PathInterpolator for this Shape.
		/// </summary>
		[Browsable(false)]
		public PathInterpolator PathInterpolator
		{
			get
			{
				return ((PathInterpolatorElement)this.EnsurePropertyNode(18)).GetInterpolator();
			}
		}

		/// <summary>
		/// Returns the cumulative length of this Shape. This is a convenience wrapper
		/// around the <see cref="PathInterpolator.Length"/> Property.
		/// </summary>
		public float GetLength()
		{
			// Reads the interpolator node without creating it; if it is missing, a temporary
			// interpolator measures the length without storing a node.
			PathInterpolatorElement outline = (PathInterpolatorElement)base.GetPropertyNode(18);
			PathInterpolator interpolator;
			if (outline == null)
				interpolator = new PathInterpolator(this);
			else
				interpolator = outline.GetInterpolator();

			return interpolator.Length;
		}
		#endregion PROPERTIES

		internal override void NotifyChange(ChangeKind change)
		{
			// Only geometry and draw-action changes are broadcast to dependents; every change
			// still goes to the base.
			if (change == ChangeKind.Bounds || change == ChangeKind.Transform || change == ChangeKind.DrawAction)
				base.BroadcastChange(change);

			base.NotifyChange(change);
		}

		internal sealed override void OffsetPixelBounds(DrawContext context)
		{
			base.OffsetPixelBounds(context);
			PathHitRegion dcs = context.GetHitPath();
			if (dcs == null)
				return;

			// Moves the cached hit path by the device translation, so hit tests follow a scroll
			// without rebuilding the path.
			dcs.Translate(context.DeviceTranslationX, context.DeviceTranslationY);
		}

		internal sealed override void PostRender(DrawContext context)
		{
			PathHitRegion dcs = context.GetHitPath();
			if (dcs == null)
			{
				dcs = new PathHitRegion();
				SetPropertyNode(dcs);
				context.SetHitPath(dcs);
			}
			// Both hit paths are rebuilt from scratch, so the recorded offset goes back to zero.
			dcs.ResetOffset();

			if (elementState.IsQuaternaryMode())
			{
				if (dcs.GetOutlinePath() == null)
					dcs.SetOutlinePath(new GraphicsPath());
				else
					dcs.GetOutlinePath().Reset();

				SetupEdge(context, dcs.GetOutlinePath());
			}

			if (elementState.IsTertiaryMode())
			{
				if (dcs.GetAreaPath() == null)
					dcs.SetAreaPath(new GraphicsPath());
				else
					dcs.GetAreaPath().Reset();

				SetupFill(context, dcs.GetAreaPath());
			}
		}

		private void SetupEdge(DrawContext context, GraphicsPath path)
		{
			// Lots of work is performed by this method.
			// (1) Record appropriate basic values
			FRectangle bounds = Bounds;
			Stroke edge = context.Stroke;
			float penRange = edge.GetEffectiveWidth(context);
			PenAlignment alignment = edge.Alignment;
			float worldScalingX = context.GetWorldScale();
			Matrix wst = null;

			// (2)  figure out the maximum range that the path outline extends from the shape's bounds.
			// (2a) if pen alignment is INSET, reset pen alignment to center. Call it 's/2'.
			if (alignment == PenAlignment.Inset)
			{
				alignment = PenAlignment.Center; // implicitly adjust the bounds
				float th = penRange;
				penRange = penRange * 1.5f + worldScalingX;
				if (th != 0)
				{
					// Example: a width of 2 and a scale of 1 give a range of 4 and r of 2; the
					// bounds move by 1 and shrink by 2 minus 0.1 on each axis.
					float r = penRange / 2;
					bounds.Translate(new Vector(r / 2, r / 2));

					bounds.Width = bounds.Width - r + 0.1f * worldScalingX;
					bounds.Height = bounds.Height - r + 0.1f * worldScalingX;
				}
			}
			else // add the standard two pixels
				penRange += 2 * worldScalingX;

			// (3) render the path into the GraphicsPath, with no transformations (the DeviceToWorldMatrix hasn't been set)
			if (!AddToGraphicsPath(context, path, bounds) || path.PointCount == 0)
				return;

			// (4) configure the shared pen to match the stroke
			if (pathPen.Alignment != alignment)
				pathPen.Alignment = alignment;
			// At least 3 device pixels wide, so thin edges can still be clicked.
			if (penRange < 3 * worldScalingX)
				penRange = 3 * worldScalingX;
			setPathPenWidth(penRange);
			if (pathPen.StartCap != edge.StartCap)
				pathPen.StartCap = edge.StartCap;
			if (edge.StartCap == LineCap.Custom)
			{
				if (edge.CustomStartCapIsSet)
				{
					// The pen keeps its own copy of the cap, so the temporary CustomLineCap is
					// disposed right away.
					CustomLineCap clc = edge.CustomStartCap.ToCustomLineCap();
					try
					{
						pathPen.CustomStartCap = clc;
					}
					finally
					{
						if (clc != null)
							((IDisposable)clc).Dispose();
					}
				}
				else
				{
					// A custom cap that is not set falls back to a flat cap.
					pathPen.StartCap = LineCap.Flat;
				}
			}

			if (pathPen.EndCap != edge.EndCap)
				pathPen.EndCap = edge.EndCap;
			if (edge.EndCap == LineCap.Custom)
			{
				if (edge.CustomEndCapIsSet)
				{
					CustomLineCap clc = edge.CustomEndCap.ToCustomLineCap();
					try
					{
						pathPen.CustomEndCap = clc;
					}
					finally
					{
						if (clc != null)
							((IDisposable)clc).Dispose();
					}
				}
				else
				{
					pathPen.EndCap = LineCap.Flat;
				}
			}

			if (pathPen.LineJoin != edge.LineJoin)
				pathPen.LineJoin = edge.LineJoin;
			// (5) widen the Path with a Flattening Factor of .8.
			wst = context.WorldToDeviceSystemMatrix;
			try
			{
				// Widening in device space with a 0.8 flatness gives an outline that matches what
				// appears on screen.
				path.Widen(pathPen, wst, 0.8f);
			}
			catch (System.OutOfMemoryException)
			{
				// fall back to the transformed, unwidened path

				try
				{
					path.Reset();
					if (!AddToGraphicsPath(context, path, bounds))
						return;

					path.Transform(wst);
				}
				catch (System.OutOfMemoryException)
				{
				}
			}
		}

		private bool SetupFill(DrawContext context, GraphicsPath path)
		{
			if (!AddToGraphicsPath(context, path, Bounds))
				return false;

			Matrix wst = context.WorldToDeviceSystemMatrix;
			// A null matrix or an identity world transform means the path is already in device
			// coordinates.
			if (wst != null // if wst is null, we're outputting to a printer or something where the actual corodinates and device coordinate are the same
				&& !context.WorldToDeviceMatrix.IsIdentity)
				path.Transform(wst);
			return true;
		}

		internal sealed override void RenderBody(DrawContext context)
		{
			if (elementState.IsQuaternaryMode())
			{
				Stroke localEdge = context.Stroke;

				// Calculate stroke bounds
				FRectangle tempBounds;
				float penRange;
				float tipRange;
				bool isMiter;

				tipRange = localEdge.GetMiterExtent(context, out penRange, out isMiter);

				float p1StartExtension = Stroke.ComputeCapExtent(localEdge.StartCap, localEdge.CustomStartCap, penRange);
				float p1EndExtension = Stroke.ComputeCapExtent(localEdge.EndCap, localEdge.CustomEndCap, penRange);

				tempBounds = Bounds;

				// When the edge is drawn, its inflated bounds are used and already enclose the
				// fill.
				context.SnapRectangle(ref tempBounds);
				// A zero-size shape still gets a 1x1 pixel so it can be invalidated and hit.
				if (tempBounds.Width == 0f && tempBounds.Height == 0f)
					pixelBounds = Shape.getDeviceBounds(tempBounds.Location, context);
				else
				{
					tempBounds = InflateBoundsForStroke(tempBounds, penRange, isMiter, tipRange, p1StartExtension, p1EndExtension);
					if (tempBounds.Width == 0 && tempBounds.Height == 0)
						pixelBounds = Shape.getDeviceBounds(tempBounds.Location, context);
					else
					{
						FRectangle tempd = context.WorldToDeviceMatrix.TransformRectangle(tempBounds);
						// Adds 2.5 device pixels on every side to cover antialiasing and rounding.
						tempd.Inflate(2.5f, 2.5f);
						pixelBounds = CoordMath.RectangleToClipBounds(tempd);
					}
				}
			}
			else if (elementState.IsTertiaryMode())
			{
				PathHitRegion dcs = context.GetHitPath();
				// The cached area path is reused only while the last composition is still valid;
				// otherwise the fill is rebuilt in the shared path.
				if (dcs == null || !context.lastComposed.IsHitPending())
				{
					SharedGraphicsPath.Reset();
					if (SetupFill(context, SharedGraphicsPath) == false)
					{
						pixelBounds = Shape.getDeviceBounds(Location, context);
					}
					else
						pixelBounds = getFillRectangle(context, SharedGraphicsPath);
				}
				else
				{
					pixelBounds = getFillRectangle(context, dcs.GetAreaPath());
					// The cached path holds device coordinates from before the latest offset, so
					// the recorded offset is added back here.
					pixelBounds.Offset(dcs.GetOffsetX(), dcs.GetOffsetY());
				}
			}

			TextContentNode ql = context.GetTextLayoutProperty();
			if (ql != null && ql.GetText().Length > 0)
			{
				FRectangle temp_rectangle;
				ql.SetBounds(context.GetTextPixelBounds(ql.GetText(), Bounds, out temp_rectangle));
				ql.SetFloatBounds(temp_rectangle);
				// Text may extend beyond the shape, so its bounds are joined into the invalidation
				// rectangle.
				this.pixelBounds = System.Drawing.Rectangle.Union(this.pixelBounds, ql.GetElement());
			}

		}

		/// <summary>
		/// Adds the outline of this Shape to the specified GraphicsPath, using local
		/// (untransformed) coordinates.
		/// </summary>
		/// <param name="path">The GraphicsPath to update.</param>
		/// <returns>true if the path was updated with the content of this Shape,
		/// otherwise false.</returns>
		public bool AddToGraphicsPath(GraphicsPath path)
		{
			// A null context means the path is built in untransformed local coordinates.
			return AddToGraphicsPath(null, path, Bounds);
		}

		/// <summary>
		/// Gets the GraphicsPath that would draw this Shape if it were drawn
		/// currently.
		/// </summary>
		public GraphicsPath GetTransformedGraphicsPath()
		{
			GraphicsPath path = new GraphicsPath();
			// When nothing was added, the empty path is returned rather than null; the caller owns
			// and disposes it.
			if (!AddToGraphicsPath(path))
				return path;

			if (IsTransformed)
			{
				Matrix m = Matrix.GetMatrix();
				try
				{
					path.Transform(m);
				}
				finally
				{
					if (m != null)
						((IDisposable)m).Dispose();
				}
			}

			return path;
		}
		/// <summary>
		/// Gets the graphics path for this Shape. Unlike <see cref="GetTransformedGraphicsPath"/>,
		/// this method does not account for transformations.
		/// </summary>
		public GraphicsPath GetGraphicsPath()
		{
			GraphicsPath path = new GraphicsPath();
			AddToGraphicsPath(path);
			return path;
		}

		internal virtual ShapeGeometry CreateGeometry()
		{
			// Uses the shared path, so the points are copied out before any other use of
			// SharedGraphicsPath.
			SharedGraphicsPath.Reset();
			AddToGraphicsPath(SharedGraphicsPath);
			PathPointCollection transformedPoints = new PathPointCollection(SharedGraphicsPath.PointCount);
			transformedPoints.CopyFrom(SharedGraphicsPath);
			return new PathShape(transformedPoints, Bounds, true);
		}

		private System.Drawing.Rectangle getFillRectangle(DrawContext context, GraphicsPath path)
		{
			if (path.PointCount == 0)
				return Shape.getDeviceBounds(this.Location, context);
			else
			{
				FRectangle ballro = (FRectangle)path.GetBounds();
				// One device pixel on every side, as the edge gets 2.5, for antialiasing and rounding:
				// libgdiplus shades the pixel left of and above a fill and measures curves loosely.
				ballro.Inflate(1f, 1f);
				return CoordMath.RectangleToClipBounds(ballro);
			}
		}

		#region LeafElement
		/// <summary>
		/// Draws this Element on the given DrawContext.
		/// </summary>
		/// <param name="context"></param>
		protected sealed override void DrawCore(DrawContext context)
		{
			if (elementState.IsTertiaryMode() && !context.IsFillInvisible())
				DrawFill(context);
			if (elementState.IsQuaternaryMode() && !context.IsStrokeInvisible())
				DrawEdge(context);
			TextContentNode layout = context.GetTextLayoutProperty();
			if (layout == null)
				return;
			context.DrawText(layout.GetText(), this.Bounds, layout.GetFloatBounds());
		}

		internal sealed override bool FindHitElement(Vector deviceLocation, out Element intersectingElement)
		{
			intersectingElement = null;
			PathHitRegion myState = (PathHitRegion)base.GetPropertyNode(5);

			if (myState == null)
				return false;

			if ((elementState.IsQuaternaryMode() && myState.HitsOutline(deviceLocation))
				|| (elementState.IsTertiaryMode() && myState.HitsArea(deviceLocation)))
			{
				intersectingElement = this;
				return true;
			}

			return false;
		}

		/// <summary>
		/// If this Shape is a path, converts this Shape to a Path instance. If not, converts it
		/// to a closed path.
		/// </summary>
		/// <returns>A Path instance that approximates this Shape.</returns>
		public virtual Path ConvertToPath()
		{
			// To make this work with transformationd, we must insert the converted shape
			// at the location of the shape we're converting, but we must also preserve the
			// transformation properties.

			Path path = new Path();

			Transformation transformation = this.Transformation;
			TransformationReference oldReferenceType = TransformationReference;
			// The reference point is taken before ResetTransformation clears it, and is applied to
			// the new path as an absolute reference.
			Vector translation = Vector.Empty; // give the shape the same TransformationReference and Translation values as this shape, minus any
											   // values mandated by non-absolute transformationreference (this call will factor them in!)

			if (!transformation.IsIdentity)
			{
				translation = TransformationReferencePoint;
				// The transformation is cleared so the path is made from untransformed geometry,
				// then restored on this shape just below.
				ResetTransformation();
			}
			path.AddShapes(new Shape[] { this });
			this.CopyAppearanceTo(path);
			Transformation = transformation;
			if (!transformation.IsIdentity)
			{
				path.TransformationReference = TransformationReference.CreateAbsolute(translation);
				path.Transformation = transformation;
				// The original reference type is restored while the shape keeps its on-screen
				// position.
				if (oldReferenceType.Type != TransformationReferenceType.Absolute)
				{
					TransformationReference newReferenceType = path.GetEquivalentTransformationReference(TransformationReferenceType.Relative);
					path.ChangeTransformationReferenceAndLocation(newReferenceType);
				}
			}
			// need to insert it into our parent.

			if (Parent != null)
			{
				// Inserted before this shape, so it appears directly beneath the original in the
				// drawing order.
				int position = Parent.Elements.IndexOf(this);
				Parent.Elements.Insert(position, path);
			}

			return path;
		}

		#endregion LeafElement

		#region Utility methods

		/// <summary>
		/// Copies Stroke, Fill, and TextAppearance values from one Shape to another Shape.
		/// </summary>
		/// <param name="destination">The shape to copy the values to.</param>
		public void CopyAppearanceTo(Shape destination)
		{
			if (destination == null)
				return;

			destination.Text = Text;
			destination.Style = Style;
			if (Fill != null)
				destination.Fill = (Fill)Fill.Clone();
			if (Stroke != null)
				destination.Stroke = (Stroke)Stroke.Clone();
			if (TextAppearance != null)
				destination.TextAppearance = (TextAppearance)TextAppearance.Clone();
			if (RenderAppearance != null)
				destination.RenderAppearance = (RenderAppearance)RenderAppearance.Clone();

			destination.Visible = Visible;
			// DrawAction is copied after Fill and Stroke, so it overrides the flags the setters
			// may have changed.
			destination.DrawAction = DrawAction;

			ICloseable dClosable = destination as ICloseable;
			if (dClosable != null)
			{
				ICloseable sClosable = this as ICloseable;
				if (sClosable != null)
				{
					dClosable.Closed = sClosable.Closed;
				}
			}
			// Only the reference is copied, not the transformation itself.
			destination.TransformationReference = this.TransformationReference;
		}

		#endregion Utility methods
	}
}
