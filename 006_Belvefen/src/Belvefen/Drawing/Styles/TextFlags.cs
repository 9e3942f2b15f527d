using System;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// Selects which parts of a text or its shape are measured or drawn. Stroke and Fill refer to
	/// the element's outline and interior, TextStroke and TextFill to the outline and interior of
	/// the text glyphs.
	/// </summary>
	[Flags]
	public enum TextFlags
	{
		/// <summary>
		/// Nothing is selected.
		/// </summary>
		None = 0,
		/// <summary>
		/// The element's stroke.
		/// </summary>
		Stroke = 1,
		/// <summary>
		/// The element's fill.
		/// </summary>
		Fill = 2,
		/// <summary>
		/// The outline of the text glyphs.
		/// </summary>
		TextStroke = 4,
		/// <summary>
		/// The interior of the text glyphs.
		/// </summary>
		TextFill = 8,
		/// <summary>
		/// Mask of the flags that draw an outline: Stroke or TextStroke.
		/// </summary>
		OutlineText = Stroke | TextStroke,
		/// <summary>
		/// Mask of the flags that draw an interior: Fill or TextFill.
		/// </summary>
		FillText = Fill | TextFill,
	}
}
