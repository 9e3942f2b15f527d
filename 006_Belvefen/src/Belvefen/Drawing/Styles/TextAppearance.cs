/*
 * Holds the text styling of a node or point text and turns it into GDI+ drawing objects: a font, a
 * shared StringFormat, a brush, a pen and glyph paths. Each styling value is packed into the bit
 * field _data, while _setFlags records which values were assigned explicitly. Only set values take
 * part in Merge, Intersect, Equivalent, cloning and designer serialization, and the layout code
 * falls back to a default when a flag is clear. Changes go upward through NotifyChanged to the
 * attached parent, and GetDisplayedTextAppearance resolves the effective style by merging with the
 * parent or root picture. All instances share one static StringFormat and one static GraphicsPath,
 * so each measure or draw call reconfigures them just before use.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.Serialization;
using Belvefen.Drawing.Styles.Design;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// Specifies the appearance of the text of a text node or a point text.
	/// </summary>
	[
	Serializable,
	TypeConverter( typeof( TextAppearanceConverter ) ),
	Editor( "Belvefen.Drawing.Styles.Design.TextAppearanceEditor, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c",
		typeof( UITypeEditor ) )]
	public sealed class TextAppearance : FillParent, IFillPathProvider, IFillParent, IStrokeParent, IAppearanceSampler
	{
		/// <summary>
		/// Gets the default color (currently Black) of text.
		/// </summary>
		public static Color DefaultColor { get { return __defaultColor; } }

		/// <summary>
		/// Gets an empty instance of this class.
		/// </summary>
		public static TextAppearance Empty { get { return __empty; } }

		/// <summary>
		/// The default font size of <see cref="Size"/>, measured in the current GraphicsUnit.
		/// </summary>
		public const float DefaultSize = 11f;

		/// <summary>
		/// The default value of <see cref="HorizontalAlignment"/> (<see cref="StringAlignment.Center"/>).
		/// </summary>
		public const StringAlignment DefaultHorizontalAlignment = StringAlignment.Center;

		/// <summary>
		/// The default value of <see cref="VerticalAlignment"/> (<see cref="StringAlignment.Center"/>).
		/// </summary>
		public const StringAlignment DefaultVerticalAlignment = StringAlignment.Center;

		/// <summary>
		/// The default value of <see cref="FaceName"/> ("Verdana").
		/// </summary>
		public const string DefaultFaceName = "Verdana";

		/// <summary>
		/// The default value of <see cref="Trimming"/> (<see cref="StringTrimming.Character"/>).
		/// </summary>
		public const StringTrimming DefaultTrimming = StringTrimming.Character;

		/// <summary>
		/// The default value of <see cref="HotkeyDisplay"/> (<see cref="Styles.HotkeyDisplay.Ampersand"/>).
		/// </summary>
		public const HotkeyDisplay DefaultHotkeyDisplay = HotkeyDisplay.Ampersand;

		/// <summary>
		/// Bits of _setFlags, one per property that can be set explicitly; they are independent of
		/// the value layout in _data. FontStyle and SizeUnit have no entry, so they are never set
		/// or unset and are always copied or compared by value, SizeUnit together with Size.
		/// </summary>
		[Flags]
		private enum Properties : uint
		{
			FillVisible = 1,
			StrokeVisible = 2,
			Size = 4,
			HorizontalAlignment = 8,
			VerticalAlignment = 0x10,
			LeftPadding = 0x20,
			TopPadding = 0x40,
			RightPadding = 0x80,
			BottomPadding = 0x100,
            Trimming = 0x200,
			RenderingHint = 0x400,
            RightToLeft = 0x800,
			Vertical = 0x1000,
            IncludeTrailingSpaces = 0x2000,
            Wrap = 0x4000,
            ClipToBounds = 0x8000,
            WholeLines = 0x10000,
            AllowGlyphOverhang = 0x20000,
            HotkeyDisplay = 0x40000,
		}

		/// <summary>
		/// Receives change notifications and resolves displayed values. NotifyChanged casts it to
		/// IAppearanceParent, and other members cast it to ITextAppearanceDisplay, so a parent is
		/// expected to implement both.
		/// </summary>
		private ITextAppearanceParent _parent;
		/// <summary>
		/// Outline used when StrokeVisible is on; null means there is no stroke of its own. The
		/// public setter attaches this instance as the stroke's parent, but SetStroke does not.
		/// </summary>
		private Stroke _stroke;
		private float _size;
		private string _faceName;
		private float _leftPadding;
		private float _topPadding;
		private float _rightPadding;
		private float _bottomPadding;
		/// <summary>
		/// Packed values: bit 0 FillVisible, bit 1 StrokeVisible, bits 2-3 HorizontalAlignment,
		/// bits 4-5 VerticalAlignment, bits 6-9 FontStyle, bits 10-12 SizeUnit, bits 13-15
		/// RenderingHint and bits 16-18 Trimming. Bits 19 to 25 hold the single-bit options from
		/// RightToLeft to AllowGlyphOverhang, and bits 26-27 hold HotkeyDisplay. A value keeps its
		/// bits after its set flag is reset.
		/// </summary>
		private uint _data;
		/// <summary>
		/// Which properties were assigned explicitly. When a flag is clear, readers such as
		/// ApplyStringFormat, Merge and CopyData use a default or the other appearance's value
		/// instead of the bits in _data.
		/// </summary>
		private Properties _setFlags;
		/// <summary>
		/// Occurs when a font family is looked up by its face name, so that a handler can supply it.
		/// </summary>
		public static event FindFontFamilyEventHandler FindFontFamily;
		/// <summary>
		/// One GraphicsPath reused by every instance for text layout and drawing. A path returned
		/// from StaticCachedPath stays valid only until the next call clears it.
		/// </summary>
		private static GraphicsPath __cachedPath = new GraphicsPath();
		/// <summary>
		/// Clears the shared path for reuse. If Reset throws, a new path replaces the old one, so
		/// callers always receive an empty path.
		/// </summary>
		private static GraphicsPath StaticCachedPath()
		{
			try
			{
				__cachedPath.Reset();
			}
			catch
			{
				__cachedPath = new GraphicsPath();
			}
			return __cachedPath;
		}
		/// <summary>
		/// Disposes the cached fonts. This simple action may make your application lighter.
		/// </summary>
		public static void DisposeCachedFonts()
		{
            FontCache.Clear2();
		}

		/// <summary>
		/// Constructs a new instance of this class.
		/// </summary>
		public TextAppearance()
		{
			// Applies the packed defaults without marking any property as set, so IsDefault on a
			// new instance depends only on the base.
			Initialize();
		}

		/// <summary>
		/// Restores every field from the keys written by GetObjectData and skips Initialize,
		/// because _data and _setFlags carry the saved values and set flags. The stored parent is
		/// read back directly and does not go through SetTextParent.
		/// </summary>
		private TextAppearance( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
			_parent = info.GetValue( "parent", typeof( ITextAppearanceParent ) ) as ITextAppearanceParent;
			_stroke = info.GetValue( "stroke", typeof( Stroke ) ) as Stroke;
			_size = info.GetSingle( "size" );
			_faceName = info.GetString( "faceName" );
			_leftPadding = info.GetSingle( "leftPadding" );
			_topPadding = info.GetSingle( "topPadding" );
			_rightPadding = info.GetSingle( "rightPadding" );
			_bottomPadding = info.GetSingle( "bottomPadding" );
			_data = info.GetUInt32( "data" );
			_setFlags = (Properties)info.GetUInt32( "setFlags" );
		}
		/// <summary>
		/// Constructs a new instance of this class with the specified color as its <see cref="Fill"/>.
		/// </summary>
		public TextAppearance( Color color )
			: base( color )
		{
			Initialize();
		}
		/// <summary>
		/// Constructs a new instance of this class with the specified color as its <see cref="Fill"/>
		/// and size.
		/// </summary>
		/// <param name="color">
		/// The <see cref="Fill"/> color, e.g., <see cref="Color.Black"/>.
		/// </param>
		/// <param name="size">
		/// The <see cref="Size"/>.
		/// </param>
		public TextAppearance( Color color, float size )
			: this( color )
		{
			// Going through the Size setter marks Size as set and notifies the parent. The value
			// written by Initialize is not marked as set.
			Size = size;
		}
		/// <summary>
		/// Constructs a new instance of this class with the specified <see cref="Styles.Fill"/> as its <see cref="Fill"/>.
		/// </summary>
		public TextAppearance( Fill fill )
			: base( fill )
		{
			Initialize();
		}
		/// <summary>
		/// Constructs a new instance of this class with the specified color as its <see cref="Fill"/>
		/// and size.
		/// </summary>
		/// <param name="fill">
		/// The <see cref="Styles.Fill"/> that specifies the <see cref="Fill"/>.
		/// </param>
		/// <param name="size">
		/// The <see cref="Size"/>.
		/// </param>
		public TextAppearance( Fill fill, float size )
			: this( fill )
		{
			Size = size;
		}

		#region Static fields
		private static readonly Color __defaultColor = Color.FromKnownColor( KnownColor.Black );
		/// <summary>
		/// Built by the static initializer with the packed defaults. The instance is mutable and
		/// shared, so changing it changes what every user of Empty sees.
		/// </summary>
		private static readonly TextAppearance __empty = new TextAppearance();
		/// <summary>
		/// A single StringFormat shared by all instances, which ApplyStringFormat rewrites before
		/// each measure or draw. The cached copies below start from the clone's own values and let
		/// ApplyStringFormat skip any assignment whose value has not changed.
		/// </summary>
		private static readonly StringFormat __sf = (StringFormat)StringFormat.GenericDefault.Clone();
		private static StringAlignment __hAlign = __sf.Alignment;
		private static StringAlignment __vAlign = __sf.LineAlignment;
		private static StringTrimming __trimming = __sf.Trimming;
		private static StringFormatFlags __formatFlags = __sf.FormatFlags;
		private static HotkeyPrefix __hotkeyPrefix = __sf.HotkeyPrefix;
		#endregion
		// Initializer.
		private void Initialize()
		{
			// Writes the defaults straight into _data without touching _setFlags: fill visible,
			// both alignments Center, size unit Point (3), trimming Character, and wrap and clip
			// on. The getters report these values while every IsSet property stays false.
			_size = DefaultSize;
			_data = (
				1u | // FillVisible
				( 1u << 2 ) | // System.Drawing.StringAlignment.Center
				( 1u << 4 ) | // System.Drawing.StringAlignment.Center
				( 3u << 10 ) | // System.Drawing.GraphicsUnit.Point
				( 1u << 16 ) | // System.Drawing.StringTrimming.Character
				0x400000u | // Wrap
				0x800000u // ClipToBounds
			);
			// An empty face name counts as unset; GetFaceNameOrDefault then supplies
			// DefaultFaceName when a font is built.
			_faceName = "";
		}
		/// <exclude/>
		internal override void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			// The key names must match the ones the deserialization constructor reads. _setFlags
			// is written as a uint so its flag bits are restored unchanged.
			base.GetObjectData( info, context );
			info.AddValue( "parent", _parent );
			info.AddValue( "stroke", _stroke );
			info.AddValue( "size", _size );
			info.AddValue( "faceName", _faceName );
			info.AddValue( "leftPadding", _leftPadding );
			info.AddValue( "topPadding", _topPadding );
			info.AddValue( "rightPadding", _rightPadding );
			info.AddValue( "bottomPadding", _bottomPadding );
			info.AddValue( "data", _data );
			info.AddValue( "setFlags", (uint)_setFlags );
		}
		/// <exclude/>
		public override void Dispose()
		{
			// Drops the parent link and disposes the owned stroke. DisposeObjects nulls the field,
			// so a second Dispose does not dispose the stroke again.
			_parent = null;
			DisposeObjects();
		}

		internal void SetTextParent( ITextAppearanceParent parent )
		{
			// Attaching the parent already held does nothing. When one parent replaces another,
			// the old parent is told to invalidate its text appearance before the link moves. A
			// first attach or a detach to null sends no invalidation.
			if( ReferenceEquals( _parent, parent ) )
			{
				return;
			}
			if( parent != null && _parent != null )
			{
				( (ITextAppearanceDisplay)_parent ).InvalidateTextAppearance();
			}
			_parent = parent;
		}

		internal override void AttachParent( IAppearanceParent parent )
		{
			// A parent that does not implement ITextAppearanceParent becomes null here, which
			// detaches the appearance.
			SetTextParent( parent as ITextAppearanceParent );
		}

		internal override Color GetDefaultColor()
		{
			return DefaultColor;
		}
		#region Style/Visibility
		/// <summary>
		/// Gets or sets the visibility of the text itself. The default value is true.
		/// </summary>
		public bool FillVisible
		{
			get
			{
				return ( ( _data & 1 ) != 0 );
			}
			set
			{
				// Writes bit 0 only when the value differs. SetFlag then marks the property as set
				// and notifies if the bit changed or the flag was newly set. Assigning the current
				// value again after the flag is set sends nothing.
				bool changed = false;
				if( FillVisible != value )
				{
					SetFlagValue( (uint)( value ? 1 : 0 ),
						1, 0 );
					changed = true;
				}
				SetFlag( Properties.FillVisible, changed );
			}
		}
		internal bool ShouldSerializeFillVisible()
		{
			// Follows the component-model ShouldSerialize naming convention, so designers persist
			// the value only when it was set explicitly.
			return FillVisibleIsSet;
		}
		/// <exclude/>
		public bool FillVisibleIsSet { get { return GetFlag( Properties.FillVisible ); } }

		/// <exclude/>
		public void ResetFillVisible()
		{
			// Clears only the set flag, and notifies only if the flag was set. Bit 0 keeps its
			// last value, so the getter still returns that value while Merge, CopyData and
			// Equivalent ignore it.
			Reset( Properties.FillVisible );
		}
		/// <summary>
		/// Gets or sets the visibility of the outline of the text. The default value is false.
		/// </summary>
		public bool StrokeVisible
		{
			get
			{
				// Bit 1 is clear after Initialize, so the outline is off until it is turned on.
				return ( ( _data & 2 ) != 0 );
			}
			set
			{
				bool changed = false;
				if( StrokeVisible != value )
				{
					SetFlagValue( (uint)( value ? 1 : 0 ),
						2, 1 );
					changed = true;
				}
				SetFlag( Properties.StrokeVisible, changed );
			}
		}
		internal bool ShouldSerializeStrokeVisible()
		{
			return StrokeVisibleIsSet;
		}
		/// <exclude/>
		public bool StrokeVisibleIsSet { get { return GetFlag( Properties.StrokeVisible ); } }

		/// <exclude/>
		public void ResetStrokeVisible()
		{
			Reset( Properties.StrokeVisible );
		}
		/// <summary>
		/// Gets or sets the outline of the text. Set the Stroke's color to <see cref="Color.Transparent"/>
		/// to make it invisible.
		/// </summary>
		public Stroke Stroke
		{
			get
			{
				return _stroke;
			}
			set
			{
				// Stroke.Empty is stored as null, so an empty stroke and no stroke behave alike.
				// Assigning the reference already held returns without attaching or notifying. The
				// setter does not dispose the stroke it replaces.
				if( ReferenceEquals( value, Styles.Stroke.Empty ) )
				{
					value = null;
				}
				if( ReferenceEquals( _stroke, value ) )
				{
					return;
				}
				_stroke = value;
				if( _stroke != null )
				{
					_stroke.AttachParent( this );
				}
				NotifyChanged( ChangeKind.LinearAndFontMetrics );
			}
		}
		internal bool ShouldSerializeStroke()
		{
			return StrokeIsSet;
		}
		/// <exclude/>
		public void ResetStroke()
		{
			// Unlike the flag-based resets, this clears the stroke itself through the setter,
			// which notifies if a stroke was held.
			Stroke = null;
		}

		/// <exclude/>
		public bool StrokeIsSet { get { return ( Stroke != null ) && !Stroke.IsDefault; } }

		void IAppearanceSampler.InvalidateStroke()
		{
			// Drops the stroke reference without disposing it and reports a change. StrokeIsSet,
			// IsInvisible and GetPen then behave as if there were no stroke.
			_stroke = null;
			NotifyChanged( ChangeKind.LinearAndFontMetrics );
		}

		private void DisposeObjects()
		{
			// Disposes and clears the owned stroke. SetStroke calls this before it stores a
			// replacement, so a stroke passed to SetStroke becomes owned by this instance.
			if( _stroke != null )
			{
				_stroke.Dispose();
				_stroke = null;
			}
		}
		/// <summary>
		/// Gets the displayed value of <see cref="Stroke"/>.
		/// </summary>
		/// <param name="root">
		/// The root picture.
		/// </param>
		/// <returns>
		/// The Stroke that the specified root is actually using.
		/// </returns>
		public Stroke GetDisplayedStroke( Picture root )
		{
			// Resolves the merged appearance and returns its stroke. The merged TextAppearance is
			// not disposed here, so its stroke is not disposed with it.
			return GetDisplayedTextAppearance( root ).Stroke;
		}
		#endregion
		#region Font
		/// <summary>
		/// Gets or sets the font family of this <see cref="TextAppearance"/> instance.
		/// The default is <see cref="DefaultFaceName"/> ("Verdana").
		/// </summary>
		[
		Localizable( true )
		]
		public string FaceName
		{
			get
			{
				return _faceName;
			}
			set
			{
				// null is normalised to an empty string, which means unset. FaceName has no set
				// flag, so FaceNameIsSet only checks for a non-empty name. An equal name returns
				// without notifying.
				if( value == null )
				{
					value = "";
				}
				if( _faceName == value )
				{
					return;
				}
				_faceName = value;
				NotifyChanged( ChangeKind.LinearAndFontMetrics );
			}
		}
		internal bool ShouldSerializeFaceName()
		{
			return FaceNameIsSet;
		}
		/// <exclude/>
		public bool FaceNameIsSet { get { return ( _faceName != null ) && ( _faceName.Length != 0 ); } }

		/// <exclude/>
		public void ResetFaceName()
		{
			// Sets the empty name through the setter, which notifies only if a name was held.
			FaceName = "";
		}
		/// <summary>
		/// Gets or sets the size of the characters. The default is <see cref="DefaultSize"/>.
		/// Set <see cref="SizeUnit"/> to change the unit.
		/// </summary>
		[
		Localizable( true )
		]
		public float Size
		{
			get
			{
				return _size;
			}
			set
			{
				bool changed = false;
				// No range check is made; the value is stored as given, and the property is marked
				// as set even when the value is unchanged.
				if( _size != value )
				{
					_size = value;
					changed = true;
				}
				SetFlag( Properties.Size, changed );
			}
		}
		internal bool ShouldSerializeSize()
		{
			return SizeIsSet;
		}
		/// <exclude/>
		public bool SizeIsSet { get { return GetFlag( Properties.Size ); } }

		/// <exclude/>
		public void ResetSize()
		{
			// Also restores SizeUnit to Point. SizeUnit has no set flag of its own, and CopyData,
			// Merge, Equivalent and Intersect treat it as part of Size.
			Reset( Properties.Size );
			SizeUnit = GraphicsUnit.Point;
		}
		/// <summary>
		/// Gets or sets the unit of measure used to compute the size of the font.
		/// Default value is <see cref="GraphicsUnit.Point"/>.
		/// </summary>
		[DefaultValue( GraphicsUnit.Point )]
		public GraphicsUnit SizeUnit
		{
			get
			{
				// Bits 10-12 hold the GraphicsUnit value; Initialize stores 3 there, which is
				// GraphicsUnit.Point.
				return (GraphicsUnit)GetFlagValue( (uint)( 0x7 << 10 ), 10 );
			}
			set
			{
				// GraphicsUnit.Display is ignored and the previous unit is kept. Any other change
				// notifies but marks nothing as set.
				if( ( SizeUnit == value ) || ( value == GraphicsUnit.Display ) )
				{
					return;
				}
				SetFlagValue( (uint)value, (uint)( 0x7 << 10 ), 10 );
				NotifyChanged( ChangeKind.LinearAndFontMetrics );
			}
		}
		#endregion
		#region FontStyle
		#region Alignment
		/// <summary>
		/// Gets or sets the horizontal alignment of the text in the rectangle
		/// designated by <see cref="LeftPadding"/>, <see cref="TopPadding"/>, <see cref="RightPadding"/>
		/// and <see cref="BottomPadding"/>. The default is <see cref="DefaultHorizontalAlignment"/> (<see cref="System.Drawing.StringAlignment.Center"/>).
		/// </summary>
		public StringAlignment HorizontalAlignment
		{
			get
			{
				// Bits 2-3 hold a StringAlignment, whose values Near, Center and Far are 0, 1 and
				// 2.
				return (StringAlignment)GetFlagValue( (uint)( 0x3 << 2 ), 2 );
			}
			set
			{
				bool changed = false;
				if( HorizontalAlignment != value )
				{
					SetFlagValue( (uint)value, (uint)( 0x3 << 2 ), 2 );
					changed = true;
				}
				SetFlag( Properties.HorizontalAlignment, changed );
			}
		}
		internal bool ShouldSerializeHorizontalAlignment()
		{
			return HorizontalAlignmentIsSet;
		}
		/// <exclude/>
		public bool HorizontalAlignmentIsSet { get { return GetFlag( Properties.HorizontalAlignment ); } }

		/// <exclude/>
		public void ResetHorizontalAlignment()
		{
			Reset( Properties.HorizontalAlignment );
		}
		/// <summary>
		/// Gets or sets the vertical alignment of the text in the rectangle
		/// designated by <see cref="LeftPadding"/>, <see cref="TopPadding"/>, <see cref="RightPadding"/>
		/// and <see cref="BottomPadding"/>. The default is <see cref="DefaultVerticalAlignment"/> (<see cref="System.Drawing.StringAlignment.Center"/>).
		/// </summary>
		public StringAlignment VerticalAlignment
		{
			get
			{
				// Bits 4-5 hold the vertical StringAlignment, using the same setter pattern as
				// HorizontalAlignment.
				return (StringAlignment)GetFlagValue( (uint)( 0x3 << 4 ), 4 );
			}
			set
			{
				bool changed = false;
				if( VerticalAlignment != value )
				{
					SetFlagValue( (uint)value, (uint)( 0x3 << 4 ), 4 );
					changed = true;
				}
				SetFlag( Properties.VerticalAlignment, changed );
			}
		}
		internal bool ShouldSerializeVerticalAlignment()
		{
			return VerticalAlignmentIsSet;
		}
		/// <exclude/>
		public bool VerticalAlignmentIsSet { get { return GetFlag( Properties.VerticalAlignment ); } }

		/// <exclude/>
		public void ResetVerticalAlignment()
		{
			Reset( Properties.VerticalAlignment );
		}
		#endregion
		#region Styling
		/// <summary>
		/// Gets or sets whether the face is bold.
		/// </summary>
		[
		DefaultValue( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
		]
		public bool Bold
		{
			get
			{
				// Bold, Italic, Strikeout and Underline are views over the four FontStyle bits and
				// have no set flags. Their designer serialization is hidden, so only FontStyle is
				// persisted.
				return ( FontStyle & FontStyle.Bold ) != 0;
			}
			set
			{
				if( Bold == value )
				{
					return;
				}
				SetFontStyle( FontStyle.Bold, value );
			}
		}
		/// <summary>
		/// Gets or sets whether the face is italic.
		/// </summary>
		[
		DefaultValue( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
		]
		public bool Italic
		{
			get
			{
				return ( FontStyle & FontStyle.Italic ) != 0;
			}
			set
			{
				if( Italic == value )
				{
					return;
				}
				SetFontStyle( FontStyle.Italic, value );
			}
		}
		/// <summary>
		/// Gets or sets whether the face is strikeout.
		/// </summary>
		[
		DefaultValue( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
		]
		public bool Strikeout
		{
			get
			{
				return ( FontStyle & FontStyle.Strikeout ) != 0;
			}
			set
			{
				if( Strikeout == value )
				{
					return;
				}
				SetFontStyle( FontStyle.Strikeout, value );
			}
		}
		/// <summary>
		/// Gets or sets whether the face is underlined.
		/// </summary>
		[
		DefaultValue( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
		]
		public bool Underline
		{
			get
			{
				return ( FontStyle & FontStyle.Underline ) != 0;
			}
			set
			{
				if( Underline == value )
				{
					return;
				}
				SetFontStyle( FontStyle.Underline, value );
			}
		}

        /// <summary>
        /// Reads the packed FontStyle, adds or removes one style bit, and writes the result back
        /// through the FontStyle setter, which validates and notifies. Example: Bold|Italic (3)
        /// with Italic cleared gives 3 &amp; ~2 = 1, which is Bold.
        /// </summary>
        private void SetFontStyle(FontStyle fontStyle, bool set)
        {
            if(set)
            {
                FontStyle |= fontStyle;
            }
            else
            {
                FontStyle = FontStyle & ~fontStyle;
            }
        }

		/// <summary>
		/// Gets or sets the actual font style value.
		/// </summary>
		[DefaultValue( FontStyle.Regular )]
		public FontStyle FontStyle
		{
			get
			{
				// Mask 0x3c0 holds the four FontStyle flags: Bold 1, Italic 2, Underline 4 and
				// Strikeout 8.
				return (FontStyle)GetFlagValue( 0x3c0, 6 );
			}
			set
			{
				// The range test matches the four-bit field. A value outside 0 to 15 fails the
				// Check.Argument condition before anything is stored.
				Check.Argument( ( (int)value >= 0 ) && ( (int)value <= 15 ), "value" );
				if( value == FontStyle )
				{
					return;
				}
				SetFlagValue( (uint)value, 0x3c0, 6 );
				NotifyChanged( ChangeKind.LinearAndFontMetrics );
			}
		}
		#endregion
		#region Padding
		/// <summary>
		/// Gets or sets the padding of the rectangle designated by
		/// <see cref="LeftPadding"/>, <see cref="TopPadding"/>, <see cref="RightPadding"/>,
		/// and <see cref="BottomPadding"/>.
		/// </summary>
		public float LeftPadding
		{
			get
			{
				return _leftPadding;
			}
			set
			{
				bool changed = false;
				// Negative padding is clamped to zero, so padding can only move an edge inward in
				// ApplyPadding. Even a clamped or unchanged assignment marks the property as set.
				if( value < 0f )
				{
					value = 0f;
				}
				if( _leftPadding != value )
				{
					_leftPadding = value;
					changed = true;
				}
				SetFlag( Properties.LeftPadding, changed );
			}
		}
		internal bool ShouldSerializeLeftPadding()
		{
			return LeftPaddingIsSet;
		}
		/// <exclude/>
		public bool LeftPaddingIsSet { get { return GetFlag( Properties.LeftPadding ); } }

		/// <exclude/>
		public void ResetLeftPadding()
		{
			Reset( Properties.LeftPadding );
		}
		/// <summary>
		/// Gets or sets the padding of the rectangle designated by
		/// <see cref="LeftPadding"/>, <see cref="TopPadding"/>, <see cref="RightPadding"/>,
		/// and <see cref="BottomPadding"/>.
		/// </summary>
		public float TopPadding
		{
			get
			{
				return _topPadding;
			}
			set
			{
				bool changed = false;
				// Same clamping as LeftPadding; ApplyPadding adds this value to the top edge.
				if( value < 0f )
				{
					value = 0f;
				}
				if( _topPadding != value )
				{
					_topPadding = value;
					changed = true;
				}
				SetFlag( Properties.TopPadding, changed );
			}
		}
		internal bool ShouldSerializeTopPadding()
		{
			return TopPaddingIsSet;
		}
		/// <exclude/>
		public bool TopPaddingIsSet { get { return GetFlag( Properties.TopPadding ); } }

		/// <exclude/>
		public void ResetTopPadding()
		{
			Reset( Properties.TopPadding );
		}
		/// <summary>
		/// Gets or sets the padding of the rectangle designated by
		/// <see cref="LeftPadding"/>, <see cref="TopPadding"/>, <see cref="RightPadding"/>,
		/// and <see cref="BottomPadding"/>.
		/// </summary>
		public float RightPadding
		{
			get
			{
				return _rightPadding;
			}
			set
			{
				bool changed = false;
				// Same clamping; ApplyPadding subtracts this value from the right edge.
				if( value < 0f )
				{
					value = 0f;
				}
				if( _rightPadding != value )
				{
					_rightPadding = value;
					changed = true;
				}
				SetFlag( Properties.RightPadding, changed );
			}
		}
		internal bool ShouldSerializeRightPadding()
		{
			return RightPaddingIsSet;
		}
		/// <exclude/>
		public bool RightPaddingIsSet { get { return GetFlag( Properties.RightPadding ); } }

		/// <exclude/>
		public void ResetRightPadding()
		{
			Reset( Properties.RightPadding );
		}
		/// <summary>
		/// Gets or sets the padding of the rectangle designated by
		/// <see cref="LeftPadding"/>, <see cref="TopPadding"/>, <see cref="RightPadding"/>,
		/// and <see cref="BottomPadding"/>.
		/// </summary>
		public float BottomPadding
		{
			get
			{
				return _bottomPadding;
			}
			set
			{
				bool changed = false;
				// Same clamping; ApplyPadding subtracts this value from the bottom edge.
				if( value < 0f )
				{
					value = 0f;
				}
				if( _bottomPadding != value )
				{
					_bottomPadding = value;
					changed = true;
				}
				SetFlag( Properties.BottomPadding, changed );
			}
		}
		internal bool ShouldSerializeBottomPadding()
		{
			return BottomPaddingIsSet;
		}
		/// <exclude/>
		public bool BottomPaddingIsSet { get { return GetFlag( Properties.BottomPadding ); } }

		/// <exclude/>
		public void ResetBottomPadding()
		{
			Reset( Properties.BottomPadding );
		}
        #endregion
        #region RenderingHint
        /// <summary>
        /// Gets or sets the rendering hint. This value is actually assigned to the <see cref="Graphics.TextRenderingHint"/>
        /// property.
        /// </summary>
        /// <remarks>
        /// If this value is not set, the <see cref="Graphics.TextRenderingHint"/> of the graphics is left unchanged.
        /// </remarks>
        public TextRenderingHint RenderingHint
		{
			get
			{
				// Bits 13-15 hold the TextRenderingHint value. Within this class, only
				// ModifyGraphics applies it to a Graphics, and only when it is set.
				return (TextRenderingHint)GetFlagValue( 0xe000, 13 );
			}
			set
			{
				bool changed = false;
				if( RenderingHint != value )
				{
					SetFlagValue( (uint)value, 0xe000, 13 );
					changed = true;
				}
				SetFlag( Properties.RenderingHint, changed );
			}
		}
		internal bool ShouldSerializeRenderingHint()
		{
			return RenderingHintIsSet;
		}
		/// <exclude/>
		public bool RenderingHintIsSet { get { return GetFlag( Properties.RenderingHint ); } }

		/// <exclude/>
		public void ResetRenderingHint()
		{
			Reset( Properties.RenderingHint );
		}
		#endregion
		#region Trimming
		/// <summary>
		/// Gets or sets the text trimming value. The default is <see cref="DefaultTrimming"/> (<see cref="StringTrimming.Character"/>).
		/// </summary>
		/// <remarks>
		/// Note to trim text the <see cref="Wrap"/> property must be true (which is the case by default).
		/// <seealso cref="Graphics.DrawString(string,Font,System.Drawing.Brush,System.Drawing.PointF,StringFormat)"/>
		/// </remarks>
		public StringTrimming Trimming
		{
			get
			{
				// Bits 16-18 hold the trimming. The shared format uses this value only when it is
				// set; otherwise ApplyStringFormat uses Character.
				return (StringTrimming)GetFlagValue( 0x70000, 16 );
			}
			set
			{
				bool changed = false;
				if( Trimming != value )
				{
					SetFlagValue( (uint)value, 0x70000, 16 );
					changed = true;
				}
				SetFlag( Properties.Trimming, changed );
			}
		}
		internal bool ShouldSerializeTrimming()
		{
			return TrimmingIsSet;
		}
		/// <exclude/>
		public bool TrimmingIsSet { get { return GetFlag( Properties.Trimming ); } }

		/// <exclude/>
		public void ResetTrimming()
		{
			Reset( Properties.Trimming );
		}
		#endregion
		#region RightToLeft
		/// <summary>
		/// Arabic and Hebrew text are displayed in a left-to-right format. Set to true to reverse this display.
		/// </summary>
		public bool RightToLeft
		{
			get
			{
				// Bit 19. When set and true, it adds DirectionRightToLeft to the format and
				// mirrors Near and Far in the alignment used to place measured bounds.
				return ( ( _data & 0x80000 ) != 0 );
			}
			set
			{
				bool changed = false;
				if( RightToLeft != value )
				{
					SetFlagValue( (uint)( value ? 1 : 0 ),
						0x80000, 19 );
					changed = true;
				}
				SetFlag( Properties.RightToLeft, changed );
			}
		}
		internal bool ShouldSerializeRightToLeft()
		{
			return RightToLeftIsSet;
		}
		/// <exclude/>
		public bool RightToLeftIsSet { get { return GetFlag( Properties.RightToLeft ); } }

		/// <exclude/>
		public void ResetRightToLeft()
		{
			Reset( Properties.RightToLeft );
		}
		#endregion
		#region Vertical
		/// <summary>
		/// True to draw the text vertically.
		/// </summary>
		public bool Vertical
		{
			get
			{
				// Bit 20. When set and true, it adds DirectionVertical and swaps the horizontal
				// and vertical alignments when measured bounds are placed.
				return ( ( _data & 0x100000 ) != 0 );
			}
			set
			{
				bool changed = false;
				if( Vertical != value )
				{
					SetFlagValue( (uint)( value ? 1 : 0 ),
						0x100000, 20 );
					changed = true;
				}
				SetFlag( Properties.Vertical, changed );
			}
		}

		internal bool ShouldSerializeVertical()
		{
			return VerticalIsSet;
		}
		/// <exclude/>
		public bool VerticalIsSet { get { return GetFlag( Properties.Vertical ); } }

		/// <exclude/>
		public void ResetVertical()
		{
			Reset( Properties.Vertical );
		}
		#endregion
		#region IncludeTrailingSpaces
		/// <summary>
		/// True to include the trailing spaces.
		/// </summary>
		public bool IncludeTrailingSpaces
		{
			get
			{
				// Bit 21. When set and true, it adds MeasureTrailingSpaces to the shared format.
				return ( ( _data & 0x200000 ) != 0 );
			}
			set
			{
				bool changed = false;
				if( IncludeTrailingSpaces != value )
				{
					SetFlagValue( (uint)( value ? 1 : 0 ),
						0x200000, 21 );
					changed = true;
				}
				SetFlag( Properties.IncludeTrailingSpaces, changed );
			}
		}

		internal bool ShouldSerializeIncludeTrailingSpaces()
		{
			return IncludeTrailingSpacesIsSet;
		}
		/// <exclude/>
		public bool IncludeTrailingSpacesIsSet { get { return GetFlag( Properties.IncludeTrailingSpaces ); } }

		/// <exclude/>
		public void ResetIncludeTrailingSpaces()
		{
			Reset( Properties.IncludeTrailingSpaces );
		}
		#endregion
		#region Wrap
		/// <summary>
		/// True to wrap the text.
		/// </summary>
		public bool Wrap
		{
			get
			{
				// Initialize turns this bit on. ApplyStringFormat adds NoWrap only when Wrap is
				// set and false, so an unset Wrap always wraps, whatever the bit holds.
				return ( ( _data & 0x400000 ) != 0 );
			}
			set
			{
				bool changed = false;
				if( Wrap != value )
				{
					SetFlagValue( (uint)( value ? 1 : 0 ),
						0x400000, 22 );
					changed = true;
				}
				SetFlag( Properties.Wrap, changed );
			}
		}

		internal bool ShouldSerializeWrap()
		{
			return WrapIsSet;
		}
		/// <exclude/>
		public bool WrapIsSet { get { return GetFlag( Properties.Wrap ); } }

		/// <exclude/>
		public void ResetWrap()
		{
			Reset( Properties.Wrap );
		}
		#endregion
		#region ClipToBounds
		/// <exclude/>
		internal override void NotifyChanged( ChangeKind kind )
		{
			// Forwards the change kind to the parent's ChildChanged; with no parent, the change
			// goes nowhere. Every notification raised in this class passes LinearAndFontMetrics.
			if( _parent != null )
			{
				( (IAppearanceParent)_parent ).ChildChanged( kind );
			}
		}

		/// <exclude/>
		public bool ClipToBounds
		{
			get
			{
				// Bit 23, also on by default in _data. NoClip is added only when this property is
				// set and false.
				return ( ( _data & 0x800000 ) != 0 );
			}
			set
			{
				bool changed = false;
				if( ClipToBounds != value )
				{
					SetFlagValue( (uint)( value ? 1 : 0 ),
						0x800000, 23 );
					changed = true;
				}
				SetFlag( Properties.ClipToBounds, changed );
			}
		}

		internal bool ShouldSerializeClipToBounds()
		{
			return ClipToBoundsIsSet;
		}
		/// <exclude/>
		public bool ClipToBoundsIsSet { get { return GetFlag( Properties.ClipToBounds ); } }

		/// <exclude/>
		public void ResetClipToBounds()
		{
			Reset( Properties.ClipToBounds );
		}
		#endregion
		#region WholeLines
		/// <summary>
		/// True to fit the text to the whole lines.
		/// </summary>
		public bool WholeLines
		{
			get
			{
				// Bit 24. When set and true, it adds LineLimit so that only whole lines are laid
				// out.
				return ( ( _data & 0x1000000 ) != 0 );
			}
			set
			{
				bool changed = false;
				if( WholeLines != value )
				{
					SetFlagValue( (uint)( value ? 1 : 0 ),
						0x1000000, 24 );
					changed = true;
				}
				SetFlag( Properties.WholeLines, changed );
			}
		}

		internal bool ShouldSerializeWholeLines()
		{
			return WholeLinesIsSet;
		}
		/// <exclude/>
		public bool WholeLinesIsSet { get { return GetFlag( Properties.WholeLines ); } }

		/// <exclude/>
		public void ResetWholeLines()
		{
			Reset( Properties.WholeLines );
		}
		#endregion
		#region AllowGlyphOverhang
		/// <summary>
		/// True to let the glyphs overhang some length.
		/// </summary>
		public bool AllowGlyphOverhang
		{
			get
			{
				// Bit 25. When set and true, it adds FitBlackBox to the shared format.
				return ( ( _data & 0x2000000 ) != 0 );
			}
			set
			{
				bool changed = false;
				if( AllowGlyphOverhang != value )
				{
					SetFlagValue( (uint)( value ? 1 : 0 ),
						0x2000000, 25 );
					changed = true;
				}
				SetFlag( Properties.AllowGlyphOverhang, changed );
			}
		}

		internal bool ShouldSerializeAllowGlyphOverhang()
		{
			return AllowGlyphOverhangIsSet;
		}
		/// <exclude/>
		public bool AllowGlyphOverhangIsSet { get { return GetFlag( Properties.AllowGlyphOverhang ); } }

		/// <exclude/>
		public void ResetAllowGlyphOverhang()
		{
			Reset( Properties.AllowGlyphOverhang );
		}
		#endregion
		#region HotkeyDisplay
		/// <summary>
		/// Gets or sets how to display the hotkey.
		/// </summary>
		public HotkeyDisplay HotkeyDisplay
		{
			get
			{
				// Bits 26-27. When set, ApplyStringFormat casts the value directly to
				// HotkeyPrefix; when unset, it uses HotkeyPrefix.None.
				return (HotkeyDisplay)GetFlagValue( 0xC000000, 26 );
			}
			set
			{
				bool changed = false;
				if( this.HotkeyDisplay != value )
				{
					SetFlagValue( (uint)value, 0xC000000, 26 );
					changed = true;
				}
				SetFlag( Properties.HotkeyDisplay, changed );
			}
		}

		internal bool ShouldSerializeHotkeyDisplay()
		{
			return HotkeyDisplayIsSet;
		}
		/// <exclude/>
		public bool HotkeyDisplayIsSet { get { return GetFlag( Properties.HotkeyDisplay ); } }

		/// <exclude/>
		public void ResetHotkeyDisplay()
		{
			Reset( Properties.HotkeyDisplay );
		}
		#endregion
		#endregion
		#region Appearance behavior
		/// <summary>
		/// Gets the displayed value of the <see cref="TextAppearance"/> at runtime.
		/// </summary>
		public TextAppearance GetDisplayedTextAppearance( Picture root )
		{
			// Without a parent or a root, returns an independent clone. With a root but no parent,
			// the root's displayed appearance is merged under this one, so every value set here
			// overrides the root's and unset values come from the root. With a parent, the parent
			// resolves the result. DrawSample and RenderSample dispose the returned instance after
			// drawing.
			if( _parent == null )
			{
				if( root == null )
				{
					return (TextAppearance)this.Clone();
				}
				return this.Merge( root.GetDisplayedTextAppearance( null ),
                    null );
			}
			return ( (ITextAppearanceDisplay)_parent ).GetDisplayedTextAppearance( root );
		}
        internal override FRectangle RenderSample( Graphics graphics, FRectangle destination, Picture root, out ScalingTranslation toGraphicsUnit )
        {
            // Fill sample. When the parent is an ElementSource, its real shape is measured and
            // drawn through GetShapeMeasuredBounds. Otherwise the word Sample is fitted into the
            // destination with the resolved appearance, which is disposed afterwards.
            // toGraphicsUnit receives whatever scaling Draw composed.
            var source = _parent as ElementSource;
            if( source != null )
            {
                return source.GetShapeMeasuredBounds( TextFlags.Fill, graphics, destination, root, true, out toGraphicsUnit );
            }
            using( var appearance = GetDisplayedTextAppearance( root ) )
            {
                return appearance.Draw( TextFlags.Fill, graphics, destination, root, DefaultSample,
                    true, out toGraphicsUnit );
            }
        }
        FRectangle IAppearanceSampler.RenderSample( Graphics graphics, FRectangle destination, Picture root, out ScalingTranslation toGraphicsUnit )
        {
            // Stroke sample, routed the same way with TextFlags.Stroke. The fallback draws with
            // this instance directly rather than with a resolved copy.
            var source = _parent as ElementSource;
            if( source != null )
            {
                return source.GetShapeMeasuredBounds( TextFlags.Stroke, graphics, destination, root, true, out toGraphicsUnit );
            }
            return Draw( TextFlags.Stroke, graphics, destination, root, DefaultSample,
                true, out toGraphicsUnit );
        }
        // Gets the sample text.
        private const string DefaultSample = "Sample";

		/// <summary>
		/// Draws a sample text in the specified rectangle.
		/// </summary>
		/// <param name="graphics">
		/// The <see cref="Graphics"/> object into which the picture should be drawn.
		/// </param>
		/// <param name="destination">
		/// The rectangle of the page unit where the picture should be drawn.
		/// </param>
		/// <param name="root">
		/// A root that should be consulted for values, such as stroke colors, that are
		/// determined by ancestor appearance styles. This value can be null.
		/// </param>
		public void DrawSample( Graphics graphics, FRectangle destination, Picture root )
		{
            // Draws with the modes of the resolved appearance and with fit off. For a PointText
            // parent, the text goes through the element's own measured bounds, and a crosshair
            // then marks its anchor location.
            ScalingTranslation toGraphicsUnit;
            using( var appearance = GetDisplayedTextAppearance( root ) )
            {
                var pointText = _parent as PointText;
                if( pointText == null )
                {
                    appearance.Draw( appearance.DrawMode, graphics, destination, root, DefaultSample, false, out toGraphicsUnit );
                }
                else
                {
                    ( (ElementSource)pointText ).GetShapeMeasuredBounds( appearance.DrawMode, graphics, destination, root, false, out toGraphicsUnit );
                    DrawCenter( graphics, toGraphicsUnit, pointText.Location );
                }
            }
		}

        private TextFlags DrawMode
        {
            get
            {
                // Combines the visibility bits as read, without checking set flags: both on give
                // Stroke|Fill, and both off give None, which draws nothing.
                var mode = TextFlags.None;
                if( StrokeVisible )
                {
                    mode |= TextFlags.Stroke;
                }
                if( FillVisible )
                {
                    mode |= TextFlags.Fill;
                }
                return mode;
            }
        }

		/// <summary>
		/// Draws the specified text with the styles of this instance in the specified rectangle.
		/// </summary>
		/// <param name="graphics">
		/// The <see cref="Graphics"/> object into which the picture should be drawn.
		/// </param>
		/// <param name="destination">
		/// The rectangle of the page unit where the picture should be drawn.
		/// </param>
		/// <param name="root">
		/// A root that should be consulted for values, such as stroke colors, that are
		/// determined by ancestor appearance styles. This value can be null.
		/// </param>
		/// <param name="text">
		/// The text to draw.
		/// </param>
		/// <param name="fit">
		/// True to fit the text into the destination.
		/// </param>
		public void DrawSample( Graphics graphics, FRectangle destination, Picture root, string text,
            bool fit )
		{
            ScalingTranslation toGraphicsUnit;
            using( var appearance = GetDisplayedTextAppearance( root ) )
            {
                // Same as the sample overload but with caller-supplied text. When fit is true, the
                // text is scaled to fill the destination.
                appearance.Draw( appearance.DrawMode, graphics, destination, root, text, fit, out toGraphicsUnit );
            }
		}

        private static void DrawCenter( Graphics graphics, ScalingTranslation toGraphicsUnit, Vector location )
        {
            // Maps the anchor to graphics coordinates and clears the world transform, so the
            // marker is drawn in whole pixels. A 3-pixel translucent white cross spanning x-3 to
            // x+4 lies under a 1-pixel black cross spanning x-2 to x+2. Antialiasing and pixel
            // offset are switched off for the lines and restored in finally.
            location = toGraphicsUnit.TransformPoint( location );
            graphics.ResetTransform();
            using( var lighter = new Pen( Color.FromArgb( 210, Color.White ), 3 ) )
            using( var darker = new Pen( Color.Black ) )
            {
                var oldHint = graphics.SmoothingMode;
                var oldOffset = graphics.PixelOffsetMode;
                try
                {
                    var x = CoordMath.Round( location.X );
                    var y = CoordMath.Round( location.Y );
                    var length = 2;
                    graphics.SmoothingMode = SmoothingMode.None;
                    graphics.PixelOffsetMode = PixelOffsetMode.None;
                    graphics.DrawLine( lighter, x - length - 1, y, x + length + 2, y );
                    graphics.DrawLine( lighter, x, y - length - 1, x, y + length + 2 );
                    graphics.DrawLine( darker, x - length, y, x + length, y );
                    graphics.DrawLine( darker, x, y - length, x, y + length );
                }
                finally
                {
                    graphics.SmoothingMode = oldHint;
                    graphics.PixelOffsetMode = oldOffset;
                }
            }
        }

		private FRectangle Draw( TextFlags drawMode, Graphics graphics, FRectangle destination, Picture root, string text,
            bool fit, out ScalingTranslation toGraphicsUnit )
		{
            // toGraphicsUnit starts as identity so that the early return still assigns the out
            // value. An empty destination returns FRectangle.Empty without touching the graphics.
            toGraphicsUnit = ScalingTranslation.Identity;
			// If the destination is empty, return at first.
			if( ( destination.Width == 0f ) || ( destination.Height == 0f ) )
			{
				return FRectangle.Empty;
			}
			var destinationBounds = FRectangle.Empty;
            // These four rendering settings are saved here and written back in finally, so the
            // caller's Graphics leaves with the values it came in with.
            var oldTextRenderingHint = graphics.TextRenderingHint;
            var oldPixelOffsetMode = graphics.PixelOffsetMode;
            var oldSmoothingMode = graphics.SmoothingMode;
            var oldCompositingQuality = graphics.CompositingQuality;
			// The secondary DrawContext is reused for this draw, and ResetState in finally clears
			// what was pushed onto it.
			DrawContext drawContext = DrawContext.SecondaryContext;
            try
			{
                drawContext.PushGraphics( graphics );
				if( root != null )
				{
                    drawContext.PushPicture( root );
					// With a root, the destination is converted to page units by dividing it by
					// the root's page-to-device scaling. toGraphicsUnit keeps that scaling so the
					// result can be converted back.
					toGraphicsUnit = (ScalingTranslation)root.GetPageToDeviceScaling();
					destination /= toGraphicsUnit;
				}
				// Hands this appearance to the context; the branch below reads StrokeVisible from
				// drawContext.TextAppearance rather than from this instance.
				drawContext.ValidateAppearance( this );
                drawContext.ApplyTextFlags( drawMode );
                if( fit )
                {
                    // Fit the text first and then return it back to the orignal location.
                    destinationBounds = drawContext.GetFullTextBounds( text, destination );
                    // The full text bounds and the destination build a scaling translation, which
                    // the context pushes. Dividing the destination by it expresses the destination
                    // in the fitted space, and folding it into toGraphicsUnit keeps the returned
                    // bounds in graphics units.
                    var textRectangleFitted = new ScalingTranslation( destinationBounds, destination, true );
                    drawContext.PushTransformation( (FMatrix)textRectangleFitted );
                    toGraphicsUnit = textRectangleFitted * toGraphicsUnit;
                    destination /= textRectangleFitted;
                }
				// Stroke bounds are measured when the outline is visible, and fill bounds
				// otherwise; the chosen bounds are passed to DrawText.
				if( drawContext.TextAppearance.StrokeVisible )
				{
					destinationBounds = drawContext.MeasureStrokeBounds( text, destination );
				}
                else
                {
					destinationBounds = drawContext.MeasureFillBounds( text, destination );
                }
                drawContext.InTextMode = true;
                drawContext.DrawText( text, destination, destinationBounds );
				return destinationBounds * toGraphicsUnit;
			}
			finally
			{
                // Restores the page-unit transform and the context first, and then the four saved
                // Graphics settings.
                Picture.ResetTransformPageUnitScale( graphics );
				drawContext.ResetState();
                graphics.TextRenderingHint = oldTextRenderingHint;
                graphics.PixelOffsetMode = oldPixelOffsetMode;
                graphics.SmoothingMode = oldSmoothingMode;
                graphics.CompositingQuality = oldCompositingQuality;
			}
		}
		#endregion
		#region IFillPathProvider members
		/// <exclude/>
		public override Fill GetDisplayedFill( Picture root )
		{
			// Returns the fill of the resolved appearance; the resolved TextAppearance is not
			// disposed here.
			return GetDisplayedTextAppearance( root ).Fill;
		}
		GraphicsPath IFillPathProvider.GetGraphicsPath()
		{
			// Supplies the parent's path when the parent provides one, and null otherwise.
			var provider = _parent as IFillPathProvider;
			if( provider == null )
			{
				return null;
			}
			return provider.GetGraphicsPath();
		}
		#endregion
		#region Properties
		/// <exclude/>
		public override bool IsDefault
		{
			get
			{
				// FontStyle has no set flag, so it counts as default only when it is Regular.
				// SizeUnit is not checked.
				return base.IsDefault
					&& ( !FillVisibleIsSet && !StrokeVisibleIsSet && !StrokeIsSet && !FaceNameIsSet && !SizeIsSet && !HorizontalAlignmentIsSet
					&& !VerticalAlignmentIsSet && ( FontStyle == FontStyle.Regular ) && !LeftPaddingIsSet && !TopPaddingIsSet && !RightPaddingIsSet
					&& !BottomPaddingIsSet && !RenderingHintIsSet && !TrimmingIsSet && !RightToLeftIsSet && !VerticalIsSet && !IncludeTrailingSpacesIsSet
					&& !WrapIsSet && !ClipToBoundsIsSet && !WholeLinesIsSet && !AllowGlyphOverhangIsSet && !HotkeyDisplayIsSet );
			}
		}

		/// <exclude/>
		public override bool IsInvisible
		{
			get
			{
				// Invisible only when neither part draws: the fill is hidden or the base reports
				// invisible, and the stroke is hidden or an attached stroke is invisible.
				// StrokeVisible on with no Stroke object counts as visible.
				return ( !FillVisible || base.IsInvisible ) && ( !StrokeVisible || ( ( Stroke != null ) && Stroke.IsInvisible ) );
			}
		}
		internal override bool HasContent()
		{
			// Content exists if the base has content or an attached stroke has content.
			return base.HasContent() || ( Stroke != null && Stroke.HasContent() );
		}
		#endregion
		/// <exclude/>
		public override void Reset()
		{
			// Clears every set flag and the stroke, empties the face name, sets FontStyle to
			// Regular, and restores SizeUnit to Point through ResetSize. Other packed bits keep
			// their values behind cleared flags. Each reset that clears a set flag notifies on its
			// own.
			base.Reset();
			ResetFillVisible();
			ResetStrokeVisible();
			ResetStroke();
			ResetFaceName();
			ResetSize();
			ResetHorizontalAlignment();
			ResetVerticalAlignment();
			FontStyle = FontStyle.Regular;
			ResetLeftPadding();
			ResetTopPadding();
			ResetRightPadding();
			ResetBottomPadding();
			ResetRenderingHint();
			ResetTrimming();
			ResetRightToLeft();
			ResetVertical();
			ResetIncludeTrailingSpaces();
			ResetWrap();
			ResetClipToBounds();
			ResetWholeLines();
			ResetAllowGlyphOverhang();
			ResetHotkeyDisplay();
		}

		#region Clone/Equivalent/Merge/Intersect
		internal TextAppearance CloneWithParent()
		{
			// Builds a copy through SetFill and SetStroke instead of the property setters.
			// SetStroke neither attaches the copy as the stroke's parent nor notifies. The
			// remaining values are copied by CopyData, and only when they are set.
			TextAppearance dest = new TextAppearance();
			if( FillIsSet )
			{
				dest.SetFill( (Fill)Fill.Clone() );
			}
			if( StrokeIsSet )
			{
                dest.SetStroke( (Stroke)Stroke.Clone() );
			}
			CopyData( dest );
			return dest;
		}
        private void SetStroke( Stroke stroke )
        {
            // Disposes the stroke held so far and takes ownership of the new one, with no parent
            // attach and no notification. Merge uses it on a fresh result that has no parent.
            DisposeObjects();
            _stroke = stroke;
        }

		/// <exclude/>
		public override Appearance Clone()
		{
			// Fill and stroke are deep-cloned only when set and are assigned through the setters,
			// so the clone's stroke gets the clone as its parent. Values not set here keep the
			// clone's Initialize defaults, not this instance's stale bits.
			TextAppearance dest = new TextAppearance();
			if( FillIsSet )
			{
				dest.Fill = (Fill)Fill.Clone();
			}
			if( StrokeIsSet )
			{
                dest.Stroke = (Stroke)Stroke.Clone();
			}
			CopyData( dest );
			return dest;
		}
		private void CopyData( TextAppearance dest )
		{
			// Each value is copied only if it is set, through the public setters, so the
			// destination ends up with the same set flags. FontStyle is always copied, and
			// SizeUnit travels with Size.
			if( FillVisibleIsSet )
			{
				dest.FillVisible = FillVisible;
			}
			if( StrokeVisibleIsSet )
			{
				dest.StrokeVisible = StrokeVisible;
			}
			if( FaceNameIsSet )
			{
				dest.FaceName = FaceName;
			}
			if( SizeIsSet )
			{
				dest.Size = Size;
				dest.SizeUnit = SizeUnit;
			}
			if( HorizontalAlignmentIsSet )
			{
				dest.HorizontalAlignment = HorizontalAlignment;
			}
			if( VerticalAlignmentIsSet )
			{
				dest.VerticalAlignment = VerticalAlignment;
			}
			dest.FontStyle = FontStyle;
			if( LeftPaddingIsSet )
			{
				dest.LeftPadding = LeftPadding;
			}
			if( TopPaddingIsSet )
			{
				dest.TopPadding = TopPadding;
			}
			if( RightPaddingIsSet )
			{
				dest.RightPadding = RightPadding;
			}
			if( BottomPaddingIsSet )
			{
				dest.BottomPadding = BottomPadding;
			}
			if( RenderingHintIsSet )
			{
				dest.RenderingHint = RenderingHint;
			}
			if( TrimmingIsSet )
			{
				dest.Trimming = Trimming;
			}
			if( RightToLeftIsSet )
			{
				dest.RightToLeft = RightToLeft;
			}
			if( VerticalIsSet )
			{
				dest.Vertical = Vertical;
			}
			if( IncludeTrailingSpacesIsSet )
			{
				dest.IncludeTrailingSpaces = IncludeTrailingSpaces;
			}
			if( WrapIsSet )
			{
				dest.Wrap = Wrap;
			}
			if( ClipToBoundsIsSet )
			{
				dest.ClipToBounds = ClipToBounds;
			}
			if( WholeLinesIsSet )
			{
				dest.WholeLines = WholeLines;
			}
			if( AllowGlyphOverhangIsSet )
			{
				dest.AllowGlyphOverhang = AllowGlyphOverhang;
			}
			if( HotkeyDisplayIsSet )
			{
				dest.HotkeyDisplay = HotkeyDisplay;
			}
		}

		/// <summary>
		/// Tests if this instance has exactly the same values with the specified "another" instance.
		/// </summary>
		public bool Equivalent( TextAppearance textAppearance )
		{
			// Two appearances match when each property is set on both or on neither and, where
			// set, holds the same value; unset values are ignored whatever their bits hold.
			// FontStyle, which has no flag, is compared directly, and SizeUnit is compared only
			// when Size is set.
			if( textAppearance == null )
			{
				return false;
			}
			var other = textAppearance;
			// Base.
			if( !base.Equivalent( (FillParent)other ) )
			{
				return false;
			}
			// FillVisible.
			if( FillVisibleIsSet != other.FillVisibleIsSet )
			{
				return false;
			}
			if( FillVisibleIsSet && ( FillVisible != other.FillVisible ) )
			{
				return false;
			}
			// StrokeVisible.
			if( StrokeVisibleIsSet != other.StrokeVisibleIsSet )
			{
				return false;
			}
			if( StrokeVisibleIsSet && ( StrokeVisible != other.StrokeVisible ) )
			{
				return false;
			}
			// Stroke.
			if( StrokeIsSet != other.StrokeIsSet )
			{
				return false;
			}
			// StrokeIsSet is true on both here, so both strokes are non-null.
			if( StrokeIsSet && !Stroke.Equivalent( other.Stroke ) )
			{
				return false;
			}
			// FaceName.
			if( FaceNameIsSet != other.FaceNameIsSet )
			{
				return false;
			}
			if( FaceNameIsSet && ( FaceName != other.FaceName ) )
			{
				return false;
			}
			// Size and SizeUnit
			if( SizeIsSet != other.SizeIsSet )
			{
				return false;
			}
			if( SizeIsSet )
			{
				if( ( Size != other.Size ) || ( SizeUnit != other.SizeUnit ) )
				{
					return false;
				}
			}
			// HorizontalAlignment.
			if( HorizontalAlignmentIsSet != other.HorizontalAlignmentIsSet )
			{
				return false;
			}
			if( HorizontalAlignmentIsSet && ( HorizontalAlignment != other.HorizontalAlignment ) )
			{
				return false;
			}
			// VerticalAlignment.
			if( VerticalAlignmentIsSet != other.VerticalAlignmentIsSet )
			{
				return false;
			}
			if( VerticalAlignmentIsSet && ( VerticalAlignment != other.VerticalAlignment ) )
			{
				return false;
			}
			// FontStyle.
			if( FontStyle != other.FontStyle )
			{
				return false;
			}
			// LeftPadding.
			if( LeftPaddingIsSet != other.LeftPaddingIsSet )
			{
				return false;
			}
			if( LeftPaddingIsSet && ( LeftPadding != other.LeftPadding ) )
			{
				return false;
			}
			// TopPadding.
			if( TopPaddingIsSet != other.TopPaddingIsSet )
			{
				return false;
			}
			if( TopPaddingIsSet && ( TopPadding != other.TopPadding ) )
			{
				return false;
			}
			// RightPadding.
			if( RightPaddingIsSet != other.RightPaddingIsSet )
			{
				return false;
			}
			if( RightPaddingIsSet && ( RightPadding != other.RightPadding ) )
			{
				return false;
			}
			// BottomPadding.
			if( BottomPaddingIsSet != other.BottomPaddingIsSet )
			{
				return false;
			}
			if( BottomPaddingIsSet && ( BottomPadding != other.BottomPadding ) )
			{
				return false;
			}
            // RenderingHint.
            if( RenderingHintIsSet != other.RenderingHintIsSet )
            {
                return false;
            }
            if( RenderingHintIsSet && ( RenderingHint != other.RenderingHint ) )
            {
                return false;
            }
			// Trimming.
			if( TrimmingIsSet != other.TrimmingIsSet )
			{
				return false;
			}
			if( TrimmingIsSet && ( Trimming != other.Trimming ) )
			{
				return false;
			}
			// RightToLeft.
			if( RightToLeftIsSet != other.RightToLeftIsSet )
			{
				return false;
			}
			if( RightToLeftIsSet && ( RightToLeft != other.RightToLeft ) )
			{
				return false;
			}
			// Vertical.
			if( VerticalIsSet != other.VerticalIsSet )
			{
				return false;
			}
			if( VerticalIsSet && ( Vertical != other.Vertical ) )
			{
				return false;
			}
			// IncludeTrailingSpaces.
			if( IncludeTrailingSpacesIsSet != other.IncludeTrailingSpacesIsSet )
			{
				return false;
			}
			if( IncludeTrailingSpacesIsSet && ( IncludeTrailingSpaces != other.IncludeTrailingSpaces ) )
			{
				return false;
			}
			// Wrap.
			if( WrapIsSet != other.WrapIsSet )
			{
				return false;
			}
			if( WrapIsSet && ( Wrap != other.Wrap ) )
			{
				return false;
			}
			// ClipToBounds.
			if( ClipToBoundsIsSet != other.ClipToBoundsIsSet )
			{
				return false;
			}
			if( ClipToBoundsIsSet && ( ClipToBounds != other.ClipToBounds ) )
			{
				return false;
			}
			// WholeLines.
			if( WholeLinesIsSet != other.WholeLinesIsSet )
			{
				return false;
			}
			if( WholeLinesIsSet && ( WholeLines != other.WholeLines ) )
			{
				return false;
			}
			// AllowGlyphOverhang.
			if( AllowGlyphOverhangIsSet != other.AllowGlyphOverhangIsSet )
			{
				return false;
			}
			if( AllowGlyphOverhangIsSet && ( AllowGlyphOverhang != other.AllowGlyphOverhang ) )
			{
				return false;
			}
			// HotkeyDisplay.
			if( HotkeyDisplayIsSet != other.HotkeyDisplayIsSet )
			{
				return false;
			}
			if( HotkeyDisplayIsSet && ( HotkeyDisplay != other.HotkeyDisplay ) )
			{
				return false;
			}
			return true;
		}

		internal TextAppearance Merge( TextAppearance child, DrawContextBase context )
		{
			// Builds a new appearance in which every value set on this instance wins, and the
			// child's value is used only where this one is unset. Properties unset on both stay
			// unset. The fill goes through base.ActualAppearance. Example: this sets Size 14 while
			// the child sets Size 9 and a FaceName; the result has Size 14 and the child's
			// FaceName.
			var result = new TextAppearance();
			base.ActualAppearance( child, result, context );
			// FillVisible.
			if( FillVisibleIsSet )
			{
				result.FillVisible = FillVisible;
			}
			else if( child.FillVisibleIsSet )
			{
				result.FillVisible = child.FillVisible;
			}
			// StrokeVisible.
			if( StrokeVisibleIsSet )
			{
				result.StrokeVisible = StrokeVisible;
			}
			else if( child.StrokeVisibleIsSet )
			{
				result.StrokeVisible = child.StrokeVisible;
			}
			// Stroke.
			if( StrokeIsSet )
			{
				// When both sides have strokes, this stroke is merged with the child's for the
				// context. Otherwise whichever stroke exists is cloned for the context.
				if( child.StrokeIsSet )
				{
                    result.SetStroke( Stroke.MergeWith( child.Stroke, context ) );
				}
				else
				{
                    result.SetStroke( Stroke.CloneForContext( context ) );
				}
			}
			else if( child.StrokeIsSet )
			{
                result.SetStroke( child.Stroke.CloneForContext( context ) );
			}
			// FaceName.
			if( FaceNameIsSet )
			{
				result.FaceName = FaceName;
			}
			else if( child.FaceNameIsSet )
			{
				result.FaceName = child.FaceName;
			}
			// Size and SizeUnit.
			if( SizeIsSet )
			{
				result.Size = Size;
				result.SizeUnit = SizeUnit;
			}
			else if( child.SizeIsSet )
			{
				result.Size = child.Size;
				result.SizeUnit = child.SizeUnit;
			}
			// HorizontalAlignment.
			if( HorizontalAlignmentIsSet )
			{
				result.HorizontalAlignment = HorizontalAlignment;
			}
			else if( child.HorizontalAlignmentIsSet )
			{
				result.HorizontalAlignment = child.HorizontalAlignment;
			}
			// VerticalAlignment.
			if( VerticalAlignmentIsSet )
			{
				result.VerticalAlignment = VerticalAlignment;
			}
			else if( child.VerticalAlignmentIsSet )
			{
				result.VerticalAlignment = child.VerticalAlignment;
			}
			// FontStyle.
			result.Bold = child.Bold || Bold;
			// Style bits are combined with OR, as for Bold on the line above. A style on either
			// side appears in the result, so neither side can switch off a style the other
			// applies.
			result.Italic = child.Italic || Italic;
			result.Strikeout = child.Strikeout || Strikeout;
			result.Underline = child.Underline || Underline;
			// LeftPadding.
			if( LeftPaddingIsSet )
			{
				result.LeftPadding = LeftPadding;
			}
			else if( child.LeftPaddingIsSet )
			{
				result.LeftPadding = child.LeftPadding;
			}
			// TopPadding.
			if( TopPaddingIsSet )
			{
				result.TopPadding = TopPadding;
			}
			else if( child.TopPaddingIsSet )
			{
				result.TopPadding = child.TopPadding;
			}
			// RightPadding.
			if( RightPaddingIsSet )
			{
				result.RightPadding = RightPadding;
			}
			else if( child.RightPaddingIsSet )
			{
				result.RightPadding = child.RightPadding;
			}
			// BottomPadding.
			if( BottomPaddingIsSet )
			{
				result.BottomPadding = BottomPadding;
			}
			else if( child.BottomPaddingIsSet )
			{
				result.BottomPadding = child.BottomPadding;
			}
			// RenderingHint.
			if( RenderingHintIsSet )
			{
				result.RenderingHint = RenderingHint;
			}
			else if( child.RenderingHintIsSet )
			{
				result.RenderingHint = child.RenderingHint;
			}
			// Trimming.
			if( TrimmingIsSet )
			{
				result.Trimming = Trimming;
			}
			else if( child.TrimmingIsSet )
			{
				result.Trimming = child.Trimming;
			}
			// RightToLeft.
			if( RightToLeftIsSet )
			{
				result.RightToLeft = RightToLeft;
			}
			else if( child.RightToLeftIsSet )
			{
				result.RightToLeft = child.RightToLeft;
			}
			// Vertical.
			if( VerticalIsSet )
			{
				result.Vertical = Vertical;
			}
			else if( child.VerticalIsSet )
			{
				result.Vertical = child.Vertical;
			}
			// IncludeTrailingSpaces.
			if( IncludeTrailingSpacesIsSet )
			{
				result.IncludeTrailingSpaces = IncludeTrailingSpaces;
			}
			else if( child.IncludeTrailingSpacesIsSet )
			{
				result.IncludeTrailingSpaces = child.IncludeTrailingSpaces;
			}
			// Wrap.
			if( WrapIsSet )
			{
				result.Wrap = Wrap;
			}
			else if( child.WrapIsSet )
			{
				result.Wrap = child.Wrap;
			}
			// ClipToBounds.
			if( ClipToBoundsIsSet )
			{
				result.ClipToBounds = ClipToBounds;
			}
			else if( child.ClipToBoundsIsSet )
			{
				result.ClipToBounds = child.ClipToBounds;
			}
			// WholeLines.
			if( WholeLinesIsSet )
			{
				result.WholeLines = WholeLines;
			}
			else if( child.WholeLinesIsSet )
			{
				result.WholeLines = child.WholeLines;
			}
			// AllowGlyphOverhang.
			if( AllowGlyphOverhangIsSet )
			{
				result.AllowGlyphOverhang = AllowGlyphOverhang;
			}
			else if( child.AllowGlyphOverhangIsSet )
			{
				result.AllowGlyphOverhang = child.AllowGlyphOverhang;
			}
			// HotkeyDisplay.
			if( HotkeyDisplayIsSet )
			{
				result.HotkeyDisplay = HotkeyDisplay;
			}
			else if( child.HotkeyDisplayIsSet )
			{
				result.HotkeyDisplay = child.HotkeyDisplay;
			}
			return result;
		}
		/// <exclude/>
		public override void Intersect( Appearance appearance )
		{
			base.Intersect( appearance );
			// Narrows this appearance to what it shares with another. A property stays set only if
			// it is set on both with equal values; otherwise it is reset. Style bits are combined
			// with AND. The cast throws InvalidCastException if the argument is not a
			// TextAppearance.
			var other = (TextAppearance)appearance;
			// FillVisible.
			if( !FillVisibleIsSet || !other.FillVisibleIsSet || ( FillVisible != other.FillVisible ) )
			{
				ResetFillVisible();
			}
			// StrokeVisible.
			if( !StrokeVisibleIsSet || !other.StrokeVisibleIsSet || ( StrokeVisible != other.StrokeVisible ) )
			{
				ResetStrokeVisible();
			}
			// Stroke.
			if( !StrokeIsSet || !other.StrokeIsSet || !Stroke.Equivalent( other.Stroke ) )
			{
				ResetStroke();
			}
			// FaceName.
			if( !FaceNameIsSet || !other.FaceNameIsSet || ( FaceName != other.FaceName ) )
			{
				ResetFaceName();
			}
			// Size and SizeUnit
			if( !SizeIsSet || !other.SizeIsSet || ( Size != other.Size ) || ( SizeUnit != other.SizeUnit ) )
			{
				ResetSize();
			}
			// HorizontalAlignment.
			if( !HorizontalAlignmentIsSet || !other.HorizontalAlignmentIsSet
				|| ( HorizontalAlignment != other.HorizontalAlignment ) )
			{
				ResetHorizontalAlignment();
			}
			// VerticalAlignment.
			if( !VerticalAlignmentIsSet || !other.VerticalAlignmentIsSet || ( VerticalAlignment != other.VerticalAlignment ) )
			{
				ResetVerticalAlignment();
			}
			// FontStyle.
			Bold &= other.Bold;
			// Example: Bold on both sides and Italic on only one leaves just Bold.
			Italic &= other.Italic;
			Strikeout &= other.Strikeout;
			Underline &= other.Underline;
			// LeftPadding.
			if( !LeftPaddingIsSet || !other.LeftPaddingIsSet || ( LeftPadding != other.LeftPadding ) )
			{
				ResetLeftPadding();
			}
			// TopPadding.
			if( !TopPaddingIsSet || !other.TopPaddingIsSet || ( TopPadding != other.TopPadding ) )
			{
				ResetTopPadding();
			}
			// RightPadding.
			if( !RightPaddingIsSet || !other.RightPaddingIsSet || ( RightPadding != other.RightPadding ) )
			{
				ResetRightPadding();
			}
			// BottomPadding.
			if( !BottomPaddingIsSet || !other.BottomPaddingIsSet || ( BottomPadding != other.BottomPadding ) )
			{
				ResetBottomPadding();
            }
            // RenderingHint.
            if( !RenderingHintIsSet || !other.RenderingHintIsSet || ( RenderingHint != other.RenderingHint ) )
            {
                ResetRenderingHint();
            }
			// Trimming.
			if( !TrimmingIsSet || !other.TrimmingIsSet || ( Trimming != other.Trimming ) )
			{
				ResetTrimming();
			}
			// RightToLeft.
			if( !RightToLeftIsSet || !other.RightToLeftIsSet || ( RightToLeft != other.RightToLeft ) )
			{
				ResetRightToLeft();
			}
			// Vertical.
			if( !VerticalIsSet || !other.VerticalIsSet || ( Vertical != other.Vertical ) )
			{
				ResetVertical();
			}
			// IncludeTrailingSpaces.
			if( !IncludeTrailingSpacesIsSet || !other.IncludeTrailingSpacesIsSet || ( IncludeTrailingSpaces != other.IncludeTrailingSpaces ) )
			{
				ResetIncludeTrailingSpaces();
			}
			// Wrap.
			if( !WrapIsSet || !other.WrapIsSet || ( Wrap != other.Wrap ) )
			{
				ResetWrap();
			}
			// ClipToBounds.
			if( !ClipToBoundsIsSet || !other.ClipToBoundsIsSet || ( ClipToBounds != other.ClipToBounds ) )
			{
				ResetClipToBounds();
			}
			// WholeLines.
			if( !WholeLinesIsSet || !other.WholeLinesIsSet || ( WholeLines != other.WholeLines ) )
			{
				ResetWholeLines();
			}
			// AllowGlyphOverhang.
			if( !AllowGlyphOverhangIsSet || !other.AllowGlyphOverhangIsSet || ( AllowGlyphOverhang != other.AllowGlyphOverhang ) )
			{
				ResetAllowGlyphOverhang();
			}
			// HotkeyDisplay.
			if( !HotkeyDisplayIsSet || !other.HotkeyDisplayIsSet || ( HotkeyDisplay != other.HotkeyDisplay ) )
			{
				ResetHotkeyDisplay();
			}
		}
		#endregion
        #region Graphics/Pen/Brush
        /// <summary>
        /// Applies the rendering hints to the specified <see cref="Graphics"/>.
        /// </summary>
        /// <param name="graphics">
        /// The <see cref="Graphics"/>.
        /// </param>
        public void ModifyGraphics( Graphics graphics )
        {
            // A null graphics is ignored. A set RenderingHint is applied only when it differs from
            // the current hint.
            if( ( graphics != null ) && RenderingHintIsSet )
            {
                if( graphics.TextRenderingHint != RenderingHint )
                {
                    graphics.TextRenderingHint = RenderingHint;
                }
            }
        }
        #region Draw text
        #region Draw text to measure it
        // Measures the bounds of text. "destination" and the return value are both in page-unit.
        internal FRectangle MeasureText( DrawContext drawContext, string text, FRectangle destination )
        {
            // Remove the stroke to measure the text. Because a stroke always outers a text.
            using( var appearance = (TextAppearance)Clone() )
            {
                // The clone is measured with trimming, clipping, whole lines and wrap all turned
                // off, so the bounds cover the full text on unwrapped lines. These properties are
                // set rather than reset because ApplyStringFormat honours only set values. Turning
                // StrokeVisible off selects the MeasureString branch of LayoutText.
                appearance.Trimming = StringTrimming.None;
                appearance.ClipToBounds = false;
                appearance.WholeLines = false;
                appearance.Wrap = false;
                appearance.StrokeVisible = false;
                FRectangle textBounds;
                FRectangle layoutRectangleMM;
                appearance.LayoutText( drawContext, text, destination, out layoutRectangleMM, out textBounds );
                // The stroke check reads this instance, not the clone, and adds half the effective
                // width on every side. Example: an effective width of 4 inflates each side by 2.
                if( ( Stroke != null ) && StrokeVisible )
                {
                    var strokeWidth = Stroke.GetEffectiveWidth( drawContext ) / 2f;
                    textBounds.Inflate( strokeWidth, strokeWidth );
                }
                return textBounds;
            }
        }
        // "destination" and the return values (destintationBounds and outlineBounds) are
        // all in page-unit.
        internal void LayoutText( DrawContext drawContext, string text, FRectangle destination, out FRectangle destinationBounds,
            out FRectangle outlineBounds )
        {
            // Two measurement paths. With the stroke visible, the text becomes glyph outlines in
            // the shared path and the path's bounds are taken. Otherwise Graphics.MeasureString
            // gives a size, which is placed inside the padded rectangle according to the
            // alignment. Unset alignments count as Center.
            StringAlignment horizonalAlignment = GetActualHorizontalAlignment();
            StringAlignment verticalAlignment = this.GetActualVerticalAlignment();
            FRectangle layoutRectangle = ApplyPadding( destination );
            var graphicsContext = drawContext;
            var font = graphicsContext.Font;
            if( StrokeVisible )
            {
                // The alignments are first swapped or mirrored for Vertical and RightToLeft, and
                // the adjusted values are then written to the shared format before the path is
                // built.
                ApplyStringFormat( ref horizonalAlignment, ref verticalAlignment );
                ApplyStringFormat( horizonalAlignment, verticalAlignment );
                // Use GraphisPath because Graphics.MeasureString doesn't measure
                // the actual bounds.
                float scale = GetActualPixelFontSize( drawContext );
                GraphicsPath path = StaticCachedPath();
                path.AddString( text, font.FontFamily, (int)font.Style, scale, (RectangleF)layoutRectangle,
                    __sf );
                if( path.PointCount < 2 )
                {
                    // Because GraphicsPath.GetBounds() throws an OverflowException if the path contains
                    // less than 2 points.
                    destinationBounds = destination;
                    outlineBounds = destination;
                }
                else
                {
                    destinationBounds = (FRectangle)path.GetBounds();
                    outlineBounds = GetOutlineBounds( drawContext, destinationBounds );
                }
            }
            else
            {
                // Here the format gets the unadjusted alignments for MeasureString. Only
                // afterwards are they swapped or mirrored, to place the measured size by hand.
                ApplyStringFormat( horizonalAlignment, verticalAlignment );
                SizeF measuredSize = drawContext.Graphics.MeasureString( text, font, (SizeF)layoutRectangle.Size, __sf );
                ApplyStringFormat( ref horizonalAlignment, ref verticalAlignment );
                float measuredLeft = 0f;
                float measuredTop = 0f;
                float measuredRight = 0f;
                float measuredBottom = 0f;
                switch( horizonalAlignment )
                {
                    case StringAlignment.Near:
                        measuredLeft = layoutRectangle.X;
                        measuredRight = layoutRectangle.X + measuredSize.Width;
                        break;
                    case StringAlignment.Center:
                        // Example: X 10, Width 100 and a measured width of 40 give left 10 + 50 -
                        // 20 = 40 and right 80.
                        measuredLeft = layoutRectangle.Left + ( layoutRectangle.Width / 2f ) - ( measuredSize.Width / 2f );
                        measuredRight = measuredLeft + measuredSize.Width;
                        break;
                    case StringAlignment.Far:
                        measuredLeft = layoutRectangle.Right - measuredSize.Width;
                        measuredRight = layoutRectangle.Right;
                        break;
                }
                // Example: Top 0, Height 60 and a measured height of 20 give top 40 and bottom 60
                // under Far, or top 20 and bottom 40 under Center.
                switch( verticalAlignment )
                {
                    case StringAlignment.Near:
                        measuredTop = layoutRectangle.Y;
                        measuredBottom = layoutRectangle.Y + measuredSize.Height;
                        break;
                    case StringAlignment.Center:
                        measuredTop = layoutRectangle.Top + ( layoutRectangle.Height / 2f ) - ( measuredSize.Height / 2f );
                        measuredBottom = measuredTop + measuredSize.Height;
                        break;
                    case StringAlignment.Far:
                        measuredTop = layoutRectangle.Bottom - measuredSize.Height;
                        measuredBottom = layoutRectangle.Bottom;
                        break;
                }
                Measured( measuredLeft, measuredTop, measuredRight, measuredBottom, out destinationBounds,
                    out outlineBounds );
            }
        }
        /// <summary>
        /// Point variant of LayoutText. No padding is applied, and the alignment positions the text
        /// around the location rather than inside a rectangle. Center puts the location at the
        /// middle of the text, and Far puts it at the right or bottom edge. An empty path yields a
        /// zero-size rectangle at the location.
        /// </summary>
        internal void LayoutTextAt( DrawContext drawContext, string text, Vector location, out FRectangle destinationBounds,
            out FRectangle outlineBounds )
        {
            StringAlignment horizonalAlignment = GetActualHorizontalAlignment();
            StringAlignment verticalAlignment = this.GetActualVerticalAlignment();
            var graphicsContext = drawContext;
            var font = graphicsContext.Font;
            if( StrokeVisible )
            {
                ApplyStringFormat( ref horizonalAlignment, ref verticalAlignment );
                ApplyStringFormat( horizonalAlignment, verticalAlignment );
                // Use GraphisPath because Graphics.MeasureString doesn't measure
                // the actual bounds.
                float scale = GetActualPixelFontSize( drawContext );
                GraphicsPath path = StaticCachedPath();
                path.AddString( text, font.FontFamily, (int)font.Style, scale, (PointF)location,
                    __sf );
                if( path.PointCount < 2 )
                {
                    // Because GraphicsPath.GetBounds() throws an OverflowException if the path contains
                    // less than 2 points.
                    destinationBounds = new FRectangle( location, FSize.Empty );
                    outlineBounds = destinationBounds;
                }
                else
                {
                    destinationBounds = (FRectangle)path.GetBounds();
                    outlineBounds = GetOutlineBounds( drawContext, destinationBounds );
                }
            }
            else
            {
                ApplyStringFormat( horizonalAlignment, verticalAlignment );
                SizeF measuredSize = drawContext.Graphics.MeasureString( text, font, (PointF)location,
                    __sf );
                ApplyStringFormat( ref horizonalAlignment, ref verticalAlignment );
                float measuredLeft = 0f;
                float measuredTop = 0f;
                float measuredRight = 0f;
                float measuredBottom = 0f;
                switch( horizonalAlignment )
                {
                    case StringAlignment.Near:
                        measuredLeft = location.X;
                        measuredRight = location.X + measuredSize.Width;
                        break;
                    case StringAlignment.Center:
                        // Example: location X 50 with a measured width of 30 gives left 35 and
                        // right 65.
                        measuredLeft = location.X - ( measuredSize.Width / 2f );
                        measuredRight = measuredLeft + measuredSize.Width;
                        break;
                    case StringAlignment.Far:
                        measuredLeft = location.X - measuredSize.Width;
                        measuredRight = location.X;
                        break;
                }
                switch( verticalAlignment )
                {
                    case StringAlignment.Near:
                        measuredTop = location.Y;
                        measuredBottom = location.Y + measuredSize.Height;
                        break;
                    case StringAlignment.Center:
                        measuredTop = location.Y - ( measuredSize.Height / 2f );
                        measuredBottom = measuredTop + measuredSize.Height;
                        break;
                    case StringAlignment.Far:
                        measuredTop = location.Y - measuredSize.Height;
                        measuredBottom = location.Y;
                        break;
                }
                Measured( measuredLeft, measuredTop, measuredRight, measuredBottom, out destinationBounds,
                    out outlineBounds );
            }
        }

        private void ApplyStringFormat( ref StringAlignment horizontalAlignment, ref StringAlignment verticalAlignment )
        {
            // Vertical swaps the two alignments first, and only then does RightToLeft mirror the
            // horizontal one; Center is never changed. Example: both options on, with horizontal
            // Near and vertical Far, give horizontal Near (Far swapped in, then mirrored) and
            // vertical Near.
            if( VerticalIsSet && Vertical )
            {
                var swap = horizontalAlignment;
                horizontalAlignment = verticalAlignment;
                verticalAlignment = swap;
            }
            if( RightToLeftIsSet && RightToLeft )
            {
                if( horizontalAlignment == StringAlignment.Near )
                {
                    horizontalAlignment = StringAlignment.Far;
                }
                else if( horizontalAlignment == StringAlignment.Far )
                {
                    horizontalAlignment = StringAlignment.Near;
                }
            }
        }
        /// <summary>
        /// Inflates the glyph bounds on every side by the extent from GetMiterExtent of the
        /// context's stroke. Without a stroke, the bounds are returned unchanged. The width and
        /// miter outputs are not used.
        /// </summary>
        private static FRectangle GetOutlineBounds( DrawContext drawContext, FRectangle textBounds )
        {
            Stroke stroke = drawContext.TextAppearance.Stroke;
            if( stroke == null )
            {
                return textBounds;
            }
            float strokeWidth;
            bool miterJointSet;
            var inflate = stroke.GetMiterExtent( drawContext, out strokeWidth, out miterJointSet );
            textBounds.Inflate( inflate, inflate );
            return textBounds;
        }

        // Measures the text outline around the actual text.
        private void Measured( float left, float top, float right, float bottom, out FRectangle destinationBounds,
            out FRectangle outlineBounds )
        {
            // For italic text, the right edge is widened by a tenth of the height to cover the
            // slant. Example: top 0 and bottom 20 add 2.
            if( Italic )
            {
                right += ( bottom - top ) * 0.1f;
            }
            destinationBounds = FRectangle.FromLTRB( left, top, right, bottom );
            outlineBounds = destinationBounds;
        }
        #endregion
        #region Draw text real

        /// <summary>
        /// With fill and stroke both visible, one glyph path is built, filled with the text brush
        /// and then outlined with the text pen, so the outline and the fill line up. Fill alone
        /// uses DrawString, and stroke alone builds the path only for the outline. A null path,
        /// from empty text or a path with fewer than two points, draws nothing.
        /// </summary>
        internal void DrawText( DrawContext drawContext, string text, FRectangle destination )
        {
            GraphicsPath path = null;
            var graphics = drawContext.Graphics;
            if( FillVisible )
            {
                if( StrokeVisible )
                {
                    path = GetTextPath( drawContext, text, destination );
                    if( path == null )
                    {
                        return;
                    }
                    graphics.FillPath( drawContext.TextBrush, path );
                }
                else
                {
                    Draw( graphics, text, drawContext.Font, drawContext.TextBrush, destination );
                }
            }
            if( StrokeVisible )
            {
                if( path == null )
                {
                    path = GetTextPath( drawContext, text, destination );
                }
                if( path == null )
                {
                    return;
                }
                graphics.DrawPath( drawContext.TextPen, path );
            }
        }
        /// <summary>
        /// Same order as DrawText, but anchored at a point, with no padding.
        /// </summary>
        internal void DrawTextAt( DrawContext drawContext, string text, Vector location )
        {
            GraphicsPath path = null;
            var graphics = drawContext.Graphics;
            if( FillVisible )
            {
                if( StrokeVisible )
                {
                    path = GetTextPath( drawContext, text, location );
                    if( path == null )
                    {
                        return;
                    }
                    graphics.FillPath( drawContext.TextBrush, path );
                }
                else
                {
                    Draw( graphics, text, drawContext.Font, drawContext.TextBrush, location );
                }
            }
            if( StrokeVisible )
            {
                if( path == null )
                {
                    path = GetTextPath( drawContext, text, location );
                }
                if( path == null )
                {
                    return;
                }
                graphics.DrawPath( drawContext.TextPen, path );
            }
        }

        private void Draw( Graphics graphics, string text, Font font, Brush brush,
            FRectangle layoutRectangle )
        {
            // The shared format is configured immediately before DrawString because another call
            // may have changed it in between. Padding is applied here, not by the caller.
            ApplyStringFormat( GetActualHorizontalAlignment(), GetActualVerticalAlignment() );
            var rectangle = ApplyPadding( layoutRectangle );
            try
            {
                graphics.DrawString( text, font, brush, (RectangleF)rectangle, __sf );
            }
            catch
            {
                // Ignored here.
            }
        }
        private void Draw( Graphics graphics, string text, Font font, Brush brush, Vector location )
        {
            ApplyStringFormat( GetActualHorizontalAlignment(), GetActualVerticalAlignment() );
            try
            {
                graphics.DrawString( text, font, brush, (PointF)location, __sf );
            }
            catch
            {
                // Ignored here.
            }
        }
        private GraphicsPath GetTextPath( DrawContext drawContext, string text, FRectangle location )
        {
            var path = StaticCachedPath();
            // Winding fill mode keeps overlapping glyph contours filled rather than leaving holes
            // where they cross.
            path.FillMode = FillMode.Winding;
            bool result = AddGraphicsPath( path, drawContext, text, location );
            // The draw bounds are recorded only for a usable path, because GraphicsPath.GetBounds()
            // throws an OverflowException if the path contains less than 2 points.
            if( result == false )
            {
                return null;
            }
            drawContext.SetDrawTextBounds( (FRectangle)path.GetBounds() );
            return path;
        }
        private GraphicsPath GetTextPath( DrawContext drawContext, string text, Vector location )
        {
            var path = StaticCachedPath();
            path.FillMode = FillMode.Winding;
            bool result = AddGraphicsPath( path, drawContext, text, location );
            if( result == false )
            {
                return null;
            }
            drawContext.SetDrawTextBounds( (FRectangle)path.GetBounds() );
            return path;
        }
        /// <summary>
        /// Null or empty text adds nothing and reports false. Otherwise the text is added at the
        /// pixel size anchored at the location, and a path with at most one point counts as
        /// unusable.
        /// </summary>
        private bool AddGraphicsPath( GraphicsPath path, DrawContext drawContext, string text, Vector location )
        {
            if( ( text == null ) || ( text.Length == 0 ) )
            {
                return false;
            }
            ApplyStringFormat( GetActualHorizontalAlignment(), this.GetActualVerticalAlignment() );
            float scale = GetActualPixelFontSize( drawContext );
            Font font = drawContext.Font;
            path.AddString( text, font.FontFamily, (int)font.Style, scale, (PointF)location,
                __sf );
            return path.PointCount > 1;
        }
        /// <summary>
        /// Rectangle variant: the padding is applied to the layout rectangle before the text is
        /// added.
        /// </summary>
        private bool AddGraphicsPath( GraphicsPath path, DrawContext drawContext, string text, FRectangle layoutRectangle )
        {
            if( ( text == null ) || ( text.Length == 0 ) )
            {
                return false;
            }
            ApplyStringFormat( GetActualHorizontalAlignment(), GetActualVerticalAlignment() );
            var rectangle = ApplyPadding( layoutRectangle );
            float scale = GetActualPixelFontSize( drawContext );
            Font font = drawContext.Font;
            path.AddString( text, font.FontFamily, (int)font.Style, scale, (RectangleF)rectangle,
                __sf );
            return path.PointCount > 1;
        }

        /// <summary>
        /// World units mean the size is already in page space, so it is returned unchanged.
        /// Otherwise the device scaling for one unit of SizeUnit is divided by the page-to-device
        /// scaling, and the Y component of the result multiplies Size. When the device DPI X
        /// exceeds 290 and the page unit is Display, a DPI of 100 by 100 is used instead.
        /// </summary>
        private float GetActualPixelFontSize( DrawContext drawContext )
        {
            Scaling pageToDevice = drawContext.PageToDeviceScaling;
            Scaling transformed = drawContext.GetDeviceDpi();
            GraphicsUnit unit = this.SizeUnit;
            if( unit == GraphicsUnit.World )
            {
                return this.Size;
            }
            else
            {
                if( ( transformed.X > 290f ) && ( drawContext.Graphics.PageUnit == GraphicsUnit.Display ) )
                {
                    transformed = new Scaling( 100f, 100f );
                }
                Scaling size = CoordMath.GetPageToDeviceScaling( unit, 1f, transformed );
                return this.Size * ( size / pageToDevice ).Y;
            }
        }

        private StringAlignment GetActualHorizontalAlignment()
        {
            // An unset alignment falls back to Center, whatever the bits in _data hold.
            if( HorizontalAlignmentIsSet )
            {
                return HorizontalAlignment;
            }
            return StringAlignment.Center;
        }
        private StringAlignment GetActualVerticalAlignment()
        {
            if( VerticalAlignmentIsSet )
            {
                return this.VerticalAlignment;
            }
            return StringAlignment.Center;
        }
        /// <summary>
        /// Writes this instance's settings into the shared StringFormat, touching a property only
        /// when it differs from the cached copy. Every option comes from set values only: unset
        /// trimming means Character, and unset hotkey display means None. The format flags are
        /// rebuilt from zero so that flags from another instance do not linger. This must run right
        /// before each call that passes __sf.
        /// </summary>
        private void ApplyStringFormat( StringAlignment horizontalAlignment, StringAlignment verticalAlignment )
        {
            if( horizontalAlignment != __hAlign )
            {
                __sf.Alignment = horizontalAlignment;
                __hAlign = horizontalAlignment;
            }
            if( verticalAlignment != __vAlign )
            {
                __sf.LineAlignment = verticalAlignment;
                __vAlign = verticalAlignment;
            }
            StringTrimming trimming;
            if( TrimmingIsSet )
            {
                trimming = Trimming;
            }
            else
            {
                trimming = StringTrimming.Character;
            }
            if( trimming != __trimming )
            {
                __sf.Trimming = trimming;
                __trimming = trimming;
            }
            HotkeyPrefix hotkeyPrefix;
            if( HotkeyDisplayIsSet )
            {
                hotkeyPrefix = (HotkeyPrefix)HotkeyDisplay;
            }
            else
            {
                hotkeyPrefix = HotkeyPrefix.None;
            }
            if( hotkeyPrefix != __hotkeyPrefix )
            {
                __sf.HotkeyPrefix = hotkeyPrefix;
                __hotkeyPrefix = hotkeyPrefix;
            }
            // Wrap and ClipToBounds map to inverted flags: NoWrap and NoClip appear only when the
            // property is set and false. Example: Vertical set true and Wrap set false give
            // DirectionVertical | NoWrap.
            StringFormatFlags flags = 0;
            if( RightToLeftIsSet && RightToLeft )
            {
                flags |= StringFormatFlags.DirectionRightToLeft;
            }
            if( VerticalIsSet && Vertical )
            {
                flags |= StringFormatFlags.DirectionVertical;
            }
            if( IncludeTrailingSpacesIsSet && IncludeTrailingSpaces )
            {
                flags |= StringFormatFlags.MeasureTrailingSpaces;
            }
            if( WrapIsSet && !Wrap )
            {
                flags |= StringFormatFlags.NoWrap;
            }
            if( ClipToBoundsIsSet && !ClipToBounds )
            {
                flags |= StringFormatFlags.NoClip;
            }
            if( WholeLinesIsSet && WholeLines )
            {
                flags |= StringFormatFlags.LineLimit;
            }
            if( AllowGlyphOverhangIsSet && AllowGlyphOverhang )
            {
                flags |= StringFormatFlags.FitBlackBox;
            }
            if( flags != __formatFlags )
            {
                __sf.FormatFlags = flags;
                __formatFlags = flags;
            }
        }
        /// <summary>
        /// Moves each edge inward by its padding when the padding is set. Example: a 0..100 span
        /// with left padding 10 and right padding 20 becomes 10..80.
        /// </summary>
        private FRectangle ApplyPadding( FRectangle original )
        {
            float left = original.Left;
            float top = original.Top;
            float right = original.Right;
            float bottom = original.Bottom;
            if( LeftPaddingIsSet )
            {
                left += LeftPadding;
            }
            if( TopPaddingIsSet )
            {
                top += TopPadding;
            }
            if( RightPaddingIsSet )
            {
                right -= RightPadding;
            }
            if( BottomPaddingIsSet )
            {
                bottom -= BottomPadding;
            }
            // If the text rectangle is not suitable for the padding, avoid inverse rectangle generation that
            // affects measurement and draws. It causes a wrong layout and sometimes causes an exception in GDI+.
            if( left > right )
            {
                ResizeWithKeepingRatio( ref left, ref right, original.Left, original.Right );
            }
            if( top > bottom )
            {
                ResizeWithKeepingRatio( ref top, ref bottom, original.Top, original.Bottom );
            }
            return FRectangle.FromLTRB( left, top, right, bottom );
        }
        // Collapses left and right into one coordinate that divides the original span
        // in the ratio of the two paddings.
        private static void ResizeWithKeepingRatio( ref float left, ref float right, float originalLeft, float originalRight )
        {
            // Example: a 0..10 span with paddings 8 and 6 gives left 8 and right 4. The ratio 8 /
            // 14 is about 0.571, so both edges become 5.71, a zero-width span.
            float leftPadding = ( left - originalLeft );
            float rightPadding = ( originalRight - right );
            float ratio = ( leftPadding / ( leftPadding + rightPadding ) );
            float adjusted = ( originalLeft + ( ( originalRight - originalLeft ) * ratio ) );
            left = adjusted;
            right = adjusted;
        }
        #endregion
        #endregion
        #endregion
		/// <summary>
		/// Creates a new <see cref="Font"/> object by this value. The caller must dispose the object.
		/// </summary>
		public Font ToFont()
		{
			// Get the size.
			float size;
			// The size is the set value or DefaultSize, and the family comes from
			// GetActualFontFamily. If the family lacks the exact style, the code tries the style
			// with Italic added (when it was not italic), then the original style with Bold added
			// (when it was not bold), then the style with Bold and Italic removed, then Regular,
			// and finally the generic sans-serif family. Any exception also ends in the generic
			// family.
			if( SizeIsSet )
			{
				size = _size;
			}
			else
			{
				size = DefaultSize;
			}
			// Get FontStyle.
			Font result = null;
			string faceName = GetFaceNameOrDefault();
			try
			{
				FontFamily family = GetActualFontFamily( faceName );
				try
				{
				    FontStyle fontStyle = FontStyle;
					result = null;
					if( family.IsStyleAvailable( fontStyle ) )
					{
						result = new Font( family, size, fontStyle, SizeUnit );
					}
					if( ( result == null ) && !Italic )
					{
						fontStyle |= FontStyle.Italic;
						if( family.IsStyleAvailable( fontStyle ) )
						{
							result = new Font( family, size, fontStyle, SizeUnit );
						}
					}
					if( ( result == null ) && !Bold )
					{
						fontStyle = FontStyle | FontStyle.Bold;
						if( family.IsStyleAvailable( fontStyle ) )
						{
							result = new Font( family, size, fontStyle, SizeUnit );
						}
					}
					if( result == null )
					{
                        fontStyle = FontStyle & ~( FontStyle.Bold | FontStyle.Italic );
                        if( family.IsStyleAvailable( fontStyle ) )
						{
							result = new Font( family, size, fontStyle, SizeUnit );
						}
						else if( family.IsStyleAvailable( FontStyle.Regular ) )
						{
							result = new Font( family, size, FontStyle.Regular, SizeUnit );
						}
						else
						{
							result = new Font( FontFamily.GenericSansSerif, size, SizeUnit );
						}
					}
				}
				finally
				{
					// Font keeps its own copy of the family on .NET, so the local family object can
					// be disposed here; Mono's Font holds this very object, which must stay alive.
					if( family != null && ( result == null || !ReferenceEquals( result.FontFamily, family ) ) )
					{
						family.Dispose();
					}
				}
			}
			catch
			{
				result = new Font( FontFamily.GenericSansSerif, size, SizeUnit );
			}
			return result;
		}
		/// <summary>
		/// A null or empty stored name yields DefaultFaceName.
		/// </summary>
		internal string GetFaceNameOrDefault()
		{
			if( ( _faceName != null ) && ( _faceName.Length != 0 ) )
			{
				return _faceName;
			}
			return DefaultFaceName;
		}
		/// <summary>
		/// Handlers of the static FindFontFamily event get the first chance to supply a family for
		/// the name. If none does, the family is created by name. An ArgumentException, which
		/// FontFamily raises for a name it cannot find, falls back to DefaultFaceName, and other
		/// exceptions reach ToFont's catch.
		/// </summary>
		private FontFamily GetActualFontFamily( string faceName )
		{
			try
			{
				FindFontFamilyEventHandler found = FindFontFamily;
				if( found != null )
				{
					FindFontFamilyEventArgs e = new FindFontFamilyEventArgs( faceName );
					found( this, e );
					if( e.FontFamily != null )
					{
						return e.FontFamily;
					}
				}
				return new FontFamily( faceName );
			}
			catch( ArgumentException )
			{
				// Ignored here.
			}
			return new FontFamily( DefaultFaceName );
		}

		#region Utilities
		/// <summary>
		/// Creates a new instance of <see cref="StringFormat"/> that reflects the actual value of this
		/// <see cref="TextAppearance"/> instance.
		/// </summary>
		public StringFormat ToStringFormat()
		{
            // Configures the shared format and returns a clone, so the caller owns a StringFormat
            // that later layout calls do not change.
            ApplyStringFormat( this.GetActualHorizontalAlignment(), GetActualVerticalAlignment() );
			return __sf.Clone() as StringFormat;
		}
		/// <summary>
		/// Creates a new <see cref="Brush"/> value that corresponds to the specified <see cref="FRectangle"/>.
		/// </summary>
		/// <param name="rectangle">
		/// A <see cref="FRectangle"/> that is used to create the instance.
		/// </param>
		/// <returns>
		/// A <see cref="Brush"/> value that corresponds to this appearance instance.
		/// </returns>
		public Brush ToBrush( FRectangle rectangle )
		{
			// A brush flagged as cached is not handed out directly; a clone is returned instead,
			// so the caller can dispose whatever it receives.
			bool cachedBrush;
			var brush = GetActualBrush( null, rectangle, out cachedBrush );
			if( !cachedBrush )
			{
				return brush;
			}
			return (Brush)brush.Clone();
		}

		internal Brush GetBrush( DrawContext graphicsContext, out bool cachedBrush )
		{
			return GetActualBrush( graphicsContext, FRectangle.Empty, out cachedBrush );
		}

        /// <summary>
        /// A set SolidFill gives its own brush when its colour is set, and otherwise a black brush
        /// with the fill's alpha. Other fills create a brush for the rectangle when there is no
        /// context, or for the context's current bounds, which may report cachedBrush true. With no
        /// fill set, a plain black brush is returned.
        /// </summary>
        private Brush GetActualBrush( DrawContext graphicsContext, FRectangle rectangle, out bool cachedBrush )
		{
			cachedBrush = false;
			// Styles.SolidFill/GradientFill
            if( FillIsSet )
            {
                var solidFill = this.Fill as SolidFill;
                if( solidFill != null )
                {
                    if( solidFill.ColorIsSet )
                        return solidFill.ToBrush();
                    return new SolidBrush(Color.FromArgb(solidFill.GetAlpha(), DefaultColor));
                }
                else
                {
                    if(graphicsContext == null)
                    {
                        return Fill.ToBrush(rectangle);
                    }
                    else
                    {
                        return Fill.CreateBrush(graphicsContext, BoundsSource.CurrentBounds, out cachedBrush);
                    }
                }
            }
            return new SolidBrush(DefaultColor);
		}
		/// <summary>
		/// Creates a new <see cref="Pen"/> value that corresponds to the outline of this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="Pen"/> value that corresponds to this instance.
		/// </returns>
		public Pen ToPen()
		{
			return GetPen( null, FRectangle.Empty );
		}
		/// <summary>
		/// Creates a new <see cref="Pen"/> value that corresponds to the outline of this instance.
		/// </summary>
		/// <param name="rectangle">
		/// A bounding rectangle.
		/// </param>
		/// <returns>
		/// A <see cref="Pen"/> value that corresponds to this instance.
		/// </returns>
		public Pen ToPen( FRectangle rectangle )
		{
			return GetPen( null, rectangle );
		}

		internal Pen GetPen( DrawContext graphicsContext, FRectangle bounds )
		{
			// No stroke gives a pen from DrawContext.defaultStroke. Otherwise the pen is built for
			// the given bounds when there is no context, and for the context when there is one.
			if( Stroke == null )
			{
				return DrawContext.defaultStroke.ToPen();
			}
			if( graphicsContext == null )
			{
				return Stroke.CreatePenInBounds( bounds );
			}
			return Stroke.CreatePenForContext( graphicsContext );
		}
		#endregion
		#region ChangeScaling
		/// <exclude/>
		public override void ScaleCoordinates( Scaling scaling )
		{
			// Only set paddings are scaled, horizontal ones by X and vertical ones by Y; they go
			// through the setters, so a negative result is clamped to zero. Size scales with Y
			// only in World units. Example: a World size of 10 with Y scaling 2 becomes 20.
			base.ScaleCoordinates( scaling );
			if( Stroke != null )
			{
				_stroke.ScaleCoordinates( scaling );
			}
			if( LeftPaddingIsSet )
			{
				LeftPadding *= scaling.X;
			}
			if( TopPaddingIsSet )
			{
				TopPadding *= scaling.Y;
			}
			if( RightPaddingIsSet )
			{
				RightPadding *= scaling.X;
			}
			if( BottomPaddingIsSet )
			{
				BottomPadding *= scaling.Y;
			}
			if( SizeUnit == GraphicsUnit.World )
			{
				Size *= scaling.Y;
			}
		}
		#endregion
		#region Flags
		/// <summary>
		/// Marks the property as set and notifies when either the value changed or the flag was
		/// clear. Example: assigning FillVisible its current value for the first time notifies once
		/// because the flag becomes set; assigning it again notifies nothing.
		/// </summary>
		private void SetFlag( Properties flag, bool changed )
		{
			if( !GetFlag( flag ) )
			{
				_setFlags |= flag;
				changed = true;
			}
			if( changed )
			{
				NotifyChanged( ChangeKind.LinearAndFontMetrics );
			}
		}
		private void Reset( Properties propertyFlag )
		{
			// Notifies only when the flag was set, so resetting an unset property is silent.
			if( ( _setFlags & propertyFlag ) != 0 )
			{
                _setFlags &= ~propertyFlag;
				NotifyChanged( ChangeKind.LinearAndFontMetrics );
			}
		}
		private bool GetFlag( Properties flag )
		{
			return ( ( _setFlags & flag ) != 0 );
		}
		/// <summary>
		/// Clears the masked bits and ORs in the shifted value, trimmed to the mask. Example:
		/// HorizontalAlignment Far (2) with shift 2 and mask 0xC stores 2 &lt;&lt; 2 = 8, which is
		/// bit 3. A value too wide for its field loses its high bits.
		/// </summary>
		private void SetFlagValue( uint value, uint mask, int shift )
		{
			_data = ( ( _data & ~mask ) | ( ( value << shift ) & mask ) );
		}
		private uint GetFlagValue( uint mask, int shift )
		{
			// Example: with bits 2-3 holding binary 10, (_data & 0xC) >> 2 gives 2, which is Far.
			return ( ( _data & mask ) >> shift );
		}
		#endregion
	}
}
