/*
 * Gathers small types for a drawing library: hash tables that map objects or strings to ids
 * through the base table's GetOrAddId, linked drawing nodes, a translucent overlay shape built
 * from fixed point data, and a license key check. Each node reports a numeric kind and copies
 * itself through Duplicate. Most nodes pair an opening step (DrawBase or Draw) with a closing step
 * (Finish or Render), so whatever the first sets on the draw context is popped, ended or cleared
 * by the second. The license code checks an RSA PKCS#1 SHA1 signature over a short header decoded
 * from the key, then reads an expiry from that header, and stores or reads keys in a local-machine
 * registry value.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using Belvefen.Drawing;

/// <summary>
/// Maps objects to ids by reference identity. KeysMatch compares references, so two distinct but
/// equal objects get separate ids, even though both hash through their own GetHashCode.
/// </summary>
sealed class ObjectHashSet : ObjectIdTable {
	public
	ObjectHashSet(
		int capacity
		) : base( capacity )
		{}
	
///<summary>
///Thread synchronization object.
///</summary>
internal static readonly object
	SyncRoot = new object();

///<summary>
///Allocates a new collection with the given capacity.
///</summary>
protected override 
	ChainedHashTable
	CreateTable(
		int						capacity
		)
	{	return new ObjectHashSet( capacity ); }

///<summary>
///Determines whether two given references are equivalent.
///</summary>
protected override 
	bool
	KeysMatch(
		object					objA,
		object					objB
		)
	{	return objA == objB; }

///<summary>
///Returns a hash code for the given object.
///</summary>
protected override 
	uint
	ComputeId(
		object					obj
		)
	{
		// Seeds the mix with the 32-bit FNV offset basis and then finalizes it. The unchecked cast
		// keeps a negative hash code as its bit pattern, so it does not throw in a checked build.
		return ChainedHashTable.FinalizeHash( ChainedHashTable.MixHash( 2166136261u, unchecked(
		  (uint)obj.GetHashCode()
		)));
	}

///<summary>
///Returns the hash component used for debugging.
///</summary>
protected override 
	string
	DescribeKey(
		object 					obj
		)
	{
		// The debug text is only the object's hash code, formatted with the invariant culture so
		// it does not vary with the current locale.
		return obj.GetHashCode().ToString(
			System.Globalization.CultureInfo.InvariantCulture
			);
	}

///<summary>
///Returns the id of the given object.
///</summary>
public
	uint
	GetSlot(
		object					initialValue
		)
	{	return base.GetOrAddId( initialValue, ComputeId( initialValue ) ); }

///<summary>
///Gets the item in the collection given an index.
///</summary>
public object this[ int index ]
{
	get {
		// Only indexes at or past Count are refused here; the value is then read straight from the
		// base table's values array.
		Check.Argument( index < Count(), "index", 
			"Must be less than Count."
			);
		return values[index];
	}
}
}
/// <summary>
/// A node carrying a string label and an arbitrary tag object, reporting kind 7.
/// </summary>
sealed class TaggedValue : LinkedNode {
	private string label;
	private object tag;
	
public
	TaggedValue()
	{	label = String.Empty; }

private
	TaggedValue(
		TaggedValue						initialValue
		)
	{
		// The copy takes both references as they are, so a duplicate shares the same tag object
		// with its source.
		label = initialValue.label;
		tag = initialValue.tag; 
	}

protected internal
	override
	int
	GetKind()	{ return 7; }

#region Customizable Attributes
	
public string GetLabel() { return label; }

public void SetLabel( string value ) { label = value; }

public object GetTag() { return tag; }

public void SetTag( object value ) { tag = value; }

#endregion

public override 
	LinkedNode Duplicate() {
		// Goes through the private copy constructor, so the label and tag reference carry over to
		// the new node.
		return new TaggedValue( this ); 
	}
}
/// <summary>
/// Typed view over ObjectCollection for style listeners. The public GetEnumerator returns a struct,
/// so foreach binds to it directly without boxing; only the explicit IEnumerable path boxes it.
/// </summary>
sealed class StyleListenerCollection : ObjectCollection, System.Collections.IEnumerable {
#pragma warning disable 1591
public
	StyleListenerCollection() {}
#pragma warning restore 1591

#pragma warning disable 1591
[System.Runtime.CompilerServices.IndexerName("StyleListenerAt")]
public
	Belvefen.Drawing.Styles.IStyleListener this[ int index ]
	{
		// The cast throws if the stored item is not a listener, while CurrentListener in the
		// enumerator yields null in that case.
		get { return (Belvefen.Drawing.Styles.IStyleListener)GetObjectAt( index ); }
	}
#pragma warning restore 1591

#pragma warning disable 1591
public
	int
	AddListener(
		Belvefen.Drawing.Styles.IStyleListener	elem
		)
	{
		// Returns whatever the base Add returns; AddListener adds no checks of its own.
		return Add( elem );
	}
#pragma warning restore 1591

#pragma warning disable 1591
public
	bool
	RemoveListener(
		Belvefen.Drawing.Styles.IStyleListener	elem
		)
	{
		return Remove( elem );
	}
#pragma warning restore 1591

#pragma warning disable 1591
public
	StyleListenerEnumerator
	GetEnumerator() {
		return new StyleListenerEnumerator( this );
	}
#pragma warning restore 1591

///<exclude/>
System.Collections.IEnumerator
	System.Collections.IEnumerable.GetEnumerator() {
		return new StyleListenerEnumerator( this );
	}

#pragma warning disable 1591
public struct 
	StyleListenerEnumerator :
	System.Collections.IEnumerator
{
	internal
	StyleListenerEnumerator(
		StyleListenerCollection 						items
		)
	{
		this.items = new ObjectCollection.Enumerator( items );
	}

	private
	ObjectCollection.Enumerator
		items;
	
	public
	Belvefen.Drawing.Styles.IStyleListener
		CurrentListener() {
			// Using as instead of a cast means a non-listener item comes out as null rather than
			// throwing mid-enumeration.
			return items.Current as Belvefen.Drawing.Styles.IStyleListener;
		}
	
	public bool MoveNext() {
		return items.MoveNext();
	}

	public void Reset() {
		items.Reset();
	}
	
	object System.Collections.IEnumerator.Current { get { return CurrentListener(); } }
}
#pragma warning restore 1591
}
/// <summary>
/// Maps strings to values. Each occupied slot holds a KeyValueEntry, and lookups walk the chain of
/// slots for one hash, because different keys can share a hash.
/// </summary>
sealed class StringDictionary : ChainedHashTable {

public
	StringDictionary(
		int						capacity
		) : base( capacity )
		{}

private static
	uint
	Hash(
		string					name
		)
	{
		// Key strings are hashed by content, so equal strings always reach the same chain.
		return ChainedHashTable.FinalizeHash( ChainedHashTable.HashString( name ) );
	}

protected override 
	ChainedHashTable
	CreateTable(
		int						capacity
		)
	{	return new StringDictionary( capacity ); }

/// <summary>
/// Matching is left to the key comparisons in the indexer, so the base table's value test accepts
/// any pair.
/// </summary>
protected override
	bool
	ValuesMatch(
		object					objA,
		object					objB
		)
	{	return true; }

/// <summary>
/// A slot counts as live only while its entry has a non-null Value.
/// </summary>
protected override
	bool
	IsEntryLive(
		object					value
		)
	{	return ((KeyValueEntry)value).Value != null; }
	

#pragma warning disable 1591
[System.Runtime.CompilerServices.IndexerName("ValueAt")]
public
	object this[ 
		string					key 
		]
	{
		get {
			Check.ArgumentNotNull( key, "key" );	

			// Walks every slot that shares the key's hash, from FindFirst through FindNext until
			// -1, and compares the stored keys by string value.
			uint	hashCode = Hash( key );
			int		index = FindFirst( hashCode );
			while( index != -1 ) {
				KeyValueEntry Entry = (KeyValueEntry)
					GetValueAt( index );
				if( Entry.Key == key ) return Entry.Value;
				index = FindNext( hashCode, index );
			}
			// Null means the key is absent. The setter refuses null values, so a stored key never
			// reads as null.
			return null;
		}

		set {
			Check.ArgumentNotNull( key, "key" );
			Check.ArgumentNotNull( value, "value" );
			uint			hashCode = Hash( key );
			int				index = -1;
			KeyValueEntry		entry;
			do {
				// Each pass resumes from the last slot tried. The loop stops at an empty slot,
				// where a new entry is written, or at the slot whose key already matches, where
				// only Value is replaced. Example: if "a" and "b" share a hash and "a" is stored,
				// setting "b" first lands on "a"'s slot, sees a different key, and moves on.
				index = FindOrAddFrom( hashCode, index );	
				entry = (KeyValueEntry)GetValueAt( index );
			}
			while( entry != null && entry.Key != key );
			if( entry == null ) {
				entry = new KeyValueEntry( key, value );
				SetValueAt( index, entry );
			} else entry.Value = value;
		}
	}
#pragma warning restore 1591

#pragma warning disable 1591
public
	void
	Remove(
		string					key
		)
	{
		// Looks up the stored value through the indexer first, so a missing key removes nothing
		// and a null key is rejected by the indexer's argument check.
		object Entry = this[ key ];
		if( Entry != null ) Remove( Hash( key ), Entry );
	}
#pragma warning restore 1591

#pragma warning disable 1591
public
	void
	DisposeValues()
	{
		// Scans every slot up to Capacity rather than Count, because entries sit at hashed
		// positions. Values that are not IDisposable are simply dropped when the table is cleared.
		for( int p = 0; p < Capacity(); p++ ) {
			KeyValueEntry Entry = (KeyValueEntry)GetValueAt( p );
			if( Entry != null ) {
				System.IDisposable Dispose =
					Entry.Value as System.IDisposable;
				if( Dispose != null ) Dispose.Dispose();
			}
		}
		// Clearing after disposal leaves no entry pointing at a disposed value.
		base.Clear();
	}
#pragma warning restore 1591

/// <summary>
/// Key is readonly because an entry's slot depends on its key's hash. Value stays writable so the
/// setter can replace it in place.
/// </summary>
internal
	sealed
	class
	KeyValueEntry
{
	public readonly
		string Key;
	public object
		Value;
		
	public KeyValueEntry( 
		string Key, 
		object Value
		) {
			this.Key = Key;
			this.Value = Value;
	}
}
}
/// <summary>
/// A node that gathers elements in insertion order and accumulates the union of their pixel bounds.
/// Draw registers it on the context as the prepare-draw list, and Render unregisters it and empties
/// it again. Reports kind 8.
/// </summary>
sealed class ElementGroup : LinkedNode {

	private
		Element[] visibleList = new Element[ 4 ];
	private
		int visibleListCount;

	private
		System.Drawing.Rectangle bounds = System.Drawing.Rectangle.Empty;
	
public
	ElementGroup()
	{}

protected internal
	override
	int
	GetKind()	{ return 8; }

#pragma warning disable 1591
public
	int
	GetCount()
	{
		return visibleListCount;
	}
#pragma warning restore 1591

#pragma warning disable 1591
[System.Runtime.CompilerServices.IndexerName("Element")]
public
	Element this[ int index ]
	{
		get { 
			return visibleList[ index ]; 
		}
	}
#pragma warning restore 1591

#pragma warning disable 1591
public
	System.Drawing.Rectangle
	GetBounds()
	{
		return bounds;
	}
#pragma warning restore 1591

#pragma warning disable 1591
public
	bool
	IsEmpty()
	{
		return bounds.IsEmpty;
	}
#pragma warning restore 1591
	
public override 
	LinkedNode
	Duplicate() 
	{
		// The copy is a new empty group; elements and bounds do not carry over.
		return new ElementGroup();
	}

public
	void
	Add(
		Element				elem
		)
	{
		// Example: with four slots full, the fifth Add allocates eight slots, copies the four
		// existing elements and then stores the new one at index 4.
		if( visibleList.Length == visibleListCount ) { // need to grow
			Element[] growingVisibleElementArray = 
				new Element[ visibleList.Length * 2 ];
			if( visibleListCount > 0 ) System.Array.Copy( 
				visibleList, 0, growingVisibleElementArray, 0, 
				visibleListCount );
			visibleList = growingVisibleElementArray;
		}
		visibleList[visibleListCount++] = elem;
		}

public
	bool
	Remove(
		Element				elem
		)
	{
		// Removes only the first matching reference. Later elements shift down one place to keep
		// their order, and the freed last slot is nulled. Example: removing a from [a,b,c] copies
		// b and c to slots 0 and 1, sets the count to 2 and clears slot 2.
		for( int i = 0; i < visibleList.Length; i++ ) {
			if( visibleList[i] == elem ) { // do not reorder.
				visibleListCount--;
				if( i < visibleListCount ) System.Array.Copy(
					visibleList, i + 1, visibleList, i, 
					visibleListCount - i );
				visibleList[visibleListCount] = null;
				return true;
			}
		}
		return false;
	}

public
	void
	IncludeElementBounds(
		Element		elem
		)
	{
		// An element with empty pixel bounds adds nothing. Because Rectangle.Union with an empty
		// rectangle would stretch the result to the origin, such bounds are left out.
		System.Drawing.Rectangle elemPixelBounds = elem.PixelBounds;
		if( !elemPixelBounds.IsEmpty ) IncludeBounds( elemPixelBounds );
	}

public
	void
	IncludeBounds(
		System.Drawing.Rectangle			bounds
		)
	{
		// The first non-empty rectangle is taken as is, for the same reason: a union with Empty at
		// (0,0) would enlarge it. Example: Empty united with (10,10,5,5) gives (0,0,15,15).
		if( this.bounds.IsEmpty ) this.bounds = bounds;
		else this.bounds = System.Drawing.Rectangle.Union( bounds, this.bounds );
	}

#pragma warning disable 1591
public
	void
	ResetBounds()
	{
		// Resetting bounds also drops all collected elements, so a group always starts a new pass
		// with both empty.
		Clear();
		if( !bounds.IsEmpty ) {
			bounds = System.Drawing.Rectangle.Empty;
		}
}
#pragma warning restore 1591

public
	void
	Clear()
	{
		// Array.Clear releases the references, so the array does not keep removed elements
		// reachable.
		if( this.visibleListCount > 0 ) {
			System.Array.Clear( 
				visibleList, 0, visibleListCount );
			visibleListCount = 0;
		}
	}

	protected override
		void
		Draw(
			DrawContext				dc
			)
	{ 
		// From here until Render, the context treats this group as the list being prepared.
		dc.SetPrepareDrawList( this );
		}

	protected override
		void
		Render(
			DrawContext				dc
			)
	{ 
		// Unregisters first, then empties the group, so the next Draw starts with no elements and
		// empty bounds.
		dc.SetPrepareDrawList( null ); 
		ResetBounds();
		}
}
/// <summary>
/// Maps strings to ids by string value. It also holds helpers that serialize a string array as a
/// count followed by each string written as a unique string.
/// </summary>
sealed class StringSet : ObjectIdTable {
	public
	StringSet(
		int						capacity
		) : base( capacity )
		{}

private static readonly
	string[]
	Empty = new string[0];
	
public static
	string[]
	ReadStrings(
		Belvefen.Serialization.Reader			input,
		Belvefen.Serialization.SerializationTraceMode		debugTrace
		)
	{
		uint m = input.ReadCollectionCount();
		// A zero count returns the shared empty array, so callers must not write into the result.
		if( m == 0 ) return Empty;
		string[] names = new string[(int)m];
		for( int i = 0; i < names.Length; i++ ) {
			// Read order matches the order WriteStrings writes, so indexes survive a round trip.
			names[i] = input.ReadUniqueString();
			if( debugTrace == Belvefen.Serialization.SerializationTraceMode.On ) 
				Trace.WriteLine( "\t" + i + ": " + names[i] );
		}
		return names;
	}

public static
	void
	WriteStrings(
		string[]				names,
		Belvefen.Serialization.Writer			output,
		Belvefen.Serialization.SerializationTraceMode		debugTrace
		)
	{
		// Writes the count first, so ReadStrings can size its array before reading the strings.
		output.WriteCollectionCount((uint)names.Length);
		for( int i = 0; i < names.Length; i ++ )
			WriteString( output, names[i], i, debugTrace );
	}

internal static
	void
	WriteString(
		Belvefen.Serialization.Writer			output,
		string					name,
		int						index,
		Belvefen.Serialization.SerializationTraceMode		debugTrace
		)
	{
		// The trace line uses the same index and text layout as ReadStrings, so traces from
		// writing and reading can be compared line by line.
		if( debugTrace == Belvefen.Serialization.SerializationTraceMode.On ) 
			Trace.WriteLine( "\t" + index + ": " + name );
		output.WriteUniqueString( name );
	}



protected override 
	ChainedHashTable
	CreateTable(
		int						capacity
		)
	{	return new StringSet( capacity ); }


/// <summary>
/// Matches strings by value, unlike ObjectHashSet's reference comparison, so equal strings share
/// one id.
/// </summary>
protected override 
	bool
	KeysMatch(
		object					objA,
		object					objB
		)
	{	return (string)objA == (string)objB; }

protected override 
	uint
	ComputeId(
		object					obj
		)
	{ return ChainedHashTable.FinalizeHash( ChainedHashTable.HashString( (string)obj ) ); }

protected override
	string
	DescribeKey(
		object					obj
		)
	{
		return (string)obj;
	}

#pragma warning disable 1591
public
	uint
	GetSlot(
		string					initialValue
		)
	{	return base.GetOrAddId( initialValue, 
			ComputeId( initialValue ) ); }
#pragma warning restore 1591

#pragma warning disable 1591
public
	string[]
	GetKeys()
	{
		// An empty set returns the shared Empty array; otherwise the keys come back in the order
		// of the base table's values array.
		if( Count() == 0 ) return Empty;
		string[] values = new string[(int)Count()];
		for( int i=0;i<Count();i++ )
			values[i] = (string)this.values[i];
		return values;
	}
#pragma warning restore 1591

public
	UniqueStringEntry[]
	GetItems()
	{
		// Each key is wrapped in a new UniqueStringEntry, so the result is a fresh array on each
		// call except when the set is empty.
		if( Count() == 0 ) return UniqueStringEntry.Empty;
		UniqueStringEntry[] values = 
			new UniqueStringEntry[(int)Count()];
		for( int i=0;i<Count();i++ )
			values[i] = new UniqueStringEntry( 
			(string)this.values[i] );
		return values;
	}

#pragma warning disable 1591
/// <summary>
/// Wraps the base table's enumerator and casts each item to string.
/// </summary>
public struct 
	Enumerator :
	System.Collections.IEnumerator 
{
	public Enumerator(
		StringSet						collection
		)
	{
		this.items = new ObjectIdTable.ObjectIdTableEnumerator( collection );
	}

	private 
		ObjectIdTable.ObjectIdTableEnumerator items;
	
	public bool MoveNext() {
		return items.MoveNext();
	}

	public void Reset() {
		items.Reset();
	}
	
	public string CurrentKey() { return (string)items.Current; }
	
	object System.Collections.IEnumerator.Current { get { return CurrentKey(); } }
}
#pragma warning restore 1591

#pragma warning disable 1591
public Enumerator GetStringEnumerator() {
	return new Enumerator( this );
}
#pragma warning restore 1591

#pragma warning disable 1591
protected override
	System.Collections.IEnumerator
	CreateEnumerator() {
		// Returns the struct enumerator through IEnumerator, which boxes it.
		return GetStringEnumerator();
}
#pragma warning restore 1591
}
/// <summary>
/// A node that applies a render appearance while its subtree draws and pops it afterward. Reports
/// kind 10.
/// </summary>
sealed class RenderAppearanceHolder : StyledDrawable {
public
	RenderAppearanceHolder() {}

private
	RenderAppearanceHolder(
		RenderAppearanceHolder						initialValue
		) : base( initialValue )
		{}

protected internal
	override
	int
	GetKind()	{ return 10; }

#pragma warning disable 1591
public
	new
	Belvefen.Drawing.Styles.RenderAppearance
		GetFill() {
			// The cast assumes the stored appearance is a RenderAppearance, which SetAppearance
			// below is typed to ensure.
			return (Belvefen.Drawing.Styles.RenderAppearance)this.appearance;
		}

public
	void
	SetAppearance(
		Belvefen.Drawing.Styles.RenderAppearance		value
		) {
			base.SetAppearance( value );
		}
#pragma warning restore 1591

public override LinkedNode Duplicate() { return new RenderAppearanceHolder( this ); }

protected override
	void
	DrawBase(
		DrawContextBase			dc
		)
	{
		// Finish pops only under the same non-null test, so a holder with no appearance touches
		// the context in neither step.
		if( appearance != null )
			dc.ValidateAppearance( this.GetFill() );
	}

protected override
	void
	Finish(
		DrawContext				dc
		)
	{
		if( appearance != null )
			dc.PopRenderAppearance();
	}
}
/// <summary>
/// A rectangle element that starts at FRectangle.Empty and reports kind 19. Its copy goes through
/// the base RectangleElement copy constructor.
/// </summary>
sealed class BoundsElement : RectangleElement {

public
	BoundsElement() : base( FRectangle.Empty ) {}

public
	BoundsElement( RectangleElement initialValue ) : base( initialValue ) {}

protected internal override
	int
	GetKind()	{ return 19; }

public override
	LinkedNode
	Duplicate() { return new BoundsElement( this ); }
}
/// <summary>
/// Draws a fixed shape as a translucent light fill with a faint outline. The shape is built once
/// per instance from the point and type tables, centered on the origin, and also kept as a copy
/// rotated 90 degrees. Init picks whichever orientation covers more area once scaled into the
/// target rectangle; Draw then applies that scaling. The overlay owns both paths, the pen and the
/// brush, and Dispose releases them.
/// </summary>
sealed class ShapeOverlay
	:
	System.IDisposable
{
	private
	System.Drawing.Drawing2D.GraphicsPath
		graphicsPath;
	private
	System.Drawing.Drawing2D.GraphicsPath
		rotatedGraphicsPath;
	private
	readonly
	FRectangle		nominalBounds,
					rotatedNominalBounds;
	private
	System.Drawing.Rectangle
		pixelClipBounds;
	private
	System.Drawing.Drawing2D.GraphicsPath
		scaledGraphicsPath;
	private
	ScalingTranslation
		scalingTranslation;
	private
	System.Drawing.SolidBrush
		brush;
	private
	System.Drawing.Pen
		pen;

/// <summary>
/// Coordinate pairs, one x and y per entry in types, so this array must hold exactly twice as many
/// values as types.
/// </summary>
private static float[] points = new float[] {
	-187.6221f, 56.73828f, -202.9114f, 56.73828f, -193.8233f, -83.30078f, 
	-177.3316f, -83.30078f, -185.6507f, 22.36328f, -185.968f, 26.7334f, 
	-186.792f, 31.57959f, -188.1287f, 36.91406f, -187.7258f, 36.91406f, 
	-187.0423f, 35.35767f, -184.259f, 30.3772f, -179.3762f, 21.97266f, 
	-112.6526f, -83.30078f, -96.75905f, -83.30078f, -36.46852f, 47.16797f, 
	-50.12819f, 55.18188f, -63.90382f, 59.17969f, -77.78932f, 59.17969f, 
	-94.07961f, 59.17969f, -105.0903f, 52.80762f, -110.8154f, 40.04517f, 
	-116.5405f, 27.28882f, -115.6799f, 10.26001f, -108.2337f, -11.03516f, 
	-100.4578f, -33.22754f, -88.71461f, -51.2146f, -72.99806f, -64.98413f,
	-57.28151f, -78.75366f, -40.53957f, -85.63843f, -22.76613f, -85.64453f, 
	-12.3047f, -85.63843f, -3.198257f, -83.39233f, 4.547104f, -78.90625f, 
	-0.9887848f, -63.08594f, -8.63649f, -69.20166f, -17.52321f, -72.25952f, 
	-27.65504f, -72.26563f, -40.32594f, -72.25952f, -52.63673f, -66.62598f, 
	-64.59352f, -55.36499f, -76.55031f, -44.0979f, -85.58351f, -29.74854f, 
	-91.69313f, -12.30469f, -97.8882f, 5.407715f, -99.13332f, 19.50684f, 
	-95.42848f, 29.98657f, -91.71754f, 40.47241f, -83.86232f, 45.70923f, 
	-71.86281f, 45.70313f, -64.2151f, 45.70923f, -56.64674f, 43.72559f, 
	-49.15773f, 39.74609f, -34.39333f, -2.441406f, -58.53273f, -2.441406f, 
	-53.91847f, -15.625f, -14.48976f, -15.625f, -7.379164f, 58.30078f, 
	-10.3943f, 58.30078f, -12.57936f, 57.26318f, -13.93434f, 55.18188f, 
	-15.28322f, 53.10059f, -15.45411f, 50.62256f, -14.45314f, 47.75391f, 
	-13.35451f, 44.63501f, -11.4319f, 42.11426f, -8.685316f, 40.19165f, 
	-5.932631f, 38.27515f, -3.045668f, 37.31079f, -0.03053093f, 37.30469f, 
	3.192125f, 37.31079f, 5.462633f, 38.28735f, 6.787096f, 40.24048f, 
	8.117662f, 42.1936f, 8.245836f, 44.70215f, 7.171618f, 47.75391f, 
	6.127916f, 50.75684f, 4.260241f, 53.26538f, 1.574694f, 55.27954f, 
	-1.110853f, 57.2937f, -4.095472f, 58.30078f, -7.379164f, 58.30078f, 
	81.2683f, 56.73828f, 104.5166f, -9.667969f, 109.8755f, -24.96338f, 
	106.3476f, -32.61108f, 93.93919f, -32.61719f, 87.56712f, -32.61108f, 81.6223f, 
	-30.3772f, 76.10472f, -25.92163f, 70.58714f, -21.45996f, 66.47337f, 
	-15.35645f, 63.76341f, -7.617188f, 41.23534f, 56.73828f, 26.65404f, 
	56.73828f, 61.6577f, -43.26172f, 76.239f, -43.26172f, 70.97777f, 
	-28.22266f, 71.47826f, -28.22266f, 80.56029f, -39.4165f, 91.24144f, 
	-45.01343f, 103.5095f, -45.01953f, 122.1496f, -45.01343f, 127.7466f, 
	-34.3689f, 120.2942f, -13.08594f, 95.8557f, 56.73828f, 146.9421f, 
	10.15625f, 138.4888f, 34.31396f, 143.28f, 46.39282f, 161.3159f, 46.38672f, 
	169.0979f, 46.39282f, 177.9785f, 43.72559f, 187.9577f, 38.37891f, 
	183.2764f, 51.75781f, 173.6572f, 56.2561f, 164.2883f, 58.49609f, 
	155.1697f, 58.49609f, 142.0959f, 58.49609f, 133.6853f, 54.07715f, 
	129.9438f, 45.22095f, 126.2085f, 36.37085f, 127.3437f, 23.34595f, 
	133.3557f, 6.152344f, 138.6474f, -8.947754f, 146.4111f, -21.24634f, 
	156.6406f, -30.75562f, 166.8762f, -40.25879f, 177.9297f, -45.01343f, 
	189.7949f, -45.01953f, 212.0605f, -45.01343f, 217.8711f, -29.80957f, 
	207.2265f, 0.5859375f, 203.8757f, 10.15625f, 193.3899f, -1.269531f, 
	200.8667f, -22.61963f, 198.1018f, -33.29468f, 185.0891f, -33.30078f, 
	178.5827f, -33.29468f, 172.3572f, -30.59082f, 166.4062f, -25.18921f, 
	160.4614f, -19.78149f, 155.3711f, -11.8103f, 151.1413f, -1.269531f, 
	245.4285f, 55.95703f, 240.7471f, 57.65381f, 235.9924f, 58.49609f, 
	231.1645f, 58.49609f, 216.2109f, 58.49609f, 211.7431f, 49.90845f, 
	217.7551f, 32.71484f, 240.1489f, -31.25f, 226.0681f, -31.25f, 230.2673f, 
	-43.26172f, 244.3481f, -43.26172f, 253.0334f, -68.06641f, 253.6194f, 
	-68.18848f, 254.6936f, -68.48145f, 256.2561f, -68.94531f, 262.5549f, 
	-70.8252f, 266.8762f, -72.06421f, 269.226f, -72.65625f, 258.9355f, 
	-43.26172f, 280.1574f, -43.26172f, 275.9582f, -31.25f, 254.7302f, -31.25f, 
	232.8186f, 31.34766f, 229.3823f, 41.18652f, 231.5857f, 46.09985f, 
	239.4287f, 46.09375f, 242.8467f, 46.09985f, 246.2524f, 45.38574f,
	249.6338f, 43.94531f
};

/// <summary>
/// One GDI+ path point type per point; GraphicsPath reads them together with points.
/// </summary>
private static byte[] types = new byte[] {
	0, 1, 1, 1, 1, 3, 3, 3, 1, 3, 3, 3, 1, 161, 0, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3,
	3, 3, 3, 3, 3, 3, 3, 3, 1, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 
	3, 3, 1, 1, 1, 161, 0, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 
	3, 3, 3, 3, 3, 3, 163, 0, 1, 3, 3, 3, 3, 3, 3, 3, 3, 3, 1, 1, 1, 1, 1, 1, 
	3, 3, 3, 3, 3, 3, 161, 0, 3, 3, 3, 3, 3, 3, 1, 3, 3, 3, 3, 3, 3, 3, 3, 3, 
	3, 3, 3, 3, 3, 3, 3, 3, 3, 129, 0, 3, 3, 3, 3, 3, 3, 3, 3, 163, 0, 3, 3, 3, 
	3, 3, 3, 1, 1, 1, 1, 1, 3, 3, 3, 3, 3, 3, 1, 1, 1, 1, 1, 3, 3, 3, 3, 3, 163
};

private static
	float
	GetExtent( FRectangle rectangle	)
	{
		// Area of the rectangle, used only to compare the two orientations.
		return rectangle.Width * rectangle.Height;
	}

#pragma warning disable 1591
public static
	void
	Draw(
		DrawContext				dc,
		FRectangle				layoutRectangle
		)
{
	// Builds a temporary overlay for one draw and disposes it, so each call rebuilds both paths.
	using( ShapeOverlay template = new ShapeOverlay() ) {
		template.DrawInRectangle( dc, layoutRectangle );
	}
}
#pragma warning restore 1591


public
	ShapeOverlay()
	{
		int i;
		// One point per type byte. Example: i = 3 gives ip = 6 and reads points[6] and points[7].
		System.Drawing.PointF[] drawingPoints = new System.Drawing.PointF[types.Length];
		for( i = 0; i < drawingPoints.Length; i++ ) {
			int ip = i << 1;
			drawingPoints[i] = new System.Drawing.PointF(
				points[ip + 0],
				points[ip + 1]
				);
		}
		graphicsPath = new System.Drawing.Drawing2D.GraphicsPath(
			drawingPoints,
			types
			);
		// The path is moved so its bounding box is centered on the origin. The later rotation
		// turns around the origin, so the rotated copy stays centered too.
		FRectangle bounds = (FRectangle)graphicsPath.GetBounds();
		FMatrix matrix = FMatrix.Identity;
		matrix.Translation = -bounds.Center;
		using( System.Drawing.Drawing2D.Matrix m = matrix.GetMatrix() )
			graphicsPath.Transform(m);
		// nominalBounds and rotatedNominalBounds are the source boxes that Init scales into a
		// target rectangle.
		nominalBounds = (FRectangle)graphicsPath.GetBounds();
		rotatedGraphicsPath = 
			graphicsPath.Clone() as System.Drawing.Drawing2D.GraphicsPath;
		// Reset drops the centering translation already applied, so the clone is only rotated.
		matrix.Reset();
		matrix = matrix.Rotate( 90f );
		using( System.Drawing.Drawing2D.Matrix m = matrix.GetMatrix() )
			rotatedGraphicsPath.Transform(m);
		rotatedNominalBounds = (FRectangle)rotatedGraphicsPath.GetBounds();
		brush = new System.Drawing.SolidBrush(
			System.Drawing.Color.FromArgb( 109, 224, 224, 224 )
			);
		pen = new System.Drawing.Pen(
			System.Drawing.Color.FromArgb( 64, 0, 0, 0 )
			);
		// A pen of width 0 makes GDI+ draw a one-pixel line whatever the transform, so the outline
		// does not thicken with scaling.
		this.pen.Width = 0;
	}

public
	void
	Dispose()
	{
		if( graphicsPath != null ) {
			graphicsPath.Dispose();
			graphicsPath = null;
		}

		if( rotatedGraphicsPath != null ) {
			rotatedGraphicsPath.Dispose();
			rotatedGraphicsPath = null;
		}

		if( this.pen != null ) {
			this.pen.Dispose();
			this.pen = null;
		}

		if( this.brush != null ) {
			this.brush.Dispose();
			this.brush = null;
		}
	}

public
	void
	DrawClipped(
		DrawContext				dc,
		System.Drawing.Rectangle		rectangle
		)
	{
		// The previous clip bounds are kept so the area the overlay used to cover can be added to
		// the clip along with the new one.
		System.Drawing.Rectangle oldPixelClipBounds = this.pixelClipBounds;
		Init( (FRectangle)rectangle );	

		// Clip rectangles are added only when the bounds moved or the device is translated. The
		// old rectangle is shifted by the device translation before it is added; the new one is
		// added unshifted.
		if( dc != null && 
			((this.pixelClipBounds != oldPixelClipBounds) || 
			dc.DeviceTranslationX != 0 || dc.DeviceTranslationY != 0) ) {
			if( !oldPixelClipBounds.IsEmpty ) {
				oldPixelClipBounds.Offset( 
					dc.DeviceTranslationX, dc.DeviceTranslationY );

				dc.AddClipRectangle( oldPixelClipBounds );
			}

			if( !this.pixelClipBounds.IsEmpty )
				dc.AddOuterClipRectangle( this.pixelClipBounds );
		}

	}

private
	void
	Init(
		FRectangle				rectangle
		)
	{
		// In a rectangle narrower or shorter than 50, the overlay is not shown. Empty clip bounds
		// make Draw return early.
		if( rectangle.Width < 50 || rectangle.Height < 50 ) {
			this.pixelClipBounds = System.Drawing.Rectangle.Empty;
			return;
		}

		// A margin of 22 is pulled in on each side before fitting. The second Init grows the
		// result by the same amount again.
		rectangle.Inflate( new FSize( -22, -22 ) );

		ScalingTranslation s = 
			new ScalingTranslation( this.nominalBounds, rectangle, true );
		FRectangle scaledNominalBounds =
			s.TransformRectangle( this.nominalBounds );

		ScalingTranslation rs = 
			new ScalingTranslation( this.rotatedNominalBounds, rectangle, 
			true );
		FRectangle scaledRotatedNominalBounds = 
			rs.TransformRectangle( this.rotatedNominalBounds );
		
		// Keeps the orientation whose scaled bounds have the larger area. On a tie, the unrotated
		// path is used.
		if( GetExtent( scaledNominalBounds ) >= GetExtent( scaledRotatedNominalBounds ) ) 
			Init( graphicsPath, s, scaledNominalBounds );
		else
			Init( rotatedGraphicsPath, rs, scaledRotatedNominalBounds );
	}

private
	void
	Init(
		System.Drawing.Drawing2D.GraphicsPath graphicsPath, 
		ScalingTranslation scalingTranslation,
		FRectangle rectangle
		)
	{
		// Stores a reference to one of the two paths this instance owns, not a copy, so Dispose
		// releasing both paths also covers this one.
		this.scaledGraphicsPath = graphicsPath;
		
		this.scalingTranslation = scalingTranslation;
		
		rectangle.Inflate( 22, 22 );
	
		// The clip bounds are the scaled shape bounds plus the margin, converted to pixels.
		this.pixelClipBounds = CoordMath.RectangleToClipBounds( rectangle );

		}

public
	void
	DrawIfVisible(
		DrawContext				dc
		)
	{
		// Skips drawing when the overlay's pixel area lies outside the context's clip region.
		if( !dc.IntersectsClipRegion( this.pixelClipBounds ) ) return;

		Draw( dc.Graphics );
	}

private
	void
	DrawInRectangle(
		DrawContext				dc,
		FRectangle				layoutRectangle
		)
	{
		Init( layoutRectangle );
		Draw( dc.Graphics );
	}
	
	
private
	void
	Draw(
		System.Drawing.Graphics g
		)
	{
		// Also catches the empty bounds that Init sets for small rectangles.
		if( this.pixelClipBounds.Width < 50 || this.pixelClipBounds.Height < 50 ) return;

		// The transform is reset so the scaling matrix is the only one in effect. The quality
		// settings below are left on the Graphics after drawing; only the transform is reset again
		// in finally.
		g.ResetTransform();
		g.SmoothingMode = 
			System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
		g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Default;
		g.PageUnit = System.Drawing.GraphicsUnit.Display;
		g.PageScale = 1;
		g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
		try {

			using( System.Drawing.Drawing2D.Matrix m = this.scalingTranslation.GetMatrix() ) {
				g.MultiplyTransform( m );
			}

			g.FillPath( brush, this.scaledGraphicsPath );
			g.DrawPath( this.pen, this.scaledGraphicsPath );
		}
		finally {
			g.ResetTransform();
		}
	}

}
/// <summary>
/// Checks license keys for two products against built-in RSA public keys, and stores or reads a key
/// string in a local-machine registry value.
/// </summary>
sealed class LicenseValidator {
private LicenseValidator() {} //never instantiated

internal static LicenseStatus ValidateKey( string key )
{
	// The last argument is the product code that the key's first header byte must carry in its low
	// six bits: 10 here, 7 for the second product.
	return ValidateComposite( key, product.main, 10 );
}

internal static LicenseStatus ValidateMdKey( string key )
{
	return ValidateComposite( key, product.microDesigner, 7 );
}

private static
	LicenseStatus
	ValidateComposite(
		string 					key,
		product					seed,
		byte					prodSubKey
		)
	{
		// Null or empty keys are rejected before any decoding. A non-empty key shorter than seven
		// characters makes Substring throw, and text that is not valid base64 makes
		// FromBase64String throw; neither exception is caught here.
		if( string.IsNullOrEmpty(key) ) return LicenseStatus.InvalidKey;

		AsymmetricSignatureDeformatter deformatter =
			Create( seed );

		// The first seven characters plus one padding character form eight base64 characters,
		// which decode to a five-byte header: a flag and product byte followed by four expiry
		// bytes.
		byte[] mask64 = Convert.FromBase64String(
			key.Substring(0, 7) + "=" ); 

		// Both high bits of the first byte must be set, and the low six bits must equal the
		// product code. Example: for the main product, code 10, the byte must be 0xC0 | 10 = 0xCA.
		bool hasRestrictedPermission = ( mask64[0] & 0x40 ) != 0;
		bool verified = ( mask64[0] & 0x80 ) != 0;
		if( !verified ) return LicenseStatus.InvalidKey;

		if( !hasRestrictedPermission ) return LicenseStatus.InvalidKey;

		//Test for specific product
		if( ( mask64[0] & 0x3f ) != prodSubKey ) return LicenseStatus.InvalidKey;

		// Everything after the first seven characters is the signature.
		byte[] signature64 = Convert.FromBase64String(key.Substring(7));
		// The signature covers the SHA1 hash of the five header bytes only, matching the SHA1
		// algorithm set on the deformatter.
		byte[] mask64Hash = MessageHash( mask64 );

		//Test signature
		if( !deformatter.VerifySignature(mask64Hash,signature64) ) return LicenseStatus.InvalidKey;

		// Bit 0x80 is already required above, so this branch runs for every key that gets this
		// far.
		if( ( mask64[0] & 0x80 ) != 0 ) {
			// The four bytes after the flag byte are read as an int in machine byte order. Bits 16
			// to 23 give the year as an offset from 2000, bits 8 to 15 the month and bits 0 to 7
			// the day; the top byte is ignored. A month or day outside the calendar makes the
			// DateTime constructor throw.
			int expirationDate = BitConverter.ToInt32( mask64, 1 );
			System.DateTime expirationDateTime = new System.DateTime(
				( (expirationDate & 0x00FF0000) >> 16 ) + 2000,
				( expirationDate & 0x0000FF00 ) >> 8,
				( expirationDate & 0x000000FF ) );
			// The key counts as expired only once today is later than the expiry date, so the
			// expiry day itself still passes.
			if( System.DateTime.Compare( System.DateTime.Today, expirationDateTime ) > 0 ) return LicenseStatus.Expired;
		}

		return LicenseStatus.ValidLicense;
	}

private
	enum
	product {
		main,
		microDesigner
	}

private static
	AsymmetricSignatureDeformatter
	Create(
		product					seed
		)
{
	// A 384-bit RSA provider is loaded with a key that holds only the modulus and exponent, so it
	// can verify signatures but not create them.
	System.Security.Cryptography.AsymmetricAlgorithm key =
		new RSACryptoServiceProvider( 384 );
	
	string publicKey;

	switch( seed ) {
		case product.main:
			publicKey = "<RSAKeyValue><Modulus>0D44wivQtyb4aw/DhfgwcDerPlDDAmsOaoE/KJ6Z3WAJOiLxSAe1I+6H+/YCRHYH</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
			break;
			
		case product.microDesigner:
			publicKey = "<RSAKeyValue><Modulus>76+mEzsOk63Q9eM6+jeXPE/MThJycg6pf+hPtnf/L6PTD/2voUc//Ff9QTXYyl/D</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
			break;

		default:
			// Only the two enum values have keys; any other value throws.
			throw new System.InvalidOperationException();
	}		

	key.FromXmlString( publicKey );

	AsymmetricSignatureDeformatter formatter =
		new RSAPKCS1SignatureDeformatter( key );

	formatter.SetHashAlgorithm( "SHA1" );
	
	return formatter;
}

private static byte[] MessageHash( byte[] messageBytes)
{
	// A new SHA1 instance per call, disposed in finally even if hashing throws.
	HashAlgorithm hashAlgorithm = new System.Security.Cryptography.SHA1Managed();
	try {
		return hashAlgorithm.ComputeHash( messageBytes );
	}
	finally {
		hashAlgorithm.Dispose();
	}
}

internal
	static
	bool
	SaveVgKey(
		string					key
		)
{
	// Each product keeps its key under its own subkey, with the same value name, KC.
	return Register( key, "Software\\Belvefen Software Corporation\\VG.net VS16\\");
}

internal
	static
	string
	LoadVgKey()
{
	return ReadKey( "Software\\Belvefen Software Corporation\\VG.net VS16\\" );
}

internal
	static
	bool
	SaveMdKey(
		string					key
		)
{
	return Register( key, "Software\\Belvefen Software Corporation\\MicroDesigner SDK VS16\\" );
}

internal
	static
	string
	LoadMdKey()
{
	return ReadKey( "Software\\Belvefen Software Corporation\\MicroDesigner SDK VS16\\" );
}

private
	static
	bool
	Register(
		string					key,
		string					regKey
		)
{
	// CreateSubKey opens the subkey or creates it. A null result returns false, but exceptions
	// from CreateSubKey or SetValue propagate, unlike ReadKey, which turns every failure into an
	// empty string.
	using( Microsoft.Win32.RegistryKey RegistryKey =
	    Microsoft.Win32.Registry.LocalMachine.CreateSubKey( regKey ) ) {
		if( RegistryKey == null ) return false;
		RegistryKey.SetValue( "KC", key );
	}
	return true;
}

private
	static
	string
	ReadKey( string regKey )
{
	try {
		using( Microsoft.Win32.RegistryKey Key =
	    Microsoft.Win32.Registry.LocalMachine.OpenSubKey( regKey ) ) {
			if( Key == null ) return "";
			// A missing value yields the empty default; a value that is not a string comes back as
			// null through the as cast.
			return Key.GetValue( "KC", "" ) as string;
		}
	}
	catch( System.Exception ) {
		return "";
	}
}
}
/// <summary>
/// A node that applies a stroke while its subtree draws and pops it afterward. Reports kind 11.
/// </summary>
sealed class StrokeAppearanceHolder : StyledDrawable {
public
	StrokeAppearanceHolder() {}

private
	StrokeAppearanceHolder(
		StrokeAppearanceHolder						initialValue
		) : base( initialValue )
		{}

protected internal
	override
	int
	GetKind()	{ return 11; }

#pragma warning disable 1591
public
	new
	Belvefen.Drawing.Styles.Stroke
		GetFill() {
			return (Belvefen.Drawing.Styles.Stroke)this.appearance;
		}

public
	void
	SetStroke(
		Belvefen.Drawing.Styles.Stroke		value
		) {
			base.SetAppearance( value );
		}
#pragma warning restore 1591

public override LinkedNode Duplicate() { return new StrokeAppearanceHolder( this ); }

protected internal
	override
	void
	Rescale(
		Scaling scaling
		)
	{
		if( appearance == null ) return;
		// Only the horizontal factor scales the width. Example: width 2 with scaling.X 1.5 becomes
		// 3, whatever scaling.Y is.
		this.GetFill().Width *= scaling.X;
	}

protected override
	void
	DrawBase(
		DrawContextBase					dc
		)
	{
		if( appearance != null )
			dc.ValidateAppearance( this.GetFill() );
	}

protected override
	void
	Finish(
		DrawContext				dc
		)
	{
		if( appearance != null )
			dc.PopStroke();
	}
}
/// <summary>
/// Links an element to a style by name. The Style object is looked up on the first draw that finds
/// it, and the element is then registered as that style's listener until Unbind. Layout and Arrange
/// forward to DrawBase and Finish, so the style's Start and End bracket the element's drawing.
/// Reports kind 12.
/// </summary>
sealed class StyleReference : ElementLinkedNode {
	private
	string
	styleName;

	private
	Belvefen.Drawing.Styles.Style
	style;
	
public
	StyleReference()
	{
		styleName = String.Empty;
	}

private
	StyleReference(
		StyleReference						initialValue
		)
	{
		// Only the name is copied; the copy finds and binds its own style on its first draw.
		this.styleName = initialValue.styleName;
	}

public
	override
	void
	Dispose()
	{
		// Unbinding first removes the element from the style's listeners before the base disposal
		// runs.
		Unbind();	
		base.Dispose();
	}

internal
	override
	void
	Refresh()
{
	Unbind();
	// The Picture's full redraw does not re-render the children, so the element is redrawn
	// here and looks its style up again.
	if( styleName.Length != 0 && base.GetElement() != null )
		base.GetElement().NotifyChange( ChangeKind.FillAppearance ); }

protected internal
	override
	int
	GetKind()	{ return 12; }

public
	new
	string
	GetElement()
	{
		// Returns the style name, hiding the base member of the same name; the element itself is
		// reached through base.GetElement().
		return this.styleName;
	}

public
	void
	SetStyleName(
		string					value
		)
	{
		// Null is stored as empty, and an unchanged name returns early without notifying the
		// element.
		if( value == null ) value = String.Empty;
		if( this.styleName == value ) return;
		this.styleName = value;
		// The old binding is dropped so the next draw looks up the style under the new name.
		Unbind();
		base.GetElement().NotifyChange( ChangeKind.FillAppearance );
	}

public void Unbind() 
{ 
	if( this.style != null ) {
		// The listener registered in DrawBase is the element, so the element is what gets removed.
		this.style.RemoveListener( base.GetElement() );
		this.style = null;
	}
}

public
	void //Event handler
	OnStyleRemoved(
		Belvefen.Drawing.Styles.Style		style
		)
	{
	if( style != this.style ) return; //Other references' styles may have been removed
	this.style = null;
	base.GetElement().NotifyChange( ChangeKind.FillAppearance );
	}

public
	void //Event handler
	OnStyleRenamed(
		Belvefen.Drawing.Styles.Style		style,
		Belvefen.Drawing.Picture				picture
		)
	{
		if( style != this.style ) return; //Other references' styles may have been changed

		// A rename within the element's own picture keeps the binding and follows the new name.
		// Any other rename drops the binding, and the element redraws and looks up the stored name
		// again.
		if( base.GetElement() != null && picture == base.GetElement().PictureParent ) {
			this.styleName = style.Name;
			return;
		}

		Unbind();
		
		if( base.GetElement() != null )
			base.GetElement().NotifyChange( ChangeKind.FillAppearance );
	}

public override LinkedNode Duplicate() { return new StyleReference( this ); }

sealed protected override
	void
	Layout(
		DrawContext				context
		)
	{
		DrawBase( (DrawContextBase)context );
	}

sealed protected override
	void
	Arrange(
		DrawContext				context
		)
	{
		Finish( context );
	}

protected
	override
	void
	DrawBase(
		DrawContextBase					dc
		)
	{
		// An empty name means no style, so nothing is started and Finish has nothing to end.
		if( styleName == null || styleName.Length == 0 ) return;
		
		// Binding is lazy. If no style has the name, the reference stays unbound, the lookup is
		// tried again on the next draw, and Finish skips End because style is still null.
		if( this.style == null ) {
			this.style = dc.FindStyle( styleName );
			if( this.style == null ) return;
			style.AddListener( base.GetElement() );
		}
		// Start runs on every draw and is matched by End in Finish.
		this.style.Start( dc );
	}

protected
	override
	void
	Finish(
		DrawContext				dc
		)
	{
		if( this.style != null ) this.style.End( dc );
	}
}
