// Stands in for Visual Studio's selection monitor (SVsShellMonitorSelection, IVsMonitorSelection)
// as far as command UI contexts go: GetCmdUIContextCookie gives each context guid its cookie, and
// SetCmdUIContext turns a context on or off (a toolbar bound to that context shows while it is on).
// Every call is recorded; the selection members are not stood in for (E_NOTIMPL, recorded).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudio.StandIn
{
    public sealed class MonitorSelectionStandIn : IVsMonitorSelection
    {
        const int S_OK = 0, E_NOTIMPL = unchecked((int)0x80004001), E_INVALIDARG = unchecked((int)0x80070057);

        readonly Dictionary<Guid, uint> cookies = new Dictionary<Guid, uint>();
        readonly HashSet<uint> active = new HashSet<uint>();

        /// <summary>Each call, in order, e.g. "GetCmdUIContextCookie {guid} -> 1", "SetCmdUIContext 1 1".</summary>
        public List<string> Calls { get; } = new List<string>();

        /// <summary>The SetCmdUIContext calls, in order: (cookie, fActive).</summary>
        public List<KeyValuePair<uint, int>> ContextChanges { get; } = new List<KeyValuePair<uint, int>>();

        public uint CookieOf(Guid context) => cookies.TryGetValue(context, out uint cookie) ? cookie : 0;

        public bool IsActive(Guid context) => active.Contains(CookieOf(context));

        int IVsMonitorSelection.GetCmdUIContextCookie(ref Guid rguidCmdUI, out uint pdwCmdUICookie)
        {
            if (!cookies.TryGetValue(rguidCmdUI, out pdwCmdUICookie))
                cookies[rguidCmdUI] = pdwCmdUICookie = (uint)cookies.Count + 1;
            Calls.Add("GetCmdUIContextCookie " + rguidCmdUI.ToString("B") + " -> " + pdwCmdUICookie);
            return S_OK;
        }

        int IVsMonitorSelection.SetCmdUIContext(uint dwCmdUICookie, int fActive)
        {
            Calls.Add("SetCmdUIContext " + dwCmdUICookie + " " + fActive);
            ContextChanges.Add(new KeyValuePair<uint, int>(dwCmdUICookie, fActive));
            if (!cookies.ContainsValue(dwCmdUICookie))
                return E_INVALIDARG;
            if (fActive != 0) active.Add(dwCmdUICookie); else active.Remove(dwCmdUICookie);
            return S_OK;
        }

        int IVsMonitorSelection.IsCmdUIContextActive(uint dwCmdUICookie, out int pfActive)
        {
            pfActive = active.Contains(dwCmdUICookie) ? 1 : 0;
            Calls.Add("IsCmdUIContextActive " + dwCmdUICookie + " -> " + pfActive);
            return S_OK;
        }

        int NotImplemented(string member) { Calls.Add(member); return E_NOTIMPL; }

        int IVsMonitorSelection.GetCurrentSelection(out IntPtr ppHier, out uint pitemid, out IVsMultiItemSelect ppMIS, out IntPtr ppSC) { ppHier = default; pitemid = default; ppMIS = default; ppSC = default; return NotImplemented("GetCurrentSelection"); }
        int IVsMonitorSelection.AdviseSelectionEvents(IVsSelectionEvents pSink, out uint pdwCookie) { pdwCookie = default; return NotImplemented("AdviseSelectionEvents"); }
        int IVsMonitorSelection.UnadviseSelectionEvents(uint dwCookie) => NotImplemented("UnadviseSelectionEvents");
        int IVsMonitorSelection.GetCurrentElementValue(uint elementid, out object pvarValue) { pvarValue = default; return NotImplemented("GetCurrentElementValue"); }
    }
}
