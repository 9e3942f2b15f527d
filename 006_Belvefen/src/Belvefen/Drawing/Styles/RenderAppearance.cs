using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

using Belvefen.Drawing.Styles.Design;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// Specifies settings for a <see cref="Graphics"/> object that affect only
	/// the rendering of a <see cref="Drawing.Picture"/> or a <see cref="Drawing.PictureCell"/>.
	/// </summary>
	[
	Serializable,
	TypeConverter(typeof(RenderAppearanceConverter)),
	Editor("Belvefen.Drawing.Styles.Design.RenderAppearanceEditor, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c", typeof(UITypeEditor))
	]
	public sealed class RenderAppearance : Appearance
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RenderAppearance"/>
		/// class.
		/// </summary>
		public RenderAppearance()
		{
			// Starts with 3 in the smoothing bits and no "set" flags, so SmoothingMode reads 3
			// until something is assigned while SmoothingModeIsSet stays false.
			data = 3;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderAppearance"/>
		/// class.
		/// </summary>
		/// <param name="smoothingMode"><see cref="SmoothingMode"/> value to
		/// be used.</param>
		public RenderAppearance( SmoothingMode smoothingMode ) : this()
		{
			// The property setter raises the set flag; an Invalid value leaves the object unset.
			this.SmoothingMode = smoothingMode;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderAppearance"/>
		/// class.
		/// </summary>
		/// <param name="pixelOffsetMode"><see cref="PixelOffsetMode"/> value
		/// to be used.</param>
		public RenderAppearance( PixelOffsetMode pixelOffsetMode ) : this()
		{
			this.PixelOffsetMode = pixelOffsetMode;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderAppearance"/>
		/// class.
		/// </summary>
		/// <param name="compositingQuality"><see
		/// cref="CompositingQuality"/> value to be used.</param>
		public RenderAppearance( CompositingQuality compositingQuality ) : this()
		{
			this.CompositingQuality = compositingQuality;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderAppearance"/>
		/// class.
		/// </summary>
		/// <param name="pixelSnapMode"><see
		/// cref="PixelSnapMode"/> value to be used.</param>
		public RenderAppearance( PixelSnapMode pixelSnapMode ) : this()
		{
			this.PixelSnapMode = pixelSnapMode;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderAppearance"/>
		/// class.
		/// </summary>
		/// <param name="smoothingMode"><see cref="SmoothingMode"/> value to
		/// be used.</param>
		/// <param name="pixelOffsetMode"><see cref="PixelOffsetMode"/> value
		/// to be used.</param>
		/// <param name="compositingQuality"><see
		/// cref="CompositingQuality"/> value to be used.</param>
		public RenderAppearance( SmoothingMode smoothingMode,
			PixelOffsetMode pixelOffsetMode,
			CompositingQuality compositingQuality ) : this( smoothingMode )
		{
			this.PixelOffsetMode = pixelOffsetMode;
			this.CompositingQuality = compositingQuality;
		}

		/// <summary>
		/// Gets an empty <see cref="RenderAppearance"/> object.
		/// </summary>
		public static RenderAppearance Empty
		{
			get
			{
				// One instance is shared by every caller, so mutating it changes Empty for all of
				// them.
				return emptyRenderAppearance;
			}
		}
		private static readonly RenderAppearance emptyRenderAppearance =
			new RenderAppearance();

		/// <summary>
		/// Releases all managed and unmanaged resources used by this object.
		/// </summary>
		public override void Dispose()
		{
			this.parent = null;
		}

		/// <summary>
		/// Re-attaching to the same parent does nothing. Moving to a different non-null parent
		/// first tells the old parent to release this object. Detaching with null drops the link
		/// without that release call.
		/// </summary>
		internal void SetParent( IRenderAppearanceParent parent )
		{
			// Reference comparison; it stops a parent from releasing the appearance it is
			// attaching again.
			if( this.parent == parent )
				return;

			if( parent != null && this.parent != null )
				( (IAppearanceResetter)this.parent ).Changed();

			this.parent = parent;
		}
		internal override void AttachParent( IAppearanceParent parent )
		{
			// A parent that is not an IRenderAppearanceParent becomes null here, which detaches
			// this object.
			this.SetParent( parent as IRenderAppearanceParent );
		}
		private IRenderAppearanceParent parent;
		private uint data;

		/// <summary>
		/// Specifies the overall concept of smoothing
		/// (anti-aliasing).
		/// </summary>
		public SmoothingMode SmoothingMode
		{
			get
			{
				return (SmoothingMode)( this.GetValue(
					SmoothingModeMask, SmoothingModeShift ) );
			}
			set
			{
				// Invalid is ignored rather than stored, so the value and its set flag stay as
				// they were.
				if( value == SmoothingMode.Invalid )
					return;

				// Setting a value equal to the stored one still marks the property as set. Changed
				// fires only if the value or the flag actually changed.
				bool changed = false;
				if( this.SmoothingMode != value )
				{
					this.SetValue( (uint)value,
						SmoothingModeMask, SmoothingModeShift );
					changed = true;
				}

				this.SetFlag( SmoothingModeSetFlag, changed );
			}
		}
		internal bool ShouldSerializeSmoothingMode()
		{
			return this.SmoothingModeIsSet;
		}
		/// <summary>
		/// Gets a bool value indicating whether a <see cref="SmoothingMode"/>
		/// is set for this <see cref="RenderAppearance"/> object.
		/// </summary>
		public bool SmoothingModeIsSet
		{
			get
			{
				return this.GetFlag( SmoothingModeSetFlag );
			}
		}
		/// <summary>
		/// Indicates that the value of the <see cref="SmoothingMode"/>
		/// property for this <see cref="RenderAppearance"/> object
		/// is not set so that the <see cref="SmoothingMode"/>
		/// is inherited from the parent object.
		/// </summary>
		public void ResetSmoothingMode()
		{
			Reset( SmoothingModeSetFlag );
		}

		/// <summary>
		/// Gets or sets a value specifying how pixels are offset during
		/// rendering of a <see cref="Drawing.Picture"/> and its child objects.
		/// </summary>
		/// <returns>The <see cref="PixelOffsetMode"/> to be used.</returns>
		public PixelOffsetMode PixelOffsetMode
		{
			get
			{
				return (PixelOffsetMode)(
					this.GetValue( PixelOffsetModeMask, PixelOffsetModeShift ) );
			}
			set
			{
				// Invalid is ignored rather than stored, so the value and its set flag stay as
				// they were.
				if( value == PixelOffsetMode.Invalid )
					return;

				bool changed = false;
				if( this.PixelOffsetMode != value )
				{
					this.SetValue( (uint)value,
						PixelOffsetModeMask, PixelOffsetModeShift );
					changed = true;
				}

				this.SetFlag( PixelOffsetModeSetFlag, changed );
			}
		}
		internal bool ShouldSerializePixelOffsetMode()
		{
			return this.PixelOffsetModeIsSet;
		}
		/// <summary>
		/// Gets a bool value indicating whether a <see cref="PixelOffsetMode"/>
		/// is set for this <see cref="RenderAppearance"/> object.
		/// </summary>
		public bool PixelOffsetModeIsSet
		{
			get
			{
				return this.GetFlag( PixelOffsetModeSetFlag );
			}
		}
		/// <summary>
		/// Indicates that the value of the <see cref="PixelOffsetMode"/>
		/// property for this <see cref="RenderAppearance"/> object
		/// is not set so that the <see cref="PixelOffsetMode"/>
		/// is inherited from the parent object.
		/// </summary>
		public void ResetPixelOffsetMode()
		{
			Reset( PixelOffsetModeSetFlag );
		}

		/// <summary>
		/// Gets or sets a value specifying the quality during compositing.
		/// </summary>
		/// <returns>The <see cref="CompositingQuality"/> to be used.</returns>
		public CompositingQuality CompositingQuality
		{
			get
			{
				return (CompositingQuality)(
					this.GetValue( CompositingQualityMask, CompositingQualityShift ) );
			}
			set
			{
				// Invalid is ignored rather than stored, so the value and its set flag stay as
				// they were.
				if( value == CompositingQuality.Invalid )
					return;

				bool changed = false;
				if( this.CompositingQuality != value )
				{
					this.SetValue( (uint)value,
						CompositingQualityMask, CompositingQualityShift );
					changed = true;
				}

				this.SetFlag( CompositingQualitySetFlag, changed );
			}
		}
		internal bool ShouldSerializeCompositingQuality()
		{
			return this.CompositingQualityIsSet;
		}
		/// <summary>
		/// Gets a bool value indicating whether a <see
		/// cref="CompositingQuality"/> is set for this <see
		/// cref="RenderAppearance"/> object.
		/// </summary>
		public bool CompositingQualityIsSet
		{
			get
			{
				return this.GetFlag( CompositingQualitySetFlag );
			}
		}
		/// <summary>
		/// Indicates that the value of the <see
		/// cref="CompositingQuality"/> property for this <see
		/// cref="RenderAppearance"/> object is not set so that
		/// the <see cref="CompositingQuality"/> is inherited from the parent
		/// object.
		/// </summary>
		public void ResetCompositingQuality()
		{
			Reset( CompositingQualitySetFlag );
		}

		/// <summary>
		/// Gets or sets the pixel-snapping.
		/// </summary>
		/// <returns>The <see cref="PixelSnapMode"/> to be used.</returns>
		public PixelSnapMode PixelSnapMode
		{
			get
			{
				return (PixelSnapMode)(
					this.GetValue( PixelSnapModeMask, PixelSnapModeShift ) );
			}
			set
			{
				// Unlike the other three setters, there is no Invalid check here. Any value is
				// stored, truncated to the 3 bits of the mask.
				bool changed = false;
				if( this.PixelSnapMode != value )
				{
					this.SetValue( (uint)value,
						PixelSnapModeMask, PixelSnapModeShift );
					changed = true;
				}

				this.SetFlag( PixelSnapModeSetFlag, changed );
			}
		}
		internal bool ShouldSerializePixelSnapMode()
		{
			return this.PixelSnapModeIsSet;
		}
		/// <summary>
		/// Gets a bool value indicating whether a <see cref="PixelSnapMode"/>
		/// is set for this <see cref="RenderAppearance"/> object.
		/// </summary>
		public bool PixelSnapModeIsSet
		{
			get
			{
				return this.GetFlag( PixelSnapModeSetFlag );
			}
		}
		/// <summary>
		/// Indicates that the value of the <see
		/// cref="PixelSnapMode"/> property for this <see
		/// cref="RenderAppearance"/> object is not set so that
		/// the <see cref="PixelSnapMode"/> is inherited from the parent
		/// object.
		/// </summary>
		public void ResetPixelSnapMode()
		{
			Reset( PixelSnapModeSetFlag );
		}

		/// <summary>
		/// Returns the <see cref="RenderAppearance"/> that is displayed for
		/// rendering of a <see cref="Drawing.Picture"/>.
		/// </summary>
		/// <param name="root">Visually root <see cref="Drawing.Picture"/>
		/// object that owns the appearance to be inherited. When <b>null</b>
		/// the parent supports pdfObjects that are owned by a Picture
		/// automatically - a PictureText object, for instance.
		/// </param>
		public RenderAppearance GetDisplayedRenderAppearance( Picture root )
		{
			// Unparented objects resolve locally. With a root, values set here win and unset ones
			// come from the root's displayed appearance.
			if( this.parent == null )
			{
				if( root == null )
				{
					// With nothing to inherit from, a copy is returned so callers can't mutate
					// this instance.
					return (RenderAppearance)this.Clone();
				}
				else
				{
					return this.Union( root.GetDisplayedRenderAppearance( null ) );
				}
			}

			// A parented object lets the parent decide how inheritance is resolved.
			return ( (IAppearanceResetter)this.parent ).GetDisplayedRenderAppearance( root );
		}

		/// <summary>
		/// Gets a bool value indicating whether the settings stored in this
		/// <see cref="Appearance"/> object are equal to their default settings.
		/// </summary>
		public override bool IsDefault
		{
			get
			{
				// Only the set flags count. A stored value whose flag was reset still counts as
				// default.
				if( this.SmoothingModeIsSet
					|| this.PixelOffsetModeIsSet
					|| this.CompositingQualityIsSet
					|| this.PixelSnapModeIsSet )
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Creates a new <see cref="RenderAppearance"/> object that contains
		/// the same values as this object.
		/// </summary>
		/// <returns>A new object that is a copy of this
		/// <see cref="RenderAppearance"/>.
		/// </returns>
		public override Appearance Clone()
		{
			// Only set properties are copied, so the clone has the same flags. Unset ones keep the
			// constructor defaults rather than this object's stale bits.
			RenderAppearance renderAppearance = new RenderAppearance();

			if( this.SmoothingModeIsSet )
				renderAppearance.SmoothingMode = this.SmoothingMode;

			if( this.PixelOffsetModeIsSet )
				renderAppearance.PixelOffsetMode = this.PixelOffsetMode;

			if( this.CompositingQualityIsSet )
				renderAppearance.CompositingQuality = this.CompositingQuality;

			if( this.PixelSnapModeIsSet )
				renderAppearance.PixelSnapMode = this.PixelSnapMode;

			return renderAppearance;
		}

		/// <summary>
		/// Initializes every <see cref="RenderAppearance"/> value so that
		/// the value of the all properties are unset.
		/// </summary>
		public override void Reset()
		{
			// Each reset clears only a flag and may raise Changed, so a full reset can raise up to
			// four notifications.
			this.ResetSmoothingMode();
			this.ResetPixelOffsetMode();
			this.ResetCompositingQuality();
			this.ResetPixelSnapMode();
		}

		/// <summary>
		/// Determines whether two <see cref="RenderAppearance"/> objects
		/// have identical RenderAppearance settings.
		/// </summary>
		/// <param name="renderAppearance">The <see cref="RenderAppearance"/> object
		/// to compare with the current object.</param>
		/// <returns>
		/// <c>true</c> if the specified <see cref="RenderAppearance"/> object
		/// has RenderAppearance settings that are identical to the 
		/// RenderAppearance settings of the current object; otherwise,
		/// <c>false</c>.
		/// </returns>
		public bool Equivalent( RenderAppearance renderAppearance )
		{
			if( renderAppearance == null )
				return false;

			RenderAppearance ra = renderAppearance;
			// Set flags must match first. Values are compared only when set, because Reset leaves
			// the old bits in place.
			if( this.SmoothingModeIsSet != ra.SmoothingModeIsSet )
				return false;
			if( this.SmoothingModeIsSet &&
				this.SmoothingMode != ra.SmoothingMode )
			{
				return false;
			}

			if( this.PixelOffsetModeIsSet != ra.PixelOffsetModeIsSet )
				return false;
			if( this.PixelOffsetModeIsSet &&
				this.PixelOffsetMode != ra.PixelOffsetMode )
			{
				return false;
			}

			if( this.CompositingQualityIsSet != ra.CompositingQualityIsSet )
				return false;
			if( this.CompositingQualityIsSet &&
				this.CompositingQuality != ra.CompositingQuality )
			{
				return false;
			}

			if( this.PixelSnapModeIsSet != ra.PixelSnapModeIsSet )
				return false;
			if( this.PixelSnapModeIsSet &&
				this.PixelSnapMode != ra.PixelSnapMode )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Unions this <see cref="RenderAppearance"/> object with another
		/// <see cref="RenderAppearance"/> object.
		/// </summary>
		/// <param name="renderAppearance">The object to be unioned.</param>
		/// <returns>A new object that is the result of the union.</returns>
		public RenderAppearance Union( RenderAppearance renderAppearance )
		{
			// Values set on this object take priority. The argument only fills the gaps, and
			// neither input is modified.
			Check.ArgumentNotNull( renderAppearance, "renderAppearance" );

			RenderAppearance result = new RenderAppearance();

			if( this.SmoothingModeIsSet )
			{
				result.SmoothingMode = this.SmoothingMode;
			}
			else if( renderAppearance.SmoothingModeIsSet )
			{
				result.SmoothingMode =	renderAppearance.SmoothingMode;
			}

			if( this.PixelOffsetModeIsSet )
			{
				result.PixelOffsetMode = this.PixelOffsetMode;
			}
			else if( renderAppearance.PixelOffsetModeIsSet )
			{
				result.PixelOffsetMode = renderAppearance.PixelOffsetMode;
			}

			if( this.CompositingQualityIsSet )
			{
				result.CompositingQuality = this.CompositingQuality;
			}
			else if( renderAppearance.CompositingQualityIsSet )
			{
				result.CompositingQuality =	renderAppearance.CompositingQuality;
			}

			if( this.PixelSnapModeIsSet )
			{
				result.PixelSnapMode = this.PixelSnapMode;
			}
			else if( renderAppearance.PixelSnapModeIsSet )
			{
				result.PixelSnapMode = renderAppearance.PixelSnapMode;
			}

			return result;
		}

		/// <summary>
		/// Intersects this <see cref="RenderAppearance"/> with another
		/// <see cref="RenderAppearance"/> object.
		/// </summary>
		/// <param name="appearance">The <see cref="RenderAppearance"/> object
		/// to be intersected with.</param>
		public override void Intersect( Appearance appearance )
		{
			// Throws InvalidCastException for any other Appearance type. A null argument fails on
			// the first property access.
			RenderAppearance renderAppearance = (RenderAppearance)appearance;

			// A property survives only if both sides have it set to the same value; otherwise it
			// becomes unset.
			if( !this.SmoothingModeIsSet ||
				!renderAppearance.SmoothingModeIsSet ||
				this.SmoothingMode != renderAppearance.SmoothingMode )
			{
				this.ResetSmoothingMode();
			}

			if( !this.PixelOffsetModeIsSet ||
				!renderAppearance.PixelOffsetModeIsSet ||
				this.PixelOffsetMode != renderAppearance.PixelOffsetMode )
			{
				this.ResetPixelOffsetMode();
			}

			if( !this.CompositingQualityIsSet ||
				!renderAppearance.CompositingQualityIsSet ||
				this.CompositingQuality != renderAppearance.CompositingQuality )
			{
				this.ResetCompositingQuality();
			}

			if( !this.PixelSnapModeIsSet ||
				!renderAppearance.PixelSnapModeIsSet ||
				this.PixelSnapMode != renderAppearance.PixelSnapMode )
			{
				this.ResetPixelSnapMode();
			}
		}

		/// <summary>
		/// Copies the <see cref="RenderAppearance"/> information to
		/// the <see cref="Graphics"/> object specified.
		/// </summary>
		/// <param name="graphics">A <see cref="Graphics"/> object that
		/// is to receive the <see cref="RenderAppearance"/> information.</param>
		public void ModifyGraphics( Graphics graphics )
		{
			// A null surface is ignored quietly.
			if( graphics == null )
				return;

			// Each property is written only when set and different. Unset properties leave the
			// Graphics as the caller configured it.
			if( this.SmoothingModeIsSet &&
				graphics.SmoothingMode != this.SmoothingMode )
			{
				graphics.SmoothingMode = this.SmoothingMode;
			}

			if( this.PixelOffsetModeIsSet &&
				graphics.PixelOffsetMode != this.PixelOffsetMode )
			{
				graphics.PixelOffsetMode = this.PixelOffsetMode;
			}

			if( this.CompositingQualityIsSet &&
				graphics.CompositingQuality != this.CompositingQuality )
			{
				graphics.CompositingQuality = this.CompositingQuality;
			}

			// PixelSnapMode is never applied to the Graphics. The conversion sync gets the
			// PixelOffsetMode actually in effect on the Graphics.
			CoordMath.SynchronizeConversion( graphics.PixelOffsetMode );
		}

		/// <summary>
		/// Clears the field's bits and then ORs in the shifted value, masked so it can't spill into
		/// a neighbour. Example: value 2, mask 0x70, shift 4 gives 0x20. A value of 9 would keep
		/// only its low 3 bits, giving 1.
		/// </summary>
		private void SetValue( uint value, uint mask, int shift )
		{
			this.data = (uint)( ( this.data & ~mask ) | ( ( value << shift ) & mask ) );
		}

		private uint GetValue( uint mask, int shift )
		{
			// Returns the raw field bits. The caller must mask out the flag bit, which these masks
			// already do.
			return (uint)( ( this.data & mask ) >> shift );
		}

		/// <summary>
		/// The flag is forced on even when the value is unchanged. A clear-to-set transition counts
		/// as a change for notification.
		/// </summary>
		private void SetFlag( uint mask, bool changed )
		{
			if( ( this.data & mask ) == 0 )
			{
				this.data |= mask;
				changed = true;
			}

			if( changed )
			{
				this.Changed();
			}
		}

		private bool GetFlag( uint mask )
		{
			return ( this.data & mask ) != 0;
		}

		/// <summary>
		/// Only the flag is cleared; the value bits stay. Getters keep returning the old value,
		/// which is why comparisons check the flags.
		/// </summary>
		private void Reset( uint mask )
		{
			if( ( this.data & mask ) != 0 )
			{
				this.data &= ~mask;
				this.Changed();
			}
		}

		/// <summary>
		/// Notification goes only to the attached parent. Unparented instances, including Empty,
		/// change silently.
		/// </summary>
		private void Changed()
		{
			if( this.parent != null )
				( (IAppearanceParent)this.parent ).ChildChanged( ChangeKind.RenderAppearance );
		}

		/// <summary>
		/// Each property has one nibble: 3 value bits plus a set flag in the top bit. For example,
		/// smoothing uses bits 0-2 and its flag is bit 3 (0x8).
		/// </summary>
		const uint SmoothingModeMask		  = (uint)0x00000007;
		const int  SmoothingModeShift		  = 0;
		const uint PixelOffsetModeMask		  = (uint)0x00000070;
		const int  PixelOffsetModeShift		  = 4;
		const uint CompositingQualityMask	  = (uint)0x00000700;
		const int  CompositingQualityShift	  = 8;
		const uint PixelSnapModeMask		  = (uint)0x00007000;
		const int  PixelSnapModeShift		  = 12;

		const uint SmoothingModeSetFlag		  = (uint)0x00000008;
		const uint PixelOffsetModeSetFlag	  = (uint)0x00000080;
		const uint CompositingQualitySetFlag  = (uint)0x00000800;
		const uint PixelSnapModeSetFlag		  = (uint)0x00008000;
	}
}
