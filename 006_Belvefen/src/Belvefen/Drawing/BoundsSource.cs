using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// Which bounds a fill brush is laid out against when it is created. Several names share a
	/// value because different callers name the same bounds.
	/// </summary>
	internal enum BoundsSource
	{
		/// <summary>
		/// The fill bounds of the element being drawn.
		/// </summary>
		ElementFill = 0,
		/// <summary>
		/// The stroke bounds of the element being drawn.
		/// </summary>
		ElementStroke = 1,
		/// <summary>
		/// The pen of an element's edge, laid out against its stroke bounds.
		/// </summary>
		Safe = ElementStroke,
		/// <summary>
		/// Same as <see cref="ElementStroke"/>.
		/// </summary>
		Element = ElementStroke,
		/// <summary>
		/// The fill bounds of the text being drawn.
		/// </summary>
		Text = 2,
		/// <summary>
		/// The brush of the text being drawn, laid out against the text bounds.
		/// </summary>
		CurrentBounds = Text,
		/// <summary>
		/// The stroke bounds of the text being drawn.
		/// </summary>
		TextStroke = 3,
		/// <summary>
		/// The pen of a text outline, laid out against the text stroke bounds.
		/// </summary>
		HitTest = TextStroke,
		/// <summary>
		/// Same as <see cref="TextStroke"/>.
		/// </summary>
		Parent = TextStroke,
		/// <summary>
		/// A rectangle given by the caller, without a draw context.
		/// </summary>
		Explicit = 4,
		/// <summary>
		/// No context and no rectangle: the fill's own default layout is used.
		/// </summary>
		DefaultRectangle = 5,
		/// <summary>
		/// No context; a rectangle was passed to ToBrush but the fill does not use it.
		/// </summary>
		CurrentRectangle = 6
	}
}
