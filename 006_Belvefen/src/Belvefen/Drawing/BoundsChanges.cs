using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// The parts of an element's bounds that a bounds change sets.
	/// </summary>
	[Flags]
	public enum BoundsChanges
	{
		/// <summary>
		/// Nothing changes.
		/// </summary>
		None = 0,
		/// <summary>
		/// The location changes.
		/// </summary>
		Location = 1,
		/// <summary>
		/// The size changes.
		/// </summary>
		Size = 2,
		/// <summary>
		/// Both location and size change.
		/// </summary>
		All = Location | Size
	}
}
