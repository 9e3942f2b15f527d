/*
 * Routes toolbar command status queries and command executions to the RootDesigner that is
 * currently active, and refreshes that designer's surface when the active designer changes. The
 * static constructor hooks ToolbarUtility's two events once. Initialize must run on the UI thread
 * with a designer; on first use it takes that designer's event service and the IDE's DTE events.
 * Detach removes those handlers and clears the shared static fields, so the next Initialize hooks
 * them again. Once IDE shutdown begins, a flag makes the command and designer-change handlers do
 * nothing until Initialize runs again.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

using Microsoft.VisualStudio.Shell;

using Belvefen.Drawing.Packages;

using RootDesigner = Belvefen.Drawing.Design.RootDesigner;


internal static class DesignerEventBinder
{
    // connecting document events to Current_ commands //

    static IDesignerEventService evServ;
    static EnvDTE.DTEEvents ideEvents;
    /// <summary>
    /// Set by the DTE begin-shutdown event and cleared only by Initialize.
    /// </summary>
    static bool _detachingShell;

    /// <summary>
    /// A static constructor runs once per type, so the toolbar handlers are attached exactly once;
    /// Detach does not remove them.
    /// </summary>
    static DesignerEventBinder()
    {
        ToolbarUtility.CommandStatus += new CommandStatusHandler(OnStatus);
        ToolbarUtility.ExecuteCommand += new ExecuteCommandHandler(OnExec);
    }

    public static void Initialize(RootDesigner designer)
    {
        if (designer == null)
        {
            throw new ArgumentNullException("designer");
        }

        ThreadHelper.ThrowIfNotOnUIThread("Initialize");

        // Setup happens only when no service is held: on the first call, after ClearEvents, or
        // when an earlier call got a null service, in which case ToolbarUtility.Initialize also
        // runs again.
        if (evServ == null)
        {
            evServ = designer.GetDesignerEventService();

            // A ToolbarUtility failure is traced rather than thrown, so the active-designer
            // subscription below still happens.
            try
            {
                ToolbarUtility.Initialize(designer.Component.Site);   
            }
            catch (Exception ex)
            {
                RootDesigner.TraceException(ex);
            }

            //keep current events up-to-date
            if (evServ != null)
            {
                evServ.ActiveDesignerChanged += new ActiveDesignerEventHandler(OnActiveDesignerChanged);
            }
        }

        // A host other than Visual Studio (a DesignSurface) offers no DTE.
        if (ideEvents == null && designer.GetDteService() != null)
        {
            // The DTEEvents object is held in a static field so its COM event subscription stays
            // alive; if it were only held in a local variable it could be collected and the
            // handler would stop firing.
            ideEvents = designer.GetDteService().Events.DTEEvents;
            ((EnvDTE._dispDTEEvents_Event)ideEvents).OnBeginShutdown += new EnvDTE._dispDTEEvents_OnBeginShutdownEventHandler(OnIDEShutdown);
        }

        // Reopening a designer after shutdown has begun turns the handlers back on.
        _detachingShell = false;
    }

    /// <summary>
    /// Unhook visual design environment event listeners.  This instance of execution
    /// will not be the same as the instance created after a re-open
    /// </summary>
    internal static void Detach()
    {
        ThreadHelper.ThrowIfNotOnUIThread("UnhookEvents");
        
        if (evServ != null)
        {
            evServ.ActiveDesignerChanged -= new ActiveDesignerEventHandler(OnActiveDesignerChanged);
        }

        if (ideEvents != null)
        {
            ((EnvDTE._dispDTEEvents_Event)ideEvents).OnBeginShutdown -= new EnvDTE._dispDTEEvents_OnBeginShutdownEventHandler(OnIDEShutdown);
        }

        // With both fields null, the next Initialize binds afresh to the new designer's services.
        ClearEvents();
    }

    /// <summary>
    /// Resets global state to its original value.
    /// </summary>
    internal static void ClearEvents()
    {
        evServ = null;
        ideEvents = null;
    }

    // Only the currently active / selected designer should auto-respond to commands

    private static RootDesigner GetActiveDesigner()
    {
        // Returns null when shutdown has begun, no service is held, no designer is active, the
        // host has no root component, or that component's designer is not a RootDesigner.
        if (_detachingShell)
        {
            return null;
        }

        IDesignerHost dHost = evServ?.ActiveDesigner;

        IComponent comp = dHost?.RootComponent;

        if (comp != null)
        {
            object designer = dHost?.GetDesigner(comp);

            return designer as RootDesigner;
        }

        return null;
    }



    private static void OnStatus(CustomCommand command)
    {
        if (_detachingShell)
        {
            return;
        }

        RootDesigner root = GetActiveDesigner();


        // While shutting down, the command is left untouched; with no active root designer, it is
        // disabled.
        if (root == null)
        {
            command.Enabled = false;   
        }
        else
        {
            root.UpdateCustomCommand(command);
        }
    }

    private static void OnExec(CustomCommand command, string cmdRawText)
    {
        // With no active root designer, the command is silently ignored.
        GetActiveDesigner()?.ExecuteCustomCommand(command, cmdRawText);
    }

    //Visual Studio Integration Event Handlers

    private static void OnActiveDesignerChanged(object sender, ActiveDesignerEventArgs e)
    {
        // Only a loaded, non-disposing root designer gets its surface refreshed; designers that
        // are still loading are skipped.
        if (_detachingShell || e.NewDesigner == null || e.NewDesigner.Loading)
        {
            return;
        }

        RootDesigner root = GetActiveDesigner();

        if (root == null || root.IsDisposing())
        {
            return;
        }

        root.RefreshDesignSurface();

    }

    private static void OnIDEShutdown()
    {
        _detachingShell = true;
    }
}
