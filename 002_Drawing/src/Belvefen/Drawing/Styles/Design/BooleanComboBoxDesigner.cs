/*
 * Control designer that hides the Items property from the property grid, removing it before the
 * base post-filtering runs.
 */
using System.Collections;
using System.ComponentModel.Design;
using System.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Runtime.CompilerServices;
using Microsoft.VisualStudio.Shell.Interop;

#pragma warning disable 1591
#pragma warning disable 1573

#nullable disable
namespace Belvefen.Drawing.Styles.Design
{
  internal sealed class BooleanComboBoxDesigner : ControlDesigner
  {
    public BooleanComboBoxDesigner()
    {
    }

    protected override void PostFilterProperties(IDictionary properties)
    {
      // A null dictionary returns at once, skipping the base call.
      if (properties == null)
        return;
      properties.Remove((object) "Items");
      base.PostFilterProperties(properties);
    }
  }
}
