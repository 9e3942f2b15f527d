using System;

/// <summary>
/// The 8 mode bits of an element, read and written by number in <see cref="ElementFlags"/>:
/// bits 0-5 are independent flags and bits 6-7 hold the scrolling mode.
/// </summary>
[Flags]
internal enum ElementModeBits : byte
{
	/// <summary>
	/// No bit set.
	/// </summary>
	None = 0
}
