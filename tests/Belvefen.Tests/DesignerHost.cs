using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Belvefen.Drawing.Packages;
using VisualStudio.StandIn;
using Xunit;
using IDataObject = System.Windows.Forms.IDataObject;

// The designer host harness DesignerTests and DesignerCommandTests share: the picture designer in a
// DesignSurface under a DesignSurfaceManager (which offers IDesignerEventService), with the services
// Visual Studio adds. (Mono's manager, and Mono's MenuCommandService given the surface, fail when the
// surface is disposed, so the services live in a parent container.) Given the Visual Studio shell
// stand-in, the manager's parent services are the shell's (so the toolbar package loads as the
// designer asks for it), the surface is the manager's active one, and the loader's copy and paste
// services are there. With no key stored the root designer refuses to load; the loader checks that,
// then goes on behind the check.
class DesignerTestHost : IDisposable
{
	public readonly ShellStandIn Shell; // null unless the host sits under the Visual Studio stand-in
	public readonly DesignSurfaceManager Manager;
	public readonly DesignSurface Surface;
	public readonly RootDesigner Designer;
	public readonly Picture Picture;
	public readonly ToolboxWindow Toolbox = new ToolboxWindow();
	public readonly UIMessages UI = new UIMessages();
	public readonly Form Form;
	readonly ServiceContainer services;

	// The tests load the designer assembly by its name, which Mono does not find next to the tests.
	public static void ResolveDesignAssembly()
	{
		AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
			new AssemblyName(e.Name).Name == "Belvefen.Drawing.Design" ? typeof(RootDesigner).Assembly : null;
	}

	public DesignerTestHost(Point formLocation, bool topMost, ShellStandIn shell = null, Type rootType = null)
	{
		Shell = shell;
		shell?.RegisterPackage(typeof(ToolbarPackage));
		Manager = shell == null ? new DesignSurfaceManager() : new DesignSurfaceManager(shell);
		services = new ServiceContainer(Manager);
		services.AddService(typeof(IToolboxService), Toolbox);
		services.AddService(typeof(IMenuCommandService), new MenuCommandService(services));
		services.AddService(typeof(INameCreationService), new Names());
		services.AddService(typeof(IUIService), UI);
		if (shell != null)
		{
			// What Visual Studio's loader offers for copy and paste.
			services.AddService(typeof(ComponentSerializationService), new CodeDomComponentSerializationService(services));
			services.AddService(typeof(ITypeResolutionService), new Types());
		}
		Surface = new DesignSurface(services);
		foreach (var theme in Themes)
			savedThemes.Add(theme);
		savedResetRequiresDefault = Picture.ResetRequiresDefault;
		var loader = new Loader { RootType = rootType ?? typeof(Picture) };
		Surface.BeginLoad(loader);
		Designer = loader.Designer;
		Picture = Designer.Picture;
		if (shell != null)
			Manager.ActiveDesignSurface = Surface;
		Form = new Form { StartPosition = FormStartPosition.Manual, Location = formLocation, Width = 640, Height = 480, TopMost = topMost };
		View.Dock = DockStyle.Fill;
		Form.Controls.Add(View);
		Form.Show();
		if (shell != null)
		{
			// As in Visual Studio, the display's timer runs on this one UI thread (other tests may
			// have started it on theirs).
			Display.Animated = false;
			Display.Animated = true;
		}
		Pump(300);
	}

	public IDesignerHost DesignerHost => (IDesignerHost)Surface.GetService(typeof(IDesignerHost));
	public ISelectionService Selection => (ISelectionService)Surface.GetService(typeof(ISelectionService));
	public IMenuCommandService Menu => (IMenuCommandService)Surface.GetService(typeof(IMenuCommandService));
	internal DesignerView View => Designer.GetDesignSurface();
	internal DesignState State => Designer.GetDesignerState();

	public T Add<T>(FRectangle bounds, string name = null) where T : Element, new()
	{
		var element = (T)(name == null ? DesignerHost.CreateComponent(typeof(T)) : DesignerHost.CreateComponent(typeof(T), name));
		element.Bounds = bounds;
		return element;
	}

	public void Select(params object[] components) => Selection.SetSelectedComponents(components, SelectionTypes.Replace);

	public ToolboxItem Tool(string name)
	{
		foreach (ToolboxItem item in Toolbox.GetToolboxItems("Drawing"))
			if (item.DisplayName == name)
				return item;
		return null;
	}

	// Input as the view's window delivers it: the control's own handlers, then (for a move) the
	// idle pass that turns the last move into IdleMouseMove.
	public void Raise(string handler, EventArgs e)
	{
		typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(View, new object[] { e });
	}

	public void Down(int x, int y, MouseButtons button = MouseButtons.Left) => Raise("OnMouseDown", new MouseEventArgs(button, 1, x, y, 0));

	public void Move(int x, int y, MouseButtons button = MouseButtons.Left)
	{
		Raise("OnMouseMove", new MouseEventArgs(button, 0, x, y, 0));
		((IIdleListener)View).CheckMouseIdle();
	}

	public void Up(int x, int y, MouseButtons button = MouseButtons.Left) => Raise("OnMouseUp", new MouseEventArgs(button, 1, x, y, 0));

	public void Drag(int x0, int y0, int x1, int y1)
	{
		Down(x0, y0);
		Move((x0 + x1) / 2, (y0 + y1) / 2);
		Move(x1, y1);
		Up(x1, y1);
	}

	public static void Pump(int ms)
	{
		for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; System.Threading.Thread.Sleep(5))
			Application.DoEvents();
	}

	// What the X server shows of the view once its window has painted it.
	public Bitmap Paint()
	{
		View.InvalidateView();
		View.Invalidate();
		Pump(300);
		var bitmap = new Bitmap(View.Width, View.Height);
		using (var g = Graphics.FromImage(bitmap))
			g.CopyFromScreen(View.PointToScreen(Point.Empty), Point.Empty, View.Size);
		return bitmap;
	}

	// As in Visual Studio, the designer runs on the shell's one UI thread, which the shell SDK's
	// ThreadHelper checks (Mono lacks the PresentationFramework it names: the stand-in supplies it).
	public static void Run<THost>(Func<THost> create, Action<THost> test) where THost : DesignerTestHost
	{
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ShellStandIn).TypeHandle);
		UIThreadStandIn.Invoke(() =>
		{
			typeof(Microsoft.VisualStudio.Shell.ThreadHelper).GetMethod("SetUIThread", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			using (var host = create())
				test(host);
		});
	}

	public void Dispose()
	{
		Form.Controls.Remove(View);
		Form.Dispose();
		Surface.Dispose();
		services.Dispose();
		Shell?.Dispose();
		// The designer clears the process's theme registrations and sets ResetRequiresDefault,
		// as it does in Visual Studio's process; the other tests' pictures need them back.
		Themes.Clear();
		foreach (var theme in savedThemes)
			Themes.Add(theme.Key, theme.Value);
		Picture.ResetRequiresDefault = savedResetRequiresDefault;
	}

	static System.Collections.Generic.Dictionary<string, Theme> Themes =>
		(System.Collections.Generic.Dictionary<string, Theme>)typeof(ThemeManager).GetField("themes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
	readonly System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, Theme>> savedThemes = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, Theme>>();
	readonly bool savedResetRequiresDefault;

	// Loads the root Picture. The root designer refuses without a key; behind the check it is
	// given the view its constructor makes when the key is valid, and initialized again.
	sealed class Loader : DesignerLoader
	{
		public RootDesigner Designer;
		public Type RootType;

		public override void BeginLoad(IDesignerLoaderHost host)
		{
			var e = Assert.Throws<InvalidOperationException>(() => host.CreateComponent(RootType));
			Assert.Equal("The keycode is invalid.", e.Message);
			Designer = (RootDesigner)host.GetDesigner(host.RootComponent);
			typeof(RootDesigner).GetField("designerView", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Designer, new DesignerView(Designer));
			Designer.Initialize(host.RootComponent);
			host.EndLoad(RootType.FullName, true, null);
		}

		public override void Dispose()
		{
		}
	}

	// What the designer shows the user through the host's IUIService (instead of a modal box); a
	// dialog is answered by OnDialog.
	public sealed class UIMessages : IUIService
	{
		public readonly System.Collections.Generic.List<string> Shown = new System.Collections.Generic.List<string>();
		public IDictionary Styles { get; } = new Hashtable();
		public bool CanShowComponentEditor(object component) => false;
		public IWin32Window GetDialogOwnerWindow() => null;
		public void SetUIDirty() { }
		public bool ShowComponentEditor(object component, IWin32Window parent) => false;
		public Func<Form, DialogResult> OnDialog = form => DialogResult.Cancel;
		public DialogResult ShowDialog(Form form) { Shown.Add(form.GetType().Name); return OnDialog(form); }
		public void ShowError(string message) => Shown.Add(message);
		public void ShowError(Exception ex) => Shown.Add(ex.ToString());
		public void ShowError(Exception ex, string message) => Shown.Add(message + ex);
		public void ShowMessage(string message) => Shown.Add(message);
		public void ShowMessage(string message, string caption) => Shown.Add(message);
		public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons) { Shown.Add(message); return DialogResult.Cancel; }
		public bool ShowToolWindow(Guid toolWindow) => false;
	}

	// The project's references: a type name is looked up in the loaded assemblies.
	sealed class Types : ITypeResolutionService
	{
		public Assembly GetAssembly(AssemblyName name) => GetAssembly(name, false);
		public Assembly GetAssembly(AssemblyName name, bool throwOnError) => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name);
		public string GetPathOfAssembly(AssemblyName name) => GetAssembly(name)?.Location;
		public Type GetType(string name) => GetType(name, false, false);
		public Type GetType(string name, bool throwOnError) => GetType(name, throwOnError, false);
		public Type GetType(string name, bool throwOnError, bool ignoreCase) =>
			Type.GetType(name, false, ignoreCase) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name.Split(',')[0], false, ignoreCase)).FirstOrDefault(t => t != null);
		public void ReferenceAssembly(AssemblyName name) { }
	}

	sealed class Names : INameCreationService
	{
		int count;
		public string CreateName(IContainer container, Type dataType) => dataType.Name + ++count;
		public bool IsValidName(string name) => !string.IsNullOrEmpty(name);
		public void ValidateName(string name) { }
	}

	// The toolbox window: items by category, one selected; a dragged item travels in a DataObject
	// under its own format.
	public sealed class ToolboxWindow : IToolboxService
	{
		public const string Format = "CF_TOOLBOXITEM";
		readonly ArrayList items = new ArrayList();
		ToolboxItem selected;

		public CategoryNameCollection CategoryNames => new CategoryNameCollection(new[] { "Drawing" });
		public string SelectedCategory { get; set; }
		public void AddCreator(ToolboxItemCreatorCallback creator, string format) { }
		public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host) { }
		public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host) => items.Add(toolboxItem);
		public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host) => items.Add(toolboxItem);
		public void AddToolboxItem(ToolboxItem toolboxItem) => items.Add(toolboxItem);
		public void AddToolboxItem(ToolboxItem toolboxItem, string category) => items.Add(toolboxItem);
		public ToolboxItem DeserializeToolboxItem(object serializedObject) => DeserializeToolboxItem(serializedObject, null);
		public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host) =>
			serializedObject as ToolboxItem ?? (serializedObject as IDataObject)?.GetData(Format) as ToolboxItem;
		public ToolboxItem GetSelectedToolboxItem() => selected;
		public ToolboxItem GetSelectedToolboxItem(IDesignerHost host) => selected;
		public ToolboxItemCollection GetToolboxItems() => new ToolboxItemCollection((ToolboxItem[])items.ToArray(typeof(ToolboxItem)));
		public ToolboxItemCollection GetToolboxItems(IDesignerHost host) => GetToolboxItems();
		public ToolboxItemCollection GetToolboxItems(string category) => GetToolboxItems();
		public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host) => GetToolboxItems();
		public bool IsSupported(object serializedObject, IDesignerHost host) => true;
		public bool IsSupported(object serializedObject, ICollection filterAttributes) => true;
		public bool IsToolboxItem(object serializedObject) => DeserializeToolboxItem(serializedObject) != null;
		public bool IsToolboxItem(object serializedObject, IDesignerHost host) => DeserializeToolboxItem(serializedObject) != null;
		public void Refresh() { }
		public void RemoveCreator(string format) { }
		public void RemoveCreator(string format, IDesignerHost host) { }
		public void RemoveToolboxItem(ToolboxItem toolboxItem) => items.Remove(toolboxItem);
		public void RemoveToolboxItem(ToolboxItem toolboxItem, string category) => items.Remove(toolboxItem);
		public void SelectedToolboxItemUsed() => selected = null;
		public object SerializeToolboxItem(ToolboxItem toolboxItem) => new DataObject(Format, toolboxItem);
		public bool SetCursor() => false;
		public void SetSelectedToolboxItem(ToolboxItem toolboxItem) => selected = toolboxItem;
	}
}
