/*
 * Property-grid editor for path point collections that never changes the value. When a designer
 * host exists and its root designer is a RootDesigner, it shows a message saying point editing is
 * unsupported, then returns the value it was given.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell.Interop;
using System;

#pragma warning disable 1591
#pragma warning disable 1573

#nullable disable
namespace Belvefen.Drawing.Design
{
  public class SegmentCollectionEditor : UITypeEditor
  {
    public SegmentCollectionEditor()
    {
    }

    public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
      if (context == null || provider == null)
        return value;
      if (!(provider.GetService(typeof (IDesignerHost)) is IDesignerHost designerHost))
        return value;
      if (designerHost.GetDesigner(designerHost.RootComponent) is RootDesigner designer)
        designer.ShowLiteMessage("The Lite version does not support Path point editing.");
      return value;
    }

    /// <summary>
    /// Modal gives the property an ellipsis button, which is what leads to EditValue.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => context != null && context.Instance != null ? UITypeEditorEditStyle.Modal : base.GetEditStyle(context);
  }
}
