// Stands in for Visual Studio's activity log (SVsActivityLog, IVsActivityLog), which the shell SDK
// writes to while a package is sited. The entries are kept, in order, as "source: description".
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudio.StandIn
{
    public sealed class ActivityLogStandIn : IVsActivityLog
    {
        public List<string> Entries { get; } = new List<string>();

        int Log(string source, string description) { Entries.Add(source + ": " + description); return 0; }

        /// <summary>
        /// actType is dropped, so every entry looks alike here; Visual Studio's log keeps the entry
        /// type.
        /// </summary>
        int IVsActivityLog.LogEntry(uint actType, string pszSource, string pszDescription) => Log(pszSource, pszDescription);
        int IVsActivityLog.LogEntryGuid(uint actType, string pszSource, string pszDescription, Guid guid) => Log(pszSource, pszDescription + " " + guid.ToString("B"));
        int IVsActivityLog.LogEntryHr(uint actType, string pszSource, string pszDescription, int hr) => Log(pszSource, pszDescription + " hr=0x" + hr.ToString("X8"));
        int IVsActivityLog.LogEntryGuidHr(uint actType, string pszSource, string pszDescription, Guid guid, int hr) => Log(pszSource, pszDescription + " " + guid.ToString("B") + " hr=0x" + hr.ToString("X8"));
        int IVsActivityLog.LogEntryPath(uint actType, string pszSource, string pszDescription, string pszPath) => Log(pszSource, pszDescription + " " + pszPath);
        int IVsActivityLog.LogEntryGuidPath(uint actType, string pszSource, string pszDescription, Guid guid, string pszPath) => Log(pszSource, pszDescription + " " + guid.ToString("B") + " " + pszPath);
        int IVsActivityLog.LogEntryHrPath(uint actType, string pszSource, string pszDescription, int hr, string pszPath) => Log(pszSource, pszDescription + " hr=0x" + hr.ToString("X8") + " " + pszPath);
        int IVsActivityLog.LogEntryGuidHrPath(uint actType, string pszSource, string pszDescription, Guid guid, int hr, string pszPath) => Log(pszSource, pszDescription + " " + guid.ToString("B") + " hr=0x" + hr.ToString("X8") + " " + pszPath);
    }
}
