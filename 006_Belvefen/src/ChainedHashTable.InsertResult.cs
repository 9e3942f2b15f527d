using System;

internal abstract partial class ChainedHashTable
{
	/// <summary>
	/// The outcome of inserting an entry.
	/// </summary>
	private enum InsertResult
	{
		/// <summary>
		/// The entry was added to its chain.
		/// </summary>
		Added = 0,
		/// <summary>
		/// An entry with an equal key had the value combined in place.
		/// </summary>
		Replaced = 1,
		/// <summary>
		/// No free entry was left; the table must grow.
		/// </summary>
		Full = 2
	}
}
