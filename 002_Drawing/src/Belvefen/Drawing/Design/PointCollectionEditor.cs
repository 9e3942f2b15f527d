/*
 * Modal property editor that copies a SimpleMultiPointShape's points into a PointEditorForm, shows
 * it through the Windows Forms editor service, and on OK copies the edited points back into the
 * shape. When a designer host is present, the write runs inside a designer transaction and is
 * guarded by OnComponentChanging. The original value object is always returned, since the points
 * are changed in place.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Belvefen.Drawing.Design
{
	public class PointCollectionEditor : UITypeEditor
	{
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if(context == null || provider == null)
				return value;

			// Without a designer host (a PropertyGrid in a program) there is no transaction and no
			// change check: Mono's grid answers OnComponentChanging with false.
			IDesignerHost host = (IDesignerHost)provider.GetService(typeof(IDesignerHost));

			// With no host, t is null and nothing is committed; an uncommitted transaction is
			// cancelled when disposed.
			using(DesignerTransaction t = host?.CreateTransaction("Edit " + context.PropertyDescriptor.DisplayName))
			{
				using(PointEditorForm editor = new PointEditorForm())
				{
					SimpleMultiPointShape shape = context.Instance as SimpleMultiPointShape;
					if(shape == null)
						return value;
					shape.Points.CopyTo(editor.GetPoints());

					IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
					if(edSvc != null)
					{
						if(edSvc.ShowDialog(editor) == DialogResult.OK)
						{
							// A vetoed change leaves the shape untouched.
							if(host != null && !context.OnComponentChanging())
								return value;
								
							editor.GetPoints().CopyTo(shape.Points);
							context.OnComponentChanged();
							// Commit comes after OnComponentChanged so the notification falls
							// inside the transaction.
							t?.Commit();
						}
					}
				}
			}

			return value;
		}

		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			// Modal only when there is an instance to edit.
			if(context != null && context.Instance != null)
				return UITypeEditorEditStyle.Modal;

			return base.GetEditStyle (context);
		}

	}
}
