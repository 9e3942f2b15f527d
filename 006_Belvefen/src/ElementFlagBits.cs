using System;

/// <summary>
/// The 32 state bits of an element, read and written by number in <see cref="ElementFlags"/>,
/// which also lists the groups (A, D, C, CD, O) the bits belong to.
/// </summary>
[Flags]
internal enum ElementFlagBits : uint
{
	/// <summary>
	/// No bit set.
	/// </summary>
	None = 0
}
