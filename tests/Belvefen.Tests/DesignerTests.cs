using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Xunit;
using Rectangle = Belvefen.Drawing.Rectangle;

// The picture designer in a DesignSurface, as Visual Studio hosts it. With no key stored the root
// designer refuses to load; the tests check that, then go on behind the check.
public class DesignerTests
{
	static DesignerTests() => DesignerTestHost.ResolveDesignAssembly();

	[Fact]
	public void WithNoKeyTheSurfaceReportsTheRefusal()
	{
		using (var surface = new DesignSurface())
		{
			var e = Assert.Throws<InvalidOperationException>(() => surface.BeginLoad(typeof(Picture)));
			Assert.Equal("The keycode is invalid.", e.Message);
		}
	}

	// ---- The host: the shared harness (DesignerHost.cs), its window kept on top where the view's
	// pixels and the X server's mouse are read. Shapes are added with a fill, so that they paint.

	sealed class Host : DesignerTestHost
	{
		public Host() : base(new Point(0, 520), topMost: true) { }

		public T Add<T>(FRectangle bounds) where T : Element, new()
		{
			var element = base.Add<T>(bounds);
			if (element is Shape shape)
				shape.Fill = new Belvefen.Drawing.Styles.SolidFill(Color.SteelBlue);
			return element;
		}
	}

	// ---- Behind the check

	static void Run(Action<Host> test) => DesignerTestHost.Run(() => new Host(), test);

	static Point Device(DesignerTestHost host, float x, float y)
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
			Assert.True(host.State.IsCurrent(DesignState.SelectStateId));
			Assert.NotNull(host.Tool("Rectangle"));
			Assert.NotNull(host.Toolbox.GetToolboxItems().Cast<ToolboxItem>().OfType<PictureToolboxItem>().Single().Bitmap);
		});
	}

	// A Theme document: its toolbox item and the element tools' bitmaps come from the assemblies.
	[Fact]
	public void ThemeDocumentLoadsAndTakesDrawnElements()
	{
		DesignerTestHost.Run(() => new DesignerTestHost(new Point(0, 520), true, rootType: typeof(Theme)), host =>
		{
			var theme = Assert.IsType<Theme>(host.Picture);
			Assert.Same(theme, host.Selection.PrimarySelection);
			Assert.Single(host.Toolbox.GetToolboxItems().Cast<ToolboxItem>().OfType<ThemeToolboxItem>());
			Assert.All(new[] { "Rectangle", "Rounded Rectangle", "Ellipse", "Polygon", "Polyline", "Closed Spline", "Spline", "Pie", "Arc", "Point Text" },
				name => Assert.NotNull(host.Tool(name).Bitmap));
			host.Toolbox.SetSelectedToolboxItem(host.Tool("Rectangle"));
			Point from = Device(host, 50, 50), to = Device(host, 150, 110);
			host.Drag(from.X, from.Y, to.X, to.Y);
			Assert.Same(theme, Assert.IsType<Rectangle>(Assert.Single(theme.Elements)).Parent);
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
			Assert.True(host.State.IsCurrent(DesignState.SelectStateId));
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
			Assert.True(host.State.IsCurrent(DesignState.SelectStateId));
		});
	}

	// A Windows Forms program hosts the designer with no Visual Studio shell and no UI thread of the
	// shell's: the shape tools draw there too.
	[Fact]
	public void ShapeToolsDrawInAPlainHost()
	{
		Exception error = null;
		var thread = new System.Threading.Thread(() =>
		{
			try
			{
				using (var host = new Host())
				{
					host.Toolbox.SetSelectedToolboxItem(host.Tool("Rectangle"));
					Point from = Device(host, 50, 50), to = Device(host, 150, 110);
					host.Drag(from.X, from.Y, to.X, to.Y);
					host.Toolbox.SetSelectedToolboxItem(host.Tool("Polyline"));
					Point a = Device(host, 40, 150), b = Device(host, 140, 170);
					host.Drag(a.X, a.Y, b.X, b.Y);
					Assert.Equal(2, host.Picture.Elements.Count);
					AssertBounds(new FRectangle(50, 50, 100, 60), Assert.IsType<Rectangle>(host.Picture.Elements[0]).Bounds);
					var line = Assert.IsType<Polyline>(host.Picture.Elements[1]);
					Assert.Equal(new[] { new Vector(40, 150), new Vector(140, 170) }, line.Points.Cast<Vector>().ToArray());
				}
			}
			catch (Exception e)
			{
				error = e;
			}
		});
		thread.SetApartmentState(System.Threading.ApartmentState.STA);
		thread.Start();
		thread.Join();
		if (error != null)
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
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

	// Mono's X11 drag and drop sends the window its own drop message on release and pumps once: when
	// the X server has not handed the message back by then, DoDragDrop returns the last effect (Move)
	// before the drop is seen, and the designer removes what it takes for a move elsewhere. The test
	// command runs Mono's X11 calls synchronously (MONO_XSYNC), which hands the drop back in time.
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
			Assert.True(host.State.IsCurrent(DesignState.SelectStateId));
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
			Assert.True(host.State.IsCurrent(DesignState.PointEditStateId));
			host.Paint();
			Assert.True(host.View.HitTestHandle(b, out int index) == ElementKind.AnchorPoint);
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
