/*
 * Base property-grid editor for Appearance values; subclasses supply the default appearance,
 * swatch painting and the modal dialog. PaintValue and EditValue store the context in a field for
 * the length of the call and clear it in a finally, so Context, DesignerHost, RootDesigner and
 * RootPicture only return values during those calls. With several components selected,
 * GetCommonAppearance merges their appearances into one value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using Microsoft.VisualStudio.Shell.Interop;

#pragma warning disable 1591
#pragma warning disable 1573

#nullable disable
namespace Belvefen.Drawing.Styles.Design
{
  public abstract class AppearanceEditor : UITypeEditor
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ITypeDescriptorContext currentContext;

    internal abstract object GetDefaultAppearance();

    internal abstract void PaintAppearance(Appearance appearance, Graphics graphics, System.Drawing.Rectangle bounds);

    internal abstract object ShowAppearanceDialog(
      System.IServiceProvider provider,
      Appearance appearance,
      out DialogResult result);

    protected AppearanceEditor()
    {
    }

    /// <summary>
    /// Reads the property named by the descriptor by reflection, so each instance needs a public
    /// property of that name holding an Appearance.
    /// </summary>
    private static Appearance GetAppearance(object instance, ITypeDescriptorContext context) => (Appearance) instance.GetType().GetProperty(context.PropertyDescriptor.Name).GetValue(instance, new object[0]);

    /// <summary>
    /// For a collection, clones the first item's appearance and intersects each later one into it,
    /// stopping as soon as the result is default. Returns null for a null instance, an empty
    /// collection or any item without an appearance.
    /// </summary>
    private static Appearance GetCommonAppearance(ITypeDescriptorContext context)
    {
      object instance = context.Instance;
      if (instance == null)
        return (Appearance) null;
      if (!(instance is ICollection collection))
        return AppearanceEditor.GetAppearance(instance, context);
      Appearance appearance1 = (Appearance) null;
      foreach (object item in collection)
      {
        Appearance appearance2 = AppearanceEditor.GetAppearance(item, context);
        if (appearance2 == null)
          return (Appearance) null;
        if (appearance1 == null)
          appearance1 = appearance2.Clone();
        else
          appearance1.Intersect(appearance2);
        if (appearance1.IsDefault)
          return appearance1;
      }
      return appearance1;
    }

    protected ITypeDescriptorContext Context => this.currentContext;

    private void SetContext(ITypeDescriptorContext context) => this.currentContext = context;

    protected IDesignerHost DesignerHost => !(this.Context?.GetService(typeof (IDesignerHost)) is IDesignerHost designerHost) ? (IDesignerHost) null : designerHost;

    protected Belvefen.Drawing.Design.RootDesigner RootDesigner => (this.DesignerHost?.GetDesigner(this.DesignerHost?.RootComponent) as Belvefen.Drawing.Design.RootDesigner);

    protected Picture RootPicture => this.DesignerHost?.RootComponent as Picture;

    /// <summary>
    /// A swatch is painted only when a common appearance exists and is not default.
    /// </summary>
    public sealed override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
      if (context == null)
        return false;
      Appearance appearance = AppearanceEditor.GetCommonAppearance(context);
      return appearance != null && !appearance.IsDefault;
    }

    public sealed override void PaintValue(PaintValueEventArgs e)
    {
      if (e == null)
        return;
      this.SetContext(e.Context);
      try
      {
        // The reference comparison swaps the default appearance object itself for the selection's
        // common appearance.
        if (!(e.Value is Appearance appearance) || (object) appearance == this.GetDefaultAppearance())
          appearance = AppearanceEditor.GetCommonAppearance(e.Context);
        if (appearance == null)
          return;
        // The container undoes the clip and any state the subclass changes, leaving the property
        // grid's Graphics as it was.
        System.Drawing.Drawing2D.GraphicsContainer container = e.Graphics.BeginContainer();
        try
        {
          e.Graphics.SetClip(e.Bounds);
          this.PaintAppearance(appearance, e.Graphics, e.Bounds);
        }
        finally
        {
          e.Graphics.EndContainer(container);
        }
      }
      finally
      {
        this.SetContext((ITypeDescriptorContext) null);
      }
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.Modal;

    public override object EditValue(
      ITypeDescriptorContext context,
      System.IServiceProvider provider,
      object value)
    {
      if (context == null)
        return value;
      Belvefen.Drawing.Design.RootDesigner rootDesigner = this.RootDesigner;
      this.SetContext(context);
      try
      {
        Appearance appearance = value as Appearance;
        if (context.Instance is ICollection)
          appearance = AppearanceEditor.GetCommonAppearance(context);
        // When a root designer is available, its state is deactivated and its surface suspended
        // while the dialog is open; the finally resumes the surface even if the dialog throws.
        rootDesigner?.GetDesignerState().OnDeactivate();
        rootDesigner?.GetDesignSurface().Suspend();
        DialogResult result;
        object obj = this.ShowAppearanceDialog(provider, appearance, out result);
        // Only OK returns the dialog's value; any other result gives back the original.
        return result == DialogResult.OK ? obj : value;
      }
      finally
      {
        this.SetContext((ITypeDescriptorContext) null);
        rootDesigner?.GetDesignSurface().Resume();
      }
    }
  }
}
