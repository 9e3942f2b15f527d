// Stands in for the Visual Studio shell as a package's host: the global service provider that
// Visual Studio hands to IVsPackage.SetSite and that answers QueryService, SProfferService through
// which a package offers its own services, and the package load on demand that Visual Studio does
// when a service registered with [ProvideService] is asked for before its package is loaded.
// It holds the other stand-ins (selection monitor, UI shell, activity log) as services, hands each
// call on, and records what it was asked; it does none of a package's work.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using OleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace VisualStudio.StandIn
{
    public sealed class ShellStandIn : IServiceProvider, OleServiceProvider, IProfferService, IDisposable
    {
        const int S_OK = 0;
        const int E_NOINTERFACE = unchecked((int)0x80004002);
        static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");

        readonly Dictionary<Guid, object> services = new Dictionary<Guid, object>();
        readonly Dictionary<uint, KeyValuePair<Guid, OleServiceProvider>> proffered = new Dictionary<uint, KeyValuePair<Guid, OleServiceProvider>>();
        readonly Dictionary<Guid, Type> registered = new Dictionary<Guid, Type>();
        readonly List<IVsPackage> loaded = new List<IVsPackage>();
        uint nextCookie;

        static ShellStandIn() => PresentationFrameworkStandIn.Install();

        public ShellStandIn()
        {
            AddService(typeof(SProfferService), this);
            AddService(typeof(SVsShellMonitorSelection), MonitorSelection);
            AddService(typeof(SVsUIShell), UIShell);
            AddService(UIShellStandIn.SOleComponentUIManager, UIShell);
            AddService(typeof(SVsActivityLog), ActivityLog);
        }

        public MonitorSelectionStandIn MonitorSelection { get; } = new MonitorSelectionStandIn();
        public UIShellStandIn UIShell { get; } = new UIShellStandIn();
        public ActivityLogStandIn ActivityLog { get; } = new ActivityLogStandIn();

        /// <summary>Every request, in order: "GetService name", "QueryService {guid}", "LoadPackage name", "ProfferService {guid}", ...</summary>
        public List<string> Calls { get; } = new List<string>();

        /// <summary>The services the shell was asked for and could not give (QueryService's guids).</summary>
        public List<Guid> Unanswered { get; } = new List<Guid>();

        public IReadOnlyList<IVsPackage> LoadedPackages => loaded;

        /// <summary>A service of the host, answered as is.</summary>
        public void AddService(Type serviceType, object service) => services[serviceType.GUID] = service;

        public void AddService(Guid serviceId, object service) => services[serviceId] = service;

        /// <summary>As a package's registration (pkgdef) does: each [ProvideService] names a service
        /// that loads this package when it is first asked for.</summary>
        public void RegisterPackage(Type packageType)
        {
            Calls.Add("RegisterPackage " + packageType.FullName);
            foreach (ProvideServiceAttribute provide in packageType.GetCustomAttributes(typeof(ProvideServiceAttribute), true))
                registered[provide.Service.GUID] = packageType;
        }

        /// <summary>As IVsShell.LoadPackage: creates the package and sites it on the UI thread.</summary>
        public IVsPackage LoadPackage(Type packageType)
        {
            Calls.Add("LoadPackage " + packageType.FullName);
            return UIThreadStandIn.Invoke(() =>
            {
                var package = (IVsPackage)Activator.CreateInstance(packageType);
                loaded.Add(package);
                int hr = package.SetSite(this);
                Calls.Add("SetSite " + packageType.FullName + " hr=" + hr);
                Marshal.ThrowExceptionForHR(hr);
                return package;
            });
        }

        public object GetService(Type serviceType)
        {
            Calls.Add("GetService " + serviceType.FullName);
            return Find(serviceType.GUID);
        }

        object Find(Guid sid)
        {
            if (services.TryGetValue(sid, out object service))
                return service;
            foreach (var offer in proffered.Values.Where(o => o.Key == sid).ToList())
                if (QueryProffered(offer.Value, sid) is object answer)
                    return answer;
            if (registered.TryGetValue(sid, out Type packageType) && !loaded.Any(p => p.GetType() == packageType))
            {
                LoadPackage(packageType);
                return Find(sid);
            }
            Unanswered.Add(sid);
            return null;
        }

        // As Visual Studio asks a proffering package: through its IServiceProvider, for IUnknown.
        static object QueryProffered(OleServiceProvider provider, Guid sid)
        {
            Guid iid = IID_IUnknown;
            if (provider.QueryService(ref sid, ref iid, out IntPtr unknown) != S_OK || unknown == IntPtr.Zero)
                return null;
            try { return Marshal.GetObjectForIUnknown(unknown); }
            finally { Marshal.Release(unknown); }
        }

        int OleServiceProvider.QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            Calls.Add("QueryService " + guidService.ToString("B"));
            ppvObject = IntPtr.Zero;
            object service = Find(guidService);
            if (service == null)
                return E_NOINTERFACE;
            IntPtr unknown = Marshal.GetIUnknownForObject(service);
            if (riid == IID_IUnknown)
            {
                ppvObject = unknown;
                return S_OK;
            }
            try { return Marshal.QueryInterface(unknown, ref riid, out ppvObject); }
            finally { Marshal.Release(unknown); }
        }

        int IProfferService.ProfferService(ref Guid rguidService, OleServiceProvider psp, out uint pdwCookie)
        {
            Calls.Add("ProfferService " + rguidService.ToString("B"));
            pdwCookie = ++nextCookie;
            proffered[pdwCookie] = new KeyValuePair<Guid, OleServiceProvider>(rguidService, psp);
            return S_OK;
        }

        int IProfferService.RevokeService(uint dwCookie)
        {
            Calls.Add("RevokeService " + dwCookie);
            return proffered.Remove(dwCookie) ? S_OK : E_NOINTERFACE;
        }

        /// <summary>As Visual Studio at shutdown: each loaded package is closed (IVsPackage.Close),
        /// on the UI thread.</summary>
        public void Dispose()
        {
            foreach (IVsPackage package in loaded.ToList())
            {
                Calls.Add("Close " + package.GetType().FullName);
                UIThreadStandIn.Invoke(() => package.Close());
                loaded.Remove(package);
            }
        }
    }
}
