using System;

/// <summary>
/// The edit operations that an element's adorners allow; a selection allows the operations that
/// all of its elements allow, so the flags of several elements are combined with &amp;.
/// </summary>
[Flags]
internal enum AdornerKind
{
	None = 0,
	Move = 1,
	/// <summary>
	/// Same flag as Move: the element can be dragged by its frame.
	/// </summary>
	Movable = Move,
	ResizeWidth = 2,
	ResizeHeight = 4,
	/// <summary>
	/// The rotation and shear handles are shown.
	/// </summary>
	ShowTransformation = 8,
	/// <summary>
	/// Point text moves and transforms; its size follows its text and font.
	/// </summary>
	PointText = Move | ShowTransformation,
	All = Move | ResizeWidth | ResizeHeight | ShowTransformation
}
