/*
 * Checks signed license keys and reads or stores key strings in the local machine registry.
 * ValidateProductKey and ValidateEvaluationKey each pick a key kind and an expected type value and
 * pass them to ValidateLicenseKeyEx. That method decodes a short header from the key, verifies an
 * RSA PKCS#1 SHA-1 signature over the header's hash, then compares the header's expiry with today.
 * The registry helpers write a key string under a software subkey in both the 32-bit and 64-bit
 * views, and read it back from the 32-bit view first, falling back to the 64-bit view.
 */
using System;
using Microsoft.Win32;
using System.Security.Cryptography;

internal sealed partial class LicenseValidator
{
	private LicenseValidator()
	{
	}

	internal static LicenseState ValidateProductKey(string key)
	{
		return ValidateLicenseKeyEx(key, KeyKind.VSD, 11);
	}

	internal static LicenseState ValidateEvaluationKey(string key)
	{
		return ValidateLicenseKeyEx(key, KeyKind.VSDLite, 8);
	}

	private static LicenseState ValidateLicenseKeyEx(string key, KeyKind licType, byte licExpectedValue)
	{
		if (string.IsNullOrEmpty(key))
		{
			return LicenseState.InvalidKey;
		}

		AsymmetricSignatureDeformatter def = GetAsymmetricSignatureDeformatter(licType);

		byte[] firstBytes;
		// The first seven Base64 characters plus one '=' pad decode to five header bytes. A key
		// shorter than seven characters makes Substring throw, and invalid Base64 makes
		// FromBase64String throw; neither exception is caught here.
		firstBytes = Convert.FromBase64String(key.Substring(0, 7) + "=");
		// Bit 6 (mask 64) must be set, bit 7 (mask 128) must be set, and the low six bits (mask
		// 63) must equal the expected value; for example, a first byte of 0xCB passes when the
		// expected value is 11.
		if ((firstBytes[0] & 64) == 0)
		{
			return LicenseState.InvalidKey;
		}
		bool hasExpirationDate = (firstBytes[0] & 128) != 0;
		if (!hasExpirationDate)
		{
			return LicenseState.InvalidKey;
		}
		if ((firstBytes[0] & 63) != licExpectedValue)
		{
			return LicenseState.InvalidKey;
		}

		// Everything after the seventh character is the signature, checked against the SHA-1 hash
		// of the five header bytes using the public key for this kind.
		byte[] signature = Convert.FromBase64String(key.Substring(7));
		byte[] clearText = ComputeHash(firstBytes);

		bool ok = def.VerifySignature(clearText, signature);
		if (!ok)
		{
			return LicenseState.InvalidKey;
		}

		if (hasExpirationDate)
		{
			// Header bytes 1 to 4 are read in the machine's byte order; bits 16 to 23 give years
			// after 2000, bits 8 to 15 the month and bits 0 to 7 the day, and an out-of-range
			// month or day makes the DateTime constructor throw.
			int expdate = BitConverter.ToInt32(firstBytes, 1);
			DateTime dt = new DateTime(((expdate & 0xff0000) >> 16) + 2000, (expdate & 0xff00) >> 8, expdate & 0xff);

			// The key stays valid through the expiry day itself; it counts as expired only once
			// today is later than that date.
			if (DateTime.Compare(DateTime.Today, dt) > 0)
			{
				return LicenseState.ExpiredKey;
			}
		}

		return LicenseState.ValidKey;
	}

	private static AsymmetricSignatureDeformatter GetAsymmetricSignatureDeformatter(KeyKind licType)
	{
		// The 384-bit provider is then loaded from the public-key XML for the kind; an unknown
		// kind throws InvalidOperationException.
		AsymmetricAlgorithm alg = new RSACryptoServiceProvider(384);

		string publicKeyXml;
		switch (licType)
		{
			case KeyKind.VSD:
				publicKeyXml = "<RSAKeyValue><Modulus>0D44wivQtyb4aw/DhfgwcDerPlDDAmsOaoE/KJ6Z3WAJOiLxSAe1I+6H+/YCRHYH</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
				break;
			case KeyKind.VSDLite:
				publicKeyXml = "<RSAKeyValue><Modulus>76+mEzsOk63Q9eM6+jeXPE/MThJycg6pf+hPtnf/L6PTD/2voUc//Ff9QTXYyl/D</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
				break;
			default:
				throw new InvalidOperationException();
		}

		alg.FromXmlString(publicKeyXml);

		RSAPKCS1SignatureDeformatter def = new RSAPKCS1SignatureDeformatter(alg);
		def.SetHashAlgorithm("SHA1");

		return def;
	}

	private static byte[] ComputeHash(byte[] array)
	{
		SHA1Managed hasher = new SHA1Managed();
		try
		{
			return hasher.ComputeHash(array);
		}
		finally
		{
			((IDisposable)hasher).Dispose();
		}
	}

	// Vg.net
	internal static bool IsVgNetRegistered(string key)
	{
		return ValidateLicenseKeySoftware(key, VgNetKeySoftware);
	}

	internal static string GetVgNetKey()
	{
		return GetLicenseKey(VgNetKeySoftware);
	}

	// MicroDesigner SDK
	internal static bool IsMicroDesignerRegistered(string key)
	{
		return ValidateLicenseKeySoftware(key, MicroDesignerKeySoftware);
	}

	internal static string GetMicroDesignerKey()
	{
		return GetLicenseKey(MicroDesignerKeySoftware);
	}

	private static bool ValidateLicenseKeySoftware(string key, string fieldName)
	{
		// Both views must accept the write for this to return true; because && short-circuits, the
		// 64-bit view is not tried if the 32-bit write fails.
		if (ValidateWithView(RegistryView.Registry32, key, fieldName) && ValidateWithView(RegistryView.Registry64, key, fieldName))
		{
			return true;
		}
		return false;
	}

	private static bool ValidateWithView(RegistryView view, string key, string fieldName)
	{
		try
		{
			using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
			{
				// CreateSubKey opens or creates the subkey, and the key string is stored under the
				// value name KC; any exception, such as lacking write access to the local machine
				// hive, yields false.
				using (RegistryKey regKey = hklm.CreateSubKey(fieldName))
				{
					if (regKey == null)
					{
						return false;
					}

					regKey.SetValue("KC", key);
					return true;
				}
			}
		}
		catch (Exception)
		{
			return false;
		}
	}

	private static string GetLicenseKey(string fieldName)
	{
		string value = GetValue(RegistryView.Registry32, fieldName);
		if (!string.IsNullOrEmpty(value))
		{
			return value;
		}
		return GetValue(RegistryView.Registry64, fieldName);
	}

	private static string GetValue(RegistryView registryView, string fieldName)
	{
		try
		{
			using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
			{
				using (RegistryKey regKey = hklm.OpenSubKey(fieldName))
				{
					// A missing subkey or a missing KC value gives an empty string, while a
					// non-string KC value becomes null through the as cast.
					return regKey == null ? "" : regKey.GetValue("KC", "") as string;
				}
			}
		}
		catch (Exception)
		{
			return "";
		}
	}

	private const string VgNetKeySoftware = @"Software\Belvefen Software Corporation\VG.net VS17\";
	private const string MicroDesignerKeySoftware = @"Software\Belvefen Software Corporation\MicroDesigner SDK VS17\";
}
