using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Belvefen.VGCombinedInstaller;
using Microsoft.Win32;
using Xunit;

// The combined installer's actions run on the stand-ins in stubs/, pointed at by Mono's registry,
// PATH and the files laid beside the program; everything set here is put back on Dispose.
public class InstallerTests : IDisposable
{
    /// <summary>
    /// The value under the key holds the product folder the Installer reads.
    /// </summary>
    const string Vendor = @"Software\Belvefen Software Corporation", Key = Vendor + @"\VG.net", Value = "VG.net 12";
    const string VisualStudioSetup = @"SOFTWARE\Microsoft\VisualStudio\Setup";

    /// <summary>
    /// The Installer looks for .msi files in its own assembly's folder, so the tests lay them
    /// there.
    /// </summary>
    static readonly string BaseDir = Path.GetDirectoryName(typeof(Installer).Assembly.Location);
    static readonly string Stubs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs");

    /// <summary>
    /// xUnit makes a new instance per test, so each test gets its own product folder.
    /// </summary>
    readonly string _product = Path.Combine(Path.GetTempPath(), "vgnet-" + Guid.NewGuid().ToString("N"));
    readonly string _stubLog;
    /// <summary>
    /// Field initialisers run before the constructor body, so the missing keys and the previous
    /// value are recorded before SetVGPath creates anything.
    /// </summary>
    readonly string _createdKey = FirstMissingKey(Vendor, Key);
    readonly string _createdSetupKey = FirstMissingKey(@"SOFTWARE\Microsoft", @"SOFTWARE\Microsoft\VisualStudio", VisualStudioSetup);
    /// <summary>
    /// This is null when the key or the value is absent. Dispose then deletes the value rather than
    /// writing it back.
    /// </summary>
    readonly object _previousValue = Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + Key, Value, null);
    readonly string _path = Environment.GetEnvironmentVariable("PATH");
    readonly List<string> _log = new List<string>();
    readonly List<string> _laid = new List<string>();

    public InstallerTests()
    {
        // The log sits in the product folder, so Directory.Delete in Dispose removes it with the
        // rest.
        _stubLog = Path.Combine(_product, "stubs.log");
        Directory.CreateDirectory(Path.Combine(_product, "doc"));
        File.Copy(Path.Combine(Stubs, "HelpLibraryManagerLauncher.exe"), Path.Combine(_product, "doc", "HelpLibraryManagerLauncher.exe"));
        File.WriteAllText(Path.Combine(_product, "doc", "HelpContentSetup.msha"), "");
        File.WriteAllText(Path.Combine(_product, "Belvefen.Drawing.Packages.vsix"), "");
        SetVGPath(_product);
        Environment.SetEnvironmentVariable("PATH", Stubs + Path.PathSeparator + _path);
        Environment.SetEnvironmentVariable("BELVEFEN_STUB_LOG", _stubLog);
        Environment.SetEnvironmentVariable("BELVEFEN_STUB_EXIT", "3");
    }

    public void Dispose()
    {
        // A key this test created is removed whole; a key that already existed only gets its old
        // value back.
        if (_createdKey != null)
        {
            Registry.LocalMachine.DeleteSubKeyTree(_createdKey, false);
        }
        else
        {
            SetVGPath(_previousValue);
        }

        if (_createdSetupKey != null)
        {
            Registry.LocalMachine.DeleteSubKeyTree(_createdSetupKey, false);
        }

        Environment.SetEnvironmentVariable("PATH", _path);
        Environment.SetEnvironmentVariable("BELVEFEN_STUB_LOG", null);
        Environment.SetEnvironmentVariable("BELVEFEN_STUB_EXIT", null);
        // Removes the .msi copies laid beside the program, which Directory.Delete on the product
        // folder does not reach.
        _laid.ForEach(File.Delete);
        Directory.Delete(_product, true);
    }

    // The outermost of the nested keys that the test will create, which Dispose deletes.
    static string FirstMissingKey(params string[] keys) =>
        keys.FirstOrDefault(k => { using (var r = Registry.LocalMachine.OpenSubKey(k)) return r == null; });

    // Flushed, as Mono's registry reads the Installer's spelling of the key (with a trailing \) from disk.
    static void SetVGPath(object path)
    {
        using (var key = Registry.LocalMachine.CreateSubKey(Key))
        {
            if (path == null) key.DeleteValue(Value, false); else key.SetValue(Value, path);
            key.Flush();
        }
    }

    string LayMsi(string name)
    {
        var path = Path.Combine(BaseDir, name);
        // Overwrites, so a copy left beside the program by an earlier run does not fail the copy.
        File.Copy(Path.Combine(Stubs, "VGDotNet12.msi"), path, true);
        _laid.Add(path);
        return path;
    }

    void LayDesignAssembly()
    {
        Directory.CreateDirectory(Path.Combine(_product, "bin", "DesignTime"));
        File.WriteAllText(Path.Combine(_product, "bin", "DesignTime", "Belvefen.Drawing.Design.dll"), "");
    }

    // Registers a Visual Studio instance with the setup configuration stand-in; its engine folder
    // holds the vsixinstaller.exe stand-in.
    string RegisterVisualStudio(string version, int state = -1)
    {
        var engine = Path.Combine(_product, "engine-" + version);
        Directory.CreateDirectory(engine);
        File.Copy(Path.Combine(Stubs, "vsixinstaller.exe"), Path.Combine(engine, "vsixinstaller.exe"));

        // Each instance is a subkey under a new GUID. A State of -1 has every bit set, so the
        // instance counts as consistent; a test passes 3 to make one that does not.
        using (var key = Registry.LocalMachine.CreateSubKey(VisualStudioSetup + @"\Instances\" + Guid.NewGuid().ToString("N")))
        {
            key.SetValue("InstallationVersion", version);
            key.SetValue("EnginePath", engine);
            key.SetValue("State", state);
        }

        return engine;
    }

    Installer NewInstaller() => new Installer(null, _log.Add);

    /// <summary>
    /// The action must report that it started, and its callback must deliver an exit code within 20
    /// seconds. This way a host that never exits fails the test instead of hanging it.
    /// </summary>
    static int Run(Func<Action<int>, bool> action)
    {
        var exit = new TaskCompletionSource<int>();
        Assert.True(action(code => exit.TrySetResult(code)));
        Assert.True(exit.Task.Wait(TimeSpan.FromSeconds(20)));
        return exit.Task.Result;
    }

    string[] StubCalls() => File.Exists(_stubLog) ? File.ReadAllLines(_stubLog) : new string[0];

    [Fact]
    public void EachActionStartsItsHostWithTheArgumentsItBuildsAndReportsTheExitCode()
    {
        var msi = LayMsi("VGDotNet12.msi");
        RegisterVisualStudio("17.9.34607.119");
        // Of the two 17.x instances, the vsixinstaller.exe used comes from 17.10's engine, not
        // 17.9's.
        var engine = RegisterVisualStudio("17.10.35004.147");
        var installer = NewInstaller();

        // Before the design-time assembly is laid, Install starts the .msi itself; afterwards the
        // expected calls show msiexec /f, a repair.
        Assert.Equal(3, Run(done => installer.BeginMSIAction(MSIAction.Install, done)));
        LayDesignAssembly();
        Assert.Equal(3, Run(done => installer.BeginMSIAction(MSIAction.Install, done)));
        Assert.Equal(3, Run(done => installer.BeginMSIAction(MSIAction.Uninstall, done)));
        Assert.Equal(3, Run(installer.BeginInstallDocumentation));
        Assert.Equal(3, Run(installer.BeginInstallVsix));
        Assert.Equal(3, Run(installer.BeginUninstallVsix));

        // The setup configuration is enumerated again for each of the two VSIX actions.
        var setup = new[] { "SetupConfiguration: SetupConfiguration", "SetupConfiguration: EnumAllInstances", "SetupConfiguration: GetEnginePath 17.10.35004.147" };
        var launcher = $"HelpLibraryManagerLauncher.exe cwd={_product} [/viewerVersion] [2.3] [/locale] [en-us] ";
        Assert.Equal(new[]
        {
            $"VGDotNet12.msi cwd={BaseDir}",
            $"msiexec.exe cwd={BaseDir} [/f] [{msi}] [/qn]",
            $"msiexec.exe cwd={BaseDir} [/x] [{msi}] [/qn]",
            launcher + "[/wait] [0] [/operation] [uninstall] [/silent] [/catalogName] [VisualStudio15] [/vendor] [Belvefen Software Corporation] [/productName] [VG.net] [/bookList] [VG.net]",
            launcher + $"[/catalogName] [VisualStudio15] [/wait] [0] [/operation] [install] [/sourceUri] [{Path.Combine(_product, "doc", "HelpContentSetup.msha")}]",
        }.Concat(setup).Append($"vsixinstaller.exe cwd={_product} [/a] [{Path.Combine(_product, "Belvefen.Drawing.Packages.vsix")}]")
         .Concat(setup).Append($"vsixinstaller.exe cwd={_product} [/a] [/u:5ecbaf70-620b-4854-b973-12a173fb1284]"), StubCalls());
        Assert.Contains(_log, line => line.EndsWith("vsixinstaller path: " + Path.Combine(engine, "vsixinstaller.exe")));
        Assert.Contains(_log, line => line.EndsWith("exit code: 3"));
    }

    [Fact]
    public void TheMsiIsLookedForBesideTheProgramAndTheFullEditionWins()
    {
        var installer = NewInstaller();
        Assert.False(installer.CanInstallMSI());
        Assert.False(installer.BeginMSIAction(MSIAction.Install, null));
        Assert.Contains(_log, line => line.EndsWith("Could not find a .msi file in: " + BaseDir));
        Assert.Contains(_log, line => line.EndsWith("No .msi file found."));

        // With both the Lite and the full .msi beside the program, the full one is used.
        LayMsi("VGDotNetLite12.msi");
        var full = LayMsi("VGDotNet12.msi");
        LayDesignAssembly();
        Run(done => NewInstaller().BeginMSIAction(MSIAction.Repair, done));
        // Single also asserts that exactly one host was started.
        Assert.Contains($"[{full}]", StubCalls().Single());
    }

    [Fact]
    public void AMissingProductFolderIsReportedAndNothingStarts()
    {
        // The registry names this folder, but it does not exist.
        var missing = _product + "-missing";
        SetVGPath(missing);
        var installer = NewInstaller();
        Assert.False(installer.IsMSIInstalled() || installer.CanInstallVSIX() || installer.CanInstallDocumentation());
        Assert.False(installer.BeginUninstallVsix(null));
        Assert.False(installer.BeginUninstallDocumentation(null));
        // The missing folder is logged exactly twice across the calls above.
        Assert.Equal(2, _log.Count(line => line.EndsWith("Registry indicates VG.net is installed but the directory does not exist: " + missing)));

        // With the value gone, the product counts as not installed at all.
        SetVGPath(null);
        Assert.False(installer.BeginInstallDocumentation(null));
        Assert.Contains(_log, line => line.EndsWith("VG.net 12.9.22930.2017 is not installed."));
        Assert.Empty(StubCalls());
    }

    [Fact]
    public void WithoutAVisualStudioInstanceTheVsixActionsFailAndStartNothing()
    {
        var installer = NewInstaller();
        Assert.False(installer.BeginInstallVsix(null));
        Assert.Contains(_log, line => line.EndsWith("Failed to create SetupConfiguration: is Visual Studio 2022 installed? Try doing a repair if it is already installed."));

        // Only a consistent (Complete, Local and Registered) 17.x instance counts.
        RegisterVisualStudio("16.11.34601.136");
        RegisterVisualStudio("17.8.34330.188", state: 3);
        Assert.False(installer.BeginUninstallVsix(null));
        Assert.Contains(_log, line => line.EndsWith("Visual Studio version 17. is not installed."));
        // Neither VSIX action starts a host when no instance qualifies.
        Assert.DoesNotContain(_log, line => line.Contains("Process started"));
        Assert.DoesNotContain(StubCalls(), line => line.StartsWith("vsixinstaller.exe"));
    }
}
