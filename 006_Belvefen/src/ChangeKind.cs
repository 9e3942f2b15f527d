using System;

/// <summary>
/// The kinds of change an element reports through NotifyChange. ElementFlags.AdvanceState
/// accepts the element kinds (2, 4-7, 11-13 and 15-17); AdvanceStateDetailed, used by Picture,
/// also accepts the kinds an element passes on to its parent (3, 8-10 and 14) and kind 1.
/// Several names share a value because different callers name the same change.
/// </summary>
internal enum ChangeKind
{
	/// <summary>
	/// A full repaint of a Picture and its children; always counts as a change.
	/// </summary>
	Redraw = 1,
	/// <summary>
	/// Picture layout (styles, page scale, clip rectangle) changed.
	/// </summary>
	Layout = Redraw,

	/// <summary>
	/// The drawn appearance changed; the bounds are the same.
	/// </summary>
	Display = 2,
	Appearance = Display,
	FillAppearance = Display,
	RenderAppearance = Display,
	SolidFillColor = Display,
	AlterValue = Display,
	Value = Display,
	Repaint = Display,
	ImageData = Display,
	/// <summary>
	/// The element's place among its siblings changed, so it must be redrawn.
	/// </summary>
	Parent = Display,
	/// <summary>
	/// The hit-test path changed. Combined with <see cref="Bounds"/> it gives Bounds.
	/// </summary>
	CursorPath = Display,

	/// <summary>
	/// A child must be redrawn; what an element passes on to its parent after a Display change.
	/// </summary>
	ChildDisplay = 3,
	/// <summary>
	/// A Picture scrolled by whole pixels: its pixel bounds shift, as for a change of children.
	/// </summary>
	Scrolling = ChildStructure,
	/// <summary>
	/// A Composite's children were added, removed or regrouped: its pixel bounds are gathered again.
	/// </summary>
	Invalidate = ChildStructure,

	/// <summary>
	/// The element moved.
	/// </summary>
	Location = 4,
	BoundsOriginMoved = Location,
	Translation = Location,

	/// <summary>
	/// The element was resized.
	/// </summary>
	Size = 5,
	BoundsResized = Size,

	/// <summary>
	/// The bounds or geometry changed.
	/// </summary>
	Bounds = 6,
	Geometry = Bounds,
	PathAltered = Bounds,
	Metrics = Bounds,
	LinearAndFontMetrics = Bounds,
	ParentChanged = Bounds,

	/// <summary>
	/// The transformation or the drawn extent changed.
	/// </summary>
	Transform = 7,
	Transformation = Transform,
	OffsetAltered = Transform,
	PixelBounds = Transform,
	Shape = Transform,
	DrawAction = Transform,
	InvisibleFromStore = Transform,

	/// <summary>
	/// The set of children changed.
	/// </summary>
	ChildStructure = 8,
	/// <summary>
	/// A child moved or was resized; passed on after Location and Size.
	/// </summary>
	ChildLocation = 9,
	/// <summary>
	/// A child's bounds or visibility changed; passed on after Bounds, Transform, Show and Hide.
	/// </summary>
	ChildBounds = 10,

	/// <summary>
	/// The element became shareable.
	/// </summary>
	Shared = 11,
	/// <summary>
	/// The element stopped being shareable.
	/// </summary>
	NotShared = 12,
	/// <summary>
	/// The element was enabled.
	/// </summary>
	Enable = 13,
	/// <summary>
	/// A child was enabled, so hit testing must be redone; passed on after Enable.
	/// </summary>
	ChildHitTest = 14,
	/// <summary>
	/// The element was disabled.
	/// </summary>
	Disable = 15,
	/// <summary>
	/// The element was made visible.
	/// </summary>
	Show = 16,
	/// <summary>
	/// The element was hidden.
	/// </summary>
	Hide = 17
}
