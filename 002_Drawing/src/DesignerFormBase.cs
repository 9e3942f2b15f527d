/*
 * Holds an IServiceProvider supplied from outside and resolves designer services through it: the
 * editor service, the designer host, and a UI service used to show a message. SetServiceProvider
 * must be called before any of the Get helpers or ShowLiteLimitation, since each calls GetService
 * on the stored provider directly; GetRootPicture returns the host's root component only when it
 * is a Picture.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using Belvefen.Drawing;

internal class DesignerFormBase : Form
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]private System.ComponentModel.Container components;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]private IServiceProvider provider;

    public DesignerFormBase()
    {
        this.InitializeComponent();
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
            // Clearing the provider on dispose drops this form's reference to the designer's
            // services.
            this.SetServiceProvider(null);
        }
        base.Dispose(disposing);
    }

    public IServiceProvider GetServiceProvider()
    {
        return this.provider;
    }

    public void SetServiceProvider(IServiceProvider provider)
    {
        this.provider = provider;
    }

    public IWindowsFormsEditorService GetEditorService()
    {
        return (IWindowsFormsEditorService)this.GetServiceProvider().GetService(typeof(IWindowsFormsEditorService));
    }

    public IDesignerHost GetDesignerHost()
    {
        return (IDesignerHost)this.GetServiceProvider().GetService(typeof(IDesignerHost));
    }

    public Picture GetRootPicture()
    {
        IDesignerHost host = this.GetDesignerHost();
        if (host != null)
        {
            // The as cast yields null when the designed root is some other component type, so
            // callers get null both for a missing host and for a non-Picture root.
            return host.RootComponent as Picture;
        }
        return null;
    }

    public void ShowLiteLimitation()
    {
        IUIService service = (IUIService)this.GetServiceProvider().GetService(typeof(IUIService));
        // The null-conditional call skips the message when no IUIService is registered.
        service?.ShowMessage("This feature is not available in the Lite version.", "Lite Version Limitation");
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
    }
}
