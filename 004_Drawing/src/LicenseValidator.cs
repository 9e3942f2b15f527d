/*
 * Checks product keycodes and keeps them in the registry. A keycode's first seven characters
 * decode to a flags byte and a packed date. The rest is an RSA signature over the SHA-1 hash of
 * those bytes, checked against a per-product public key. The date is then compared with today.
 * Keycodes are written to both the 32- and 64-bit views of the local machine hive, and read back
 * from them.
 */
using System;
using System.Security.Cryptography;
using Microsoft.Win32;

internal sealed partial class LicenseValidator
{
	private LicenseValidator()
	{
	}

	internal static LicenseStatus ValidateVgKeycode(string keycode)
	{
		return Validate(keycode, KeyKind.Personal, 11);
	}

	internal static LicenseStatus ValidateMicroDesignerKeycode(string keycode)
	{
		return Validate(keycode, KeyKind.MDP, 8);
	}

	private static LicenseStatus Validate(string keycode, KeyKind pkg, byte ktype)
	{
		if (string.IsNullOrEmpty(keycode)) return LicenseStatus.Invalid;

		var provider = GetProvider(pkg);

		// Seven characters plus one padding character form an eight-character Base64 block, which
		// yields five bytes: the flags byte and four date bytes.
		var decode = Convert.FromBase64String(keycode.Substring(0, 7) + "=");

        // In the flags byte, 0x80 marks a date, 0x40 marks trial and the low six bits hold the
        // option type; a keycode passes only with both high bits set.
        bool trial = (decode[0] & 0x40) != 0;
        bool expiredation = (decode[0] & 0x80) != 0;

		//if there is no date in the keycode(even if the type is trial)
		if (false == expiredation)
		{
			return LicenseStatus.Invalid;
		}
		if (false == trial)
		{
			return LicenseStatus.Invalid;
		}

		//OPTION TYPE	
		byte option = (byte)(decode[0] & 0x3f);
		// The option type must equal the caller's value, 11 or 8, so a keycode for one product
		// fails for the other.
		if (option != ktype)
		{
			return LicenseStatus.Invalid;
		}

		// The signature covers only the five decoded bytes, hashed with SHA-1 to match the
		// deformatter's hash setting.
		var sig = Convert.FromBase64String(keycode.Substring(7)); var data = Encrypt(decode);
		if (provider.VerifySignature(data, sig) == false)
		{
			return LicenseStatus.Invalid;
		}

		if (0 != (decode[0] & 0x80))
		{
			// On little-endian hardware, byte 1 is the day, byte 2 the month and byte 3 the year
			// past 2000; bytes 0F 06 19 00 give 0x0019060F, which is 2025-06-15.
			var yyyymmdd = BitConverter.ToInt32(decode, 1);

			var date = new DateTime(((yyyymmdd & 0xff0000) >> 16) + 2000, (yyyymmdd & 0xff00) >> 8, yyyymmdd & 0xff);
			// Expired only once today is past the date, so the keycode still passes on the date
			// itself.
			if (DateTime.Compare(DateTime.Today, date) > 0)
			{
				return LicenseStatus.Expired;
			}
		}

		return LicenseStatus.Valid;
	}

	private static AsymmetricSignatureDeformatter GetProvider(KeyKind pkg)
	{
		// The 384-bit size only creates the provider; FromXmlString below replaces its key with
		// the chosen public key.
		var provider = new RSACryptoServiceProvider(384);
		string exponent;
		switch (pkg)
		{
			case KeyKind.Personal:
				exponent = "<RSAKeyValue><Modulus>0D44wivQtyb4aw/DhfgwcDerPlDDAmsOaoE/KJ6Z3WAJOiLxSAe1I+6H+/YCRHYH</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
				break;
			case KeyKind.MDP:
				exponent = "<RSAKeyValue><Modulus>76+mEzsOk63Q9eM6+jeXPE/MThJycg6pf+hPtnf/L6PTD/2voUc//Ff9QTXYyl/D</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
				break;
			default:
				throw new InvalidOperationException();
		}
		provider.FromXmlString(exponent);
		var provider1 = new RSAPKCS1SignatureDeformatter(provider);
		provider1.SetHashAlgorithm("SHA1");
		return provider1;
	}

	private static byte[] Encrypt(byte[] decoded)
	{
		using (var sha1 = new SHA1Managed())
		{
			return sha1.ComputeHash(decoded);
		}
	}

	internal static bool StoreVgKeycode(string keycode)
	{
		return Write(keycode, "Software\\Belvefen Software Corporation\\VG.net VS17\\");
	}

	internal static string GetStoredVgKeycode()
	{
		return Read("Software\\Belvefen Software Corporation\\VG.net VS17\\");
	}

	internal static bool StoreMicroDesignerKeycode(string keycode)
	{
		return Write(keycode, "Software\\Belvefen Software Corporation\\MicroDesigner SDK VS17\\");
	}

	internal static string GetStoredMicroDesignerKeycode()
	{
		return Read("Software\\Belvefen Software Corporation\\MicroDesigner SDK VS17\\");
	}

	private static bool Write(string keycode, string subPath)
	{
		// Both views must succeed; && skips the 64-bit write when the 32-bit write fails.
		return Write(RegistryView.Registry32, keycode, subPath)
			   && Write(RegistryView.Registry64, keycode, subPath);
	}

	private static bool Write(RegistryView view, string keycode, string subPath)
	{
		try
		{
			using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
			using (var key = hklm.CreateSubKey(subPath))
			{
				if (null == key)
				{
					return false;
				}
				key.SetValue("KC", keycode);
			}

			return true;
		}
		catch (Exception)
		{
			// Any registry exception becomes false, which the installer turns into an
			// InstallException.
			return false;
		}
	}

	private static string Read(string subPath)
	{
		var v32 = Read(RegistryView.Registry32, subPath);
		// The 32-bit view wins; the 64-bit view is read only when that one is empty or missing.
		if (false == string.IsNullOrEmpty(v32))
		{
			return v32;
		}

		var v64 = Read(RegistryView.Registry64, subPath);
		return v64;
	}

	private static string Read(RegistryView view, string subPath)
	{
		try
		{
			using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
			using (var key = hklm.OpenSubKey(subPath))
			{
				// A missing key gives an empty string, and a non-string value gives null through
				// the as cast; the caller treats both as empty.
				return null == key ? "" : key.GetValue("KC", "") as string;
			}
		}
		catch (Exception)
		{
			return "";
		}
	}
}
