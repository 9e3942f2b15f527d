using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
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
	/// <summary>
	/// A static constructor runs before any member of the class is first used, so
	/// ResolveDesignAssembly is called before any test body here.
	/// </summary>
	static DesignerCommandTests() => DesignerTestHost.ResolveDesignAssembly();

	// The shared harness (DesignerHost.cs) under the Visual Studio stand-in.
	sealed class Host : DesignerTestHost
	{
		/// <summary>
		/// Each Host gets its own ShellStandIn, so loaded packages, recorded calls and context-menu
		/// records never carry over from one host to another.
		/// </summary>
		public Host() : base(new Point(0, 0), topMost: false, shell: new ShellStandIn()) { }

		// The toolbar package's own menu command service, loaded through the shell stand-in.
		public OleMenuCommandServiceOf Toolbar => new OleMenuCommandServiceOf((System.IServiceProvider)Shell.LoadedPackages.Single());
	}

	// Visual Studio's side of the toolbar: IOleCommandTarget on the package's menu command service.
	sealed class OleMenuCommandServiceOf
	{
		readonly IOleCommandTarget target;
		/// <summary>
		/// The cast throws InvalidCastException if the package's menu command service does not
		/// implement IOleCommandTarget.
		/// </summary>
		public OleMenuCommandServiceOf(System.IServiceProvider package) => target = (IOleCommandTarget)package.GetService(typeof(IMenuCommandService));

		public void Exec(CommandID id, object arg = null)
		{
			Guid group = id.Guid;
			// 64 bytes is more than one VARIANT needs on either 32-bit or 64-bit, so the block
			// holds the marshalled argument with room to spare.
			IntPtr variant = Marshal.AllocCoTaskMem(64);
			try
			{
				// A null argument is written as an empty VARIANT, which is how the argument-less
				// commands such as ZoomIn and Group are sent.
				Marshal.GetNativeVariantForObject(arg, variant);
				// Any HRESULT other than S_OK fails the test, so an unknown or refused command
				// shows up as an assertion failure rather than being ignored.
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
				// The output VARIANT starts out empty so the handler writes into a valid VARIANT
				// and GetObjectForNativeVariant reads only what the handler left.
				Marshal.GetNativeVariantForObject(null, variant);
				Assert.Equal(0, target.Exec(ref group, (uint)id.ID, 0, IntPtr.Zero, variant));
				// The VARIANT converts back to a managed object: a string for a drop-down's text,
				// a string array for its list, as the tests compare them.
				return Marshal.GetObjectForNativeVariant(variant);
			}
			finally { Marshal.FreeCoTaskMem(variant); }
		}

		public OLECMDF Status(CommandID id)
		{
			Guid group = id.Guid;
			// One OLECMD whose cmdf starts at zero; QueryStatus fills in the flags for that single
			// command.
			var commands = new[] { new OLECMD { cmdID = (uint)id.ID } };
			Assert.Equal(0, target.QueryStatus(ref group, 1, commands, IntPtr.Zero));
			// SUPPORTED alone means the command is offered but disabled; SUPPORTED with ENABLED
			// means it can be run.
			return (OLECMDF)commands[0].cmdf;
		}
	}

	static void Run(Action<Host> test)
	{
		DesignerTestHost.Run(() => new Host(), test);
		// The display's timer goes back to the calling thread, where the other tests pump.
		Display.Animated = false;
		Display.Animated = true;
	}

	/// <summary>
	/// Cast throws InvalidCastException if a member of the collection is not an Element.
	/// </summary>
	static string[] Names_(IEnumerable elements) => elements.Cast<Element>().Select(e => e.Name).ToArray();

	// ---- Issue 9's last step: Visual Studio's command reaches RootDesigner and its status comes back.

	[Fact]
	public void ToolbarCommandsReachTheDesigner_AndItsStatusComesBack()
	{
		Run(host =>
		{
			var toolbar = host.Toolbar;
			// "200%" sets the zoom factor to 2; ZoomIn then takes it from 2 to 2.5, which Query
			// reads back as 250 formatted with two decimals.
			toolbar.Exec(Commands.ZoomLevel, "200%");
			Assert.Equal(2f, host.View.Zoom.X, 3);
			toolbar.Exec(Commands.ZoomIn);
			Assert.Equal(2.5f, host.View.Zoom.X, 3);
			Assert.Equal(string.Format("{0:F2}%", 250f), toolbar.Query(Commands.ZoomLevel));

			var a = host.Add<Rectangle>(new FRectangle(10, 10, 20, 20));
			var b = host.Add<Ellipse>(new FRectangle(40, 10, 20, 20));
			// "To Fit" zooms the picture's drawing (its bounds as last painted) to fill the view.
			host.Paint();
			// The picture is painted before the fit so its last-painted bounds exist, and again
			// after so PixelBounds reflect the new zoom.
			toolbar.Exec(Commands.ZoomLevel, ToolbarUtility.ZoomToFit);
			host.Paint();
			var fitted = host.Picture.PixelBounds;
			Assert.True(host.View.ClientRectangle.Contains(fitted), fitted + " in " + host.View.ClientRectangle);
			// The fitted drawing must stay inside the client area yet cover more than 80% of its
			// width.
			Assert.True(fitted.Width > host.View.ClientSize.Width * 0.8, fitted + " in " + host.View.ClientRectangle);

			host.Select(a, b);
			// With a rectangle and an ellipse selected, Group is enabled; Ungroup is offered but
			// disabled because neither selected element is a group.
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
			// Ungroup puts a and b back after c in their order inside the group, and the group's
			// null Site shows it left the container.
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
			// Rotating the group by 90 moves a's device bounds, so this check shows the rotation
			// took effect before ungrouping tests that it is preserved.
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
			// Each child's X, Y, Width and Height must match what it showed while rotated to
			// within half a device unit.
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
			// While a group is active, newly added components are parented to it rather than to
			// the picture.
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
			// The list begins with the two fixed entries, None and NewGroup, then names each group
			// in the designer.
			Assert.Equal(new[] { ToolbarUtility.None, ToolbarUtility.NewGroup, group.Name }, host.Toolbar.Query(Commands.ActiveGroupGetList));
			Assert.Equal(group.Name, host.Toolbar.Query(Commands.ActiveGroup));

			// A group that is scaled in the grid is no longer translation-only and is left.
			TypeDescriptor.GetProperties(group)["Scaling"].SetValue(group, new Scaling(2, 1));
			Assert.Equal(ToolbarUtility.None, host.Designer.ActiveGroup);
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
			// BringForward moves the element one place later in the element list: a, b, c becomes
			// b, a, c; SendBackward on c then gives b, c, a.
			Assert.Equal(new[] { "b", "a", "c" }, Names_(host.Picture.Elements));
			host.Select(c);
			host.Toolbar.Exec(Commands.SendBackward);
			Assert.Equal(new[] { "b", "c", "a" }, Names_(host.Picture.Elements));
			host.Select(a);
			// a is now last, at the very front, so BringForward is offered but disabled.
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
			// The pasted copy is appended at the end with a new name and the original's bounds,
			// and becomes the primary selection.
			Assert.Same(copy, host.Selection.PrimarySelection);

			host.Select(a);
			Assert.True(host.Menu.GlobalInvoke(StandardCommands.Cut));
			Assert.Equal(new[] { copy.Name }, Names_(host.Picture.Elements));
			Assert.True(host.Menu.GlobalInvoke(StandardCommands.Paste));
			// Once a is cut its name is free again, so pasting it back restores the name "a" and
			// appends it after the copy.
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
			// With a and c destroyed, selection falls back to the picture itself.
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
			// KeyMoveRight moves by one grid cell: from X 16 to 16 plus the grid width.
			Assert.Equal(16 + grid.Width, a.Bounds.X, 3);
			// A nudge is one device pixel of the page (the view's zoom is not part of it).
			host.View.Zoom = new Scaling(2f);
			Assert.True(host.Menu.GlobalInvoke(MenuCommands.KeyNudgeDown));
			// Even at zoom 2, a nudge down moves Y from 16 to 17, one page pixel, not half of one.
			Assert.Equal(17f, a.Bounds.Y, 2);
		});
	}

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

			// Picture point (170, 30) converted to view coordinates and truncated to whole pixels
			// for the mouse events.
			Vector target = host.Designer.ToDevicePoint(new Vector(170, 30));
			var at = new Point((int)target.X, (int)target.Y);
			// The paste is invoked while the context menu is open, as choosing it from that menu
			// would, so the designer still knows the clicked point.
			host.Shell.UIShell.WhileMenuOpen = _ => Assert.True(host.Menu.GlobalInvoke(StandardCommands.Paste));
			host.Down(at.X, at.Y, MouseButtons.Right);
			host.Up(at.X, at.Y, MouseButtons.Right);

			Point screen = host.View.PointToScreen(at);
			// Exactly one context menu is shown, and it is placed at the screen position of the
			// right click.
			Assert.Equal(new[] { "ShowContextMenu " + GuidList.guidObjects.ToString("B") + " 0x102 at " + screen.X + "," + screen.Y },
				host.Shell.UIShell.ContextMenus.Select(m => m.ToString()));
			Assert.Equal(3, host.Picture.Elements.Count);
			var pasted = (Rectangle)host.Picture.Elements[2];
			FSize grid = host.Designer.GridSpacing;
			// The pasted element lands within one grid cell of the clicked point on each axis,
			// allowing for the snap.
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
			// Copy and Paste both report handled, yet the count stays at nine and exactly one
			// refusal message is shown.
			Assert.Equal(9, host.Picture.Elements.Count);
			Assert.Equal(new[] { "The Lite version cannot create more than 9 Elements." }, host.UI.Shown);
		});
	}

	[Fact]
	public void DroppingAToolboxItemCreatesItsElementAtTheDropPoint()
	{
		Run(host =>
		{
			// The serialized toolbox item is dropped at view point (100, 80).
			Drop(host, (IDataObject)host.Toolbox.SerializeToolboxItem(host.Tool("Ellipse")), 100, 80);
			var created = Assert.IsType<Ellipse>(Assert.Single(host.Picture.Elements));
			Assert.NotNull(created.Site);
			Vector at = host.Designer.ToChildPoint(new Vector(100, 80));
			// The element's corner must fall within 2 units of the drop point mapped into picture
			// coordinates.
			Assert.True(Math.Abs(created.Bounds.X - at.X) < 2 && Math.Abs(created.Bounds.Y - at.Y) < 2, created.Bounds + " at " + at);
		});
	}

	static void Drop(Host host, IDataObject data, int x, int y)
	{
		// DragEventArgs carry screen coordinates, so the view point is converted before the events
		// are raised.
		Point screen = host.View.PointToScreen(new Point(x, y));
		var e = new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.All, DragDropEffects.None);
		// The same arguments go through enter, over and drop in that order, as a real drag would
		// deliver them; key state is 0 and the drag allows every effect.
		foreach (string handler in new[] { "OnDragEnter", "OnDragOver", "OnDragDrop" })
			host.Raise(handler, e);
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
				// The data object wraps the source designer itself; the target receives a sited
				// copy, and the source keeps its one original.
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
		/// <summary>
		/// Static so the test can read which file the designer handed to the plug-in.
		/// </summary>
		public static string LastFile;
		/// <summary>
		/// Returns 0 and the XML sets UseWin32Clipboard to false, so this importer is used only for
		/// files.
		/// </summary>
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
		// A fresh folder under temp, so runs never see each other's plug-ins.
		string folder = Path.Combine(Path.GetTempPath(), "hdes2-" + Guid.NewGuid());
		string plugIns = Path.Combine(folder, "PlugIns");
		Directory.CreateDirectory(plugIns);
		string assembly = typeof(TestImporter).Assembly.Location;
		// The importers field is cleared before LoadImporters so this folder's plug-ins are read,
		// and cleared again in finally so later tests do not see this importer.
		FieldInfo importers = typeof(PictureClipboard).GetField("importers", BindingFlags.NonPublic | BindingFlags.Static);
		try
		{
			// This test assembly is copied into PlugIns so TestImporter is found there; the XML
			// beside it maps the vgt extension to that class.
			File.Copy(assembly, Path.Combine(plugIns, Path.GetFileName(assembly)));
			File.WriteAllText(Path.Combine(plugIns, Path.GetFileNameWithoutExtension(assembly) + ".xml"),
				"<PictureImporters>\n  <FileExtensions>vgt</FileExtensions>\n  <UseWin32Clipboard>false</UseWin32Clipboard>\n  <TestImporter></TestImporter>\n</PictureImporters>\n");
			importers.SetValue(null, null);
			PictureClipboard.LoadImporters(folder);
			Run(host =>
			{
				string file = Path.Combine(folder, "drawing.vgt");
				// Neither file has to exist on disk: notes.txt matches no importer and is skipped,
				// and the importer never reads drawing.vgt.
				var data = new DataObject(DataFormats.FileDrop, new[] { Path.Combine(folder, "notes.txt"), file });
				Drop(host, data, 100, 80);
				Assert.Equal(file, TestImporter.LastFile);
				var group = Assert.IsType<Group>(Assert.Single(host.Picture.Elements));
				Assert.Equal(new[] { typeof(Rectangle), typeof(Ellipse) }, group.Elements.Cast<Element>().Select(e => e.GetType()));
				Assert.True(group.Elements.Cast<Element>().All(e => e.Site != null));
				Vector at = host.Designer.ToChildPoint(new Vector(100, 80));
				// The imported elements arrive wrapped in one group placed within 1 unit of the
				// drop point.
				Assert.True(Math.Abs(group.Location.X - at.X) < 1 && Math.Abs(group.Location.Y - at.Y) < 1, group.Location + " at " + at);

				// A file no importer takes is refused.
				Drop(host, new DataObject(DataFormats.FileDrop, new[] { Path.Combine(folder, "notes.txt") }), 10, 10);
				Assert.Single(host.Picture.Elements);
			});
		}
		finally
		{
			importers.SetValue(null, null);
			// Errors from deleting the folder are swallowed so cleanup cannot fail the test.
			try { Directory.Delete(folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}
	}

	[Fact]
	public void SaveBitmapVerbIsRefusedInTheLiteEdition()
	{
		Run(host =>
		{
			// Single throws if the verb is missing or appears more than once.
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
				// The Picture node carries a Name with empty Location and Size, and the elements
				// follow in picture order with "x, y" and "w, h" attribute values.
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
			// CreateComponents adds the new component to the host's container, which gives it its
			// site.
			IComponent[] made = host.Tool("Rectangle").CreateComponents(host.DesignerHost);
			var rectangle = Assert.IsType<Rectangle>(Assert.Single(made));
			Assert.NotNull(rectangle.Site);

			made = new PictureToolboxItem(typeof(Picture)).CreateComponents(host.DesignerHost);
			Assert.IsType<Picture>(Assert.Single(made));
			// A Theme joins the container, not the Picture's elements.
			made = new ThemeToolboxItem(typeof(Theme)).CreateComponents(host.DesignerHost);
			Assert.NotNull(Assert.IsType<Theme>(Assert.Single(made)).Site);
			// The rectangle and the new Picture are the two elements; the Theme adds none.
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
			// Turning MyXamlExport on and off must round-trip without throwing, with no Visual
			// Studio documents to export to.
			host.Designer.MyXamlExport = true;
			Assert.True(host.Designer.MyXamlExport);
			host.Designer.MyXamlExport = false;
			Assert.False(host.Designer.MyXamlExport);
		});
	}
}
