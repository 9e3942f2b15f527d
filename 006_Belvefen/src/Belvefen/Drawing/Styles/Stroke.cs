using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using Belvefen.Drawing.Styles.Design;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// Defines a kind of brush and its properties used for drawing a path outline.
	/// </summary>
	[TypeConverter(typeof (StrokeConverter))]
	[Serializable]
	[Editor("Belvefen.Drawing.Styles.Design.StrokeEditor, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c", typeof (UITypeEditor))]
	public sealed partial class Stroke: FillParent, IFillPathProvider, IFillParent
	{
		/// <summary>
		/// Specifies the default width of the stroke pen.
		/// </summary>
		public const float DefaultWidth = 0f;
		/// <summary>
		/// Specifies the default alignment of the stroke pen.
		/// </summary>
		public const PenAlignment DefaultAlignment = PenAlignment.Center;
		/// <summary>
		/// Specifies the default dash style of the stroke pen.
		/// </summary>
		public const DashStyle DefaultDashStyle = DashStyle.Solid;

		/// <summary>
		/// Initializes a new instance from serialized data.
		/// </summary>
		/// <param name="info">Serialized data.</param>
		/// <param name="context">The source of this serialization.</param>
		private Stroke(SerializationInfo info, StreamingContext context)
			: base (info, context)
		{
			parent = info.GetValue("parent", typeof (IStrokeParent)) as IStrokeParent;
			width = info.GetSingle("width");
			dashPattern = info.GetValue("dashPattern", typeof (DashSegmentCollection)) as DashSegmentCollection;
			dashOffset = info.GetSingle("dashOffset");
			// Restores every packed property and its "is set" flag in one value, so the bit layout
			// must stay the same for previously serialized data to read back correctly.
			data = info.GetUInt32("data");
			startCap = info.GetValue("startCap", typeof (CustomCap)) as CustomCap;
			endCap = info.GetValue("endCap", typeof (CustomCap)) as CustomCap;
		}
		
		/// <summary>
		/// Specifies the default color, the one used by GDI+ if not specified.
		/// </summary>
		public static readonly Color DefaultColor = Color.FromKnownColor(KnownColor.Black);
		
		private IStrokeParent parent;
		private float width;
		private DashSegmentCollection dashPattern;
		private float dashOffset;
		/// <summary>
		/// The packed word is still written and read back explicitly through GetObjectData and the
		/// serialization constructor under the key "data".
		/// </summary>
		[NonSerialized]
		private uint data;
		private CustomCap startCap;
		private CustomCap endCap;
		
		private static readonly Stroke emptyStroke = new Stroke();
		
		/// <summary>
		/// Gets the empty stroke.
		/// </summary>
		public static Stroke Empty
		{
			get {return emptyStroke;}
		}

		/// <summary>
		/// Calculates the extent of the specified cap for the given width.
		/// </summary>
		/// <param name="type">Enumeration that specifies the type of start and end cap.</param>
		/// <param name="cap">The cap type.</param>
		/// <param name="widthScale">The scaled width.</param>
		/// <returns>The extent of the cap.</returns>
		internal static float ComputeCapExtent(LineCap type, CustomCap cap, float widthScale)
		{
			// A flat cap, or a custom cap with no cap object, extends half the width beyond the
			// endpoint; other built-in caps are given twice the width. Example: widthScale 4 gives
			// 2 for Flat and 8 for Round.
			if (type == LineCap.Flat || (type == LineCap.Custom && cap == null))
				return widthScale / 2f;
			if (type != LineCap.Custom)
				return 2f * widthScale;
			// A custom cap that is not an ArrowCap is treated as adding no extent.
			var customCap = cap as ArrowCap;
			if (customCap == null)
				return 0;
			var stroke = widthScale * customCap.WidthScale;
			// The extent is the larger of |Width| and -Height, plus one, but never less than 5,
			// multiplied by the combined width scale. Example: widthScale 2, cap WidthScale 1,
			// Width 3, Height 3 gives max(3, -3) + 1 = 4, raised to 5, then 5 * 2 = 10.
			var point = Math.Max(Math.Abs(customCap.Width), -customCap.Height) + 1;
			return Math.Max(5, point) * stroke;
		}
		private void Initialize()
		{
			width = 0F;
			// Packed layout of data: Alignment bits 0..2, DashStyle bits 3..5, StartCap bits 6..9,
			// EndCap bits 10..13, DashCap bits 14..15, TransformWidth bit 16, LineJoin bits
			// 17..18, set-flags bits 19..27. Only bit 16 starts as 1, so TransformWidth defaults
			// to true and every other packed property reads as zero with no flags set.
			data = 1 << 16;
		}
		internal override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("parent", parent);
			info.AddValue("width", width);
			info.AddValue("dashPattern", dashPattern);
			info.AddValue("dashOffset", dashOffset);
			info.AddValue("data", data);
			info.AddValue("startCap", startCap);
			info.AddValue("endCap", endCap);
		}

		/// <summary>
		/// Initializes a new instance of the <b>Stroke</b> class.
		/// </summary>
		public Stroke()
		{
			Initialize();
		}
		/// <summary>
		/// Initializes a new instance of the <b>Stroke</b> class with the specified color.
		/// </summary>
		/// <param name="color">The color of the stroke.</param>
		public Stroke(Color color)
			: base (color)
		{
			Initialize();
		}
		/// <summary>
		/// Initializes a new instance of the <b>Stroke</b> class with the specified color and width.
		/// </summary>
		/// <param name="color">The color of the stroke.</param>
		/// <param name="width">The width of the stroke.</param>
		public Stroke(Color color, float width)
			: this (color)
		{
			Width = width;
		}
		/// <summary>
		/// Initializes a new instance of the <b>Stroke</b> class with the specified fill.
		/// </summary>
		/// <param name="fill">The fill of the stroke.</param>
		public Stroke(Fill fill)
			: base (fill)
		{
			Initialize();
		}
		/// <summary>
		/// Initializes a new instance of the <b>Stroke</b> class with the specified fill and width.
		/// </summary>
		/// <param name="fill">The fill of the stroke.</param>
		/// <param name="width">The width of the stroke.</param>
		public Stroke(Fill fill, float width)
			: this (fill)
		{
			Width = width;
		}
		/// <summary>
		/// Releases the parent of this <b>Stroke</b>.
		/// </summary>
		public override void Dispose()
		{
			parent = null;
		}

		/// <summary>
		/// Changes the parent of this <b>Stroke</b> to the parent specified.
		/// </summary>
		/// <param name="parent">The new parent.</param>
		/// <remarks>For internal use only.</remarks>
		internal void SetParent(IStrokeParent parent)
		{
			if (this.parent == parent)
				return;
			// The old parent is told only when one parent replaces another. Attaching to or
			// detaching from null sends no notice.
			if (parent != null && this.parent != null)
				((IAppearanceSampler)(this.parent)).InvalidateStroke();
			this.parent = parent;
		}

		#region AppearanceParent Overrides
		internal override void AttachParent(IAppearanceParent appearanceParent)
		{
			SetParent(appearanceParent as IStrokeParent);
		}
		internal override Color GetDefaultColor()
		{
			return DefaultColor;
		}
		#endregion

		#region Properties

		#region Width
		/// <summary>
		/// Gets or sets the width of the stroke pen.
		/// </summary>
		/// <value>The width of the stroke. Default is 0.</value>
		public float Width
		{
			get {return width;}
			set
			{
				var declared = false;
				if (width != value)
				{
					width = value;
					declared = true;
				}
				AddProperty(StrokeFlag.Width, declared);
			}
		}
		internal bool ShouldSerializeWidth()
		{
			return WidthIsSet;
		}
		internal void InflateBounds(DrawContext context, ref FRectangle bounds)
		{
			float scalingWidth;
			if (context == null)
				scalingWidth = width;
			else
				scalingWidth = GetEffectiveWidth(context);
			// Pads the bounds by 0.75 times the width on every side. That is more than the half
			// width a centered pen covers, which leaves room for joins and caps.
			scalingWidth *= 0.75F;
			bounds.Inflate(scalingWidth, scalingWidth);
		}
		/// <summary>
		/// Gets a value indicating whether the <see cref="Width"/> property is set.
		/// </summary>
		/// <value>
		/// <b>true</b> if the <see cref="Width"/> property is set; otherwise, <b>false</b>.
		/// </value>
		public bool WidthIsSet
		{
			get {return IsSet(StrokeFlag.Width);}
		}
		/// <summary>
		/// Resets the <see cref="Width"/> property to its default value.
		/// </summary>
		public void ResetWidth()
		{
			Reset(StrokeFlag.Width);
		}
		#endregion

		#region TransformWidth
		/// <summary>
		/// Gets or sets a value indicating whether transform the width of the stroke pen.
		/// </summary>
		/// <value><b>true</b> to transform the width of the stroke pen; otherwise, <b>false</b>. Default is <b>true</b>.</value>
		public bool TransformWidth
		{
			get { return (data & 0x00010000) != 0; }
			set
			{
				var declared = false;
				if (TransformWidth != value)
				{
					SetData(value ? 1u : 0u, 0x00010000, 16);
					declared = true;
				}
				AddProperty(StrokeFlag.TransformWidth, declared);
			}
		}
		internal bool ShouldSerializeTransformWidth()
		{
			return TransformWidthIsSet;
		}
		/// <summary>
		/// Gets a value indicating whether the <see cref="TransformWidth"/> property is set.
		/// </summary>
		/// <value>
		/// <b>true</b> if the <see cref="TransformWidth"/> property is set; otherwise, <b>false</b>.
		/// </value>
		public bool TransformWidthIsSet
		{
			get {return IsSet(StrokeFlag.TransformWidth);}
		}
		/// <summary>
		/// Resets the <see cref="TransformWidth"/> property to its default value.
		/// </summary>
		public void ResetTransformWidth()
		{
			Reset(StrokeFlag.TransformWidth);
		}
		#endregion

		#region Alignment
		/// <summary>
		/// Gets or sets the alignment of the stroke pen.
		/// </summary>
		/// <value>The <see cref="PenAlignment"/> value that specifies the alignment of the stroke pen. Default is <see cref="PenAlignment.Center"/>.</value>
		public PenAlignment Alignment
		{
			get {return (PenAlignment)GetData(0x00000007, 0);}
			set
			{
				var declared = false;
				if (Alignment != value)
				{
					SetData((uint)value, 0x00000007, 0);
					declared = true;
				}
				AddProperty(StrokeFlag.Alignment, declared);
			}
		}
		internal bool ShouldSerializeAlignment()
		{
			return AlignmentIsSet;
		}
		/// <summary>
		/// Gets a value indicating whether the <see cref="Alignment"/> property is set.
		/// </summary>
		/// <value>
		/// <b>true</b> if the <see cref="Alignment"/> property is set; otherwise, <b>false</b>.
		/// </value>
		public bool AlignmentIsSet
		{
			get {return IsSet(StrokeFlag.Alignment);}
		}
		/// <summary>
		/// Resets the <see cref="Alignment"/> property to its default value.
		/// </summary>
		public void ResetAlignment()
		{
			Reset(StrokeFlag.Alignment);
		}
		#endregion

		#region DashStyle
		/// <summary>
		/// Gets or sets the style used when this stroke pen draws a dashed line.
		/// </summary>
		/// <value>The <see cref="DashStyle"/> that indicates the style used when this <b>Stroke</b> pen draws a dashed line.
		/// Default is <see cref="DashStyle.Solid"/>.</value>
		public DashStyle DashStyle
		{
			get {return (DashStyle)GetData(0x00000038, 3);}
			set
			{
				var declared = false;
				if (DashStyle != value)
				{
					SetData((uint)value, 0x00000038, 3);
					declared = true;
				}
				AddProperty(StrokeFlag.DashStyle, declared);
			}
		}
		internal bool ShouldSerializeDashStyle()
		{
			return DashStyleIsSet;
		}
		/// <summary>
		/// Gets a value indicating whether the <see cref="DashStyle"/> property is set.
		/// </summary>
		/// <value>
		/// <b>true</b> if the <see cref="DashStyle"/> property is set; otherwise, <b>false</b>.
		/// </value>
		public bool DashStyleIsSet
		{
			get {return IsSet(StrokeFlag.DashStyle);}
		}
		/// <summary>
		/// Resets the <see cref="DashStyle"/> property to its default value.
		/// </summary>
		public void ResetDashStyle()
		{
			Reset(StrokeFlag.DashStyle);
		}
		#endregion

		#region DashPattern

		/// <summary>
		/// Gets the <see cref="DashSegmentCollection"/> for this stroke pen when it draws a dashed line.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DashSegmentCollection DashPattern
		{
			get
			{
				// Created lazily with this stroke as its owner, so reading the property always
				// returns a non-null collection.
				if (dashPattern == null)
					dashPattern = new DashSegmentCollection(this);
				return dashPattern;
			}
		}
		internal bool ShouldSerializeDashPattern()
		{
			// The dash pattern counts only when DashStyle is explicitly set to Custom and holds at
			// least one segment. An empty collection, or one under any other dash style, is
			// treated as unset everywhere.
			return DashStyleIsSet && DashStyle == DashStyle.Custom && dashPattern != null && dashPattern.Count > 0;
		}
		internal void InvalidateDashing()
		{
			NotifyChanged(ChangeKind.Shape);
		}
		#endregion

		#region DashOffset
		/// <summary>
		/// Gets or sets the distance from the start of a line to the beginning of a dash pattern.
		/// </summary>
		/// <value>The distance from the start of a line to the beginning of a dash pattern. Default is 0.</value>
		public float DashOffset
		{
			get {return dashOffset;}
			set
			{
				var declared = false;
				if (dashOffset != value)
				{
					dashOffset = value;
					declared = true;
				}
				AddProperty(StrokeFlag.DashOffset, declared);
			}
		}
		internal bool ShouldSerializeDashOffset()
		{
			return DashOffsetIsSet;
		}
		/// <summary>
		/// Gets a value indicating whether the <see cref="DashOffset"/> property is set.
		/// </summary>
		/// <value>
		/// <b>true</b> if the <see cref="DashOffset"/> property is set; otherwise, <b>false</b>.
		/// </value>
		public bool DashOffsetIsSet
		{
			get {return IsSet(StrokeFlag.DashOffset);}
		}
		/// <summary>
		/// Resets the <see cref="DashOffset"/> property to its default value.
		/// </summary>
		public void ResetDashOffset()
		{
			Reset(StrokeFlag.DashOffset);
		}
		#endregion

		#region StartCap
		/// <summary>
		/// Gets or sets the cap style to use at the start of the lines drawn by this stroke pen.
		/// </summary>
		/// <value>The <see cref="LineCap"/> that indicates the cap style to use at the start of the lines drawn by this <b>Stroke</b> pen.
		/// Default is <see cref="LineCap.Flat"/>.</value>
		public LineCap StartCap
		{
			get {return LineCapConverter.ToLineCap((LineCapCode)GetData(0x000003C0, 6));}
			set
			{
				var declared = false;
				if (StartCap != value)
				{
					SetData((uint)LineCapConverter.ToCapCode(value), 0x000003C0, 6);
					declared = true;
				}
				AddProperty(StrokeFlag.StartCap, declared);
			}
		}
		internal bool ShouldSerializeStartCap()
		{
			return StartCapIsSet;
		}
		/// <summary>
		/// Gets a value indicating whether the <see cref="StartCap"/> property is set.
		/// </summary>
		/// <value>
		/// <b>true</b> if the <see cref="StartCap"/> property is set; otherwise, <b>false</b>.
		/// </value>
		public bool StartCapIsSet
		{
			get {return IsSet(StrokeFlag.StartCap);}
		}
		/// <summary>
		/// Resets the <see cref="StartCap"/> property to its default value.
		/// </summary>
		public void ResetStartCap()
		{
			Reset(StrokeFlag.StartCap);
		}
		#endregion

		#region EndCap
		/// <summary>
		/// Gets or sets the cap style to use at the end of the lines drawn by this stroke pen.
		/// </summary>
		/// <value>The <see cref="LineCap"/> that indicates the cap style to use at the end of the lines
		/// drawn by this <b>Stroke</b> pen. Default is <see cref="LineCap.Flat"/>.</value>
		public LineCap EndCap
		{
			get {return LineCapConverter.ToLineCap((LineCapCode)GetData(0x00003C00, 10));}
			set
			{
				var declared = false;
				if (EndCap != value)
				{
					SetData((uint)LineCapConverter.ToCapCode(value), 0x00003C00, 10);
					declared = true;
				}
				AddProperty(StrokeFlag.EndCap, declared);
			}
		}
		internal bool ShouldSerializeEndCap()
		{
			return EndCapIsSet;
		}
		/// <summary>
		/// Gets a value indicating whether the <see cref="EndCap"/> property is set.
		/// </summary>
		/// <value>
		/// <b>true</b> if the <see cref="EndCap"/> property is set; otherwise, <b>false</b>.
		/// </value>
		public bool EndCapIsSet
		{
			get {return IsSet(StrokeFlag.EndCap);}
		}
		/// <summary>
		/// Resets the <see cref="EndCap"/> property to its default value.
		/// </summary>
		public void ResetEndCap()
		{
			Reset(StrokeFlag.EndCap);
		}
		#endregion

		#region DashCap
		/// <summary>
		/// Gets or sets the cap style to use at the beginning or end of a dash while this stroke pen draws a dashed line.
		/// </summary>
		/// <value>
		/// The <see cref="DashCap"/> that indicates the cap style to use at the beginning or end of a dash when
		/// this <b>Stroke</b> pen is drawing a dashed line. Default is <see cref="DashCap.Flat"/>.
		/// </value>
		public DashCap DashCap
		{
			get {return (DashCap)GetData(0x0000C000, 14);}
			set
			{
				var declared = false;
				if (DashCap != value)
				{
					SetData((uint)value, 0x0000C000, 14);
					declared = true;
				}
				AddProperty(StrokeFlag.DashCap, declared);
			}
		}
		internal bool ShouldSerializeDashCap()
		{
			return DashCapIsSet;
		}
		/// <summary>
		/// Gets a value indicating whether the <see cref="DashCap"/> property is set.
		/// </summary>
		/// <value>
		/// <b>true</b> if the <see cref="DashCap"/> property is set; otherwise, <b>false</b>.
		/// </value>
		public bool DashCapIsSet
		{
			get {return IsSet(StrokeFlag.DashCap);}
		}
		/// <summary>
		/// Resets the <see cref="DashCap"/> property to its default value.
		/// </summary>
		public void ResetDashCap()
		{
			Reset(StrokeFlag.DashCap);
		}
		#endregion

		#region LineJoin
		/// <summary>
		/// Gets or sets the join style of the stroke pen.
		/// </summary>
		/// <value>The <see cref="LineJoin"/> that indicates the join style of this <b>Stroke</b> pen.
		/// Default is <see cref="LineJoin.Miter"/>.</value>
		public LineJoin LineJoin
		{
			get {return (LineJoin)GetData(0x00060000, 17);}
			set
			{
				var declared = false;
				if (LineJoin != value)
				{
					SetData((uint)value, 0x00060000, 17);
					declared = true;
				}
				AddProperty(StrokeFlag.LineJoin, declared);
			}
		}
		internal bool ShouldSerializeLineJoin()
		{
			return LineJoinIsSet;
		}
		/// <summary>
		/// Gets a value indicating whether the <see cref="LineJoin"/> property is set.
		/// </summary>
		/// <value>
		/// <b>true</b> if the <see cref="LineJoin"/> property is set; otherwise, <b>false</b>.
		/// </value>
		public bool LineJoinIsSet
		{
			get {return IsSet(StrokeFlag.LineJoin);}
		}
		/// <summary>
		/// Resets the <see cref="LineJoin"/> property to its default value.
		/// </summary>
		public void ResetLineJoin()
		{
			Reset(StrokeFlag.LineJoin);
		}
		#endregion

		#region CustomStartCap
		/// <summary>
		/// Gets or sets a <see cref="CustomCap"/> that defines a custom start cap for this pen.
		/// </summary>
		public CustomCap CustomStartCap
		{
			get {return startCap;}
			set {SetCustomCap(ref startCap, value);}
		}
		internal bool ShouldSerializeCustomStartCap()
		{
			return CustomStartCapIsSet;
		}
		/// <summary>
		/// Gets a value indicating whether the <b>CustomStartCap</b> property is set.
		/// </summary>
		public bool CustomStartCapIsSet
		{
			// A custom cap object counts as set only while the matching StartCap is Custom.
			// Changing StartCap therefore hides the cap object from clone, merge, comparison and
			// the pen without discarding it.
			get {return startCap != null && StartCap == LineCap.Custom;}
		}
		/// <summary>
		/// Resets the <see cref="CustomStartCap"/> property to its default value.
		/// </summary>
		public void ResetCustomStartCap()
		{
			CustomStartCap = null;
		}
		#endregion

		#region CustomEndCap
		/// <summary>
		/// Gets or sets a <see cref="CustomCap"/> that defines a custom end cap for this pen.
		/// </summary>
		public CustomCap CustomEndCap
		{
			get {return endCap;}
			set {SetCustomCap(ref endCap, value);}
		}
		internal bool ShouldSerializeCustomEndCap()
		{
			return CustomEndCapIsSet;
		}
		/// <summary>
		/// Gets a value indicating whether the <b>CustomEndCap</b> property is set.
		/// </summary>
		public bool CustomEndCapIsSet
		{
			get {return endCap != null && EndCap == LineCap.Custom;}
		}
		/// <summary>
		/// Resets the <see cref="CustomEndCap"/> property to its default value.
		/// </summary>
		public void ResetCustomEndCap()
		{
			CustomEndCap = null;
		}

		private void SetCustomCap(ref CustomCap storage, CustomCap value)
		{
			// Assigning the same instance does nothing. A previous cap is detached before the new
			// one is stored.
			if (storage == value)
				return;
			if (storage != null)
				storage.SetOwner(null);
			storage = value;
			if (value == null)
			{
				InvalidateStyle();
				return;
			}
			// A cap can belong to only one owner, so a cap already owned elsewhere is cloned and
			// the clone is stored instead of the original.
			if (value.GetOwner() != null)
				storage = value = value.Clone();
			value.SetOwner(this);
			InvalidateStyle();
		}
		internal void InvalidateStyle()
		{
			NotifyChanged(ChangeKind.Geometry);
		}
		#endregion

		#region PenType
		/// <summary>
		/// Gets the <see cref="PenType"/> of this <b>Stroke</b>.
		/// </summary>
		public PenType PenType
		{
			get
			{
				if (Fill == null)
					return PenType.SolidColor;
				return Fill.GetPenType();
			}
		}
		#endregion

		internal override void NotifyChanged(ChangeKind kind)
		{
			if (parent != null)
				((IAppearanceParent)parent).ChildChanged(kind);
		}
		#endregion

		/// <summary>
		/// Returns a copy of this object. All properties not set are inherited from the root shape.
		/// </summary>
		/// <param name="root">The root shape.</param>
		/// <returns>A copy of this object.</returns>
		public Stroke GetDisplayedStroke(Picture root)
		{
			// A stroke with no parent resolves unset values against the root's displayed stroke. A
			// stroke with a parent delegates resolution to that parent.
			if (parent == null)
			{
				if (root == null)
					return (Stroke)Clone();
				return MergeWith(root.GetDisplayedStroke(null), null);
			}
			return ((IAppearanceSampler)parent).GetDisplayedStroke(root);
		}
		/// <summary>
		/// Returns the <see cref="Fill"/> of the displayed stroke.
		/// </summary>
		/// <param name="root">The root shape.</param>
		/// <returns>The fill of the displayed stroke.</returns>
		public override Fill GetDisplayedFill(Picture root)
		{
			return GetDisplayedStroke(root).Fill;
		}

		#region AppearanceParent Overrides
		internal override FRectangle RenderSample(Graphics graphics, FRectangle clipArea, Picture ownerPicture, out ScalingTranslation scalingTranslation)
		{
			scalingTranslation = ScalingTranslation.Identity;
			if (parent != null)
				return ((IAppearanceSampler)parent).RenderSample(graphics, clipArea, ownerPicture, out scalingTranslation);
			// With no parent this draws its own preview. The sample square takes 60% of the clip
			// height and is centered. Example: clip 100x50 at (0,0) gives a 30x30 square at
			// (35,10).
			scalingTranslation = (ScalingTranslation)Picture.ApplyPictureScaling(graphics, ownerPicture, ref clipArea);
			var centerX = clipArea.X + clipArea.Width / 2f;
			var rectangleDim = clipArea.Height * 0.6f;
			var left = centerX - rectangleDim / 2;
			var top = clipArea.Top + (clipArea.Height - rectangleDim) / 2f;
			var sampleRect = new FRectangle(left, top, rectangleDim, rectangleDim);
			FRectangle bounds;
			try
			{
				using (var stroke = GetDisplayedStroke(ownerPicture))
				using (var path = new GraphicsPath())
				{
					bounds = sampleRect;
					InflateBounds(null, ref bounds);
					// If the padded square would cross the top or left edge of the clip, the
					// drawing is scaled to fit, and that scaling is folded into the returned
					// translation.
					if (bounds.Y < clipArea.Top || bounds.X < clipArea.X)
					{
						var cs = new ScalingTranslation(bounds, clipArea, true);
						using (var matrix = cs.GetMatrix())
							graphics.MultiplyTransform(matrix, MatrixOrder.Prepend);
						scalingTranslation = cs * scalingTranslation;
					}
					path.AddRectangle(sampleRect);
					return stroke.DrawPath(graphics, path) * scalingTranslation;
				}
			}
			finally
			{
				// Runs even when drawing throws, so the page unit and scale changes made by
				// ApplyPictureScaling never leak to the caller.
				Picture.ResetTransformPageUnitScale(graphics);
			}
		}
		#endregion

		/// <summary>
		/// Draws a sample sign showing the current state of this <b>Stroke</b> instance, within the specified destination and using the specified graphics.
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> object that will be used to perform the drawing operation.</param>
		/// <param name="destination">The <see cref="FRectangle"/> that defines the destination of the sample.</param>
		/// <param name="root">The root shape.</param>
		public void DrawSample(Graphics graphics, FRectangle destination, Picture root)
		{
			Picture.ApplyPictureScaling(graphics, root, ref destination);
			try
			{
				using (var stroke = GetDisplayedStroke(root))
					stroke.DrawPreview(graphics, destination);
			}
			finally
			{
				Picture.ResetTransformPageUnitScale(graphics);
			}
		}
		internal void DrawPreview(Graphics graphics, FRectangle destination)
		{
			// Padding is 6% of the destination width. A horizontal line is drawn on the left, and
			// a square 60% of the height tall is drawn at the right edge. Example: 200x50 gives 12
			// padding, a 30x30 square at x 158, and a line from x 12 to 146.
			var height = destination.Width * 0.06f;
			var centerY = destination.Top + destination.Height / 2f;
			var rectangleDim = destination.Height * 0.6f;
			var leftValue = destination.Left + height;
			var rightValue = destination.Right - height * 2 - rectangleDim;
			var left = destination.Right - height - rectangleDim;
			var top = destination.Top + (destination.Height - rectangleDim) / 2f;
			using (var path = new GraphicsPath())
			{
				path.AddLine(leftValue, centerY, rightValue, centerY);
				DrawPath(graphics, path);
				path.Reset();
				path.AddRectangle(new FRectangle(left, top, rectangleDim, rectangleDim));
				DrawPath(graphics, path);
			}
		}
		private FRectangle DrawPath(Graphics graphics, GraphicsPath path)
		{
			var bounds = (FRectangle)path.GetBounds();
			InflateBounds(null, ref bounds);
			// A degenerate dimension gets one sixteenth of the other, so brush-based pens never
			// receive zero-size bounds.
			if (bounds.Width == 0)
				bounds.Width = bounds.Height / 16;
			if (bounds.Height == 0)
				bounds.Height = bounds.Width / 16;
			using (var pen = ToPen(bounds))
				graphics.DrawPath(pen, path);
			return bounds;
		}

		#region IFillPathProvider Members

		GraphicsPath IFillPathProvider.GetGraphicsPath()
		{
			var provider = parent as IFillPathProvider;
			return provider == null ? null : provider.GetGraphicsPath();
		}
		#endregion

		#region Utilities

		/// <summary>
		/// Returns a value indicating whether this instance is equal to its default value.
		/// </summary>
		public override bool IsDefault
		{
			get
			{
				// Default means no base property and no stroke property is set. Stale values
				// behind cleared flags do not matter.
				return base.IsDefault && !WidthIsSet && !TransformWidthIsSet && !AlignmentIsSet && !DashStyleIsSet && !ShouldSerializeDashPattern() && !DashOffsetIsSet
					&& !StartCapIsSet && !EndCapIsSet && !DashCapIsSet && !LineJoinIsSet && !CustomStartCapIsSet && !CustomEndCapIsSet;
			}
		}

		#region Reset, Clone, Equivalent, Intersect, and ScaleCoordinates
		/// <summary>Resets the properties of the object that support resetting to their default values.</summary>
		public override void Reset()
		{
			base.Reset();
			ResetWidth();
			ResetTransformWidth();
			ResetAlignment();
			ResetDashStyle();
			// There is no flag for the dash pattern, so its segments are cleared directly.
			if (dashPattern != null)
				dashPattern.Clear();
			ResetDashOffset();
			ResetStartCap();
			ResetEndCap();
			ResetDashCap();
			ResetLineJoin();
			ResetCustomStartCap();
			ResetCustomEndCap();
		}
		internal Stroke ClonePlain()
		{
			var clone = new Stroke();
			// ClonePlain uses SetFill, while CloneForContext uses the Fill property and may clone
			// the fill for a draw context.
			if (FillIsSet)
				clone.SetFill((Fill)Fill.Clone());
			SetProperties(clone);
			return clone;
		}
		/// <summary>
		/// Creates a new object that is a copy of the current <see cref="Stroke"/> instance.
		/// </summary>
		/// <returns>A copy of this <b>Stroke</b>.</returns>
		public override Appearance Clone()
		{
			return CloneForContext(null);
		}
		internal Stroke CloneForContext(DrawContextBase context)
		{
			var clone = new Stroke();
			if (FillIsSet)
			{
				if (context == null)
					clone.Fill = (Fill)Fill.Clone();
				else
					clone.Fill = Fill.CloneForContext(context);
			}
			SetProperties(clone);
			return clone;
		}
		private void SetProperties(Stroke clone)
		{
			if (WidthIsSet)
				clone.Width = Width;
			if (TransformWidthIsSet)
				clone.TransformWidth = TransformWidth;
			if (AlignmentIsSet)
				clone.Alignment = Alignment;
			if (DashStyleIsSet)
				clone.DashStyle = DashStyle;
			if (ShouldSerializeDashPattern())
				DashPattern.CopyTo(clone.DashPattern);
			if (DashOffsetIsSet)
				clone.DashOffset = DashOffset;
			if (StartCapIsSet)
				clone.StartCap = StartCap;
			if (EndCapIsSet)
				clone.EndCap = EndCap;
			if (DashCapIsSet)
				clone.DashCap = DashCap;
			if (LineJoinIsSet)
				clone.LineJoin = LineJoin;
			if (CustomStartCapIsSet)
				clone.CustomStartCap = CustomStartCap.Clone();
			if (CustomEndCapIsSet)
				clone.CustomEndCap = CustomEndCap.Clone();
		}
		/// <summary>
		/// Returns a value indicating whether this instance is equivalent to the specified <see cref="Stroke"/> instance.
		/// </summary>
		/// <param name="stroke">A <b>Stroke</b> to compare.</param>
		/// <returns><b>true</b> if the specified <b>Stroke</b> and this <b>Stroke</b> are equal; otherwise, <b>false</b>.</returns>
		public bool Equivalent(Stroke stroke)
		{
			if (stroke == null)
				return false;
			var appearance = stroke;
			// Properties are compared only where both sides mark them as set, so differing stale
			// values behind an unset flag do not count.
			if (!base.Equivalent(appearance))
				return false;
			if (WidthIsSet != appearance.WidthIsSet)
				return false;
			if (WidthIsSet && Width != appearance.Width)
				return false;
			if (TransformWidthIsSet != appearance.TransformWidthIsSet)
				return false;
			if (TransformWidthIsSet && TransformWidth != appearance.TransformWidth)
				return false;
			if (AlignmentIsSet != appearance.AlignmentIsSet)
				return false;
			if (AlignmentIsSet && Alignment != appearance.Alignment)
				return false;
			if (DashStyleIsSet != appearance.DashStyleIsSet)
				return false;
			if (DashStyleIsSet && DashStyle != appearance.DashStyle)
				return false;
			if (ShouldSerializeDashPattern() != appearance.ShouldSerializeDashPattern())
				return false;
			if (ShouldSerializeDashPattern() && !appearance.DashPattern.Equivalent(DashPattern))
				return false;
			if (DashOffsetIsSet != appearance.DashOffsetIsSet)
				return false;
			if (DashOffsetIsSet && DashOffset != appearance.DashOffset)
				return false;
			if (StartCapIsSet != appearance.StartCapIsSet)
				return false;
			if (StartCapIsSet && StartCap != appearance.StartCap)
				return false;
			if (EndCapIsSet != appearance.EndCapIsSet)
				return false;
			if (EndCapIsSet && EndCap != appearance.EndCap)
				return false;
			if (DashCapIsSet != appearance.DashCapIsSet)
				return false;
			if (DashCapIsSet && DashCap != appearance.DashCap)
				return false;
			if (LineJoinIsSet != appearance.LineJoinIsSet)
				return false;
			if (LineJoinIsSet && LineJoin != appearance.LineJoin)
				return false;
			if (CustomStartCapIsSet != appearance.CustomStartCapIsSet)
				return false;
			if (CustomStartCapIsSet && !CustomStartCap.Equivalent(appearance.CustomStartCap))
				return false;
			if (CustomEndCapIsSet != appearance.CustomEndCapIsSet)
				return false;
			if (CustomEndCapIsSet && !CustomEndCap.Equivalent(appearance.CustomEndCap))
				return false;
			return true;
		}
		/// <summary>
		/// Returns a copy of this object with all not set properties inherited from the given <b>Stroke</b>.
		/// </summary>
		/// <param name="inherited">The <b>Stroke</b> from which properties are inherited.</param>
		/// <param name="context">Provides the necessary information in order to clone a <see cref="Stroke"/>.</param>
		/// <returns>The copy of this object.</returns>
		internal Stroke MergeWith(Stroke inherited, DrawContextBase context)
		{
			var clone = new Stroke();
			// Base appearance properties are combined first. After that, each stroke property
			// takes this instance's set value, then the inherited set value, and otherwise stays
			// unset. Custom caps are always cloned so the result never shares cap objects.
			ActualAppearance(inherited, clone, context);
			if (WidthIsSet)
				clone.Width = Width;
			else if (inherited.WidthIsSet)
				clone.Width = inherited.Width;
			if (TransformWidthIsSet)
				clone.TransformWidth = TransformWidth;
			else if (inherited.TransformWidthIsSet)
				clone.TransformWidth = inherited.TransformWidth;
			if (AlignmentIsSet)
				clone.Alignment = Alignment;
			else if (inherited.AlignmentIsSet)
				clone.Alignment = inherited.Alignment;
			if (DashStyleIsSet)
				clone.DashStyle = DashStyle;
			else if (inherited.DashStyleIsSet)
				clone.DashStyle = inherited.DashStyle;
			if (ShouldSerializeDashPattern())
				DashPattern.CopyTo(clone.DashPattern);
			else if (inherited.ShouldSerializeDashPattern())
				inherited.DashPattern.CopyTo(clone.DashPattern);
			if (DashOffsetIsSet)
				clone.DashOffset = DashOffset;
			else if (inherited.DashOffsetIsSet)
				clone.DashOffset = inherited.DashOffset;
			if (StartCapIsSet)
				clone.StartCap = StartCap;
			else if (inherited.StartCapIsSet)
				clone.StartCap = inherited.StartCap;
			if (EndCapIsSet)
				clone.EndCap = EndCap;
			else if (inherited.EndCapIsSet)
				clone.EndCap = inherited.EndCap;
			if (DashCapIsSet)
				clone.DashCap = DashCap;
			else if (inherited.DashCapIsSet)
				clone.DashCap = inherited.DashCap;
			if (LineJoinIsSet)
				clone.LineJoin = LineJoin;
			else if (inherited.LineJoinIsSet)
				clone.LineJoin = inherited.LineJoin;
			if (CustomStartCapIsSet)
				clone.CustomStartCap = CustomStartCap.Clone();
			else if (inherited.CustomStartCapIsSet)
				clone.CustomStartCap = inherited.CustomStartCap.Clone();
			if (CustomEndCapIsSet)
				clone.CustomEndCap = CustomEndCap.Clone();
			else if (inherited.CustomEndCapIsSet)
				clone.CustomEndCap = inherited.CustomEndCap.Clone();
			return clone;
		}
		/// <summary>
		/// Modifies this <b>Appearance</b> so as to have those property values that it shares with the given
		/// <b>Appearance</b>.
		/// </summary>
		/// <param name="appearance">An <b>Appearance</b> to intersect with this <b>Appearance</b>.</param>
		public override void Intersect(Appearance appearance)
		{
			base.Intersect(appearance);
			// The cast throws if the appearance is not a Stroke.
			var stroke = (Stroke)appearance;
			// Any property that is unset on either side, or that differs, becomes unset. Only
			// values shared by both strokes survive.
			if (!WidthIsSet || !stroke.WidthIsSet || Width != stroke.Width)
				ResetWidth();
			if (!TransformWidthIsSet || !stroke.TransformWidthIsSet || TransformWidth != stroke.TransformWidth)
				ResetTransformWidth();
			if (!AlignmentIsSet || !stroke.AlignmentIsSet || Alignment != stroke.Alignment)
				ResetAlignment();
			if (!DashStyleIsSet || !stroke.DashStyleIsSet || DashStyle != stroke.DashStyle)
				ResetDashStyle();
			// DashPattern is read through the property, so this can create the collection even
			// when it ends up cleared.
			if (!ShouldSerializeDashPattern() || !stroke.ShouldSerializeDashPattern() || !DashPattern.Equivalent(stroke.DashPattern))
				DashPattern.Clear();
			if (!DashOffsetIsSet || !stroke.DashOffsetIsSet || DashOffset != stroke.DashOffset)
				ResetDashOffset();
			if (!StartCapIsSet || !stroke.StartCapIsSet || StartCap != stroke.StartCap)
				ResetStartCap();
			if (!EndCapIsSet || !stroke.EndCapIsSet || EndCap != stroke.EndCap)
				ResetEndCap();
			if (!DashCapIsSet || !stroke.DashCapIsSet || DashCap != stroke.DashCap)
				ResetDashCap();
			if (!LineJoinIsSet || !stroke.LineJoinIsSet || LineJoin != stroke.LineJoin)
				ResetLineJoin();
			if (!CustomStartCapIsSet || !stroke.CustomStartCapIsSet || !CustomStartCap.Equivalent(stroke.CustomStartCap))
				ResetCustomStartCap();
			if (!CustomEndCapIsSet || !stroke.CustomEndCapIsSet || !CustomEndCap.Equivalent(stroke.CustomEndCap))
				ResetCustomEndCap();
		}
		#endregion

		internal float GetEffectiveWidth(DrawContext context)
		{
			// A zero width, or a width that is transformed with the shape, is returned as is.
			// Otherwise the world-to-page transform is undone so the pen keeps a constant page
			// size. The longer of the two transformed axis vectors is used so that non-uniform
			// scaling never makes the pen thinner. The context must be non-null on this path.
			if (width == 0 || TransformWidth)
				return width;
			var matrix = context.WorldToPageMatrix.Inverse;
			var point = matrix.TransformVector(new Vector(Width, 0F));
			var x = (float) point.Length;
			point = matrix.TransformVector(new Vector(0F, Width));
			var y = (float) point.Length;
			return x > y ? x : y;
		}
		internal float GetMiterExtent(DrawContext context, out float gapScale, out bool useInflation)
		{
			gapScale = GetEffectiveWidth(context);
			float extendPixels;
			// Round and bevel joins, and zero-width pens, extend only half the width. Miter joins
			// can spike, so 5.3 times the width is reserved and the caller is told to inflate.
			if (LineJoin == LineJoin.Round || LineJoin == LineJoin.Bevel || gapScale == 0)
			{
				useInflation = false;
				// Uses the raw width, not the effective width held in gapScale.
				extendPixels = width*0.5f;
			}
			else
			{
				useInflation = true;
				extendPixels = 5.3f*width;
			}
			return extendPixels;
		}
		/// <summary>
		/// Returns a <see cref="System.Drawing.Pen"/> that uses the attributes of the current object.
		/// </summary>
		/// <returns>A <see cref="System.Drawing.Pen"/> that uses the attributes of the current object.</returns>
		public System.Drawing.Pen ToPen()
		{
			return CreatePen((DrawContext)null);
		}

		/// <summary>
		/// Returns a <see cref="System.Drawing.Pen"/> that uses the attributes of the current object.
		/// </summary>
		/// <param name="rectangle">The object bounds. Unit of measure is the screen pixel.
		/// Required to use a vectorize fill object like <b>GradientFill</b>.</param>
		/// <returns>A <see cref="System.Drawing.Pen"/> that uses the attributes of the current object.</returns>
		public System.Drawing.Pen ToPen(FRectangle rectangle)
		{
			return ToPen(null, rectangle, BoundsSource.Safe);
		}
		internal System.Drawing.Pen CreatePen(DrawContext context)
		{
			return ToPen(context, FRectangle.Empty, BoundsSource.Safe);
		}
		internal System.Drawing.Pen CreatePenInBounds(FRectangle rectangle)
		{
			return ToPen(null, rectangle, BoundsSource.HitTest);
		}
		internal System.Drawing.Pen CreatePenForContext(DrawContext context)
		{
			return ToPen(context, FRectangle.Empty, BoundsSource.HitTest);
		}
		private System.Drawing.Pen ToPen(DrawContext context, FRectangle rectangle, BoundsSource request)
		{
			float actualWidth;
			// An unset width gives a zero-width pen. GDI+ draws a zero width as the thinnest
			// possible line.
			if (WidthIsSet)
				actualWidth = width;
			else
				actualWidth = 0f;
			System.Drawing.Pen pen;
			// A suppressed fill in the context falls back to a pen in the default color.
			if (FillIsSet && (context == null || !context.fillSuppressed))
			{
				var solid = Fill as SolidFill;
				if (solid != null)
				{
					if (solid.ColorIsSet)
						pen = new System.Drawing.Pen(solid.Color, actualWidth);
					else
						pen = new System.Drawing.Pen(Color.FromArgb(solid.GetAlpha(), DefaultColor), actualWidth);
				}
				else if (context == null)
				{
					using (var brush = Fill.ToBrush(rectangle))
						pen = new System.Drawing.Pen(brush, actualWidth);
				}
				else
				{
					bool shared;
					var brush = Fill.CreateBrush(context, request, out shared);
					try
					{
						pen = new System.Drawing.Pen(brush, actualWidth);
					}
					finally
					{
						// Shared brushes are still in use after the pen is built, so only brushes
						// that are not shared are disposed here.
						if (!shared)
							brush.Dispose();
					}
				}
			}
			else
				pen = new System.Drawing.Pen(DefaultColor, actualWidth);
			if (AlignmentIsSet)
				pen.Alignment = Alignment;
			if (DashStyleIsSet)
			{
				pen.DashStyle = DashStyle;
				if (DashStyle == DashStyle.Custom && dashPattern != null && dashPattern.Count > 0)
					pen.DashPattern = DashPattern.ToArray();
			}
			if (DashOffsetIsSet)
				pen.DashOffset = DashOffset;
			// A flat cap is GDI+'s default, so it is not assigned. A Custom cap with no custom cap
			// object still sets the cap type.
			if (StartCapIsSet && StartCap != LineCap.Flat)
			{
				pen.StartCap = StartCap;
				if (StartCap == LineCap.Custom && CustomStartCapIsSet)
				{
					// The pen receives the custom cap's settings, which allows the native cap to
					// be disposed right after it is assigned.
					using (var customLineCap = CustomStartCap.ToCustomLineCap())
						pen.CustomStartCap = customLineCap;
				}
			}
			if (EndCapIsSet && EndCap != LineCap.Flat)
			{
				pen.EndCap = EndCap;
				if (EndCap == LineCap.Custom && CustomEndCapIsSet)
				{
					using (var customLineCap = CustomEndCap.ToCustomLineCap())
						pen.CustomEndCap = customLineCap;
				}
			}
			if (DashCapIsSet)
				pen.DashCap = DashCap;
			if (LineJoinIsSet)
				pen.LineJoin = LineJoin;
			return pen;
		}
		#endregion


		#region Miscellaneous
		/// <internalonly/>
		public override void ScaleCoordinates(Scaling scaling)
		{
			base.ScaleCoordinates(scaling);
			// When Width is set, scaling goes through the property and raises a change. Otherwise
			// the raw field is scaled silently and the property stays unset.
			if (WidthIsSet)
				Width *= scaling.X;
			else
				width *= scaling.X;
		}

		#region Flag Handling

		private void AddProperty(StrokeFlag flag, bool declared)
		{
			// A property that is assigned becomes "set" even when the assigned value equals the
			// current one, and the first assignment always raises a change notification.
			if ((GetFlags() & flag) == 0)
			{
				SetFlags(GetFlags() | flag);
				declared = true;
			}
			if (declared)
				OnFlagPropertyChanged(flag);
		}
		/// <summary>
		/// Resetting only clears the "is set" flag and leaves the stored value in the packed bits
		/// or field. Getters can therefore still return the old value, while clone, merge and pen
		/// creation ignore it because they all check the flag first.
		/// </summary>
		private void Reset(StrokeFlag flag)
		{
			if ((GetFlags() & flag) != 0)
			{
				SetFlags(GetFlags() & ~flag);
				OnFlagPropertyChanged(flag);
			}
		}
		private void OnFlagPropertyChanged(StrokeFlag flag)
		{
			// Dash changes are reported as Shape, while width, alignment, cap and join changes are
			// reported as Geometry. Any flag not listed here, such as the custom caps, which
			// report through InvalidateStyle instead, raises no notification.
			switch (flag)
			{
				case StrokeFlag.DashStyle:
				case StrokeFlag.DashOffset:
					NotifyChanged(ChangeKind.Shape);
					break;
				case StrokeFlag.Width:
				case StrokeFlag.Alignment:
				case StrokeFlag.TransformWidth:
				case StrokeFlag.StartCap:
				case StrokeFlag.EndCap:
				case StrokeFlag.DashCap:
				case StrokeFlag.LineJoin:
					NotifyChanged(ChangeKind.Geometry);
					break;
			}
		}
		private bool IsSet(StrokeFlag flag)
		{
			return (GetFlags() & flag) != 0;
		}
		private StrokeFlag GetFlags()
		{
			// The "is set" flags occupy bits 19..27 (mask 0x0FF80000), above TransformWidth (bit
			// 16) and LineJoin (bits 17..18). A StrokeFlag value must therefore fit in nine bits
			// once shifted down by 19.
			return (StrokeFlag)GetData(0x0FF80000, 19);
		}
		private void SetFlags(StrokeFlag flags)
		{
			SetData((uint)flags, 0x0FF80000, 19);
		}
		private void SetData(uint value, uint bitmask, int bitshift)
		{
			// Writes one packed field: clears the bits under the mask, then ORs in the shifted
			// value masked so an oversized value cannot spill into neighbouring fields. Example:
			// SetData(2, 0x38, 3) stores 2 in bits 3..5 as 0x10 and leaves every other bit
			// unchanged.
			data = (data & ~bitmask) | ((value << bitshift) & bitmask);
		}
		private uint GetData(uint bitmask, int bitshift)
		{
			return ((data & bitmask) >> bitshift);
		}
		#endregion
		#endregion
	}
}
