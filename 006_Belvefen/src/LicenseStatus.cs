/// <summary>
/// The result of checking a licence key. The default value is InvalidKey, so an unset result
/// never counts as a licence.
/// </summary>
internal enum LicenseStatus
{
	InvalidKey,
	Expired,
	ValidLicense
}
