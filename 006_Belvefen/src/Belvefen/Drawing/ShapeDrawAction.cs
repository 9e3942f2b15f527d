using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// Whether a Shape draws its edge, its filled area, or both. Serialized as a byte.
	/// </summary>
	public enum ShapeDrawAction
	{
		/// <summary>
		/// Only the edge (outline) is drawn.
		/// </summary>
		Edge = 1,
		/// <summary>
		/// Only the filled area is drawn.
		/// </summary>
		Fill = 2,
		/// <summary>
		/// Both the filled area and the edge are drawn.
		/// </summary>
		EdgeAndFill = Edge | Fill,
		/// <summary>
		/// Same as <see cref="Edge"/>.
		/// </summary>
		Stroke = Edge,
		/// <summary>
		/// Same as <see cref="Edge"/>: the path is drawn as an outline only.
		/// </summary>
		Path = Edge
	}
}
