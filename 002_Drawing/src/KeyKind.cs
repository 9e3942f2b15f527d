/// <summary>
/// The product a licence key is checked for; each has its own public key and product code.
/// </summary>
internal enum KeyKind
{
	/// <summary>The full designer product key.</summary>
	VSD,
	/// <summary>The evaluation (Lite) key.</summary>
	VSDLite,
}
