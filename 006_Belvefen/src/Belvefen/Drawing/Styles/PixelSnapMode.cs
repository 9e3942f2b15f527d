using System;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// How drawn geometry is moved onto whole device pixels. Stored in three bits of a
	/// RenderAppearance and serialized as a byte.
	/// </summary>
	public enum PixelSnapMode
	{
		/// <summary>
		/// No snapping.
		/// </summary>
		None = 0,
		/// <summary>
		/// Each end point is snapped to the nearest pixel on its own.
		/// </summary>
		VectorAbsolute = 1,
		/// <summary>
		/// Points are snapped relative to the snapped center, so sizes in pixels are kept.
		/// </summary>
		VectorCenter = 2,
		/// <summary>
		/// The bounds are snapped and the whole path is scaled to the snapped bounds.
		/// </summary>
		BoundsAbsolute = 3
	}
}
