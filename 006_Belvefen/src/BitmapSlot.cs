using Belvefen.Drawing;

/// <summary>
/// Names the texture entries that a <see cref="BitmapCache"/> keeps for one element. Each value
/// equals the <see cref="BoundsSource"/> of the same part, so a fill can cast the bounds source
/// it draws for into the slot that caches its texture. Any other value selects the stroke entry.
/// </summary>
internal enum BitmapSlot
{
	/// <summary>
	/// The texture of the element's stroke.
	/// </summary>
	Stroke = (int)BoundsSource.ElementStroke,
	/// <summary>
	/// The texture of the element's fill.
	/// </summary>
	Fill = (int)BoundsSource.ElementFill,
	/// <summary>
	/// The texture of the text outline.
	/// </summary>
	TextStroke = (int)BoundsSource.TextStroke,
	/// <summary>
	/// The texture of the text interior.
	/// </summary>
	TextFill = (int)BoundsSource.Text,
}
