/// <summary>
/// Which handle a hit or a resize drag refers to: the eight resize handles of a frame, or a point
/// handle. The secondary part of an <see cref="ElementKind"/>.
/// </summary>
internal enum CursorState : byte
{
	None = 0,
	TopLeft,
	Top,
	TopRight,
	Left,
	Right,
	BottomLeft,
	Bottom,
	BottomRight,
	/// <summary>
	/// An anchor point of a multi-point shape.
	/// </summary>
	AnchorPoint,
	/// <summary>
	/// The control point before the selected anchor point.
	/// </summary>
	PreviousControlPoint,
	/// <summary>
	/// The control point after the selected anchor point.
	/// </summary>
	NextControlPoint,
	/// <summary>
	/// A movable point handle, such as a gradient point in a fill editor.
	/// </summary>
	MovePoint
}
