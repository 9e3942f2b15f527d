using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.InteropServices;
using Belvefen.Drawing.Packages;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using VisualStudio.StandIn;
using Xunit;

// 003's toolbar run as Visual Studio runs it, on the stand-in of its host (stubs/VisualStudio): the
// shell loads and sites ToolbarPackage, and every call is made on the shell's UI thread. The
// subscribers here take the designer's place (RootDesigner.UpdateCustomCommand/ExecuteCustomCommand,
// joined by 002's DesignerEventBinder). ToolbarUtility is static: the tests run one at a time (one
// collection), and each closes its package, which lets the next test initialize again.
[Collection("Toolbar")]
public class ToolbarTests : IDisposable
{
    /// <summary>
    /// A new shell per test instance, so no test sees another's loaded package or recorded calls.
    /// </summary>
    readonly ShellStandIn shell = new ShellStandIn();
    readonly List<string> executed = new List<string>();
    readonly CommandStatusHandler status;
    readonly ExecuteCommandHandler execute;

    public ToolbarTests()
    {
        shell.RegisterPackage(typeof(ToolbarPackage));
        // Records "ControlID parameter". A null parameter concatenates as empty, giving "ZoomIn "
        // with a trailing space.
        execute = (command, parameter) => executed.Add(command.ControlID + " " + parameter);
        // Every command is enabled except Ungroup, and only EditPoints is checked; QueryStatus
        // reports these as ENABLED and LATCHED.
        status = command => { command.Enabled = command.ControlID != ControlID.Ungroup; command.Checked = command.ControlID == ControlID.EditPoints; };
    }

    /// <summary>
    /// The events are static and outlive this instance, so both handlers come off before the shell
    /// closes. Left on, a later test without subscribers would still see commands enabled and run.
    /// </summary>
    public void Dispose()
    {
        ToolbarUtility.ExecuteCommand -= execute;
        ToolbarUtility.CommandStatus -= status;
        shell.Dispose();
    }

    // As RootDesigner's LoadComplete does: the designer's handlers are joined, then Initialize.
    OleMenuCommandService Initialize(bool subscribe = true)
    {
        // Handlers are joined before Initialize, in the order the designer uses.
        if (subscribe)
        {
            ToolbarUtility.ExecuteCommand += execute;
            ToolbarUtility.CommandStatus += status;
        }
        OnUIThread(() => ToolbarUtility.Initialize(shell));
        // Initialize must have loaded exactly one package; Single throws otherwise.
        var package = (System.IServiceProvider)shell.LoadedPackages.Single();
        return (OleMenuCommandService)package.GetService(typeof(IMenuCommandService));
    }

    static void OnUIThread(Action action) => UIThreadStandIn.Invoke(action);

    static T OnUIThread<T>(Func<T> function) => UIThreadStandIn.Invoke(function);

    /// <summary>
    /// BringToFront and SendToBack use the standard command IDs. Every other ControlID needs a
    /// same-named static field on Commands, or GetField returns null and the lookup throws.
    /// </summary>
    static CommandID IdOf(ControlID id) =>
        id == ControlID.BringToFront ? StandardCommands.BringToFront :
        id == ControlID.SendToBack ? StandardCommands.SendToBack :
        (CommandID)typeof(Commands).GetField(id.ToString()).GetValue(null);

    // As Visual Studio asks: IOleCommandTarget.QueryStatus on the menu command service.
    static OLECMDF QueryStatus(OleMenuCommandService service, CommandID id) => OnUIThread(() =>
    {
        Guid group = id.Guid;
        var commands = new[] { new OLECMD { cmdID = (uint)id.ID } };
        // 0 is S_OK.
        Assert.Equal(0, ((IOleCommandTarget)service).QueryStatus(ref group, 1, commands, IntPtr.Zero));
        return (OLECMDF)commands[0].cmdf;
    });

    // As Visual Studio runs a command or a drop-down's choice: IOleCommandTarget.Exec on the menu
    // command service, the choice in an input VARIANT.
    static void Invoke(OleMenuCommandService service, CommandID id, object arg) => Exec(service, id, arg, false);

    // As the shell asks a drop-down for its text or its list: Exec with an output VARIANT.
    static object Query(OleMenuCommandService service, CommandID id) => Exec(service, id, null, true);

    static object Exec(OleMenuCommandService service, CommandID id, object arg, bool query) => OnUIThread(() =>
    {
        Guid group = id.Guid;
        // 64 bytes is more than one VARIANT takes: 16 bytes in a 32-bit process and 24 in a 64-bit
        // one.
        IntPtr variant = Marshal.AllocCoTaskMem(64);
        try
        {
            // Initializes the buffer even for a query; a null argument writes an empty VARIANT.
            Marshal.GetNativeVariantForObject(arg, variant);
            // A choice goes in as the input pointer, and a query passes the buffer as the output
            // pointer, with the other being IntPtr.Zero. Which pointer is set is how a combo tells
            // a choice from a question.
            int hr = ((IOleCommandTarget)service).Exec(ref group, (uint)id.ID, 0, query ? IntPtr.Zero : variant, query ? variant : IntPtr.Zero);
            Assert.Equal(0, hr);
            return query ? Marshal.GetObjectForNativeVariant(variant) : null;
        }
        finally { Marshal.FreeCoTaskMem(variant); }
    });

    [Fact]
    public void InitializeRegistersEveryCommand_AndInvocationAndStatusReachTheDesigner()
    {
        var service = Initialize();

        // Every ControlID must be registered and come back as a CustomCommand with the same ID.
        foreach (ControlID id in Enum.GetValues(typeof(ControlID)))
            Assert.Equal(id, ((CustomCommand)service.FindCommand(IdOf(id))).ControlID);
        foreach (var id in new[] { Menus.Toolbar, Menus.Context, Menus.PointContext, Commands.ZoomLevelGetList, Commands.ActiveGroupGetList })
            Assert.NotNull(service.FindCommand(id));

        Invoke(service, Commands.ZoomLevel, "200%");
        Invoke(service, Commands.ZoomLevel, ToolbarUtility.ZoomToFit);
        Invoke(service, Commands.ActiveGroup, ToolbarUtility.NewGroup);
        Assert.Equal(new[] { "ZoomLevel 200%", "ZoomLevel To Fit", "ActiveGroup New Group..." }, executed);

        // Always supported; enabled and latched follow the status handler set in the constructor.
        Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_LATCHED, QueryStatus(service, Commands.EditPoints));
        Assert.Equal(OLECMDF.OLECMDF_SUPPORTED, QueryStatus(service, Commands.Ungroup));
    }

    [Collection("Toolbar")]
    public class Hosting : IDisposable
    {
        /// <summary>
        /// Each nested class builds its own ToolbarTests and so its own shell. Sharing the
        /// collection keeps them from running alongside each other on the static state.
        /// </summary>
        readonly ToolbarTests t = new ToolbarTests();
        public void Dispose() => t.Dispose();

        // The package is created and sited by the shell on demand, and its
        // own menu command service is the SDK's OleMenuCommandService.
        [Fact]
        public void TheShellLoadsThePackageWhenItIsAskedFor()
        {
            // Asking the shell for the package type is what loads it.
            var package = OnUIThread(() => t.shell.GetService(typeof(ToolbarPackage)));
            Assert.IsType<ToolbarPackage>(package);
            Assert.Contains("LoadPackage " + typeof(ToolbarPackage).FullName, t.shell.Calls);
            Assert.IsType<OleMenuCommandService>(((System.IServiceProvider)package).GetService(typeof(IMenuCommandService)));
        }

        [Fact]
        public void InitializeTwiceIsANoOp()
        {
            var service = t.Initialize();
            var other = new ShellStandIn();
            // A second Initialize, even with another provider, makes no call on it and keeps the
            // first package's service.
            OnUIThread(() => ToolbarUtility.Initialize(other));
            Assert.Empty(other.Calls);
            Assert.Same(service, ((System.IServiceProvider)t.shell.LoadedPackages.Single()).GetService(typeof(IMenuCommandService)));
        }

        [Fact]
        public void AProviderWithoutThePackageLeavesInitializeToALaterCall()
        {
            // This provider has no ToolbarPackage registered, so Initialize does not take hold.
            // The later call with the registered shell still registers the commands.
            OnUIThread(() => ToolbarUtility.Initialize(new ShellStandIn()));
            var service = t.Initialize();
            Assert.NotNull(service.FindCommand(Commands.ZoomIn));
            // A null provider is refused even off the UI thread.
            Assert.Throws<ArgumentNullException>(() => ToolbarUtility.Initialize(null));
        }
    }

    [Collection("Toolbar")]
    public class Commanding : IDisposable
    {
        readonly ToolbarTests t = new ToolbarTests();
        public void Dispose() => t.Dispose();

        [Fact]
        public void AButtonHasAnEmptyParameterUnlessOneIsGiven()
        {
            var service = t.Initialize();
            Invoke(service, Commands.ZoomIn, null);
            // A non-string parameter is recorded in its text form, "3".
            Invoke(service, StandardCommands.BringToFront, 3);
            // As code runs a command: GlobalInvoke. Buttons only: OleMenuCommand.Invoke(object) gives a
            // drop-down an OutValue of -1 (NativeMethods.InvalidIntPtr), which ComboInvoked writes to.
            OnUIThread(() => Assert.True(service.GlobalInvoke(Commands.SplitPath, "x")));
            Assert.Equal(new[] { "ZoomIn ", "BringToFront 3", "SplitPath x" }, t.executed);
        }

        [Fact]
        public void WithoutAStatusSubscriberEveryCommandIsDisabled_AndClicksGoNowhere()
        {
            // Without a status subscriber, commands stay disabled, so Exec on them records
            // nothing.
            var service = t.Initialize(subscribe: false);
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED, QueryStatus(service, Commands.ZoomIn));
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED, QueryStatus(service, Commands.ActiveGroup));
            Invoke(service, Commands.ZoomIn, null);
            Assert.Empty(t.executed);
        }
    }

    [Collection("Toolbar")]
    public class DropDowns : IDisposable
    {
        readonly ToolbarTests t = new ToolbarTests();
        public void Dispose() => t.Dispose();

        [Fact]
        public void TheComboAnswersWhatWasLastSetOrChosen_AndAQueryIsNoChoice()
        {
            var service = t.Initialize();
            // Before any update, the combos answer their defaults.
            Assert.Equal("100%", Query(service, Commands.ZoomLevel));
            Assert.Equal("(none)", Query(service, Commands.ActiveGroup));
            ToolbarUtility.UpdateZoomLevel("37.50%");
            ToolbarUtility.UpdateActiveGroup("Group2");
            Assert.Equal("37.50%", Query(service, Commands.ZoomLevel));
            Assert.Equal("Group2", Query(service, Commands.ActiveGroup));
            // A choice is both passed to the designer and kept as the combo's text.
            Invoke(service, Commands.ZoomLevel, "150%");
            Assert.Equal("150%", Query(service, Commands.ZoomLevel));
            Assert.Equal(new[] { "ZoomLevel 150%" }, t.executed);
        }

        [Fact]
        public void NullUpdatesFallBackToTheDefaults()
        {
            var service = t.Initialize();
            ToolbarUtility.UpdateZoomLevel(null);
            // A null active group shows "(none)" even with top groups listed.
            ToolbarUtility.UpdateTopGroups(new StringCollection { "Group1" }, null);
            Assert.Equal("100%", Query(service, Commands.ZoomLevel));
            Assert.Equal("(none)", Query(service, Commands.ActiveGroup));
        }

        [Fact]
        public void TheListsAreTheZoomLevelsAndTheTopGroups()
        {
            var service = t.Initialize();
            Assert.Equal(new[] { "400%", "200%", "150%", "100%", "75%", "25%", "10%", "To Fit", "Selected Objects" }, Query(service, Commands.ZoomLevelGetList));
            Assert.Equal(new[] { "(none)", "New Group..." }, Query(service, Commands.ActiveGroupGetList));
            ToolbarUtility.UpdateTopGroups(new StringCollection { "Group1", "Group2" }, "Group2");
            // Top groups follow the two fixed entries, in the order given.
            Assert.Equal(new[] { "(none)", "New Group...", "Group1", "Group2" }, Query(service, Commands.ActiveGroupGetList));
            Assert.Equal("Group2", Query(service, Commands.ActiveGroup));
        }
    }

    [Collection("Toolbar")]
    public class HostUI : IDisposable
    {
        readonly ToolbarTests t = new ToolbarTests();
        public void Dispose() => t.Dispose();

        [Fact]
        public void TheCommandBarIsTheDrawingContextTurnedOnAndOff()
        {
            t.Initialize();
            OnUIThread(() => ToolbarUtility.ShowCommandBar());
            Assert.True(t.shell.MonitorSelection.IsActive(GuidList.guidDrawingContext));
            OnUIThread(() => ToolbarUtility.HideCommandBar());
            Assert.False(t.shell.MonitorSelection.IsActive(GuidList.guidDrawingContext));
            // Showing and hiding set the same UI context cookie to 1 and then 0.
            uint cookie = t.shell.MonitorSelection.CookieOf(GuidList.guidDrawingContext);
            Assert.Equal(new[] { "SetCmdUIContext " + cookie + " 1", "SetCmdUIContext " + cookie + " 0" },
                t.shell.MonitorSelection.Calls.Where(c => c.StartsWith("SetCmdUIContext")));
        }

        [Fact]
        public void PopUpsGoToTheShell_AndOnlyTheDrawingMenuCountsAsDisplayed()
        {
            t.Initialize();
            var displayed = new List<bool>();
            // Records PopUpDisplayed while each menu is open: true for the 0x102 menu, false for
            // the 0x103 point menu, and false again after both close.
            t.shell.UIShell.WhileMenuOpen = _ => displayed.Add(ToolbarUtility.PopUpDisplayed);
            OnUIThread(() => ToolbarUtility.ShowPopUp(120, 45));
            OnUIThread(() => ToolbarUtility.ShowPointPopUp(7, 8));
            Assert.Equal(new[]
            {
                "ShowContextMenu " + GuidList.guidObjects.ToString("B") + " 0x102 at 120,45",
                "ShowContextMenu " + GuidList.guidObjects.ToString("B") + " 0x103 at 7,8",
            }, t.shell.UIShell.ContextMenus.Select(m => m.ToString()));
            Assert.Equal(new[] { true, false }, displayed);
            Assert.False(ToolbarUtility.PopUpDisplayed);
        }
    }
}
