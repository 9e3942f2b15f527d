using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Belvefen.Drawing.Packages
  {
  // 1) Registering the toolbar with VS:
  // InstalledProductRegistration sets up the version string and icon displayed in the package's
  // "About" window; PackageRegistration indicates that this package is supported; and
  // ProvideServiceAttribute causes the package to remain in memory between uses.
  [CLSCompliant (false)]
  [PackageRegistration (UseManagedResourcesOnly = true)]
  [InstalledProductRegistration ("#110", // Name.
                                 "#112", // Short description.
                                 "10.8",
                                 IconResourceID = 401)]
  [ProvideMenuResource ("Menus.ctmenu", 1)]
  [ProvideService (typeof(ToolbarPackage))]
  [Guid (GuidList.guidToolbarPackageString)]
  public sealed class ToolbarPackage : Package
    {
    // 2) Exposing the toolbar to the VG.net instance:
    // In the constructor we add a callback "CreateService" to add a service container.
    public ToolbarPackage ()
      {
      // Add service creator callback (which in turn method returns service instance).
      ((IServiceContainer) this).AddService (typeof(ToolbarPackage), new ServiceCreatorCallback (CreateService), true);
      }

    /// <summary>
    /// Returning the package itself lets callers get it through the service container by its own
    /// type; any other type yields null.
    /// </summary>
    private object CreateService (IServiceContainer container, Type serviceType)
      {
      // VG.net calls this method to request the service be created.
      if (typeof(ToolbarPackage) == serviceType) // Proceed only if this service is being referenced.
        return this;

      return null;
      }

    /// <summary>
    /// Clears the static cache first so ToolbarUtility stops handing out services from a disposed
    /// package and can be initialized again.
    /// </summary>
    protected override void Dispose (bool disposing)
      {
      ToolbarUtility.PackageDisposed();
      base.Dispose (disposing);
      }
    }

  }
