using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using Belvefen.Drawing.Styles.Design;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// Specifies the appearance of hatched fill.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(HatchFillConverter))]
	public sealed class HatchFill : Fill
	{
		/// <summary>
    /// Default foreground color.
		/// </summary>
		public static readonly Color DefaultForegroundColor = Color.White;
		/// <summary>
    /// Default background color.
		/// </summary>
		public static readonly Color DefaultBackgroundColor = Color.Black;
		/// <summary>
		/// The style is stored as a byte. The cast keeps only the low eight bits of the HatchStyle
		/// value.
		/// </summary>
		private byte hatchStyle;
		private Color backColor,
			foreColor;
		/// <summary>
		/// Explicit-set markers. Opacities have none and are inferred from alpha != 255.
		/// </summary>
		private bool backColorSet,
			foreColorSet,
			hatchStyleSet;

		#region Construction
		/// <summary>
		/// Initializes a new instance of the <see cref="HatchFill"/> class.
		/// </summary>
		public HatchFill()
		{
			foreColor = DefaultForegroundColor;
			backColor = DefaultBackgroundColor;
			hatchStyle = (byte)System.Drawing.Drawing2D.HatchStyle.Horizontal;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HatchFill"/> class.
		/// </summary>
		/// <param name="hatchStyle"></param>
		public HatchFill(HatchStyle hatchStyle) :
			this()
		{
			// Chains to the parameterless constructor for default colours, then marks only the
			// style as explicit.
			this.hatchStyle = (byte)hatchStyle;
			hatchStyleSet = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HatchFill"/> class.
		/// </summary>
		/// <param name="hatchStyle"></param>
		/// <param name="foregroundColor"></param>
		public HatchFill(HatchStyle hatchStyle, Color foregroundColor)
		{
			// Does not chain to this(), so every field is assigned here. The background colour
			// takes its default and is not marked as set.
			foreColor = foregroundColor;
			foreColorSet = true;
			backColor = DefaultBackgroundColor;
			this.hatchStyle = (byte)hatchStyle;
			hatchStyleSet = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HatchFill"/> class.
		/// </summary>
		/// <param name="hatchStyle"></param>
		/// <param name="foregroundColor"></param>
		/// <param name="backgroundColor"></param>
		public HatchFill(HatchStyle hatchStyle, Color foregroundColor, Color backgroundColor)
		{
			foreColor = foregroundColor;
			foreColorSet = true;
			backColor = backgroundColor;
			backColorSet = true;
			this.hatchStyle = (byte)hatchStyle;
			hatchStyleSet = true;
		}
		#endregion Construction

		#region BackColor

		/// <summary>
		/// Gets or sets the backgound color of the hatch brush. The default value is <see cref="HatchFill.DefaultBackgroundColor"/>.
		/// </summary>
		public Color BackgroundColor
		{
			get { return backColor; }
			// SetColor marks the colour explicit even when the value is unchanged, but notifies
			// only on a real change.
			set { SetColor(value, ref backColor, ref backColorSet); }
		}
		internal bool ShouldSerializeBackgroundColor()
		{
			return BackgroundColorIsSet;
		}
		/// <summary>
		/// Gets a value indicating whether BackColor has been set.
		/// </summary>
		public bool BackgroundColorIsSet
		{
			get { return backColorSet; }
		}
		/// <summary>
		/// Resets the BackgroundColor property to its initial value.
		/// </summary>
		public void ResetBackgroundColor()
		{
			// Clears the marker only. backColor keeps its value, so BackgroundColor and the brush
			// still use it.
			if (backColorSet)
			{
				backColorSet = false;
				NotifyChildChanged(ChangeKind.AlterValue);
			}
		}
		#endregion BackColor

		#region ForeColor
		/// <summary>
		/// Gets or sets the color of the hatch lines created with this brush.
		/// </summary>
		public Color ForegroundColor
		{
			get { return foreColor; }
			set { SetColor(value, ref foreColor, ref foreColorSet); }
		}
		internal bool ShouldSerializeForegroundColor()
		{
			return ForegroundColorIsSet;
		}
		/// <summary>
		/// Gets a value indicating whether ForeColor has been set.
		/// </summary>
		public bool ForegroundColorIsSet
		{
			get { return foreColorSet; }
		}
		/// <summary>
		/// Resets the ForegroundColor property to its initial value.
		/// </summary>
		public void ResetForegroundColor()
		{
			if (foreColorSet)
			{
				foreColorSet = false;
				NotifyChildChanged(ChangeKind.AlterValue);
			}
		}
		/// <summary>
		/// Unlike GradientFill.SetFlag, marking a colour as set here raises no notification by
		/// itself.
		/// </summary>
		private void SetColor(Color value, ref Color color, ref bool colorSet)
		{
			if (!colorSet)
				colorSet = true;
			if (ColorUtility.TryUpdateColor(value, ref color))
				NotifyChildChanged(ChangeKind.AlterValue);
		}
		#endregion ForeColor

		#region BackOpacity

		/// <summary>
		/// Gets or sets the opacity of <see cref="HatchFill.BackgroundColor"/>.
		/// </summary>
		public float BackgroundOpacity
		{
			get { return ColorUtility.GetAlphaFraction(backColor); }
			set { if (ColorUtility.TrySetAlpha(ref backColor, value)) NotifyChildChanged(ChangeKind.AlterValue); }
		}
		internal bool ShouldSerializeBackgroundOpacity()
		{
			return BackgroundOpacityIsSet;
		}
		/// <summary>
		/// Gets a value indicating whether the BackgroundOpacity property is set.
		/// </summary>
		public bool BackgroundOpacityIsSet
		{
			// Set whenever the background alpha is not 255, including when a translucent colour
			// was assigned through BackgroundColor.
			get { return backColor.A != 255; }
		}
		/// <summary>
		/// Resets the BackgroundOpacity property to its initial value.
		/// </summary>
		public void ResetBackgroundOpacity()
		{
			Color color = ColorUtility.WithOpaqueAlpha(backColor);
			if (color.A != backColor.A)
			{
				backColor = color;
				NotifyChildChanged(ChangeKind.AlterValue);
			}
		}
		#endregion BackOpacity

		#region ForeOpacity
		/// <summary>
		/// Gets or sets the opacity of <see cref="HatchFill.ForegroundColor"/>.
		/// </summary>
		public float ForegroundOpacity
		{
			get { return ColorUtility.GetAlphaFraction(foreColor); }
			set { if (ColorUtility.TrySetAlpha(ref foreColor, value)) NotifyChildChanged(ChangeKind.AlterValue); }
		}
		internal bool ShouldSerializeForegroundOpacity()
		{
			return ForegroundOpacityIsSet;
		}
		/// <summary>
		/// Gets a value indicating whether the ForegroundOpacity property is set.
		/// </summary>
		public bool ForegroundOpacityIsSet
		{
			get { return foreColor.A != 255; }
		}
		/// <summary>
		/// Resets the ForegroundOpacity property to its initial value.
		/// </summary>
		public void ResetForegroundOpacity()
		{
			Color color = ColorUtility.WithOpaqueAlpha(foreColor);
			if (color.A != foreColor.A)
			{
				foreColor = color;
				NotifyChildChanged(ChangeKind.AlterValue);
			}
		}
		#endregion ForeOpacity

		#region Opacity
		/// <summary>
    /// Gets or sets the transparency of this instance.
		/// </summary>
		public override float Opacity
		{
			// Derived from both colours, so it changes whenever either colour's alpha changes.
			get { return ColorUtility.MaxAlphaFraction(backColor, foreColor); }
			set
			{
				if (ColorUtility.TryBalanceAlpha(ref backColor, ref foreColor, value))
					NotifyChildChanged(ChangeKind.AlterValue);
			}
		}
		/// <summary>
    /// Gets a value indicating whether the opacity has been set.
		/// </summary>
		public override bool OpacityIsSet
		{
			// Computed from the alphas. There is no separate opacity flag to reset.
			get { return BackgroundOpacityIsSet || ForegroundOpacityIsSet; }
		}
		/// <summary>
		/// Always false, because the per-colour opacities carry this value.
		/// </summary>
		private bool ShouldSerializeOpacity()
		{
			return false;
		}
		/// <summary>
    /// Resets the opacity to its default value.
		/// </summary>
		public override void ResetOpacity()
		{
			ResetBackgroundOpacity();
			ResetForegroundOpacity();
		}
		#endregion Opacity

		#region HatchStyle

		/// <summary>
    /// Gets or sets the pattern of the hatch.
		/// </summary>
		public HatchStyle HatchStyle
		{
			get { return (HatchStyle)this.hatchStyle; }
			set
			{
				// Marks the style as explicit even when the same style is assigned again. Only a
				// real change notifies.
				if (!this.hatchStyleSet)
					this.hatchStyleSet = true;
				if ((byte)value != this.hatchStyle)
				{
					this.hatchStyle = (byte)value;
					NotifyChildChanged(ChangeKind.AlterValue);
				}
			}
		}
		internal bool ShouldSerializeHatchStyle()
		{
			return HatchStyleIsSet;
		}
		/// <summary>
		/// Gets a value indicating whether the HatchStyle property is set.
		/// </summary>
		public bool HatchStyleIsSet
		{
			get { return this.hatchStyleSet; }
		}
		/// <summary>
    /// Resets the HatchStyle property to its default value.
		/// </summary>
		public void ResetHatchStyle()
		{
			// Keeps the stored style, so HatchStyle and CreateBrush still return it after a reset.
			if (this.hatchStyleSet)
			{
				this.hatchStyleSet = false;
				NotifyChildChanged(ChangeKind.AlterValue);
			}
		}
		#endregion HatchStyle

		#region IsDefault
		/// <summary>
		/// Gets a value indicating whether this instance has default values.
		/// </summary>
		public override bool IsDefault
		{
			get
			{
				return
					!BackgroundColorIsSet &&
					!BackgroundOpacityIsSet &&
					!ForegroundColorIsSet &&
					!ForegroundOpacityIsSet &&
					!HatchStyleIsSet;
			}
		}
		#endregion

		#region PenType
		internal override PenType GetPenType()
		{
			return PenType.HatchFill;
		}
		#endregion PenType

		#region Clone
		/// <summary>
    /// Creates a new object that is a copy of the current instance.
		/// </summary>
    /// <returns>A copy of this instance.</returns>
		public override Appearance Clone()
		{
			// Starts from defaults and copies only explicit settings, so the clone's set-markers
			// match the source. Opacities are copied after the colours so that alpha is applied
			// last.
			HatchFill dst = new HatchFill();

			if (ForegroundColorIsSet)
				dst.ForegroundColor = this.foreColor;
			if (ForegroundOpacityIsSet)
				dst.ForegroundOpacity = this.ForegroundOpacity;
			if (BackgroundColorIsSet)
				dst.BackgroundColor = this.backColor;
			if (BackgroundOpacityIsSet)
				dst.BackgroundOpacity = this.BackgroundOpacity;
			if (HatchStyleIsSet)
				dst.HatchStyle = this.HatchStyle;
			return dst;
		}
		#endregion Clone

		#region Combine
		/// <summary>
		/// Overlays this fill on another. With nothing explicit here the other fill is cloned. A
		/// fill that is not a HatchFill gives a clone of this one.
		/// </summary>
		internal override Fill ResolveFill(Fill fill, DrawContextBase context)
		{
			// A null fill throws here.
			if (IsDefault)
				return (Fill)fill.Clone();

			HatchFill src = fill as HatchFill;

			if (src == null)
				return (Fill)Clone();

			HatchFill combined = new HatchFill();

			if (ForegroundColorIsSet)
				combined.ForegroundColor = this.foreColor;
			else if (src.ForegroundColorIsSet)
				combined.ForegroundColor = src.ForegroundColor;
			// Opacities multiply rather than override. For example, 0.5 and 0.5 give 0.25, and two
			// opaque colours stay at 1.0.
			combined.ForegroundOpacity = ForegroundOpacity * src.ForegroundOpacity;
			if (BackgroundColorIsSet)
				combined.BackgroundColor = this.backColor;
			else if (src.BackgroundColorIsSet)
				combined.BackgroundColor = src.BackgroundColor;
			// Assigned after the background colour so that the product overrides whatever alpha
			// the copied colour carried.
			combined.BackgroundOpacity = BackgroundOpacity * src.BackgroundOpacity;
			if (HatchStyleIsSet)
				combined.HatchStyle = HatchStyle;
			else if (src.HatchStyleIsSet)
				combined.HatchStyle = src.HatchStyle;
			return combined;
		}
		/// <summary>
    /// Intersects supplied appearance with this instance.
		/// </summary>
    /// <param name="appearance">Appearance to be intersected with this instance.</param>
		public override void Intersect(Appearance appearance)
		{
			// Intersecting with a fill that is not a HatchFill, including null, resets every
			// setting.
			HatchFill hatch = appearance as HatchFill;
			if (hatch == null)
			{
				Reset();
				return;
			}

			// A colour survives only when both fills set it and the colours match. The opacities
			// below are compared even when unset.
			if (!ForegroundColorIsSet || !hatch.ForegroundColorIsSet ||
				!ColorUtility.HasSameRgb(foreColor, hatch.ForegroundColor))
				ResetForegroundColor();
			if (ForegroundOpacity != hatch.ForegroundOpacity)
				ResetForegroundOpacity();

			if (!BackgroundColorIsSet || !hatch.BackgroundColorIsSet ||
				!ColorUtility.HasSameRgb(backColor, hatch.BackgroundColor))
				ResetBackgroundColor();
			// On a mismatch the alpha is translated back rather than the value of either fill
			// being kept.
			if (BackgroundOpacity != hatch.BackgroundOpacity)
				ResetBackgroundOpacity();

			if (!HatchStyleIsSet || !hatch.HatchStyleIsSet || HatchStyle != hatch.HatchStyle)
				ResetHatchStyle();
		}
		#endregion Combine

		#region Reset
		/// <summary>
    /// Resets all properties to default values.
		/// </summary>
		public override void Reset()
		{
			ResetBackgroundColor();
			ResetBackgroundOpacity();
			ResetForegroundColor();
			ResetForegroundOpacity();
			ResetHatchStyle();
		}
		#endregion Reset

		#region Equivalent
		/// <summary>
    /// Determines whether the specified fill is equivalent to this instance.
		/// </summary>
		/// <param name="fill">The fill appearance to be compared with this instance.</param>
		/// <returns>True if equavalent supplied fill.</returns>
		public override bool Equivalent(Fill fill)
		{
			HatchFill hatch = fill as HatchFill;
			if (hatch == null)
				return false;
			// Set-markers must match, so an explicit default colour is not equivalent to an unset
			// one.
			if (hatch.ForegroundColorIsSet != ForegroundColorIsSet)
				return false;
			if (ForegroundColorIsSet && !ColorUtility.HasSameRgb(hatch.ForegroundColor, foreColor))
				return false;
			// Opacity is compared by value whether or not it was explicitly set.
			if (hatch.ForegroundOpacity != ForegroundOpacity)
				return false;
			if (hatch.BackgroundColorIsSet != BackgroundColorIsSet)
				return false;
			if (BackgroundColorIsSet && !ColorUtility.HasSameRgb(hatch.BackgroundColor, backColor))
				return false;
			if (hatch.BackgroundOpacity != BackgroundOpacity)
				return false;
			if (hatch.HatchStyleIsSet != HatchStyleIsSet)
				return false;
			if (HatchStyleIsSet && hatch.HatchStyle != HatchStyle)
				return false;
			return true;
		}
		#endregion Equivalent

		#region Brush
		/// <summary>
		/// A new brush is created on every call, built from the stored values even when they are
		/// not marked as set.
		/// </summary>
		internal override Brush CreateBrush(DrawContext context, BoundsSource appearance, out bool shared)
		{
			// A new HatchBrush is returned, so it is not shared and the caller disposes it.
			shared = false;
			return new HatchBrush(HatchStyle, foreColor, backColor);
		}
		#endregion Brush
	}
}
