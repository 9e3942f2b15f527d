using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Xunit;
using Rectangle = Belvefen.Drawing.Rectangle;

// The picture designer in a DesignSurface, as Visual Studio hosts it. With no key stored the root
// designer refuses to load; the tests check that, then go on behind the check.
public class DesignerTests
{
	static DesignerTests()
	{
		AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
			new AssemblyName(e.Name).Name == "Belvefen.Drawing.Design" ? typeof(RootDesigner).Assembly : null;
	}

	[Fact]
	public void WithNoKeyTheSurfaceReportsTheRefusal()
	{
		using (var surface = new DesignSurface())
		{
			var e = Assert.Throws<InvalidOperationException>(() => surface.BeginLoad(typeof(Picture)));
			Assert.Equal("The keycode is invalid.", e.Message);
		}
	}

	// ---- The host: a DesignSurface under a DesignSurfaceManager (which offers IDesignerEventService),
	// with the services Visual Studio adds. (Mono's manager, and Mono's MenuCommandService given the
	// surface, fail when the surface is disposed, so the services live in a parent container.)

	sealed class Host : IDisposable
	{
		public readonly DesignSurface Surface;
		public readonly RootDesigner Designer;
		public readonly Picture Picture;
		public readonly Toolbox Toolbox = new Toolbox();
		public readonly Messages UI = new Messages();
		public readonly Form Form;
		readonly ServiceContainer services;

		public Host()
		{
			services = new ServiceContainer(new DesignSurfaceManager());
			services.AddService(typeof(IToolboxService), Toolbox);
			services.AddService(typeof(IMenuCommandService), new MenuCommandService(services));
			services.AddService(typeof(INameCreationService), new Names());
			services.AddService(typeof(IUIService), UI);
			Surface = new DesignSurface(services);
			foreach (var theme in Themes)
				savedThemes.Add(theme);
			savedResetRequiresDefault = Picture.ResetRequiresDefault;
			var loader = new Loader();
			Surface.BeginLoad(loader);
			Designer = loader.Designer;
			Picture = Designer.Picture;
			Form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 520), Width = 640, Height = 480, TopMost = true };
			View.Dock = DockStyle.Fill;
			Form.Controls.Add(View);
			Form.Show();
			Pump(300);
		}

		public IDesignerHost DesignerHost => (IDesignerHost)Surface.GetService(typeof(IDesignerHost));
		public ISelectionService Selection => (ISelectionService)Surface.GetService(typeof(ISelectionService));
		internal DesignerView View => Designer.GetDesignSurface();
		internal DesignState State => Designer.GetDesignerState();

		public T Add<T>(FRectangle bounds) where T : Element, new()
		{
			var element = (T)DesignerHost.CreateComponent(typeof(T));
			element.Bounds = bounds;
			if (element is Shape shape)
				shape.Fill = new Belvefen.Drawing.Styles.SolidFill(Color.SteelBlue);
			return element;
		}

		public ToolboxItem Tool(string name)
		{
			foreach (ToolboxItem item in Toolbox.GetToolboxItems("Drawing"))
				if (item.DisplayName == name)
					return item;
			return null;
		}

		// Mouse input as the view's window delivers it: the control's own handlers, then the idle
		// pass that turns the last move into IdleMouseMove.
		void Raise(string handler, MouseEventArgs e)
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

		public void Dispose()
		{
			Form.Controls.Remove(View);
			Form.Dispose();
			Surface.Dispose();
			services.Dispose();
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

	// What the designer shows the user through the host's IUIService (instead of a modal box).
	sealed class Messages : IUIService
	{
		public readonly System.Collections.Generic.List<string> Shown = new System.Collections.Generic.List<string>();
		public IDictionary Styles { get; } = new Hashtable();
		public bool CanShowComponentEditor(object component) => false;
		public IWin32Window GetDialogOwnerWindow() => null;
		public void SetUIDirty() { }
		public bool ShowComponentEditor(object component, IWin32Window parent) => false;
		public DialogResult ShowDialog(Form form) { Shown.Add(form.GetType().Name); return DialogResult.Cancel; }
		public void ShowError(string message) => Shown.Add(message);
		public void ShowError(Exception ex) => Shown.Add(ex.ToString());
		public void ShowError(Exception ex, string message) => Shown.Add(message + ex);
		public void ShowMessage(string message) => Shown.Add(message);
		public void ShowMessage(string message, string caption) => Shown.Add(message);
		public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons) { Shown.Add(message); return DialogResult.Cancel; }
		public bool ShowToolWindow(Guid toolWindow) => false;
	}

	sealed class Names : INameCreationService
	{
		int count;
		public string CreateName(IContainer container, Type dataType) => dataType.Name + ++count;
		public bool IsValidName(string name) => !string.IsNullOrEmpty(name);
		public void ValidateName(string name) { }
	}

	// The toolbox window: items by category, one selected.
	sealed class Toolbox : IToolboxService
	{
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
		public ToolboxItem DeserializeToolboxItem(object serializedObject) => serializedObject as ToolboxItem;
		public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host) => serializedObject as ToolboxItem;
		public ToolboxItem GetSelectedToolboxItem() => selected;
		public ToolboxItem GetSelectedToolboxItem(IDesignerHost host) => selected;
		public ToolboxItemCollection GetToolboxItems() => new ToolboxItemCollection((ToolboxItem[])items.ToArray(typeof(ToolboxItem)));
		public ToolboxItemCollection GetToolboxItems(IDesignerHost host) => GetToolboxItems();
		public ToolboxItemCollection GetToolboxItems(string category) => GetToolboxItems();
		public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host) => GetToolboxItems();
		public bool IsSupported(object serializedObject, IDesignerHost host) => true;
		public bool IsSupported(object serializedObject, ICollection filterAttributes) => true;
		public bool IsToolboxItem(object serializedObject) => serializedObject is ToolboxItem;
		public bool IsToolboxItem(object serializedObject, IDesignerHost host) => serializedObject is ToolboxItem;
		public void Refresh() { }
		public void RemoveCreator(string format) { }
		public void RemoveCreator(string format, IDesignerHost host) { }
		public void RemoveToolboxItem(ToolboxItem toolboxItem) => items.Remove(toolboxItem);
		public void RemoveToolboxItem(ToolboxItem toolboxItem, string category) => items.Remove(toolboxItem);
		public void SelectedToolboxItemUsed() => selected = null;
		public object SerializeToolboxItem(ToolboxItem toolboxItem) => toolboxItem;
		public bool SetCursor() => false;
		public void SetSelectedToolboxItem(ToolboxItem toolboxItem) => selected = toolboxItem;
	}

	// ---- Behind the check

	// As in Visual Studio, the designer runs on the shell's one UI thread, which the shell SDK's
	// ThreadHelper checks (Mono lacks the PresentationFramework it names: the stand-in supplies it).
	static void Run(Action<Host> test)
	{
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(VisualStudio.StandIn.ShellStandIn).TypeHandle);
		VisualStudio.StandIn.UIThreadStandIn.Invoke(() =>
		{
			typeof(Microsoft.VisualStudio.Shell.ThreadHelper).GetMethod("SetUIThread", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			using (var host = new Host())
				test(host);
		});
	}

	static Point Device(Host host, float x, float y)
	{
		Vector v = host.Designer.ToDevicePoint(new Vector(x, y));
		return new Point((int)Math.Round(v.X), (int)Math.Round(v.Y));
	}

	// A point near the element where the view's own hit test finds the given handle.
	static Point FindHandle(Host host, HandleKind kind)
	{
		host.Paint();
		for (int y = 0; y < host.View.Height; y += 2)
			for (int x = 0; x < host.View.Width; x += 2)
				if (host.View.HitTest(new Point(x, y), out Element element, out ItemRendererBase adorner).GetPrimary() == kind)
					return new Point(x, y);
		throw new Xunit.Sdk.XunitException("no " + kind + " handle");
	}

	static void AssertBounds(FRectangle expected, FRectangle actual)
	{
		Assert.True(Math.Abs(expected.X - actual.X) < 1.01 && Math.Abs(expected.Y - actual.Y) < 1.01
			&& Math.Abs(expected.Width - actual.Width) < 1.01 && Math.Abs(expected.Height - actual.Height) < 1.01,
			"expected " + expected + " got " + actual);
	}

	[Fact]
	public void LoadedDesignerShowsThePictureAndSelectsTheRoot()
	{
		Run(host =>
		{
			Assert.Same(host.Picture, host.Selection.PrimarySelection);
			Assert.True(host.State.IsCurrent(DesignState.ToolboxStateId));
			Assert.NotNull(host.Tool("Rectangle"));
		});
	}

	[Fact]
	public void ViewPaintsThePictureAndTheSelectionHandles()
	{
		Run(host =>
		{
			var rectangle = host.Add<Rectangle>(new FRectangle(60, 60, 120, 80));
			Assert.Same(host.Picture, rectangle.Parent);
			Bitmap unselected = host.Paint();
			Point inside = Device(host, 120, 100), corner = Device(host, 180, 140);
			Assert.NotEqual(unselected.GetPixel(5, 5), unselected.GetPixel(inside.X, inside.Y));
			host.Designer.SelectElement(rectangle);
			Bitmap selected = host.Paint();

			int changed = 0;
			for (int y = corner.Y - 4; y <= corner.Y + 4; y++)
				for (int x = corner.X - 4; x <= corner.X + 4; x++)
					if (selected.GetPixel(x, y) != unselected.GetPixel(x, y))
						changed++;
			Assert.True(changed > 10, "handle pixels changed: " + changed);
		});
	}

	[Fact]
	public void ClickSelectsAnElementAndEmptySpaceTheRoot()
	{
		Run(host =>
		{
			var rectangle = host.Add<Rectangle>(new FRectangle(60, 60, 120, 80));
			host.Designer.SelectRootComponent();
			host.Paint();
			Point inside = Device(host, 120, 100), outside = Device(host, 300, 300);
			host.Down(inside.X, inside.Y);
			host.Up(inside.X, inside.Y);
			Assert.Same(rectangle, host.Selection.PrimarySelection);
			host.Down(outside.X, outside.Y);
			host.Up(outside.X, outside.Y);
			Assert.Same(host.Picture, host.Selection.PrimarySelection);
		});
	}

	[Fact]
	public void RubberBandSelectsTheEnclosedElements()
	{
		Run(host =>
		{
			var a = host.Add<Rectangle>(new FRectangle(40, 40, 30, 30));
			var b = host.Add<Ellipse>(new FRectangle(100, 40, 30, 30));
			var c = host.Add<Rectangle>(new FRectangle(250, 200, 30, 30));
			host.Designer.SelectRootComponent();
			host.Paint();
			Point from = Device(host, 20, 20), to = Device(host, 160, 100);
			host.Drag(from.X, from.Y, to.X, to.Y);
			Assert.Equal(2, host.Selection.SelectionCount);
			Assert.True(host.Selection.GetComponentSelected(a) && host.Selection.GetComponentSelected(b));
			Assert.True(host.State.IsCurrent(DesignState.ToolboxStateId));
		});
	}

	[Fact]
	public void ToolboxRectangleIsDrawnByDragging()
	{
		Run(host =>
		{
			host.Toolbox.SetSelectedToolboxItem(host.Tool("Rectangle"));
			Point from = Device(host, 50, 50), to = Device(host, 150, 110);
			host.Drag(from.X, from.Y, to.X, to.Y);
			var created = Assert.IsType<Rectangle>(Assert.Single(host.Picture.Elements));
			AssertBounds(new FRectangle(50, 50, 100, 60), created.Bounds);
			Assert.Same(created, host.Selection.PrimarySelection);
			Assert.NotNull(created.Site);
			Assert.True(host.State.IsCurrent(DesignState.ToolboxStateId));
		});
	}

	[Fact]
	public void PickedToolboxItemCreatesADefaultElement()
	{
		Run(host =>
		{
			((IToolboxUser)host.Designer).ToolPicked(host.Tool("Ellipse"));
			var created = Assert.IsType<Ellipse>(Assert.Single(host.Picture.Elements));
			Assert.Same(created, host.Selection.PrimarySelection);
			Assert.True(created.Size.Width > 0 && created.Size.Height > 0);
		});
	}

	// The Lite edition's limit stays in force: a tenth element is refused, with its message.
	[Fact]
	public void TheLiteEditionCreatesNoTenthElement()
	{
		Run(host =>
		{
			for (int i = 0; i < 9; i++)
				host.Add<Rectangle>(new FRectangle(10 * i, 10, 5, 5));
			((IToolboxUser)host.Designer).ToolPicked(host.Tool("Ellipse"));
			Assert.Equal(9, host.Picture.Elements.Count);
			Assert.Contains("The Lite version cannot create more than 9 Elements.", host.UI.Shown);
		});
	}

	[Fact]
	public void PolylineIsDrawnPointByPoint()
	{
		Run(host =>
		{
			host.Toolbox.SetSelectedToolboxItem(host.Tool("Polyline"));
			Point a = Device(host, 40, 40), b = Device(host, 140, 60);
			host.Drag(a.X, a.Y, b.X, b.Y);
			var created = Assert.IsType<Polyline>(Assert.Single(host.Picture.Elements));
			Assert.Equal(2, created.Points.Count);
			Assert.NotNull(created.Site);
		});
	}

	// A move is a real drag and drop (DoDragDrop runs until the button is released), so the mouse
	// here is the X server's: XTest presses, moves and releases it while the view pumps.
	[DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(string name);
	[DllImport("libX11.so.6")] static extern int XFlush(IntPtr display);
	[DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);
	[DllImport("libXtst.so.6")] static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, ulong delay);
	[DllImport("libXtst.so.6")] static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool press, ulong delay);

	static void RealDrag(Host host, Point from, Point to)
	{
		host.Form.BringToFront();
		host.Form.Activate();
		Host.Pump(100);
		Point a = host.View.PointToScreen(from), b = host.View.PointToScreen(to), start = Control.MousePosition;
		var mouse = new System.Threading.Thread(() =>
		{
			IntPtr display = XOpenDisplay(null);
			Action<int, int> move = (x, y) => { XTestFakeMotionEvent(display, -1, x, y, 0); XFlush(display); System.Threading.Thread.Sleep(150); };
			move(a.X, a.Y);
			XTestFakeButtonEvent(display, 1, true, 0);
			for (int i = 1; i <= 5; i++)
				move(a.X + (b.X - a.X) * i / 5, a.Y + (b.Y - a.Y) * i / 5);
			XTestFakeButtonEvent(display, 1, false, 0);
			XFlush(display);
			System.Threading.Thread.Sleep(150);
			move(start.X, start.Y); // the pointer goes back where other tests expect it
			XCloseDisplay(display);
		});
		mouse.Start();
		while (mouse.IsAlive)
			Host.Pump(50);
		Host.Pump(300);
	}

	[Fact]
	public void DraggingASelectedElementMovesIt()
	{
		Run(host =>
		{
			var rectangle = host.Add<Rectangle>(new FRectangle(60, 60, 120, 80));
			host.Designer.SelectElement(rectangle);
			host.Paint();
			RealDrag(host, Device(host, 90, 80), Device(host, 120, 120));
			AssertBounds(new FRectangle(90, 100, 120, 80), rectangle.Bounds);
			Assert.Same(rectangle, host.Selection.PrimarySelection);
			Assert.True(host.State.IsCurrent(DesignState.ToolboxStateId));
		});
	}

	[Fact]
	public void PointEditToolMovesADrawnPoint()
	{
		Run(host =>
		{
			host.Toolbox.SetSelectedToolboxItem(host.Tool("Polyline"));
			Point a = Device(host, 40, 40), b = Device(host, 140, 60), c = Device(host, 150, 100);
			host.Drag(a.X, a.Y, b.X, b.Y);
			var created = (Polyline)host.Picture.Elements[0];
			Assert.True(host.State.IsCurrent(DesignState.SelectionStateId));
			host.Paint();
			Assert.True(host.View.HitTestHandle(b, out int index) == ElementKind.SecondaryNine);
			host.Drag(b.X, b.Y, c.X, c.Y);
			Assert.Equal(new Vector(150, 100), created.Points[1]);
			Assert.Equal(new Vector(40, 40), created.Points[0]);
		});
	}

	[Fact]
	public void GridSnapPutsTheDrawnRectangleOnTheGrid()
	{
		Run(host =>
		{
			host.Designer.GridSpacing = new FSize(20, 20);
			host.Designer.GridSnap = true;
			host.Toolbox.SetSelectedToolboxItem(host.Tool("Rectangle"));
			Point from = Device(host, 43, 57), to = Device(host, 138, 104);
			host.Drag(from.X, from.Y, to.X, to.Y);
			var created = (Rectangle)host.Picture.Elements[0];
			Assert.Equal(new FRectangle(40, 60, 100, 40), created.Bounds);
		});
	}

	[Fact]
	public void DraggingTheCornerHandleResizes()
	{
		Run(host =>
		{
			var rectangle = host.Add<Rectangle>(new FRectangle(60, 60, 120, 80));
			host.Designer.SelectElement(rectangle);
			host.Paint();
			Point from = Device(host, 180, 140), to = Device(host, 220, 170);
			host.Drag(from.X, from.Y, to.X, to.Y);
			AssertBounds(new FRectangle(60, 60, 160, 110), rectangle.Bounds);
		});
	}

	[Fact]
	public void RotateHandleRotatesTheElement()
	{
		Run(host =>
		{
			var rectangle = host.Add<Rectangle>(new FRectangle(100, 100, 120, 80));
			host.Designer.SelectElement(rectangle);
			Point handle = FindHandle(host, HandleKind.Rotate);
			host.Drag(handle.X, handle.Y, handle.X + 40, handle.Y + 60);
			Assert.NotEqual(0f, rectangle.Rotation);
		});
	}

	[Fact]
	public void ShearHandleShearsTheElement()
	{
		Run(host =>
		{
			var rectangle = host.Add<Rectangle>(new FRectangle(100, 100, 120, 80));
			host.Designer.SelectElement(rectangle);
			Point handle = FindHandle(host, HandleKind.Shear);
			host.Drag(handle.X, handle.Y, handle.X + 40, handle.Y + 10);
			Assert.NotEqual(0f, rectangle.Shearing);
		});
	}
}
