using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using Belvefen.Drawing.Styles.Design;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// Defines a solid color.
	/// </summary>
	[
	Serializable,
	TypeConverter( typeof( SolidFillConverter ) )
	]
	public sealed class SolidFill : Fill
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SolidFill"/>
		/// class.
		/// </summary>
		public SolidFill()
		{
			// The color starts unset. The alpha is stripped so that OpacityIsSet (alpha != 255) is
			// false as well.
			this.color = ColorUtility.WithOpaqueAlpha( Color.Empty );
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SolidFill"/>
		/// class.
		/// </summary>
		/// <param name="color">A <see cref="Color"/> object specifying the
		/// color.</param>
		public SolidFill( Color color )
		{
			// The color's alpha is kept as given, so a translucent color also makes OpacityIsSet
			// true.
			this.color = color;
			this.colorSet = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SolidFill"/>
		/// class.
		/// </summary>
		/// <param name="opacity">A value indicating the opacity.</param>
		public SolidFill( float opacity ) : this()
		{
			// Chains to the default constructor so the color stays unset and only the alpha
			// carries the opacity.
			this.Opacity = opacity;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SolidFill"/>
		/// class.
		/// </summary>
		/// <param name="color">A <see cref="Color"/> object specifying the
		/// color.</param>
		/// <param name="opacity">A value indicating the opacity.</param>
		public SolidFill( Color color, float opacity ) : this( color )
		{
			this.Opacity = opacity;
		}

		/// <summary>
		/// Represents the default color which is slightly blue.
		/// </summary>
		public static readonly Color DefaultColor =
			Color.FromArgb( 241, 245, 254 );

		/// <summary>
		/// Represents a <see cref="Color"/> object defining the color of the
		/// specified <see cref="DrawingBounds"/> or an area around a
		/// <see cref="Picture"/>.
		/// </summary>
		public Color Color
		{
			get
			{
				return this.color;
			}
			set
			{
				// Assigning always marks the color as set. The notification fires if the flag
				// was unset or TryUpdateColor reports a change.
				bool changed = !this.colorSet;
				this.colorSet = true;

				if( ColorUtility.TryUpdateColor( value, ref this.color ) || changed )
				{
					this.NotifyChildChanged( ChangeKind.SolidFillColor );
				}
			}
		}

		internal bool ShouldSerializeColor()
		{
			return this.ColorIsSet;
		}
		/// <summary>
		/// Gets a bool value indicating whether a <see cref="Color"/>
		/// is set for this <see cref="Fill"/> object.
		/// </summary>
		public bool ColorIsSet
		{
			get
			{
				return this.colorSet;
			}
		}
		/// <summary>
		/// Indicates that the value of the <see cref="Color"/> property for
		/// this <see cref="Fill"/> object is not set so that the
		/// <see cref="Color"/> is inherited from the parent object.
		/// </summary>
		public void ResetColor()
		{
			if( this.colorSet )
			{
				// Only the flag is cleared; the stored color stays and Color keeps returning it.
				this.colorSet = false;
				this.NotifyChildChanged( ChangeKind.SolidFillColor );
			}
		}

		/// <summary>
		/// Gets or sets a value representing the opacity of the colors
		/// depicted in the <see cref="Picture"/>.
		/// </summary>
		public override float Opacity
		{
			get
			{
				// Opacity has no field of its own; it lives in the color's alpha channel.
				return ColorUtility.GetAlphaFraction( this.color );
			}
			set
			{
				// Rewrites the alpha of the stored color, so the color and the opacity share one
				// value and always change together.
				if( ColorUtility.TrySetAlpha( ref this.color, value ) )
				{
					this.NotifyChildChanged( ChangeKind.SolidFillColor );
				}
			}
		}

		internal bool ShouldSerializeOpacity()
		{
			return this.OpacityIsSet;
		}
		/// <summary>
		/// Gets a bool value indicating whether an <see cref="Appearance.Opacity"/>
		/// is set for this <see cref="Fill"/> object.
		/// </summary>
		public override bool OpacityIsSet
		{
			get
			{
				// Opacity counts as set whenever alpha is not fully opaque. Setting opacity to the
				// value that yields 255 therefore reads as unset.
				return !( this.color.A == 255 );
			}
		}
		/// <summary>
		/// Indicates that the value of the <see cref="Appearance.Opacity"/>
		/// property for this <see cref="Fill"/> object is not set so that
		/// the <see cref="Opacity"/> is inherited from the parent object.
		/// </summary>
		public override void ResetOpacity()
		{
			// Dropping the alpha returns opacity to its unset state. A notification is sent only
			// if the alpha actually differed.
			Color newColor = ColorUtility.WithOpaqueAlpha( this.color );
			if( newColor.A != this.color.A )
			{
				this.color = newColor;
				this.NotifyChildChanged( ChangeKind.SolidFillColor );
			}
		}

		internal int GetAlpha()
		{
			return this.color.A;
		}

		/// <summary>
		/// Gets a bool value indicating whether the settings stored in this
		/// <see cref="Appearance"/> object are equal to their default settings.
		/// </summary>
		public override bool IsDefault
		{
			get
			{
				return !this.ColorIsSet && !this.OpacityIsSet;
			}
		}

		internal override PenType GetPenType()
		{
			return PenType.SolidColor;
		}

		/// <summary>
		/// Creates a new <see cref="SolidFill"/> object that contains the same
		/// values as this object.
		/// </summary>
		/// <returns>A new object that is a copy of this <see cref="SolidFill"/>.
		/// </returns>
		public override Appearance Clone()
		{
			SolidFill fill = new SolidFill();

			// The Color setter copies this color's alpha as well, so opacity is carried over even
			// before the next step.
			if( this.ColorIsSet )
				fill.Color = this.color;

			if( this.OpacityIsSet )
				fill.Opacity = this.Opacity;

			return fill;
		}

		/// <summary>
		/// Returns the <see cref="Fill"/> object that results from merging this
		/// <see cref="SolidFill"/> with a base <see cref="Fill"/>.
		/// </summary>
		/// <param name="baseFill">Base <see cref="Fill"/> object to merge with
		/// the current one.</param>
		/// <param name="context">A <see cref="DrawContextBase"/> object
		/// that describes various conditions under which the object is being 
		/// asked to merge its value with its parent's.</param>
		internal override Fill ResolveFill( Fill baseFill, DrawContextBase context )
		{
			// With nothing set here, the base fill wins completely. A copy is returned so the
			// caller owns it.
			if( this.IsDefault )
			{
				// Throws if baseFill is null.
				return (Fill)baseFill.Clone();
			}

			SolidFill baseSolidFill = baseFill as SolidFill;
			if( baseSolidFill == null )
			{
				// A non-solid base can't be merged, so this fill is used by itself.
				return (Fill)this.Clone();
			}

			SolidFill n = new SolidFill();

			if( this.ColorIsSet )
			{
				// The setter also takes this color's alpha; the opacity is overwritten just below
				// anyway.
				n.Color = this.color;
			}
			else if( baseSolidFill.ColorIsSet )
			{
				n.Color = baseSolidFill.Color;
			}

			// Opacities multiply rather than override. For example, 0.5 here over a 0.5 base gives
			// 0.25, and two unset (opaque) fills stay opaque.
			n.Opacity = this.Opacity * baseSolidFill.Opacity;

			return n;
		}

		/// <summary>
		/// Intersects this <see cref="SolidFill"/> with another
		/// <see cref="Appearance"/> object.
		/// </summary>
		/// <param name="appearance">The <see cref="Appearance"/> object to be
		/// intersected with which must be the same type as this one.</param>
		public override void Intersect( Appearance appearance )
		{
			// Any other type shares nothing with this fill, so everything is reset.
			SolidFill solidFill = appearance as SolidFill;
            if (solidFill == null)
            {
				this.Reset();
				return;
			}

			if( !this.ColorIsSet ||
				!solidFill.ColorIsSet ||
				!ColorUtility.Equals( this.color, solidFill.Color ) )
			{
				this.ResetColor();
			}

			// Opacity is compared even when unset on both sides; two opaque fills are equal here.
			if( this.Opacity != solidFill.Opacity )
			{
				this.ResetOpacity();
			}
		}

		/// <summary>
		/// Initializes every <see cref="SolidFill"/> value so that the value
		/// of the all properties are unset.
		/// </summary>
		public override void Reset()
		{
			this.ResetColor();
			this.ResetOpacity();
		}

		/// <summary>
		/// Determines whether two <see cref="SolidFill"/> objects have
		/// identical fill colors.
		/// </summary>
		/// <param name="fill">The <see cref="Fill"/> object to compare with the current
		/// object.</param>
		/// <returns>
		/// <c>true</c> if the specified <see cref="Fill"/> object has fill colors
		/// that are identical to the fill color of the current object;
		/// otherwise, <c>false</c>.
		/// </returns>
		public override bool Equivalent( Fill fill )
		{
			// A fill of another type never matches, even if it looks the same.
			SolidFill solidFill = fill as SolidFill;
			if( solidFill == null )
				return false;

			if( solidFill.ColorIsSet != this.ColorIsSet )
				return false;

			if( this.ColorIsSet &&
				!ColorUtility.Equals( solidFill.Color, this.color ) )
			{
				return false;
			}

			// Opacity is compared by value, whatever its set state, because an unset opacity is
			// simply an opaque alpha.
			if( solidFill.Opacity != this.Opacity )
				return false;

			return true;
		}

		internal override Brush CreateBrush( DrawContext drawContext,
			BoundsSource root, out bool shared )
		{
			// A new brush is created on every call, so it is not shared and the caller must
			// dispose it.
			shared = false;
			return new SolidBrush( this.color );
		}

		private Color color;
		private bool colorSet;
	}
}
