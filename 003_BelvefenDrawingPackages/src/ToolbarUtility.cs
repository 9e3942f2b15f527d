using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Belvefen.Drawing.Packages
  {
  // This members of this class allow us to make calls from VG.net into Visual Studio.  The members must
  // be static, since our package may not be instantiated.
  public class ToolbarUtility
    {
    // Private members.
    private static readonly string[] _zoomLevels = new[] {"400%", "200%", "150%", "100%", "75%", "25%", "10%", ZoomToFit, ZoomToSelected};
    /// <summary>
    /// Reused across updates and copied into _activeGroupsArray, since the drop-down list needs a
    /// string array.
    /// </summary>
    private static readonly List<string> _activeGroups = new List<string>();

    private static ToolbarPackage _package;
    private static OleMenuCommandService _menuCommandService;
    private static IVsMonitorSelection _monitorSelection;
    /// <summary>
    /// Zero until InitializeContext succeeds; ToolbarSetVisible then passes that zero cookie
    /// through unchanged.
    /// </summary>
    private static uint _drawingContextCookie;
    /// <summary>
    /// True only while the drawing context menu is open; ShowContextMenu blocks until the menu
    /// closes, and the finally resets it even on error.
    /// </summary>
    private static bool _popUpDisplayed;

    private static string[] _activeGroupsArray;
    private static string _zoomLevel;
    private static string _activeGroup;

    // Public methods and properties.

    // VG.net can receive the following events to update the command's state, or to receive notification
    // that a command has been invoked.
    [CLSCompliant (false)]
    public static event CommandStatusHandler CommandStatus;
    [CLSCompliant (false)]
    public static event ExecuteCommandHandler ExecuteCommand;

    public static string ZoomToFit       {get {return "To Fit";}}
    public static string ZoomToSelected  {get {return "Selected Objects";}}
    public static string None            {get {return "(none)";}}
    public static string NewGroup        {get {return "New Group...";}}

    public static bool PopUpDisplayed
      {
      get {return _popUpDisplayed;}
      }

    // Under VG.net, the package will be instantiated when loaded, and its menu command service will
    // already exist.  Under standalone VSPackage, however, we have to request the existing instance
    // of the package.  If the package does not exist yet, it will be created and sited (a callback
    // that you override to tell the package who its container is).
    private static OleMenuCommandService MenuCommandService
      {
      // Cached after the first lookup; stays null and is retried on each access while the package
      // is not loaded.
      get {return _menuCommandService ?? (_menuCommandService=GetService<IMenuCommandService>() as OleMenuCommandService);}
      }

    private static IVsMonitorSelection MonitorSelection
      {
      get {return _monitorSelection ?? (_monitorSelection=GetService<IVsMonitorSelection>());}
      }

    /// <summary>
    /// A non-null _package marks the work done, so repeat calls are no-ops; a failed package load
    /// leaves it null so a later call can try again.
    /// </summary>
    public static void Initialize (IServiceProvider provider)
      {
      if (provider == null)
        throw new ArgumentNullException ("provider");

      if (_package != null)
        // already initialized, return
        return;

      // Cleared before loading so services cached from an earlier, disposed package are not
      // reused.
      _menuCommandService = null;
      _monitorSelection   = null;

      // load VG.net Vs package
      _package = LoadPackage (provider);
      if (_package == null)
        {
        Trace.WriteLine ("Failed to load VG.net ToolbarPackage.");
        return;
        }

      // Context must come before AddCommands so the toolbar visibility cookie exists before any
      // buttons are registered.
      InitializeContext();
      AddCommands();
      }

    public static void ShowCommandBar()
      {
      ToolbarSetVisible (true);
      }

    public static void HideCommandBar()
      {
      ToolbarSetVisible(false);
      }

    // Show the drawing context popup-menu at the requested location.
    public static void ShowPopUp (int x, int y)
      {
      _popUpDisplayed = true;
      try {MenuShowContextMenu (Menus.Context, x, y, "ShowPopup");}
      finally {_popUpDisplayed = false;}
      }

    // Show the drawing context popup-menu for points at the requested location.
    // Don't set _popUpDisplayed here because this popup isn't a drawing mode and can be interacted with.
    public static void ShowPointPopUp (int x, int y)
      {
      MenuShowContextMenu (Menus.PointContext, x, y, "ShowPointPopup");
      }

    public static void UpdateZoomLevel (string levelString)
      {
      // Null falls back to index 3, which is "100%".
      _zoomLevel = levelString ?? _zoomLevels[3];
      }

    public static void UpdateTopGroups (StringCollection groups, string active)
      {
      try
        {
        _activeGroups.Clear();
        // The two fixed entries always lead the list, so group names start at index 2.
        _activeGroups.Add (None);
        _activeGroups.Add (NewGroup);
        foreach (string group in groups)
          _activeGroups.Add (group);
        _activeGroupsArray = _activeGroups.ToArray();
        // A null active group shows as "(none)" so the combo never gets a null value, which
        // ComboInvoked would reject.
        _activeGroup = active ?? None;
        }
      catch (Exception x)
        {
        TraceException (x, "UpdateTopGroups");
        }
      }

    public static void UpdateActiveGroup (string name)
      {
      _activeGroup = name ?? None;
      }

    // Called when the package is disposed.
    internal static void PackageDisposed()
      {
      _package = null;
      _menuCommandService = null;
      }

    // Private static methods.

    // Get the toolbar package.
    private static ToolbarPackage LoadPackage (IServiceProvider provider)
      {
      return provider.GetService (typeof(ToolbarPackage)) as ToolbarPackage;
      }

    private static T GetService<T>() where T : class
      {
      // Returns null until Initialize has loaded the package.
      return _package == null ? null : ((IServiceProvider) _package).GetService (typeof(T)) as T;
      }

    // Get the command group and command.
    private static void InitializeContext()
      {
      IVsMonitorSelection cmdui = MonitorSelection;
      if (cmdui == null)
        return;

      Guid g = GuidList.guidDrawingContext;
      // Only fetches the cookie; the context stays off until ShowCommandBar sets it.
      cmdui.GetCmdUIContextCookie (ref g, out _drawingContextCookie);
      }

    // Add the toolbar's commands.
    private static void AddCommands()
      {
      // Defaults are reset on every AddCommands call, even when commands already exist and the
      // method returns early.
      _zoomLevel = _zoomLevels[3];
      _activeGroupsArray = new[] {None, NewGroup};
      _activeGroup = None;

      OleMenuCommandService s = MenuCommandService;
      // FindCommand on the toolbar id guards against registering the same ids twice, which the
      // command service would reject.
      if (s == null || s.FindCommand (Menus.Toolbar) != null)
        // No menu command service or commands already exist.
        return;

      AddMenu (Menus.Toolbar);
      AddMenu (Menus.Context);
      AddMenu (Menus.PointContext);
      // GetList commands carry no ControlID, so they are plain OleMenuCommands outside the enum
      // loop.
      s.AddCommand (new OleMenuCommand (ZoomLevelGetList, Commands.ZoomLevelGetList));
      s.AddCommand (new OleMenuCommand (ActiveGroupGetList, Commands.ActiveGroupGetList));

      // Add a command for each of the toolbar's buttons.  cid is our (internal) ControlID, probably not needed,
      // but:
      // - the ZoomLevel handler needs to tell VS to use the addtional OnBeforeQueryStatus handler above
      // - the ActiveGroup commands are QueryStatus methods (not Exec methods) accessed from the DropDown button
      foreach (ControlID cid in Enum.GetValues (typeof(ControlID)))
        if (cid == ControlID.ZoomLevel)
          s.AddCommand (new CustomCommand (cid, ZoomLevel, CustomCommandBeforeQueryStatus));
        else if (cid == ControlID.ActiveGroup)
          s.AddCommand (new CustomCommand (cid, ActiveGroup, CustomCommandBeforeQueryStatus));
        else
          AddCustomCommand (cid);
      }

    // Add an OLE-style command to VG.net.
    private static void AddMenu (CommandID id)
      {
      MenuCommandService.AddCommand (new OleMenuCommand (null, id));
      }

    // Add a command to VG.net's menu command service which will invoke this object
    // when the toolbar buttons are clicked.
    private static void AddCustomCommand (ControlID controlId)
      {
      MenuCommandService.AddCommand (new CustomCommand (controlId, CustomCommandInvoked, CustomCommandBeforeQueryStatus));
      }

    /// <summary>
    /// With no CommandStatus subscriber every button is disabled, so the toolbar stays inert until
    /// the designer hooks in.
    /// </summary>
    private static void CustomCommandBeforeQueryStatus (object sender, EventArgs e)
      {
      var cmd = (CustomCommand) sender;
      if (CommandStatus != null)
        CommandStatus (cmd);
      else
        cmd.Enabled = false;
      }

    // React to custom button click.
    private static void CustomCommandInvoked (object sender, EventArgs e)
      {
      var cmd = (CustomCommand) sender;

      // VG.net will update the ZoomLevel combobox's command status (via QueryStatus) just before displaying
      // the popup menu.  You could check whether cmd.ControlID equals ControlId.Zoom, and call QueryStatus
      // then to update the zoom list AND display the popup, without needing a Before/After callback.
      // BUT VS doesn't permit custom commands within dropdown buttons, even if you notify VG.Net by returning
      // 0 from this handler!?  That also means you can't just modify the combo's defaults, and reply with
      // -1 or -2, as that would do no good!  So instead we'll use two callbacks, ZoomGetList and ZoomExec
      // to accomplish the same (tho the only way to display this menu in the proper location was by
      // directly querying the OleMenuCmdEventArgs passed in: that's only called by VG.Net if these
      // callbacks are used).
      var args = e as OleMenuCmdEventArgs;
      // Without OleMenuCmdEventArgs or a subscriber the click is dropped; a null InValue becomes
      // an empty parameter.
      if (args == null || ExecuteCommand == null)
        return;

      string param = "";

      object objIn = args.InValue;
      if (objIn != null)
        param = objIn.ToString();

      ExecuteCommand (cmd, param);
      }

    // ControlID.ZoomLevelGetList, use callbacks instead of before/after
    private static void ZoomLevelGetList (object sender, EventArgs e)
      {
      ComboGetList (sender, e, _zoomLevels);
      }

    private static void ZoomLevel (object sender, EventArgs e)
      {
      ComboInvoked (sender, e, ref _zoomLevel);
      }

    // Controlid.ActiveGroupGetList, use callbacks instead of before/after
    private static void ActiveGroupGetList (object sender, EventArgs e)
      {
      ComboGetList (sender, e, _activeGroupsArray);
      }

    private static void ActiveGroup (object sender, EventArgs e)
      {
      ComboInvoked (sender, e, ref _activeGroup);
      }

    /// <summary>
    /// Only answers when the shell supplies an output buffer; the whole string array is written as
    /// one VARIANT.
    /// </summary>
    private static void ComboGetList (object sender, EventArgs e, string[] values)
      {
      var args = e as OleMenuCmdEventArgs;
      if (args == null)
        return;

      IntPtr outValue = args.OutValue;
      if (outValue != IntPtr.Zero)
        // Return allowable ZoomLevels (this will be placed in the VG.Net dropdown box (per VSCT file).
        Marshal.GetNativeVariantForObject (values, outValue);
      }

    /// <summary>
    /// The field must already hold a value, which Initialize guarantees through AddCommands.
    /// </summary>
    private static void ComboInvoked (object sender, EventArgs e, ref string field)
      {
      if (field == null)
        throw new ArgumentOutOfRangeException ("field");

      var cmd = (CustomCommand) sender;
      var args = e as OleMenuCmdEventArgs;
      if (args == null)
        return;

      IntPtr outValue = args.OutValue;
      var inValue = args.InValue as string;

      // A non-zero OutValue is a query for the current text, while an InValue is the user's
      // choice; the field is updated even with no ExecuteCommand subscriber.
      if (outValue != IntPtr.Zero)
        // Return anticipated ZoomLevel
        Marshal.GetNativeVariantForObject (field, outValue);
      else if (inValue != null)
        {
        // Update user-specified Zoom
        field = inValue;
        if (ExecuteCommand != null)
          ExecuteCommand (cmd, field);
        }
      }

    // Changes the state of the command bar: if true then turn it on, if false turn it off.
    private static void ToolbarSetVisible (bool value)
      {
      IVsMonitorSelection cmdui = MonitorSelection;
      if (cmdui == null)
        return;

      // Setting the context to 1 shows the toolbar bound to it and 0 hides it.
      try {cmdui.SetCmdUIContext (_drawingContextCookie, value ? 1 : 0);}
      catch (Exception e) {TraceException (e, "ToolbarSetVisible");}
      }

    private static void MenuShowContextMenu (CommandID id, int x, int y, string method)
      {
      OleMenuCommandService mcs = MenuCommandService;
      if (mcs != null)
        try {mcs.ShowContextMenu (id, x, y);}
        catch (Exception e) {TraceException (e, method);}
      }

    private static void TraceException (Exception e, string function)
      {
      // Only traces; callers continue as if the call had no effect.
      Trace.WriteLine (e.Message + "\n" + e.StackTrace.ToString(), "Exception: " + function);
      }
    }
  }
