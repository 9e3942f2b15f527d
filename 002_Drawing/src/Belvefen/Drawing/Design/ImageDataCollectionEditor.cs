using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// The editor of Picture.ImageDataObjects: it shows the ImageDataCollection dialog (the form
	/// of the same name in the global namespace) on clones of the images, so Cancel leaves the
	/// collection as it was and OK puts the dialog's list in its place.
	/// </summary>
	public class ImageDataCollectionEditor : UITypeEditor
	{
		public ImageDataCollectionEditor()
		{
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			ImageDataCollection images = value as ImageDataCollection;
			IWindowsFormsEditorService edSvc = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (images == null || edSvc == null)
				return value;

			using (global::ImageDataCollectionEditor form = new global::ImageDataCollectionEditor())
			{
				form.SetServiceProvider(provider);
				// Before the form is shown it has no rows, so BuildCollection hands back its empty
				// list for the caller to fill; showing the form lists what it holds.
				images.CopyTo(form.BuildCollection());
				if (edSvc.ShowDialog(form) != DialogResult.OK)
					return value;

				// In a designer the change is announced first and may be refused; Mono's grid
				// answers OnComponentChanging with false, so without a host it is not asked.
				if (context != null && provider.GetService(typeof(IDesignerHost)) != null && !context.OnComponentChanging())
					return value;
				// CopyTo clones, because an ImageData belongs to one collection only.
				form.BuildCollection().CopyTo(images);
				context?.OnComponentChanged();
			}
			// The same collection is returned: its items were replaced in place.
			return value;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null)
				return UITypeEditorEditStyle.Modal;

			return base.GetEditStyle(context);
		}
	}
}
