using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// Vertical placement of a Picture within its Canvas.
	/// </summary>
	public enum VerticalAlignment
	{
		/// <summary>
		/// Aligned with the top edge.
		/// </summary>
		Top = 0,
		/// <summary>
		/// Centered vertically.
		/// </summary>
		Center = 1,
		/// <summary>
		/// Aligned with the bottom edge.
		/// </summary>
		Bottom = 2
	}
}
