using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// How a top-level Picture repaints when it scrolls. Default, Accurate, FastNoFlicker and
	/// Fastest are kept in the element's mode bits; any other mode is stored as Default.
	/// </summary>
	public enum ScrollingMode
	{
		/// <summary>
		/// The default scrolling behaviour.
		/// </summary>
		Default = 0,
		/// <summary>
		/// Translations are applied exactly, without rounding to whole pixels.
		/// </summary>
		Accurate = 1,
		/// <summary>
		/// Scrolls by whole pixels and paints through the off-screen buffer.
		/// </summary>
		FastNoFlicker = 2,
		/// <summary>
		/// Scrolls by whole pixels with the least repainting.
		/// </summary>
		Fastest = 3,
		/// <summary>
		/// Requested while the designer drags; kept as Default.
		/// </summary>
		Always = 4
	}
}
