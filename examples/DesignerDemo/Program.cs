using System;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Belvefen.Drawing;

// The designer's example: a Picture loaded into a DesignSurface, as Visual Studio hosts it, and the
// surface's view in a window. Where the surface fails to load, the window shows its LoadErrors.
static class Program
{
	[STAThread]
	static void Main()
	{
		// Picture's [Designer] strings name Belvefen.Drawing.Design with its version and key; as Visual
		// Studio does, the host hands them the built design-time assembly.
		AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
			new AssemblyName(e.Name).Name == "Belvefen.Drawing.Design" ? typeof(Belvefen.Drawing.Design.RootDesigner).Assembly : null;
		Application.EnableVisualStyles();

		var surface = new DesignSurface();
		surface.BeginLoad(new PictureLoader());

		var form = new Form { Text = "Belvefen.Drawing designer", Width = 800, Height = 600 };
		if (surface.LoadErrors.Count == 0)
		{
			var view = (Control)surface.View;
			view.Dock = DockStyle.Fill;
			form.Controls.Add(view);
		}
		else
		{
			var text = "";
			foreach (object error in surface.LoadErrors)
				text += (error is Exception ex ? ex.Message : error.ToString()) + Environment.NewLine;
			form.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
		}
		Application.Run(form);
		surface.Dispose();
	}

	// Creates the root Picture (and so its RootDesigner) and reports what went wrong to the surface.
	sealed class PictureLoader : DesignerLoader
	{
		public override void BeginLoad(IDesignerLoaderHost host)
		{
			try
			{
				host.CreateComponent(typeof(Picture));
				host.EndLoad(typeof(Picture).FullName, true, null);
			}
			catch (Exception ex)
			{
				host.EndLoad(typeof(Picture).FullName, false, new ArrayList { ex });
			}
		}

		public override void Dispose()
		{
		}
	}
}
