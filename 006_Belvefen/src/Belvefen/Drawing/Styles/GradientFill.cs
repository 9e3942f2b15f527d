using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Belvefen.Drawing.Styles
{
  /// <summary>
  /// Base for gradient fills. Every explicitly assigned setting is recorded in setFlags, so a fill
  /// can tell an assigned value from an inherited default. Reset clears only that record and leaves
  /// the stored value in place.
  /// </summary>
  [Serializable]
    public abstract class GradientFill : Fill
    {
        public static readonly Color DefaultStartColor = Color.White;
        public static readonly Color DefaultEndColor = Color.Black;

        public const GradientType DefaultGradientType = GradientType.TwoColor;

        public const FillCoordinateType DefaultCoordinateType = FillCoordinateType.Relative;

        /// <summary>
        /// Supplied by each concrete gradient. Nothing in this class reads it.
        /// </summary>
        internal abstract float GetDefaultBlendFocus();

        private FillCoordinateType coordinateType;
        private GradientType gradientType;
        private Color startColor;
        private Color endColor;

        /// <summary>
        /// Created on first access by the BlendFactors getter. A null field therefore means no
        /// factors were ever requested.
        /// </summary>
        private BlendFactorCollection blendFactors;
        private GradientColorCollection gradientColors;
        internal float blendFocus;
        private float blendFocusScale;

        /// <summary>
        /// One bit per independently settable property. The enum's underlying type is byte, so all
        /// eight bits are in use and a ninth flag would need a wider type.
        /// </summary>
        [Flags]
        internal enum SetFlags : byte
        {
            StartColor = 1 << 0,
            EndColor = 1 << 1,
            WrapMode = 1 << 2,
            GammaCorrection = 1 << 3,
            BlendFocus = 1 << 4,
            BlendFocusScale = 1 << 5,
            Angle = 1 << 6,
            Quality = 1 << 7,
        };

        /// <summary>
        /// Records which properties were explicitly assigned, not whether they differ from their
        /// defaults. Assigning a value equal to the default still sets its flag.
        /// </summary>
        private SetFlags setFlags;

        /// <summary>
        /// Packed storage. Bits 0-2 hold the WrapMode and the bit with value 8 holds
        /// GammaCorrection. Both keep their values when their set-flags are reset.
        /// </summary>
        internal byte bits;

        #region Construction

        internal GradientFill() :
          this(GradientType.TwoColor)
        { }

        internal GradientFill(GradientType gradientType) :
          this(FillCoordinateType.Relative, gradientType)
        { }

        internal GradientFill(FillCoordinateType coordinateType, GradientType gradientType)
        {
            this.coordinateType = coordinateType;
            this.gradientType = gradientType;
            Initialize();
        }

        /// <summary>
        /// Copy constructor. Initialize runs first so every property has its default before the
        /// explicitly set values of the source are copied over it.
        /// </summary>
        internal GradientFill(GradientFill gradientFill)
        {
            Initialize();

            coordinateType = gradientFill.coordinateType;
            gradientType = gradientFill.gradientType;
            if (gradientFill.BlendFocusScaleIsSet)
                BlendFocusScale = gradientFill.BlendFocusScale;
            // Blend factors and gradient colours are copied only when they would be serialized for
            // the source's gradient type. Otherwise the copy keeps empty collections.
            if (gradientFill.ShouldSerializeBlendFactors())
                gradientFill.BlendFactors.CopyTo(BlendFactors);
            if (gradientFill.ShouldSerializeGradientColors())
                gradientFill.GradientColors.CopyTo(GradientColors);
            if (gradientFill.StartColorIsSet)
                StartColor = gradientFill.StartColor;
            // The opacity is copied after the colour so that the source's alpha is the last thing
            // written to startColor.
            if (gradientFill.StartOpacityIsSet)
                StartOpacity = gradientFill.StartOpacity;
            if (gradientFill.EndColorIsSet)
                EndColor = gradientFill.EndColor;
            if (gradientFill.EndOpacityIsSet)
                EndOpacity = gradientFill.EndOpacity;
            if (gradientFill.GammaCorrectionIsSet)
                GammaCorrection = gradientFill.GammaCorrection;
        }

        /// <summary>
        /// Establishes defaults without touching setFlags, so a fresh fill reports nothing as set.
        /// Turning on the bit with value 8 makes GammaCorrection default to true. Leaving bits 0-2
        /// at zero makes WrapMode default to WrapMode.Tile.
        /// </summary>
        private void Initialize()
        {
            startColor = DefaultStartColor;
            endColor = DefaultEndColor;
            blendFocusScale = 1.0f;
            SetBit(8, true);
        }
        #endregion

        #region CoordinateType
        /// <summary>
        /// Gets or sets the coordinate space type of the gradient's 
        /// start and end points.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FillCoordinateType CoordinateType
        {
            get { return coordinateType; }
            set
            {
                // An equal value returns early, so no change notification is raised.
                if (value == CoordinateType)
                    return;

                coordinateType = value;
                NotifyChildChanged(ChangeKind.AlterValue);
            }
        }
        /// <summary>
        /// The coordinate type has no set-flag. It counts as customised only when it differs from
        /// Relative.
        /// </summary>
        internal bool ShouldSerializeCoordinateType()
        {
            return CoordinateType != FillCoordinateType.Relative;
        }
        #endregion
        #region GradientType
        /// <summary>
        /// Gets or sets the gradient style describing the colors/colorBlendFactors along the gradient line.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(GradientType.TwoColor)]
        public GradientType GradientType
        {
            get { return gradientType; }
            set
            {
                if (value == gradientType)
                    return;

                gradientType = value;
                NotifyChildChanged(ChangeKind.AlterValue);
            }
        }
        #endregion

        #region StartColor

        /// <summary>
        /// Gets or sets the beginning color.
        /// </summary>
        public Color StartColor
        {
            get
            {
                // In MultipleColor mode the colours come from GradientColors, so the start colour
                // always reads as the default there. The stored startColor is kept and reappears
                // if the type changes back.
                if (GradientType == GradientType.MultipleColor)
                    return DefaultStartColor;

                return startColor;
            }
            // SetFlag raises a notification on the first assignment even when the colour is
            // unchanged, and after that only when ColorUtility.TryUpdateColor reports a change.
            set { SetFlag(SetFlags.StartColor, ColorUtility.TryUpdateColor(value, ref startColor)); }
        }
        internal bool ShouldSerializeStartColor()
        {
            return StartColorIsSet && GradientType != GradientType.MultipleColor;
        }
        /// <summary>
        /// Gets a value indicating whether the StartColor property has been set.
        /// </summary>

        public bool StartColorIsSet
        {
            get { return IsFlagSet(SetFlags.StartColor); }
        }

        /// <summary>
        /// Resets the StartColor property to its initial value.
        /// </summary>

        public void ResetStartColor()
        {
            Reset(SetFlags.StartColor);
        }
        /// <summary>
        /// Gets or sets the beginning opacity.
        /// </summary>

        public float StartOpacity
        {
            get { return ColorUtility.GetAlphaFraction(startColor); }
            set
            {
                if (ColorUtility.TrySetAlpha(ref startColor, value))
                    NotifyChildChanged(ChangeKind.AlterValue);
            }
        }
        internal bool ShouldSerializeStartOpacity()
        {
            return StartOpacityIsSet && GradientType != GradientType.MultipleColor;
        }
        /// <summary>
        /// Gets a value indicating whether the StartOpacity property has been set.
        /// </summary>

        public bool StartOpacityIsSet
        {
            // Opacity has no flag of its own. It counts as set whenever the alpha of startColor is
            // not 255, so a colour assigned with a non-255 alpha also makes this true.
            get { return startColor.A != 255; }
        }
        /// <summary>
        /// Resets the StartOpacity property to its initial value.
        /// </summary>

        public void ResetStartOpacity()
        {
            // Only the alpha can change here. The notification is raised only if the translated
            // colour has a different alpha.
            Color color = ColorUtility.WithOpaqueAlpha(startColor);
            if (color.A != startColor.A)
            {
                startColor = color;
                NotifyChildChanged(ChangeKind.AlterValue);
            }
        }
        #endregion StartColor

        #region EndColor

        /// <summary>
        /// Gets or sets the ending color.
        /// </summary>

        public Color EndColor
        {
            get
            {
                // Same rule as StartColor. MultipleColor always reports the default end colour.
                if (GradientType == GradientType.MultipleColor)
                    return DefaultEndColor;

                return endColor;
            }
            set { SetFlag(SetFlags.EndColor, ColorUtility.TryUpdateColor(value, ref endColor)); }
        }
        internal bool ShouldSerializeEndColor()
        {
            return EndColorIsSet && GradientType != GradientType.MultipleColor;
        }
        /// <summary>
        /// Gets a value indicating whether the EndColor property 
        /// has been set.
        /// </summary>

        public bool EndColorIsSet
        {
            get { return IsFlagSet(SetFlags.EndColor); }
        }
        /// <summary>
        /// Resets the EndColor property to its initial value.
        /// </summary>

        public void ResetEndColor()
        {
            Reset(SetFlags.EndColor);
        }
        /// <summary>
        /// Gets or sets the ending opacity.
        /// </summary>

        public float EndOpacity
        {
            get { return ColorUtility.GetAlphaFraction(endColor); }
            set
            {
                if (ColorUtility.TrySetAlpha(ref endColor, value))
                    NotifyChildChanged(ChangeKind.AlterValue);
            }
        }
        internal bool ShouldSerializeEndOpacity()
        {
            return EndOpacityIsSet && GradientType != GradientType.MultipleColor;
        }
        /// <summary>
        /// Gets a value indicating whether the EndOpacity property has been set.
        /// </summary>

        public bool EndOpacityIsSet
        {
            // Same rule as StartOpacityIsSet: any alpha other than 255 counts as an explicit
            // opacity.
            get { return endColor.A != 255; }
        }
        /// <summary>
        /// Resets the EndOpacity property to its initial value.
        /// </summary>

        public void ResetEndOpacity()
        {
            Color color = ColorUtility.WithOpaqueAlpha(endColor);
            if (color.A != endColor.A)
            {
                endColor = color;
                NotifyChildChanged(ChangeKind.AlterValue);
            }
        }
        #endregion EndColor

        #region GradientColors
        /// <summary>
        /// Gets or sets the interpolation color pairs along the gradient line.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GradientColorCollection GradientColors
        {
            // Created lazily with this fill as owner. Reading the property is enough to allocate
            // it.
            get
            {
                if (gradientColors == null)
                    gradientColors = new GradientColorCollection(this);
                return gradientColors;
            }
        }
        internal bool ShouldSerializeGradientColors()
        {
            // Needs at least two entries and MultipleColor mode. A single colour, or colours left
            // over from another gradient type, is ignored for serialization, hashing and
            // equivalence.
            return GradientType == GradientType.MultipleColor &&
              gradientColors != null && gradientColors.Count > 1;
        }
        #endregion

        #region Opacity
        /// <summary>
        /// Gets or sets opacity of this instance.
        /// </summary>
        public override float Opacity
        {
            get
            {
                // When multiple-colour stops are in effect they define the opacity. Otherwise it
                // is derived from the two end colours.
                if (ShouldSerializeGradientColors())
                    return GradientColors.GetOpacity();

                return ColorUtility.MaxAlphaFraction(startColor, endColor);
            }
            set
            {
                // In MultipleColor mode the stops are updated and the start and end colours are
                // updated as well. The notification depends only on whether the two end colours
                // changed.
                if (GradientType == GradientType.MultipleColor)
                    GradientColors.SetOpacity(value);

                if (ColorUtility.TryBalanceAlpha(ref startColor, ref endColor, value))
                    NotifyChildChanged(ChangeKind.AlterValue);
            }
        }
        /// <summary>
        /// Always false, because Opacity is carried by the per-colour opacities and the gradient
        /// colours rather than stored on its own.
        /// </summary>
        private bool ShouldSerializeOpacity()
        {
            return false;
        }
        /// <summary>
        /// Gets a value indicating whether the opacity has been set.
        /// </summary>
        public override bool OpacityIsSet
        {
            // Derived from the current Opacity, not from a flag. Any value other than exactly 1.0
            // counts as set.
            get { return Opacity != 1.0f; }
        }
        /// <summary>
        /// Resets the opacity to its initial value.
        /// </summary>
        public override void ResetOpacity()
        {
            // Checks the field so that resetting does not allocate an empty collection.
            if (gradientColors != null)
                gradientColors.ResetOpacity();
            ResetStartOpacity();
            ResetEndOpacity();
        }
        #endregion Opacity

        #region BlendFactorColors
        /// <summary>
        /// Gets the BlendFactor collection.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BlendFactorCollection BlendFactors
        {
            get
            {
                if (blendFactors == null)
                    blendFactors = new BlendFactorCollection(this);

                return blendFactors;
            }
        }
        internal bool ShouldSerializeBlendFactors()
        {
            // Blend factors apply only to TwoColor gradients and need at least two entries.
            return GradientType == GradientType.TwoColor && blendFactors != null && blendFactors.Count > 1;
        }
        #endregion
        #region BlendFocus
        /// <summary>
        /// Gets or sets a value that specifies the focus of the bell curve 
        /// for a Bell, TriangularBell, or cone gradient.BlendFocus indicates 
        /// the position at which the bell is peaked, and may be any value between 
        /// 0 and 1 inclusive, where 0 specifies the start of the gradient line and 
        /// 1 specifies the end of the gradient line. For example, a value of 0.75 
        /// indicates that the gradient line peaks at 75% of the total length of the 
        /// gradient line.
        /// </summary>
        public float BlendFocus
        {
            get { return blendFocus; }
            set
            {
                // Values outside 0..1 are rejected before any state changes, so a failed
                // assignment leaves both the value and its flag untouched.
                Check.Argument(value >= 0.0f && value <= 1.0f, "value", "BlendFocus must be a number between 0 and 1.");

                bool changed = false;
                if (value != BlendFocus)
                {
                    blendFocus = value;
                    changed = true;
                }
                // Sets the flag even when the value is unchanged, so assigning the current value
                // still marks BlendFocus as explicit.
                SetFlag(SetFlags.BlendFocus, changed);
            }
        }
        internal bool ShouldSerializeBlendFocus()
        {
            // Serialized only for the bell and triangular types, even when the value has been set
            // under another type.
            return BlendFocusIsSet && (GradientType == GradientType.TwoColorBell ||
              GradientType == GradientType.TwoColorTriangular);
        }
        /// <summary>
        /// Gets a value indicating whether the BlendFocus property has been set.
        /// </summary>
        public bool BlendFocusIsSet
        {
            get { return IsFlagSet(SetFlags.BlendFocus); }
        }
        /// <summary>
        /// Resets the BlendFocus property to its initial value.
        /// </summary>

        public void ResetBlendFocus()
        {
            Reset(SetFlags.BlendFocus);
        }
        #endregion BlendFocus

        #region BlendFocusScale
        /// <summary>
        /// Gets or sets the scale of the focus for a Bell, TriangularBell, or cone gradient.
        /// This value represents the diameter of the focus as a percentage of the total width 
        /// of the gradient line. BlendFocusScale may be any value between 0 and 1 inclusive, 
        /// where 0 specifies that the width of the gradient is 100% of the width of the gradient 
        /// line, and 1 specifies that the width of the gradient is 0% of the width of the gradient 
        /// line. For example, a value of 0.75 indicates that the width of the gradient is 75% of 
        /// the total width of the gradient line.
        /// </summary>

        public float BlendFocusScale
        {
            get { return blendFocusScale; }
            set
            {
                // Same 0..1 range check as BlendFocus. The constructor default of 1.0 lies inside
                // it.
                Check.Argument(value >= 0.0f && value <= 1.0f, "value", "BlendFocusScale must be a number between 0 and 1.");

                bool changed = false;
                if (value != BlendFocusScale)
                {
                    blendFocusScale = value;
                    changed = true;
                }
                SetFlag(SetFlags.BlendFocusScale, changed);
            }
        }
        internal bool ShouldSerializeBlendFocusScale()
        {
            return BlendFocusScaleIsSet && (GradientType == GradientType.TwoColorBell ||
              GradientType == GradientType.TwoColorTriangular);
        }
        /// <summary>
        /// Gets a value indicating whether the BlendFocusScale property has been set.
        /// </summary>

        public bool BlendFocusScaleIsSet
        {
            get { return IsFlagSet(SetFlags.BlendFocusScale); }
        }
        /// <summary>
        /// Resets the BlendFocusScale property to its initial value.
        /// </summary>

        public void ResetBlendFocusScale()
        {
            Reset(SetFlags.BlendFocusScale);
        }
        #endregion BlendFocusScale

        #region Angle

        /// <summary>
        /// Only raises a change notification. It reads and returns nothing.
        /// </summary>
        internal void GetParent()
        {
            NotifyChildChanged(ChangeKind.AlterValue);
        }
        #endregion Angle

        #region GammaCorrection
        /// <summary>
        /// Gets or sets a value that indicates whether gamma correction is enabled.
        /// When gamma correction is enabled, the brightness of the blend of the two 
        /// colors across the gradient will be gamma corrected. Default is true.
        /// </summary>
        public bool GammaCorrection
        {
            // Bit value 8 lies above the three wrap-mode bits, so the two settings never overlap.
            get { return ((bits & 8) != 0); }
            set
            {
                bool changed = false;
                if (value != GammaCorrection)
                {
                    // SetBit leaves the wrap-mode bits alone.
                    SetBit(8, value);
                    changed = true;
                }
                SetFlag(SetFlags.GammaCorrection, changed);
            }
        }
        internal bool ShouldSerializeGammaCorrection()
        {
            return GammaCorrectionIsSet;
        }
        /// <summary>
        /// Gets a value indicating whether gamma correction has been set.
        /// </summary>
        public bool GammaCorrectionIsSet
        {
            get { return IsFlagSet(SetFlags.GammaCorrection); }
        }
        /// <summary>
        /// Resets the GammaCorrection property to its initial value.
        /// </summary>

        public void ResetGammaCorrection()
        {
            Reset(SetFlags.GammaCorrection);
        }
        #endregion GammaCorrection

        #region WrapMode
        /// <summary>
        /// Gets or sets the wrap mode that indicates how fills tile.
        /// The default value is Tile.
        /// </summary>
        public virtual WrapMode WrapMode
        {
            // The low three bits hold WrapMode values 0-4.
            get { return (WrapMode)(bits & 7); }
            set
            {
                bool changed = false;
                if (value != WrapMode)
                {
                    SetWrapModeBits(value);
                    changed = true;
                }
                SetFlag(SetFlags.WrapMode, changed);
            }
        }
        internal void SetWrapModeBits(WrapMode wrapMode)
        {
            // Replaces bits 0-2 and keeps the gamma bit. For example, with bits = 8 (gamma on) and
            // WrapMode.Clamp (4), the result is 8 | 4 = 12.
            bits = (byte)(bits & ~7 | (int)wrapMode & 7);
        }
        internal bool ShouldSerializeWrapMode()
        {
            return WrapModeIsSet;
        }
        /// <summary>
        /// Gets a value indicating whether the WrapMode property has been set.
        /// </summary>
        public bool WrapModeIsSet
        {
            get { return IsFlagSet(SetFlags.WrapMode); }
        }
        /// <summary>
        /// Resets the WrapMode property to its initial value.
        /// </summary>

        public virtual void ResetWrapMode()
        {
            Reset(SetFlags.WrapMode);
        }
        #endregion
        #region IsDefault
        /// <summary>
        /// Gets a value indicating whether this instance has default values.
        /// </summary>
        public override bool IsDefault
        {
            get
            {
                // GradientColors is not checked. Colours in a MultipleColor fill are excluded
                // anyway because GradientType must be TwoColor here.
                return
                  GradientType == GradientType.TwoColor &&
                  CoordinateType == FillCoordinateType.Relative &&
                  !BlendFocusIsSet &&
                  !BlendFocusScaleIsSet &&
                  !WrapModeIsSet &&
                  !GammaCorrectionIsSet &&
                  !ShouldSerializeBlendFactors() &&
                  !StartColorIsSet &&
                  !EndColorIsSet &&
                  !StartOpacityIsSet &&
                  !EndOpacityIsSet;
            }
        }
        #endregion
        #region Reset
        /// <summary>
        /// Resets this instance to its initial values.
        /// </summary>
        public override void Reset()
        {
            // These setters raise notifications only when the value actually changes.
            CoordinateType = FillCoordinateType.Relative;
            GradientType = GradientType.TwoColor;
            ResetBlendFocus();

            ResetBlendFocusScale();

            // Clears only collections that already exist, avoiding lazy creation.
            if (gradientColors != null)
                GradientColors.Clear();
            if (blendFactors != null)
                BlendFactors.Clear();

            ResetStartColor();
            // Opacity resets follow the colour resets because the opacity lives in the alpha of
            // the same colour fields.
            ResetStartOpacity();
            ResetEndColor();
            ResetEndOpacity();
            ResetGammaCorrection();
            ResetWrapMode();
        }
        #endregion
        #region Combine
        /// <summary>
        /// Writes the merge of this fill and gradientFill into resultFill. For each setting this
        /// fill's explicit value wins, then gradientFill's. If neither set it, resultFill keeps its
        /// own value. The coordinate and gradient types always come from this fill.
        /// </summary>
        internal void MergeInto(GradientFill gradientFill, GradientFill resultFill)
        {
            GradientFill gradFill = resultFill;

            // Assigned straight to the fields, so no notifications are raised for the type
            // changes.
            gradFill.coordinateType = coordinateType;
            gradFill.gradientType = gradientType;
            if (BlendFocusIsSet)
                gradFill.BlendFocus = BlendFocus;
            else if (gradientFill.BlendFocusIsSet)
                gradFill.BlendFocus = gradientFill.BlendFocus;
            if (BlendFocusScaleIsSet)
                gradFill.BlendFocusScale = BlendFocusScale;
            else if (gradientFill.BlendFocusScaleIsSet)
                gradFill.BlendFocusScale = gradientFill.BlendFocusScale;
            if (ShouldSerializeBlendFactors())
                BlendFactors.CopyTo(gradFill.BlendFactors);
            else if (gradientFill.ShouldSerializeBlendFactors())
                gradientFill.BlendFactors.CopyTo(gradFill.BlendFactors);
            if (ShouldSerializeGradientColors())
                GradientColors.CopyTo(gradFill.GradientColors);
            else if (gradientFill.ShouldSerializeGradientColors())
                gradientFill.GradientColors.CopyTo(gradFill.GradientColors);
            if (StartColorIsSet)
                gradFill.StartColor = StartColor;
            else if (gradientFill.StartColorIsSet)
                gradFill.StartColor = gradientFill.StartColor;
            if (EndColorIsSet)
                gradFill.EndColor = EndColor;
            else if (gradientFill.EndColorIsSet)
                gradFill.EndColor = gradientFill.EndColor;
            // Alphas multiply rather than override, in the range 0..255 with rounding. For
            // example, 128 and 128 give 16384 / 255 + 0.5 = 64.75, which truncates to 64. 255 and
            // 255 stay at 255.
            int alpha = (int)((float)(startColor.A * gradientFill.startColor.A) / 255 + 0.5F);
            // Writes the field directly. No flag is set and no notification is raised, and the RGB
            // of the merged start colour is kept.
            if (alpha != gradFill.startColor.A)
                gradFill.startColor = Color.FromArgb(alpha, gradFill.startColor);
            alpha = (int)((float)(endColor.A * gradientFill.endColor.A) / 255 + 0.5F);
            if (alpha != gradFill.endColor.A)
                gradFill.endColor = Color.FromArgb(alpha, gradFill.endColor);
            if (GammaCorrectionIsSet)
                gradFill.GammaCorrection = GammaCorrection;
            else if (gradientFill.GammaCorrectionIsSet)
                gradFill.GammaCorrection = gradientFill.GammaCorrection;
            if (WrapModeIsSet)
                gradFill.WrapMode = WrapMode;
            else if (gradientFill.WrapModeIsSet)
                gradFill.WrapMode = gradientFill.WrapMode;
        }

        /// <summary>
        /// Combines supplied appearance with this instance.
        /// </summary>
        /// <param name="appearance"></param>
        public override void Intersect(Appearance appearance)
        {
            // The cast throws InvalidCastException for anything that is not a GradientFill.
            GradientFill gradientFill = (GradientFill)appearance;

            // Intersection keeps a setting only when both fills set it to the same value. Every
            // other setting is reset. CoordinateType and GradientType are left as they are.
            if (!BlendFocusIsSet || !gradientFill.BlendFocusIsSet || BlendFocus != gradientFill.BlendFocus)
                ResetBlendFocus();
            if (!BlendFocusScaleIsSet || !gradientFill.BlendFocusScaleIsSet || BlendFocusScale != gradientFill.BlendFocusScale)
                ResetBlendFocusScale();
            if (!ShouldSerializeBlendFactors() || !gradientFill.ShouldSerializeBlendFactors() ||
              !BlendFactors.Equivalent(gradientFill.BlendFactors))
                BlendFactors.Clear();
            if (!ShouldSerializeGradientColors() || !gradientFill.ShouldSerializeGradientColors() ||
              !GradientColors.Equivalent(gradientFill.GradientColors))
                GradientColors.Clear();
            if (!StartColorIsSet || !gradientFill.StartColorIsSet ||
              !ColorUtility.HasSameRgb(StartColor, gradientFill.StartColor))
                ResetStartColor();
            // Opacities are compared by value whether or not either fill set them.
            if (StartOpacity != gradientFill.StartOpacity)
                ResetStartOpacity();
            if (!EndColorIsSet || !gradientFill.EndColorIsSet ||
              !ColorUtility.HasSameRgb(EndColor, gradientFill.EndColor))
                ResetEndColor();
            if (EndOpacity != gradientFill.EndOpacity)
                ResetEndOpacity();
            if (!GammaCorrectionIsSet || !gradientFill.GammaCorrectionIsSet ||
              GammaCorrection != gradientFill.GammaCorrection)
                ResetGammaCorrection();
            if (!WrapModeIsSet || !gradientFill.WrapModeIsSet ||
              WrapMode != gradientFill.WrapMode)
                ResetWrapMode();
        }
        #endregion

        #region Equivalent
        /// <summary>
        /// Determines whether the specified fill is equivalent to this instance.
        /// </summary>
        /// <param name="fill"></param>
        /// <returns></returns>
        public override bool Equivalent(Fill fill)
        {
            // Fills of a different kind are never equivalent.
            GradientFill gradientFill = fill as GradientFill;
            if (gradientFill == null)
                return false;
            if (gradientFill.CoordinateType != CoordinateType)
                return false;
            if (gradientFill.GradientType != GradientType)
                return false;
            // The set-flags must match as well as the values. A setting that is explicitly at its
            // default is not equivalent to one that was never set.
            if (gradientFill.BlendFocusIsSet != BlendFocusIsSet)
                return false;
            if (BlendFocusIsSet && gradientFill.BlendFocus != BlendFocus)
                return false;
            if (gradientFill.BlendFocusScaleIsSet != BlendFocusScaleIsSet)
                return false;
            if (BlendFocusScaleIsSet && gradientFill.BlendFocusScale != BlendFocusScale)
                return false;
            if (gradientFill.ShouldSerializeBlendFactors() != ShouldSerializeBlendFactors())
                return false;
            if (ShouldSerializeBlendFactors() && !gradientFill.BlendFactors.Equivalent(BlendFactors))
                return false;
            if (gradientFill.ShouldSerializeGradientColors() != ShouldSerializeGradientColors())
                return false;
            if (ShouldSerializeGradientColors() && !gradientFill.GradientColors.Equivalent(GradientColors))
                return false;
            if (gradientFill.StartColorIsSet != StartColorIsSet)
                return false;
            if (StartColorIsSet && !ColorUtility.HasSameRgb(gradientFill.StartColor, StartColor))
                return false;
            // Alpha is compared on the raw fields. For MultipleColor fills these are not the
            // colours that StartColor reports.
            if (gradientFill.startColor.A != startColor.A)
                return false;
            if (gradientFill.EndColorIsSet != EndColorIsSet)
                return false;
            if (EndColorIsSet && !ColorUtility.HasSameRgb(gradientFill.EndColor, EndColor))
                return false;
            if (gradientFill.endColor.A != endColor.A)
                return false;
            if (gradientFill.GammaCorrectionIsSet != GammaCorrectionIsSet)
                return false;
            if (GammaCorrectionIsSet && gradientFill.GammaCorrection != GammaCorrection)
                return false;
            if (gradientFill.WrapModeIsSet != WrapModeIsSet)
                return false;
            if (WrapModeIsSet && gradientFill.WrapMode != WrapMode)
                return false;
            return true;
        }
        #endregion Equivalent

        /// <summary>
        /// Mixes in only what Equivalent also checks, so equivalent fills hash alike. Gradient
        /// colours and blend factors contribute only their counts, so fills with different stops
        /// can still collide.
        /// </summary>
        internal virtual uint ComputeHash(uint hash)
        {
            hash = ChainedHashTable.MixByte(hash, (byte)coordinateType);
            hash = ChainedHashTable.MixByte(hash, (byte)gradientType);

            if (ShouldSerializeGradientColors())
                hash = ChainedHashTable.MixHash(hash, (uint)gradientColors.Count);
            else
            {
                // The end colours are hashed only when no multiple-colour stops are in effect,
                // matching the getters that ignore them in that mode.
                if (StartColorIsSet)
                    hash = ChainedHashTable.MixHash(hash, (uint)startColor.ToArgb());
                if (EndColorIsSet)
                    hash = ChainedHashTable.MixHash(hash, (uint)endColor.ToArgb());
                if (ShouldSerializeBlendFactors())
                    hash = ChainedHashTable.MixHash(hash, (uint)blendFactors.Count);
            }

            if (GammaCorrectionIsSet)
                hash = ChainedHashTable.MixByte(hash, (byte)(GammaCorrection ? 1 : 2));
            if (WrapModeIsSet)
                hash = ChainedHashTable.MixByte(hash, (byte)WrapMode);

            return hash;
        }
        /// <summary>
        /// Marks the flag as explicit. A first-time set always notifies, and a later set notifies
        /// only when changed is true.
        /// </summary>
        internal void SetFlag(SetFlags flag, bool changed)
        {
            if ((setFlags & flag) == 0)
            {
                setFlags |= flag;
                changed = true;
            }
            if (changed)
                NotifyChildChanged(ChangeKind.AlterValue);
        }
        /// <summary>
        /// Clears the flags without restoring the stored values. It notifies only if at least one
        /// of the flags was set.
        /// </summary>
        internal void Reset(SetFlags flags)
        {
            if ((setFlags & flags) != 0)
            {
                setFlags &= ~flags;
                NotifyChildChanged(ChangeKind.AlterValue);
            }
        }
        /// <summary>
        /// flag is a bit mask, not a bit index: 8 means the bit with value 8.
        /// </summary>
        internal void SetBit(int flag, bool value)
        {
            if (value)
                bits |= (byte)flag;
            else
                bits &= (byte)~flag;
        }
        internal bool IsFlagSet(SetFlags flag)
        {
            return ((setFlags & flag) != 0);
        }
    }
}
