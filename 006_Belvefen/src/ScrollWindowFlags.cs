using System;

/// <summary>
/// The flags argument of ScrollWindowEx (SW_ values).
/// </summary>
[Flags]
internal enum ScrollWindowFlags : uint
{
	/// <summary>
	/// Scrolls the bits only: no child windows move and nothing is invalidated or erased.
	/// </summary>
	None = 0,
}
