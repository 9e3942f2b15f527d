using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// The kinds of change a <see cref="CustomElement"/> can signal through its Invalidate method.
	/// </summary>
	public enum ChangeType
	{
		/// <summary>
		/// Only the drawn appearance changed; the bounds are the same.
		/// </summary>
		Display = 0,
		/// <summary>
		/// The pixels affected by drawing changed, while the bounds are the same.
		/// </summary>
		PixelBounds = 1,
		/// <summary>
		/// The element moved without changing size.
		/// </summary>
		Location = 2,
		/// <summary>
		/// The bounds changed in size, and possibly in location.
		/// </summary>
		Bounds = 3
	}
}
