/*
 * Setup custom action that installs only with a valid keycode. It uses the Keycode parameter, or
 * the stored keycode when the parameter is empty, then validates it, stores it and runs the base
 * install.
 */
using System.Collections;
using System.Configuration.Install;

namespace Belvefen.Drawing.Setup.CustomActions
{
	[System.ComponentModel.RunInstaller(true)]
	public class AddInInstaller : Installer
	{
		public AddInInstaller()
		{
		}

		public override void Install(IDictionary stateSaver)
		{
			var keycode = Context.Parameters["Keycode"];
			if (keycode == "")
			{
				keycode = LicenseValidator.GetStoredVgKeycode();
			}

			switch (LicenseValidator.ValidateVgKeycode(keycode))
			{
				case LicenseStatus.Valid:
					if (false == LicenseValidator.StoreVgKeycode(keycode))
					{
						throw new InstallException("Cannot open registry.");
					}

					// Runs only after the keycode is stored, so a failed registry write stops the
					// install before any base work.
					base.Install(stateSaver);
					break;

				case LicenseStatus.Invalid:
				default:
					throw new InstallException("Invalid keycode.");
                        
				case LicenseStatus.Expired:
					throw new InstallException("Expired.");
			}
		}
	}
}
