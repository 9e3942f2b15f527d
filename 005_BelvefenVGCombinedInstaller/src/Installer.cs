/*
 * Runs the setup steps for a product on Windows: a Windows Installer package found beside the
 * running assembly, a Visual Studio extension installed through vsixinstaller, and help content
 * registered through a launcher program. The constructor finds the .msi file. The extension and
 * help files are looked up under an install directory read from an HKLM registry value named after
 * the product. Each Begin method builds a ProcessStartInfo and passes it to ProcessStart, which
 * launches the process without waiting and later reports the exit code to the caller's handler
 * through the Exited event. The Can and Is methods let a caller check beforehand that a step is
 * possible, and every step is logged through LogMessage.
 */
using Microsoft.VisualStudio.Setup.Configuration;
using Microsoft.Win32;

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Belvefen.VGCombinedInstaller
{
    /// <summary>
    /// Each instance captures the base path and .msi path once, in the constructor. Later processes
    /// share the mutable MsiExitCode property.
    /// </summary>
    sealed class Installer
    {
        /// <summary>
        /// This is the HRESULT for a COM class that is not registered. BeginInstallVsix catches it
        /// to explain why SetupConfiguration could not be created.
        /// </summary>
        const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        // To get a version prefix:
        // Start Visual Studio 2022 "Command Prompt"
        // reg query HKLM\SOFTWARE\Microsoft\VisualStudio\SxS\VS7\ /v "17.0"
        // HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\VisualStudio\SxS\VS7
        //     17.0    REG_SZ  C:\Program Files\Microsoft Visual Studio\2022\Enterprise\
        const string _visualStudioVersionPrefix = "17.";

        /// <summary>
        /// It appears only in the log message shown when the setup COM class is not registered.
        /// </summary>
        const string _visualStudioFriendlyVersion = "2022";

        /// <summary>
        /// The constructor tries these in order, and each match overwrites _msiFileName, so if both
        /// files exist the later prefix wins. With major version "12", it looks for
        /// VGDotNetLite12.msi and then VGDotNet12.msi.
        /// </summary>
        static readonly string[] _msiFilePrefixes = new string[]
        {
            "VGDotNetLite",
            "VGDotNet"
        };

        const string _vsixFilename = "Belvefen.Drawing.Packages.vsix";
        const string _documentationDir = "doc";
        /// <summary>
        /// The next two paths are relative to the registry install directory and are resolved
        /// through Combine.
        /// </summary>
        static readonly string _documentationExe = Path.Combine(_documentationDir, "HelpLibraryManagerLauncher.exe");
        static readonly string _helpContentSetupFilename = Path.Combine(_documentationDir, "HelpContentSetup.msha");

        /// <summary>
        /// Combine uses these two values to collapse a doubled directory separator into a single
        /// one.
        /// </summary>
        static readonly string _doubleSlash = new string(Path.DirectorySeparatorChar, 2);
        static readonly string _singleSlash = new string(Path.DirectorySeparatorChar, 1);

        /// <summary>
        /// This is assigned to Process.SynchronizingObject, so the Exited handler, and with it the
        /// caller's exit handler, runs through this object.
        /// </summary>
        readonly ISynchronizeInvoke _synchronizingObject;
        /// <summary>
        /// Every timestamped log line goes to this delegate. It is invoked without a null check, so
        /// it must be supplied.
        /// </summary>
        readonly Action<string> _logger;

        readonly string _basePath;
        readonly string _msiFileName;
        /// <summary>
        /// This names the registry value whose data is the install directory, so it must be set
        /// before GetVGPath is called.
        /// </summary>
        readonly string _vgProductName;

        /// <summary>
        /// The result is a fixed prefix plus the major version; with the embedded version string it
        /// ends in " 12".
        /// </summary>
        static string VGProductName()
        {
            return "VG.net " + VGMajorVersion();
        }

        /// <summary>
        /// Takes the text before the first dot, so "12.9.22930.2017" yields "12". A missing dot
        /// (-1) or a leading dot (0) throws.
        /// </summary>
        static string VGMajorVersion()
        {
            const string version = "12.9.22930.2017";

            int index = version.IndexOf('.');
            if (index <= 0)
            {
                throw new InvalidOperationException("Invalid version string: " + version);
            }

            return version.Substring(0, index);
        }

        /// <summary>
        /// A missing base directory throws. A missing .msi is only logged, so the instance stays
        /// usable for the extension and help steps while CanInstallMSI returns false.
        /// </summary>
        public Installer(ISynchronizeInvoke synchronizingObject, Action<string> logger)
        {
            _synchronizingObject = synchronizingObject;
            _logger = logger;

            string location = Assembly.GetExecutingAssembly().Location;
            // GetFullPath normalizes the assembly's directory before it is used as the working
            // directory and as the search root.
            _basePath = Path.GetFullPath(Path.GetDirectoryName(location));

            _vgProductName = VGProductName();

            if (!Directory.Exists(_basePath))
            {
                var message = "Executing assembly location does not exist: " + _basePath;

                LogMessage(message);
                throw new InvalidOperationException(message);
            }

            // An empty string means no package was found. CanInstallMSI and BeginMSIAction both
            // test for it.
            _msiFileName = "";

            var majorVersion = VGMajorVersion();

            foreach (var prefix in _msiFilePrefixes)
            {
                var filepath = Combine(_basePath, Path.ChangeExtension(prefix + majorVersion, ".msi"));

                LogMessage("Look for: " + filepath);

                if (File.Exists(filepath))
                {
                    _msiFileName = filepath;
                    LogMessage("Found: " + filepath);
                }
            }

            if (string.IsNullOrEmpty(_msiFileName))
            {
                var message = "Could not find a .msi file in: " + _basePath;
                LogMessage(message);
            }
        }

        /// <summary>
        /// The Exited handler of whichever process ends last writes this value. Overlapping
        /// launches overwrite each other's code.
        /// </summary>
        int MsiExitCode { get; set; }

        /// <summary>
        /// Checks the file again, because it may have been removed since construction.
        /// </summary>
        public bool CanInstallMSI()
        {
            return !string.IsNullOrEmpty(_msiFileName) && File.Exists(_msiFileName);
        }

        /// <summary>
        /// Decides whether the package is installed by looking for a file under the registry
        /// install directory, not by querying Windows Installer.
        /// </summary>
        public bool IsMSIInstalled()
        {
            // We require our own private assembly in our own directory.
            const string mainFile = @"bin\DesignTime\Belvefen.Drawing.Design.dll";

            return IsFileAvailable(mainFile);
        }

        public bool CanInstallVSIX()
        {
            return IsFileAvailable(_vsixFilename);
        }

        public bool CanInstallDocumentation()
        {
            return IsFileAvailable(_helpContentSetupFilename);
        }

        /// <summary>
        /// Resolves filename against the registry directory. It returns false when that directory
        /// is empty or missing, and also when path handling throws, after logging the exception
        /// message.
        /// </summary>
        bool IsFileAvailable(string filename)
        {
            string dir = GetVGPath();

            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
            {
                return false;
            }

            try
            {
                return File.Exists(Combine(dir, filename));
            }
            catch (Exception e)
            {
                LogMessage(e.Message);    
                return false;
            }
        }

        /// <summary>
        /// Returns true once the process has started, not when it succeeds. The real outcome
        /// arrives later as the exit code passed to exitedHandler.
        /// </summary>
        public bool BeginMSIAction(MSIAction action, Action<int> exitedHandler)
        {
            if (string.IsNullOrEmpty(_msiFileName))
            {
                LogMessage("No .msi file found.");
                return false;
            }

            if (!File.Exists(_msiFileName))
            {
                LogMessage("File does not exist: " + _msiFileName);
                return false;
            }

            var startInfo = CreateProcessStartInfo(action);
            return ProcessStart(startInfo, exitedHandler);
        }

        ProcessStartInfo CreateProcessStartInfo(MSIAction action)
        {
            var startInfo = new ProcessStartInfo { WorkingDirectory = _basePath };

            // An Install request becomes a Repair when the design-time file already exists, so an
            // installed product is repaired silently instead of the package being opened again.
            if (action == MSIAction.Install && IsMSIInstalled())
            {
                action = MSIAction.Repair;
            }

            switch (action)
            {
                // Install starts the .msi path itself, with no arguments, so the package's own
                // user interface runs.
                case MSIAction.Install:
                    startInfo.FileName = _msiFileName;
                    break;

                // Repair and Uninstall run msiexec: /f repairs and /x removes, and /qn suppresses
                // all UI. For example, Uninstall produces /x "<msi path>" /qn.
                case MSIAction.Repair:
                case MSIAction.Uninstall:
                    // See http://msdn.microsoft.com/en-us/library/windows/desktop/aa367988(v=vs.85).aspx
                    // for a full list of options.
                    string option = (action == MSIAction.Uninstall) ? "x" : "f";
                    startInfo.FileName = "msiexec.exe";
                    startInfo.Arguments = "/" + option + " \"" + _msiFileName + "\" /qn";
                    break;

                default:
                    throw new ArgumentOutOfRangeException("action", $"Unrecognized action: {action}");
            }

            return startInfo;
        }

        /// <summary>
        /// Each public extension and help method goes through RunWithDirectory, so the registry
        /// directory is checked before any work starts.
        /// </summary>
        public bool BeginInstallVsix(Action<int> exitedHandler)
        {
            return RunWithDirectory(dir => BeginInstallVsix(install: true, dir, exitedHandler));
        }

        public bool BeginUninstallVsix(Action<int> exitedHandler)
        {
            return RunWithDirectory(dir => BeginInstallVsix(install: false, dir, exitedHandler));
        }

        public bool BeginInstallDocumentation(Action<int> exitedHandler)
        {
            // Any existing help content is unregistered first, and its exit handler then registers
            // the new content, ignoring the unregister exit code. If the unregister process cannot
            // start, registration is attempted directly. If the second launch inside the handler
            // fails to start, exitedHandler is not called.
            return RunWithDirectory(dir => BeginRegisterDocumentation(register: false, dir, _ =>
                BeginRegisterDocumentation(register: true, dir, exitedHandler)) || BeginRegisterDocumentation(register: true, dir, exitedHandler));
        }

        public bool BeginUninstallDocumentation(Action<int> exitedHandler)
        {
            return RunWithDirectory(dir => BeginRegisterDocumentation(register: false, dir, exitedHandler));
        }

        /// <summary>
        /// Runs function only when the registry gives a non-empty directory that exists; otherwise
        /// it logs the reason and returns false.
        /// </summary>
        bool RunWithDirectory(Func<string, bool> function)
        {
            string dir = GetVGPath();
            
            if (string.IsNullOrEmpty(dir))
            {
                LogMessage("VG.net 12.9.22930.2017 is not installed.");
                return false;
            }

            if (!Directory.Exists(dir))
            {
                LogMessage("Registry indicates VG.net is installed but the directory does not exist: " + dir);
                return false;
            }

            return function(dir);
        }

        /// <summary>
        /// Returns "" when the key is missing, the value is absent or not a string, or the read
        /// throws. Callers therefore only need an empty-string check.
        /// </summary>
        string GetVGPath()
        {
            try
            {
                const string keyPath = "Software\\Belvefen Software Corporation\\VG.net\\";

                using (var key = Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    string path = key?.GetValue(_vgProductName, "") as string;
                    return path ?? "";
                }
            }
            catch (Exception e)
            {
                LogMessage(e.Message);
                return "";
            }
        }

        /// <summary>
        /// register=true installs content from the .msha file; false removes it. Both run the
        /// launcher hidden and elevated in dir and report through ProcessStart.
        /// </summary>
        bool BeginRegisterDocumentation(bool register, string dir, Action<int> exitedHandler)
        {
            LogMessage($"{nameof(BeginRegisterDocumentation)} {nameof(register)}={register} {nameof(dir)}={dir}");

            if (!Directory.Exists(dir))
            {
                LogMessage("Directory does not exist: " + dir);
                return false;
            }

            var startInfo = new ProcessStartInfo(Combine(dir, _documentationExe))
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                WorkingDirectory = dir,
                Verb = "runas",
                UseShellExecute = true, // Necessary for elevation to Administrator
            };

            if (register)
            {
                string filepath = Combine(dir, _helpContentSetupFilename);

                if (!File.Exists(filepath))
                {
                    LogMessage("File does not exist: " + filepath);
                    return false;
                }

                // The install arguments point sourceUri at the .msha file. The quotes keep a path
                // that contains spaces as a single argument.
                startInfo.Arguments =
                    "/viewerVersion 2.3 " +
                    "/locale en-us " +
                    "/catalogName VisualStudio15 " +
                    "/wait 0 " +
                    "/operation install " +
                    "/sourceUri \"" + filepath + "\"";
            }
            else
            {
                // Uninstall names the content by vendor, product and book instead of by file, so
                // no local file is needed for removal.
                startInfo.Arguments =
                    "/viewerVersion 2.3 " +
                    "/locale en-us " +
                    "/wait 0 " +
                    "/operation uninstall " +
                    "/silent " +
                    "/catalogName VisualStudio15 " +
                    // These must exist/match or removal will fail.
                    @"/vendor ""Belvefen Software Corporation"" " +
                    @"/productName ""VG.net"" " +
                    @"/bookList ""VG.net""";
            }

            return ProcessStart(startInfo, exitedHandler);
        }

        /// <summary>
        /// Wraps BeginInstallVsixCore and logs its result. The not-registered HRESULT gets a
        /// specific hint, and any other exception is logged with its HRESULT in hex. All failures
        /// return false.
        /// </summary>
        bool BeginInstallVsix(bool install, string dir, Action<int> exitedHandler)
        {
            LogMessage($"{nameof(BeginInstallVsix)} {nameof(install)}={install} {nameof(dir)}={dir}");

            try
            {
                var result = BeginInstallVsixCore(install, dir, exitedHandler);
                LogMessage($"{nameof(BeginInstallVsixCore)} {nameof(result)}={result}");
                return result;
            }
            catch (COMException e) when (e.HResult == REGDB_E_CLASSNOTREG)
            {
                LogMessage(
                    "Failed to create SetupConfiguration: "
                    + "is Visual Studio " + _visualStudioFriendlyVersion + " installed? "
                    + "Try doing a repair if it is already installed."
                );
                return false;
            }
            catch (Exception e)
            {
                LogMessage(string.Format("Error 0x{0:x8}: {1}", e.HResult, e.Message));
                return false;
            }
        }

        /// <summary>
        /// Runs vsixinstaller.exe from the newest matching Visual Studio instance, elevated and
        /// hidden. Install passes the .vsix path; uninstall passes the extension's identifier after
        /// /u:.
        /// </summary>
        bool BeginInstallVsixCore(bool install, string dir, Action<int> exitedHandler)
        {
            var instances = GetSetupInstances();

            if (instances.Count == 0)
            {
                LogMessage("Visual Studio version " + _visualStudioVersionPrefix + " is not installed.");
                return false;
            }

            // GetSetupInstances sorts in ascending version order, so the last element is the
            // highest installed version.
            string filepath = Combine(instances[instances.Count - 1].GetEnginePath(), "vsixinstaller.exe");

            if (!File.Exists(filepath))
            {
                LogMessage("Installer file does not exist: " + filepath);
                return false;
            }

            LogMessage("vsixinstaller path: " + filepath);

            var startInfo = new ProcessStartInfo(filepath)
            {
                ErrorDialog = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                WorkingDirectory = dir,
                Verb = "runas",
                UseShellExecute = true
            };

            if (install)
            {
                string vsix = Combine(dir, _vsixFilename);

                if (!File.Exists(vsix))
                {
                    LogMessage("Vsix file does not exist: " + vsix);
                    return false;
                }

                startInfo.Arguments = "/a " + DoubleQuoted(vsix);
            }
            else
            {
                startInfo.Arguments = "/a /u:" + DoubleQuoted("5ecbaf70-620b-4854-b973-12a173fb1284");
            }

            return ProcessStart(startInfo, exitedHandler);
        }

        static string DoubleQuoted(string inner)
        {
            return $"\"{inner}\"";
        }

        /// <summary>
        /// Enumerates Visual Studio setup instances one at a time. It keeps those whose state has
        /// all three consistency flags and whose version starts with the prefix, then sorts them
        /// ascending.
        /// </summary>
        static System.Collections.Generic.List<ISetupInstance2> GetSetupInstances()
        {
            var setup = new SetupConfiguration();
            var setup2 = (ISetupHelper)setup;
            var enumInstances = setup.EnumAllInstances();

            var instances = new System.Collections.Generic.List<ISetupInstance2>();

            var array = new ISetupInstance[1];

            int fetched;

            do
            {
                // Next fills at most one slot. The loop ends when it fetches nothing.
                enumInstances.Next(1, array, out fetched);

                if (fetched > 0)
                {
                    // https://learn.microsoft.com/en-us/powershell/projecttemplate/cmdlets/getvspath#code-try-16
                    // "Note that the ISetupInstance2::GetState isn't asking whether the instance is running,
                    // but rather whether the instance's local registration is inconsistent
                    // (meaning the instance is probably corrupted)."
                    const InstanceState MAGIC_CONSISTENT_INSTANCE =
                        InstanceState.Complete |
                        InstanceState.Local |
                        InstanceState.Registered;

                    var query = array[0];
                    var instance = (ISetupInstance2)query;
                    var state = instance.GetState();

                    // All three flags must be present; a state lacking Registered, for example, is
                    // skipped even if the version matches.
                    if ((state & MAGIC_CONSISTENT_INSTANCE) == MAGIC_CONSISTENT_INSTANCE &&
                        query.GetInstallationVersion().StartsWith(_visualStudioVersionPrefix, StringComparison.InvariantCulture))
                    {
                        instances.Add(instance);
                    }
                }
            } while (fetched > 0);

            // ParseVersion turns the version text into a number, so "17.10" sorts after "17.9",
            // which a plain string comparison would get wrong.
            instances.Sort((left, right) => {
                var leftVersion = setup2.ParseVersion(left.GetInstallationVersion());
                var rightVersion = setup2.ParseVersion(right.GetInstallationVersion());
                return leftVersion.CompareTo(rightVersion);
            });

            return instances;
        }

        /// <summary>
        /// Every collapsed pair of separators becomes one, so "C:\a\\b" becomes "C:\a\b".
        /// GetFullPath then normalizes the combined path.
        /// </summary>
        static string Combine(string directory, string file)
        {
            // VGA-10153: Fix for when source code root is Path.Root; re: Path.GetFullPath(" \ ") == " ".
            directory = directory.Replace(_doubleSlash, _singleSlash);

            return Path.GetFullPath(Path.Combine(directory, file));
        }

        /// <summary>
        /// EnableRaisingEvents is needed for Exited to fire. The handler is attached before Start
        /// so a fast exit cannot be missed.
        /// </summary>
        bool ProcessStart(ProcessStartInfo startInfo, Action<int> exitedHandler)
        {
            var process = new Process { EnableRaisingEvents = true, SynchronizingObject = _synchronizingObject };

            int id = -1;

            process.Exited += (sender, args) =>
            {
                try
                {  
                    // Reading Id or ExitCode can throw once the process is gone. The exit code is
                    // then reported as 0.
                    id = process.Id;
                    MsiExitCode = process.ExitCode;
                }
                catch (Exception) // In the unlikely event that the process has gone away
                {
                    MsiExitCode = 0;
                }

                LogMessage($"Process exited id: {id} exit code: {MsiExitCode}");
                exitedHandler?.Invoke(MsiExitCode);
            };

            // A null startInfo throws here, before anything is launched.
            process.StartInfo = startInfo ?? throw new ArgumentNullException(nameof(startInfo));

            LogMessage(startInfo);

            try
            {
                if (!process.Start())
                {
                    LogMessage("Could not start process");
                    return false;
                }
            }
            catch (Exception e)
            {
                LogMessage(e.ToString());
                return false;
            }

            // Id is read separately because it can throw, for example if the process has already
            // exited. A failure only leaves -1 in the log.
            try
            {
                id = process.Id;
            }
            catch (Exception)
            {
            }

            LogMessage($"Process started: id: {id}");

            return true;
        }

        void LogMessage(ProcessStartInfo info)
        {
            LogMessage(info.FileName + " " + info.Arguments);
        }

        /// <summary>
        /// Stamps the message with local time in sortable "s" format. It then writes the line to
        /// Trace, flushing at once, and to the supplied logger.
        /// </summary>
        public void LogMessage(string message)
        {
            var text = $"{DateTime.Now:s}: {message}";

            Trace.WriteLine(text);
            Trace.Flush();

            _logger(text);
        }
    }
}
