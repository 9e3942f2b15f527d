/// <summary>
/// Valid is the first member, so a default LicenseStatus is Valid.
/// </summary>
internal enum LicenseStatus
{
	Valid,
	Invalid,
	Expired
}

/// <summary>
/// Personal is the first member, so a default KeyKind is Personal.
/// </summary>
internal enum KeyKind
{
	Personal,
	MDP
}
