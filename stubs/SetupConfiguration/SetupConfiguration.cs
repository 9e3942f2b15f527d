// Stands in for Visual Studio's setup configuration, the COM server behind SetupConfiguration that
// Visual Studio's installer registers, and for the interop types through which a program calls it
// (only the members that the combined installer (005) calls). Mono creates no COM class, so this
// assembly takes the interop assembly's place beside the program.
// Its setting is Mono's registry: the server counts as registered while
// HKLM\SOFTWARE\Microsoft\VisualStudio\Setup exists, and each subkey of its Instances key is one
// installed instance, with the values InstallationVersion, EnginePath (the folder that holds
// vsixinstaller.exe) and State (a DWORD of InstanceState flags; Complete when absent).
// Records what it was asked in $BELVEFEN_STUB_LOG, as the other stand-ins in stubs/ do.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Microsoft.VisualStudio.Setup.Configuration
{
    [Flags]
    public enum InstanceState : uint
    {
        None = 0,
        Local = 1,
        Registered = 2,
        Complete = uint.MaxValue
    }

    public interface ISetupInstance
    {
        string GetInstallationVersion();
    }

    public interface ISetupInstance2 : ISetupInstance
    {
        new string GetInstallationVersion();
        InstanceState GetState();
        string GetEnginePath();
    }

    public interface IEnumSetupInstances
    {
        void Next(int celt, ISetupInstance[] rgelt, out int pceltFetched);
    }

    public interface ISetupConfiguration
    {
    }

    public interface ISetupConfiguration2 : ISetupConfiguration
    {
        IEnumSetupInstances EnumAllInstances();
    }

    public interface ISetupHelper
    {
        ulong ParseVersion(string pwszVersion);
    }

    [CoClass(typeof(SetupConfigurationClass))]
    public interface SetupConfiguration : ISetupConfiguration2, ISetupConfiguration
    {
    }

    public class SetupConfigurationClass : SetupConfiguration, ISetupHelper
    {
        const string SetupKey = @"SOFTWARE\Microsoft\VisualStudio\Setup";
        const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public SetupConfigurationClass()
        {
            Record("SetupConfiguration");

            using (var key = Registry.LocalMachine.OpenSubKey(SetupKey))
            {
                if (key == null)
                {
                    throw new COMException("Class not registered", REGDB_E_CLASSNOTREG);
                }
            }
        }

        public IEnumSetupInstances EnumAllInstances()
        {
            Record("EnumAllInstances");

            using (var key = Registry.LocalMachine.OpenSubKey(SetupKey + @"\Instances"))
            {
                var ids = key == null ? new string[0] : key.GetSubKeyNames();
                return new Instances(ids.Select(id => new Instance(SetupKey + @"\Instances\" + id)).ToArray());
            }
        }

        // Four dot-separated parts of 16 bits each, the first in the highest bits: "17.10" > "17.9".
        public ulong ParseVersion(string pwszVersion)
        {
            var parts = pwszVersion.Split('.');

            if (parts.Length > 4)
            {
                throw new ArgumentException("Version has more than four parts: " + pwszVersion);
            }

            ulong version = 0;

            for (int i = 0; i < 4; i++)
            {
                version = (version << 16) | (i < parts.Length ? ushort.Parse(parts[i]) : 0UL);
            }

            return version;
        }

        internal static void Record(string call)
        {
            var log = Environment.GetEnvironmentVariable("BELVEFEN_STUB_LOG") ?? "/tmp/belvefen-stubs.log";
            File.AppendAllText(log, "SetupConfiguration: " + call + Environment.NewLine);
        }

        sealed class Instances : IEnumSetupInstances
        {
            readonly ISetupInstance[] _instances;
            int _next;

            public Instances(ISetupInstance[] instances)
            {
                _instances = instances;
            }

            public void Next(int celt, ISetupInstance[] rgelt, out int pceltFetched)
            {
                pceltFetched = Math.Min(celt, _instances.Length - _next);
                Array.Copy(_instances, _next, rgelt, 0, pceltFetched);
                _next += pceltFetched;
            }
        }

        sealed class Instance : ISetupInstance2
        {
            readonly string _version, _enginePath;
            readonly InstanceState _state;

            public Instance(string keyName)
            {
                using (var key = Registry.LocalMachine.OpenSubKey(keyName))
                {
                    _version = (string)key.GetValue("InstallationVersion", "");
                    _enginePath = (string)key.GetValue("EnginePath", "");
                    _state = (InstanceState)(int)key.GetValue("State", -1);
                }
            }

            public string GetInstallationVersion() => _version;

            public InstanceState GetState() => _state;

            public string GetEnginePath()
            {
                Record("GetEnginePath " + _version);
                return _enginePath;
            }
        }
    }
}
