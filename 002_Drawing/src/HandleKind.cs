/// <summary>
/// What a hit test on the designer view found; the primary part of an <see cref="ElementKind"/>.
/// </summary>
internal enum HandleKind : byte
{
	/// <summary>
	/// Nothing was hit.
	/// </summary>
	None = 0,
	/// <summary>
	/// The frame band of an adorner, which drags (moves) its element.
	/// </summary>
	Adorner = 1,
	/// <summary>
	/// Same value as Adorner: a hit that moves what was hit.
	/// </summary>
	Move = Adorner,
	/// <summary>
	/// A handle; the <see cref="CursorState"/> of the hit tells which one.
	/// </summary>
	Resize = 2,
	/// <summary>
	/// The rotation line or the center knob of the transformation adorner.
	/// </summary>
	Rotate = 3,
	/// <summary>
	/// The shear line of the transformation adorner.
	/// </summary>
	Shear = 4,
	/// <summary>
	/// An element of the picture, outside any adorner.
	/// </summary>
	Element = 5,
	Transform = 6
}
