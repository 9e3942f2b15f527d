/// <summary>
/// The result of checking a licence key with LicenseValidator.
/// </summary>
internal enum LicenseState
{
	InvalidKey,
	ExpiredKey,
	ValidKey,
}
