using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Belvefen.Drawing.Packages;
using Microsoft.VisualStudio.OLE.Interop;
using VisualStudio.StandIn;
using Xunit;
using Rectangle = Belvefen.Drawing.Rectangle;
using IDataObject = System.Windows.Forms.IDataObject;
using Path = System.IO.Path;

// The designer's commands, clipboard, drag and drop, verbs, XML writer and toolbox items, driven from
// its own entry points in a DesignSurface whose parent services are the Visual Studio stand-in (so the
// toolbar package loads as the designer asks for it). With no key stored the root designer refuses;
// behind the check the designer is given the view its constructor makes when the key is valid, and
// initialized again. Shares the toolbar's static state with ToolbarTests, hence the one collection.
[Collection("Toolbar")]
public class DesignerCommandTests
{
	static DesignerCommandTests()
	{
		AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
			new AssemblyName(e.Name).Name == "Belvefen.Drawing.Design" ? typeof(RootDesigner).Assembly : null;
	}

	sealed class Host : IDisposable
	{
		public readonly ShellStandIn Shell = new ShellStandIn();
		public readonly DesignSurfaceManager Manager;
		public readonly DesignSurface Surface;
		public readonly RootDesigner Designer;
		public readonly Picture Picture;
		public readonly Toolbox Toolbox = new Toolbox();
		public readonly Messages UI = new Messages();
		public readonly Form Form;
		readonly ServiceContainer services;

		public Host()
		{
			Shell.RegisterPackage(typeof(ToolbarPackage));
			Manager = new DesignSurfaceManager(Shell);
			services = new ServiceContainer(Manager);
			services.AddService(typeof(IToolboxService), Toolbox);
			services.AddService(typeof(IMenuCommandService), new MenuCommandService(services));
			services.AddService(typeof(INameCreationService), new Names());
			services.AddService(typeof(IUIService), UI);
			// What Visual Studio's loader offers for copy and paste.
			services.AddService(typeof(ComponentSerializationService), new CodeDomComponentSerializationService(services));
			services.AddService(typeof(ITypeResolutionService), new Types());
			Surface = new DesignSurface(services);
			var loader = new Loader();
			Surface.BeginLoad(loader);
			Designer = loader.Designer;
			Picture = Designer.Picture;
			Manager.ActiveDesignSurface = Surface;
			Form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), Width = 640, Height = 480 };
			View.Dock = DockStyle.Fill;
			Form.Controls.Add(View);
			Form.Show();
			// As in Visual Studio, the display's timer runs on this one UI thread (other tests may
			// have started it on theirs).
			Display.Animated = false;
			Display.Animated = true;
			Pump(200);
		}

		public IDesignerHost DesignerHost => (IDesignerHost)Surface.GetService(typeof(IDesignerHost));
		public ISelectionService Selection => (ISelectionService)Surface.GetService(typeof(ISelectionService));
		public IMenuCommandService Menu => (IMenuCommandService)Surface.GetService(typeof(IMenuCommandService));
		internal DesignerView View => Designer.GetDesignSurface();

		// The toolbar package's own menu command service, loaded through the shell stand-in.
		public OleMenuCommandServiceOf Toolbar => new OleMenuCommandServiceOf((System.IServiceProvider)Shell.LoadedPackages.Single());

		public T Add<T>(FRectangle bounds, string name = null) where T : Element, new()
		{
			var element = (T)(name == null ? DesignerHost.CreateComponent(typeof(T)) : DesignerHost.CreateComponent(typeof(T), name));
			element.Bounds = bounds;
			return element;
		}

		public void Paint()
		{
			View.InvalidateView();
			View.Invalidate();
			Pump(300);
		}

		public void Select(params object[] components) => Selection.SetSelectedComponents(components, SelectionTypes.Replace);

		public static void Pump(int ms)
		{
			for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; System.Threading.Thread.Sleep(5))
				Application.DoEvents();
		}

		public void Dispose()
		{
			Form.Controls.Remove(View);
			Form.Dispose();
			Surface.Dispose();
			services.Dispose();
			Shell.Dispose();
		}

		sealed class Loader : DesignerLoader
		{
			public RootDesigner Designer;

			public override void BeginLoad(IDesignerLoaderHost host)
			{
				var e = Assert.Throws<InvalidOperationException>(() => host.CreateComponent(typeof(Picture)));
				Assert.Equal("The keycode is invalid.", e.Message);
				Designer = (RootDesigner)host.GetDesigner(host.RootComponent);
				typeof(RootDesigner).GetField("designerView", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Designer, new DesignerView(Designer));
				Designer.Initialize(host.RootComponent);
				host.EndLoad(typeof(Picture).FullName, true, null);
			}

			public override void Dispose()
			{
			}
		}
	}

	// Visual Studio's side of the toolbar: IOleCommandTarget on the package's menu command service.
	sealed class OleMenuCommandServiceOf
	{
		readonly IOleCommandTarget target;
		public OleMenuCommandServiceOf(System.IServiceProvider package) => target = (IOleCommandTarget)package.GetService(typeof(IMenuCommandService));

		public void Exec(CommandID id, object arg = null)
		{
			Guid group = id.Guid;
			IntPtr variant = Marshal.AllocCoTaskMem(64);
			try
			{
				Marshal.GetNativeVariantForObject(arg, variant);
				Assert.Equal(0, target.Exec(ref group, (uint)id.ID, 0, variant, IntPtr.Zero));
			}
			finally { Marshal.FreeCoTaskMem(variant); }
		}

		// As the shell asks a drop-down for its text or its list.
		public object Query(CommandID id)
		{
			Guid group = id.Guid;
			IntPtr variant = Marshal.AllocCoTaskMem(64);
			try
			{
				Marshal.GetNativeVariantForObject(null, variant);
				Assert.Equal(0, target.Exec(ref group, (uint)id.ID, 0, IntPtr.Zero, variant));
				return Marshal.GetObjectForNativeVariant(variant);
			}
			finally { Marshal.FreeCoTaskMem(variant); }
		}

		public OLECMDF Status(CommandID id)
		{
			Guid group = id.Guid;
			var commands = new[] { new OLECMD { cmdID = (uint)id.ID } };
			Assert.Equal(0, target.QueryStatus(ref group, 1, commands, IntPtr.Zero));
			return (OLECMDF)commands[0].cmdf;
		}
	}

	sealed class Messages : IUIService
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

	// The toolbox window: a dragged item travels in a DataObject under its own format.
	sealed class Toolbox : IToolboxService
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

		public ToolboxItem this[string name] => items.Cast<ToolboxItem>().FirstOrDefault(i => i.DisplayName == name);
	}

	// As in Visual Studio, the designer runs on the shell's one UI thread.
	static void Run(Action<Host> test)
	{
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ShellStandIn).TypeHandle);
		UIThreadStandIn.Invoke(() =>
		{
			typeof(Microsoft.VisualStudio.Shell.ThreadHelper).GetMethod("SetUIThread", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			using (var host = new Host())
				test(host);
		});
		// The display's timer goes back to the calling thread, where the other tests pump.
		Display.Animated = false;
		Display.Animated = true;
	}

	static string[] Names_(IEnumerable elements) => elements.Cast<Element>().Select(e => e.Name).ToArray();

	// ---- Issue 9's last step: Visual Studio's command reaches RootDesigner and its status comes back.

	[Fact]
	public void ToolbarCommandsReachTheDesigner_AndItsStatusComesBack()
	{
		Run(host =>
		{
			var toolbar = host.Toolbar;
			toolbar.Exec(Commands.ZoomLevel, "200%");
			Assert.Equal(2f, host.View.Zoom.X, 3);
			toolbar.Exec(Commands.ZoomIn);
			Assert.Equal(2.5f, host.View.Zoom.X, 3);
			Assert.Equal(string.Format("{0:F2}%", 250f), toolbar.Query(Commands.ZoomLevel));

			var a = host.Add<Rectangle>(new FRectangle(10, 10, 20, 20));
			var b = host.Add<Ellipse>(new FRectangle(40, 10, 20, 20));
			// "To Fit" zooms the picture's drawing (its bounds as last painted) to fill the view.
			host.Paint();
			toolbar.Exec(Commands.ZoomLevel, ToolbarUtility.ZoomToFit);
			host.Paint();
			var fitted = host.Picture.PixelBounds;
			Assert.True(host.View.ClientRectangle.Contains(fitted), fitted + " in " + host.View.ClientRectangle);
			Assert.True(fitted.Width > host.View.ClientSize.Width * 0.8, fitted + " in " + host.View.ClientRectangle);

			host.Select(a, b);
			Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED, toolbar.Status(Commands.Group));
			Assert.Equal(OLECMDF.OLECMDF_SUPPORTED, toolbar.Status(Commands.Ungroup));
		});
	}

	[Fact]
	public void TheCommandBarShowsWhileTheDesignerIsOpen()
	{
		Run(host =>
		{
			Assert.True(host.Shell.MonitorSelection.IsActive(GuidList.guidDrawingContext));
			host.Surface.Dispose();
			Assert.False(host.Shell.MonitorSelection.IsActive(GuidList.guidDrawingContext));
		});
	}

	[Fact]
	public void GroupAndUngroupCommandsRebuildThePicture()
	{
		Run(host =>
		{
			var a = host.Add<Rectangle>(new FRectangle(10, 10, 20, 20));
			var b = host.Add<Ellipse>(new FRectangle(40, 10, 20, 20));
			var c = host.Add<Rectangle>(new FRectangle(80, 10, 20, 20));
			host.Select(a, b);
			host.Toolbar.Exec(Commands.Group);
			// The new Group is added on top, as any new component is.
			Assert.Equal(2, host.Picture.Elements.Count);
			Assert.Same(c, host.Picture.Elements[0]);
			var group = Assert.IsType<Group>(host.Picture.Elements[1]);
			Assert.Equal(new[] { a.Name, b.Name }, Names_(group.Elements));
			Assert.NotNull(group.Site);
			Assert.Same(group, host.Selection.PrimarySelection);

			host.Toolbar.Exec(Commands.Ungroup);
			Assert.Equal(new[] { c.Name, a.Name, b.Name }, Names_(host.Picture.Elements));
			Assert.Null(group.Site);
			Assert.Equal(2, host.Selection.SelectionCount);
		});
	}

	[Fact]
	public void GroupDesignersUngroupVerbKeepsTheRotatedChildrenWhereTheyWere()
	{
		Run(host =>
		{
			var a = host.Add<Rectangle>(new FRectangle(10, 10, 20, 20));
			var b = host.Add<Ellipse>(new FRectangle(40, 10, 20, 20));
			host.Select(a, b);
			host.Toolbar.Exec(Commands.Group);
			var group = (Group)host.Selection.PrimarySelection;
			FRectangle unrotated = a.DeviceBounds;
			group.Rotation = 90;
			FRectangle aBefore = a.DeviceBounds, bBefore = b.DeviceBounds;
			Assert.NotEqual(unrotated.Location, aBefore.Location);

			var designer = host.DesignerHost.GetDesigner(group);
			Assert.IsType<GroupDesigner>(designer);
			var verbs = designer.Verbs.Cast<DesignerVerb>().Select(v => v.Text).ToArray();
			Assert.Equal(new[] { "Save Bitmap", "Ungroup", "Apply Transformation" }, verbs);
			designer.Verbs.Cast<DesignerVerb>().Single(v => v.Text == "Ungroup").Invoke();

			Assert.Equal(2, host.Picture.Elements.Count);
			Assert.Same(host.Picture, a.Parent);
			Assert.Null(group.Site);
			Assert.True(host.Selection.GetComponentSelected(a) && host.Selection.GetComponentSelected(b));
			foreach (var pair in new[] { (aBefore, a.DeviceBounds), (bBefore, b.DeviceBounds) })
				Assert.True(Math.Abs(pair.Item1.X - pair.Item2.X) < 0.5 && Math.Abs(pair.Item1.Y - pair.Item2.Y) < 0.5
					&& Math.Abs(pair.Item1.Width - pair.Item2.Width) < 0.5 && Math.Abs(pair.Item1.Height - pair.Item2.Height) < 0.5, pair.Item1 + " became " + pair.Item2);
		});
	}

	[Fact]
	public void ActiveGroupTakesNewElements_UntilItIsLeft()
	{
		Run(host =>
		{
			var group = host.Add<Group>(new FRectangle(0, 0, 100, 100));
			host.Select(group);
			host.Toolbar.Exec(Commands.MakeActiveGroup);
			Assert.Equal(group.Name, host.Designer.ActiveGroup);
			var inside = host.Add<Rectangle>(new FRectangle(10, 10, 20, 20));
			Assert.Same(group, inside.Parent);

			host.Toolbar.Exec(Commands.ExitActiveGroup);
			Assert.Equal(ToolbarUtility.None, host.Designer.ActiveGroup);
			var outside = host.Add<Rectangle>(new FRectangle(10, 10, 20, 20));
			Assert.Same(host.Picture, outside.Parent);

			// The drop-down's choice of a group by name activates it, and the drop-down lists the
			// designer's groups once the display has updated.
			host.Toolbar.Exec(Commands.ActiveGroup, group.Name);
			Assert.Equal(group.Name, host.Designer.ActiveGroup);
			Host.Pump(300);
			Assert.Equal(new[] { ToolbarUtility.None, ToolbarUtility.NewGroup, group.Name }, host.Toolbar.Query(Commands.ActiveGroupGetList));
			Assert.Equal(group.Name, host.Toolbar.Query(Commands.ActiveGroup));
		});
	}

	[Fact]
	public void NewGroupFromTheDropDownIsCreatedAndActive_CancelCreatesNone()
	{
		Run(host =>
		{
			host.Toolbar.Exec(Commands.ActiveGroup, ToolbarUtility.NewGroup);
			Assert.Empty(host.Picture.Elements);
			Assert.Contains("NewGroupForm", host.UI.Shown);

			host.UI.OnDialog = form => DialogResult.OK;
			host.Toolbar.Exec(Commands.ActiveGroup, ToolbarUtility.NewGroup);
			var group = Assert.IsType<Group>(Assert.Single(host.Picture.Elements));
			Assert.Equal(group.Name, host.Designer.ActiveGroup);
		});
	}

	[Fact]
	public void BringForwardAndSendBackwardReorderSiblings()
	{
		Run(host =>
		{
			var a = host.Add<Rectangle>(new FRectangle(10, 10, 20, 20), "a");
			var b = host.Add<Rectangle>(new FRectangle(20, 10, 20, 20), "b");
			var c = host.Add<Rectangle>(new FRectangle(30, 10, 20, 20), "c");
			host.Select(a);
			host.Toolbar.Exec(Commands.BringForward);
			Assert.Equal(new[] { "b", "a", "c" }, Names_(host.Picture.Elements));
			host.Select(c);
			host.Toolbar.Exec(Commands.SendBackward);
			Assert.Equal(new[] { "b", "c", "a" }, Names_(host.Picture.Elements));
			host.Select(a);
			Assert.Equal(OLECMDF.OLECMDF_SUPPORTED, host.Toolbar.Status(Commands.BringForward));
		});
	}

	[Fact]
	public void CutCopyAndPasteThroughTheMenuCommands()
	{
		Run(host =>
		{
			var a = host.Add<Rectangle>(new FRectangle(10, 10, 20, 20), "a");
			host.Select(a);
			Assert.True(host.Menu.GlobalInvoke(StandardCommands.Copy));
			Assert.True(host.Menu.GlobalInvoke(StandardCommands.Paste));
			Assert.Equal(2, host.Picture.Elements.Count);
			var copy = (Rectangle)host.Picture.Elements[1];
			Assert.NotEqual("a", copy.Name);
			Assert.Equal(a.Bounds, copy.Bounds);
			Assert.Same(copy, host.Selection.PrimarySelection);

			host.Select(a);
			Assert.True(host.Menu.GlobalInvoke(StandardCommands.Cut));
			Assert.Equal(new[] { copy.Name }, Names_(host.Picture.Elements));
			Assert.True(host.Menu.GlobalInvoke(StandardCommands.Paste));
			Assert.Equal(new[] { copy.Name, "a" }, Names_(host.Picture.Elements));
		});
	}

	[Fact]
	public void DeleteCommandDestroysTheSelection()
	{
		Run(host =>
		{
			var a = host.Add<Rectangle>(new FRectangle(10, 10, 20, 20), "a");
			var b = host.Add<Rectangle>(new FRectangle(20, 10, 20, 20), "b");
			var c = host.Add<Rectangle>(new FRectangle(30, 10, 20, 20), "c");
			host.Select(a, c);
			Assert.True(host.Menu.GlobalInvoke(StandardCommands.Delete));
			Assert.Equal(new[] { "b" }, Names_(host.Picture.Elements));
			Assert.Null(a.Site);
			Assert.Same(host.Picture, host.Selection.PrimarySelection);
		});
	}

	[Fact]
	public void KeyCommandsMoveTheSelectionByAGridCellOrAPixel()
	{
		Run(host =>
		{
			var a = host.Add<Rectangle>(new FRectangle(16, 16, 20, 20));
			host.Select(a);
			FSize grid = host.Designer.GridSpacing;
			Assert.True(host.Menu.GlobalInvoke(MenuCommands.KeyMoveRight));
			Assert.Equal(16 + grid.Width, a.Bounds.X, 3);
			// A nudge is one device pixel of the page (the view's zoom is not part of it).
			host.View.Zoom = new Scaling(2f);
			Assert.True(host.Menu.GlobalInvoke(MenuCommands.KeyNudgeDown));
			Assert.Equal(17f, a.Bounds.Y, 2);
		});
	}

	static void Mouse(Host host, string handler, MouseButtons button, Point at) =>
		typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(host.View, new object[] { new MouseEventArgs(button, 1, at.X, at.Y, 0) });

	// A right click selects what is under the mouse and opens the shell's context menu there; a
	// paste chosen from that menu lands at the clicked point (snapped to the grid).
	[Fact]
	public void RightClickOpensTheContextMenu_WhosePastePlacesAtTheClick()
	{
		Run(host =>
		{
			var a = host.Add<Rectangle>(new FRectangle(16, 16, 24, 24), "a");
			var b = host.Add<Rectangle>(new FRectangle(160, 16, 24, 24), "b");
			host.Select(a);
			Assert.True(host.Menu.GlobalInvoke(StandardCommands.Copy));
			host.Select(host.Picture);

			Vector target = host.Designer.ToDevicePoint(new Vector(170, 30));
			var at = new Point((int)target.X, (int)target.Y);
			host.Shell.UIShell.WhileMenuOpen = _ => Assert.True(host.Menu.GlobalInvoke(StandardCommands.Paste));
			Mouse(host, "OnMouseDown", MouseButtons.Right, at);
			Mouse(host, "OnMouseUp", MouseButtons.Right, at);

			Point screen = host.View.PointToScreen(at);
			Assert.Equal(new[] { "ShowContextMenu " + GuidList.guidObjects.ToString("B") + " 0x102 at " + screen.X + "," + screen.Y },
				host.Shell.UIShell.ContextMenus.Select(m => m.ToString()));
			Assert.Equal(3, host.Picture.Elements.Count);
			var pasted = (Rectangle)host.Picture.Elements[2];
			FSize grid = host.Designer.GridSpacing;
			Assert.True(Math.Abs(pasted.Bounds.X - 170) <= grid.Width && Math.Abs(pasted.Bounds.Y - 30) <= grid.Height, pasted.Bounds.ToString());
			Assert.Equal(a.Size, pasted.Size);
		});
	}

	[Fact]
	public void PastePastTheLiteLimitIsRefused()
	{
		Run(host =>
		{
			for (int i = 0; i < 9; i++)
				host.Add<Rectangle>(new FRectangle(10 * i, 10, 8, 8));
			host.Select(host.Picture.Elements[0]);
			Assert.True(host.Menu.GlobalInvoke(StandardCommands.Copy));
			Assert.True(host.Menu.GlobalInvoke(StandardCommands.Paste));
			Assert.Equal(9, host.Picture.Elements.Count);
			Assert.Equal(new[] { "The Lite version cannot create more than 9 Elements." }, host.UI.Shown);
		});
	}

	[Fact]
	public void DroppingAToolboxItemCreatesItsElementAtTheDropPoint()
	{
		Run(host =>
		{
			Drop(host, (IDataObject)host.Toolbox.SerializeToolboxItem(host.Toolbox["Ellipse"]), 100, 80);
			var created = Assert.IsType<Ellipse>(Assert.Single(host.Picture.Elements));
			Assert.NotNull(created.Site);
			Vector at = host.Designer.ToChildPoint(new Vector(100, 80));
			Assert.True(Math.Abs(created.Bounds.X - at.X) < 2 && Math.Abs(created.Bounds.Y - at.Y) < 2, created.Bounds + " at " + at);
		});
	}

	static void Drop(Host host, IDataObject data, int x, int y)
	{
		Point screen = host.View.PointToScreen(new Point(x, y));
		var e = new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.All, DragDropEffects.None);
		foreach (string handler in new[] { "OnDragEnter", "OnDragOver", "OnDragDrop" })
			typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(host.View, new object[] { e });
	}

	[Fact]
	public void ElementsDraggedFromAnotherDesignerArriveAsCopies()
	{
		Run(source =>
		{
			var a = source.Add<Rectangle>(new FRectangle(10, 10, 40, 30), "a");
			source.Select(a);
			using (var target = new Host())
			{
				Drop(target, new DataObject(source.Designer), 100, 80);
				var copy = Assert.IsType<Rectangle>(Assert.Single(target.Picture.Elements));
				Assert.NotNull(copy.Site);
				Assert.Equal(a.Size, copy.Size);
				Assert.Same(a, Assert.Single(source.Picture.Elements));
				Assert.Same(copy, target.Selection.PrimarySelection);
			}
		});
	}

	// A picture importer plug-in, as a PlugIns folder would hold one.
	public sealed class TestImporter : PictureImporter
	{
		public static string LastFile;
		public override int Win32ClipboardFormat => 0;
		public override Picture ConvertToPicture(IntPtr handle) => null;
		public override Picture ConvertToPicture(string fileName)
		{
			LastFile = fileName;
			var picture = new Picture();
			picture.Elements.Add(new Rectangle { Bounds = new FRectangle(0, 0, 10, 10) });
			picture.Elements.Add(new Ellipse { Bounds = new FRectangle(20, 0, 10, 10) });
			return picture;
		}
	}

	[Fact]
	public void DroppedFilesAreImportedByThePlugInAsOneGroupAtTheDropPoint()
	{
		string folder = Path.Combine(Path.GetTempPath(), "hdes2-" + Guid.NewGuid());
		string plugIns = Path.Combine(folder, "PlugIns");
		Directory.CreateDirectory(plugIns);
		string assembly = typeof(TestImporter).Assembly.Location;
		FieldInfo importers = typeof(PictureClipboard).GetField("importers", BindingFlags.NonPublic | BindingFlags.Static);
		try
		{
			File.Copy(assembly, Path.Combine(plugIns, Path.GetFileName(assembly)));
			File.WriteAllText(Path.Combine(plugIns, Path.GetFileNameWithoutExtension(assembly) + ".xml"),
				"<PictureImporters>\n  <FileExtensions>vgt</FileExtensions>\n  <UseWin32Clipboard>false</UseWin32Clipboard>\n  <TestImporter></TestImporter>\n</PictureImporters>\n");
			importers.SetValue(null, null);
			PictureClipboard.LoadImporters(folder);
			Run(host =>
			{
				string file = Path.Combine(folder, "drawing.vgt");
				var data = new DataObject(DataFormats.FileDrop, new[] { Path.Combine(folder, "notes.txt"), file });
				Drop(host, data, 100, 80);
				Assert.Equal(file, TestImporter.LastFile);
				var group = Assert.IsType<Group>(Assert.Single(host.Picture.Elements));
				Assert.Equal(new[] { typeof(Rectangle), typeof(Ellipse) }, group.Elements.Cast<Element>().Select(e => e.GetType()));
				Assert.True(group.Elements.Cast<Element>().All(e => e.Site != null));
				Vector at = host.Designer.ToChildPoint(new Vector(100, 80));
				Assert.True(Math.Abs(group.Location.X - at.X) < 1 && Math.Abs(group.Location.Y - at.Y) < 1, group.Location + " at " + at);

				// A file no importer takes is refused.
				Drop(host, new DataObject(DataFormats.FileDrop, new[] { Path.Combine(folder, "notes.txt") }), 10, 10);
				Assert.Single(host.Picture.Elements);
			});
		}
		finally
		{
			importers.SetValue(null, null);
			try { Directory.Delete(folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}
	}

	[Fact]
	public void SaveBitmapVerbIsRefusedInTheLiteEdition()
	{
		Run(host =>
		{
			DesignerVerb verb = host.Designer.Verbs.Cast<DesignerVerb>().Single(v => v.Text == "Save Bitmap");
			verb.Invoke();
			Assert.Equal(new[] { "The Lite version does not support Save Bitmap." }, host.UI.Shown);
		});
	}

	[Fact]
	public void DesignXmlSerializerWritesThePictureAsXml()
	{
		Run(host =>
		{
			host.Add<Rectangle>(new FRectangle(10, 20, 30, 40), "r");
			host.Add<Ellipse>(new FRectangle(50, 20, 30, 40), "e");
			string path = Path.Combine(Path.GetTempPath(), "hdes2-" + Guid.NewGuid() + ".myxaml");
			try
			{
				new DesignXmlSerializer().Save(path, host.Picture, "test");
				var xml = new System.Xml.XmlDocument();
				xml.Load(path);
				string text = File.ReadAllText(path);
				Assert.Contains("test", text);
				var named = xml.SelectNodes("//*[@Name]").Cast<System.Xml.XmlElement>().Select(x => x.LocalName + ":" + x.GetAttribute("Name") + ":" + x.GetAttribute("Location") + ":" + x.GetAttribute("Size")).ToArray();
				Assert.Equal(new[] { "Picture:" + host.Picture.Name + "::", "Rectangle:r:10, 20:30, 40", "Ellipse:e:50, 20:30, 40" }, named);
			}
			finally { File.Delete(path); }
		});
	}

	[Fact]
	public void ToolboxItemsCreateTheirComponentsInTheHost()
	{
		Run(host =>
		{
			IComponent[] made = host.Toolbox["Rectangle"].CreateComponents(host.DesignerHost);
			var rectangle = Assert.IsType<Rectangle>(Assert.Single(made));
			Assert.NotNull(rectangle.Site);

			made = new PictureToolboxItem(typeof(Picture)).CreateComponents(host.DesignerHost);
			Assert.IsType<Picture>(Assert.Single(made));
			// A Theme joins the container, not the Picture's elements.
			made = new ThemeToolboxItem(typeof(Theme)).CreateComponents(host.DesignerHost);
			Assert.NotNull(Assert.IsType<Theme>(Assert.Single(made)).Site);
			Assert.Equal(2, host.Picture.Elements.Count);

			// The picture's own item is in the toolbox, named after the root class.
			Assert.NotNull(host.Toolbox.GetToolboxItems().Cast<ToolboxItem>().OfType<PictureToolboxItem>().SingleOrDefault());
		});
	}

	[Fact]
	public void MyXamlExportWithoutVisualStudiosDocumentsDoesNotFail()
	{
		Run(host =>
		{
			host.Designer.MyXamlExport = true;
			Assert.True(host.Designer.MyXamlExport);
			host.Designer.MyXamlExport = false;
			Assert.False(host.Designer.MyXamlExport);
		});
	}
}
