/*
 * Acts as the root designer for a Picture component. It owns the DesignerView the user draws on,
 * registers menu commands and toolbox items, and shadows design-time settings such as the grid,
 * the active group and display options as properties of the picture. Initialize wires it to the
 * host's services and to the view's input events, OnLoadComplete finishes setup once the document
 * has loaded, and Dispose unhooks the view events, commands and selection handlers. Most input and
 * command handlers forward to the current DesignState, so behaviour depends on which state is
 * active. Shared state includes a lazily rebuilt list of selected elements, cached selection flags
 * and group lists rebuilt only when marked stale, and the active group that receives new elements.
 * Paste and drop both pass through AdjustCollection, which enforces a nine-element limit and
 * single-level picture nesting before elements reach the container.
 */
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Belvefen.Drawing.Packages;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// The Require filter type means toolbox items are enabled only if they carry the same filter
	/// string, so while this designer is active the toolbox offers only drawing items.
	/// </summary>
	[ToolboxItemFilter("Belvefen.Drawing.Picture", ToolboxItemFilterType.Require)]
	public sealed class RootDesigner : ComponentDesigner, IRootDesigner, IToolboxUser
	{
		/// <summary>
		/// Bit flags packed into designerOptions and exposed as a whole through DesignerFlags. Each
		/// value is its own bit, so 1 | 4 = 5 means adornments are shown, invisible elements are
		/// displayed and disabled elements are not pickable.
		/// </summary>
		[Flags]
		private enum DesignerOptions
		{
			None = 0,
			RotationShearingAdornmentVisible = 1,
			DisabledArePickable = 2,
			InvisibleAreDisplayed = 4
		}

		/// <summary>
		/// Counts designers that got past Initialize's licence check, across all open documents.
		/// Dispose tears down the shared command bar, toolbox pictures and event binder only when
		/// this count drops to zero.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static int instanceCount;

		/// <summary>
		/// Cached in Initialize so Dispose unhooks the same service it hooked.
		/// NotifyComponentChanging and NotifyComponentChanged call it without a null check.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IComponentChangeService componentChangeSvc;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IMenuCommandService menuCommandService;
        /// <summary>
        /// Commands added to the menu command service in Initialize and removed again in Dispose.
        /// The field is null before registration and after removal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MenuCommand[] commands;

        /// <summary>
        /// Cache for GetSelectedElements. It is null only after an expired-key licence check, which
        /// GetSelectedElements turns into an empty list and Initialize turns into the expired-key
        /// message.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Element> elements;
        /// <summary>
        /// True while the cached elements list is stale. OnSelectionChanged sets it, and it is
        /// cleared once GetSelectedElements rebuilds the list.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool getElements = true;

        /// <summary>
        /// Results of UpdateSelectionFlags, valid only while selectionFlagsDirty is false. Read
        /// them through HasNestedSelection, OnlyShapesSelected and HasClippedChild, which refresh
        /// them first.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool nestedSelection;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool onlyShapesSelected;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool clippedChildSelected;
        /// <summary>
        /// Starts true and is set again on every selection change and on any change to a
        /// ChildCollection, so the first flag query after either event recomputes.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool selectionFlagsDirty;

        /// <summary>
        /// Linked toolbox item that stands for this document's picture. ResetPictureToolboxItem
        /// replaces it on load and whenever the root is renamed.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ElementToolboxItem pictureToolboxItem;
		/// <summary>
		/// Last toolbox item reported to the design state. UpdateToolboxSelection forwards a
		/// selection only when it differs from this one.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ToolboxItem lastToolboxItem;

        /// <summary>
        /// Device position of the previous mouse press. Double-click detection compares against it,
        /// and Paste uses it to place pasted elements at the cursor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private System.Drawing.Point lastMouseLocation;

        /// <summary>
        /// Time of the previous left press. It starts as DateTime.MinValue, so the very first click
        /// can never count as the second half of a double-click.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime lastMouseClick;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FRectangle lastBounds;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Vector dragOffset;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Vector lastDragPoint;
        /// <summary>
        /// Re-entrancy guard for SelectionStatus: a nested status query that arrives while one is
        /// running reports the command as disabled.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool inSelectionStatus;

        /// <summary>
        /// Created lazily by the MyXamlExport setter the first time export is switched on.
        /// MyXamlExport reports true only while this watcher has a non-empty file name.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DocumentSaveWatcher documentSaveWatcher;

        /// <summary>
        /// Display names of translation-only groups for the toolbar's group list. ValidateTopGroups
        /// rebuilds it whenever topGroupsValid is false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly StringCollection topGroups;

        /// <summary>
        /// Cleared when a group is added at top level, removed, renamed or retransformed. The list
        /// is then rebuilt lazily on the next display update or refresh.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool topGroupsValid;

        /// <summary>
        /// The group that new and pasted elements are added to; null means the picture itself is
        /// the current parent. Hit testing, enclosure tests and point conversion also work inside
        /// this group.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Group activeGroup;

        /// <summary>
        /// Set when styles change. OnDisplayUpdating performs one rebind of overridable styles and
        /// clears the flag, so a burst of style edits costs a single rebind.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool styleUpdate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly DesignerVerb saveBitmapVerb;

		/// <summary>
		/// Set at the end of the first Dispose(true), so a later call skips the teardown.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isDisposing;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IDesignerHost designerHost;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ISelectionService selection;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SelectedElementsView selectionWrapper;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IToolboxService toolboxService;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DesignState[] designerStates;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DesignState designerState;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DesignerView designerView;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ElementCollection clipboardElements;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly PointCollection clipboardPoints;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly FRectangleCollection clipboardRectangles;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICollection pendingImages;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CursorState cursorState;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly PointCollection gridPoints;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly FRectangleCollection snapRectangles;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly FRectangleCollection pageRectangles;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TransformationCollection transformations;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TransformationReferenceCollection transformationReferences;

        /// <summary>
        /// Selection count seen at the last selection change. OnSelectionChanged compares the new
        /// count against it to decide the edit mode.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int selectedCount;
        /// <summary>
        /// Read and cleared by OnSelectionChanged. When it is true and a multi-element selection
        /// keeps the same size, the edit mode becomes Layout.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool layoutSuspended;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EditMode editMode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private float selectionRotation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private float selectionShear;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool snapSuspended;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private float boundsAngle;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly PointCollection originPoints;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool serializeNames;
        /// <summary>
        /// By default only rotation and shearing adornments are shown, which matches the
        /// DefaultValue of 1 on DesignerFlags.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DesignerOptions designerOptions = DesignerOptions.RotationShearingAdornmentVisible;

		/// <summary>
		/// Builds every collection before anything can read them, then runs the licence check. The
		/// view must exist before CheckLicense, because a refused key disposes and clears it, and
		/// Initialize later detects that cleared view.
		/// </summary>
		public RootDesigner()
		{
			TraceMessage("RootDesigner: constructor begin");
			topGroups = new System.Collections.Specialized.StringCollection();
			SetDesignSurface(new DesignerView(this));
			gridPoints = new PointCollection();
			clipboardPoints = new PointCollection();
			clipboardRectangles = new FRectangleCollection();
			originPoints = new PointCollection();
			snapRectangles = new FRectangleCollection();
			pageRectangles = new FRectangleCollection();
			transformations = new TransformationCollection();
			transformationReferences = new TransformationReferenceCollection();
			elements = new List<Element>();
			getElements = true;
			clipboardElements = new ElementCollection();
			SetEditMode(EditMode.Normal);
			SetSnapSuspended(false);
			selectionFlagsDirty = true;
			// Must follow SetDesignSurface: an expired or invalid key disposes that view and sets
			// it to null, and an expired key also sets elements to null.
			CheckLicense();
			DesignState.InitializeStates(this);
			SetDisposing(false);
			TraceMessage("RootDesigner: constructor end");
            saveBitmapVerb = new DesignerVerb("Save Bitmap", SaveBitmap);
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static bool traceEnabled = false;

		/// <summary>
		/// Created once along with the class's static fields. Creating it also opens the log
		/// listener when the switch is enabled.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static readonly TraceSwitch traceSwitch = CreateTraceSwitch();

        /// <summary>
        /// Reads the live keyboard state at the moment of the call, not the modifiers of any
        /// particular event. The Control and Alt checks below work the same way.
        /// </summary>
        internal static bool IsShiftPressed()
        {
			return (System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0;
		}

        internal static bool IsControlPressed()
        {
			return (System.Windows.Forms.Control.ModifierKeys & Keys.Control) != 0;
		}

        internal static bool IsAltPressed()
        {
			return (System.Windows.Forms.Control.ModifierKeys & Keys.Alt) != 0;
		}

		/// <summary>
		/// The switch level comes from the application's configuration. Only when the level is not
		/// Off is a text listener added; it writes to a log file relative to the current directory,
		/// starting with a blank line and a timestamped header.
		/// </summary>
		private static TraceSwitch CreateTraceSwitch()
		{
			var ts = new TraceSwitch("Belvefen.Drawing", "Controls VG.net designer tracing");
			if (ts.Level != TraceLevel.Off)
			{
				Trace.Listeners.Add(new TextWriterTraceListener("vgdotnet.log", "VgDotNetLog"));
				Trace.WriteLine("");
				Trace.WriteLine("---- Begin log " + DateTime.Now.ToString() + " ----");
			}

			return ts;
		}

        /// <summary>
        /// Returns the text after the last dot. "A.B.Shape" gives "Shape", a name with no dot comes
        /// back unchanged, and a trailing dot gives an empty string.
        /// </summary>
        internal static string GetShortTypeName(string type)
        {
			int lastDot = type.LastIndexOf('.');
			if (lastDot == -1)
			{
				return type;
			}
			else
			{
				return type.Substring(lastDot + 1);
			}
		}

		private static System.Drawing.Bitmap GetBitmap(string name)
		{
			// Bitmaps are embedded resources named "Belvefen.Drawing.<name>.bmp". A missing
			// resource yields null.
			string resourceString = "Belvefen.Drawing." + name + ".bmp";
			Stream stream = null;
			System.Drawing.Bitmap bitmap = null;
			try
			{
				// An absent resource yields a null stream, the Bitmap constructor then throws, and
				// control lands in the catch. On success the stream stays open, since a GDI+
				// bitmap read from a stream needs that stream for the bitmap's lifetime.
				stream = typeof(RootDesigner).Assembly.GetManifestResourceStream(resourceString);
				bitmap = new System.Drawing.Bitmap(stream);
			}
			catch (Exception)
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
			return bitmap;
		}

        /// <summary>
        /// After the first traced exception, AutoFlush stays on for the rest of the process, so all
        /// later trace output is written immediately.
        /// </summary>
        internal static void TraceException(Exception ex)
        {
            Trace.WriteLine(ex, "Exceptions");
            Trace.Flush();
            Trace.WriteLine("");

            // AutoFlush the trace after an exception is thrown and traced
            Trace.AutoFlush = true;
			Trace.Flush();
		}

        /// <summary>
        /// Writes only when the switch is at Verbose level.
        /// </summary>
        internal static void TraceMessage(string message)
        {
            Trace.WriteLineIf(traceSwitch.TraceVerbose, message);
        }

		/// <summary>
		/// Turns an imported picture into the form used for pasting. The result is one top element,
		/// followed by the elements the iterator yields beneath it, plus clones of the picture's
		/// image data and styles. The top element is the picture's only element, taken out of it,
		/// or else a new Group holding all of them. With two top-level shapes A and B, the list
		/// starts with a new Group and then holds A and B.
		/// </summary>
		private static void ElementToPicture(Picture picture, out ICollection DuplicatesOut, out ICollection ImageDataObjectsOut, out ICollection StylesOut)
		{
			Element topElement;
			if (picture.Elements.Count == 1)
			{
				topElement = picture.Elements[0];
				picture.Elements.Remove(topElement);
			}
			else
			{
				// Else create a group.
				Group group = new Group();
				group.Elements.AddRange(picture.Elements);
                topElement = group;
			}

			// Gather up a list of elements.
            ArrayList ElementList = new ArrayList { topElement };
			Group composite = topElement as Group;
			if (composite != null)
			{
				foreach (Element element in new RecursiveElementIterator(composite.Elements, false))
				{
					ElementList.Add(element);
				}
			}

			// Generate the cloned ImageDataCollection and Styles collection.
			ArrayList imageDataObjects = new ArrayList();
			ArrayList styles = new ArrayList();
			foreach (ImageData imageData in picture.ImageDataObjects)
			{
				// Clones keep the imported picture's objects out of this document.
				// AdjustCollection later adds only those whose names are not already present.
				imageDataObjects.Add(imageData.Clone());
			}
			foreach (Styles.Style style in picture.Styles)
			{
				styles.Add(style.Clone());
			}

			DuplicatesOut = ElementList;
			ImageDataObjectsOut = imageDataObjects;
			StylesOut = styles;
		}

		/// <summary>
		/// Maps the key check onto the view. A valid key keeps the view. An expired key disposes
		/// it, clears it and clears elements. Any other result disposes and clears the view but
		/// leaves elements set. Initialize tells the two refusal cases apart by whether elements is
		/// null.
		/// </summary>
		private void CheckLicense()
		{
			switch (LicenseValidator.ValidateProductKey(LicenseValidator.GetVgNetKey()))
			{
				case LicenseState.ExpiredKey:
					// The view made by the constructor is disposed, or it would keep the Display
					// timer running.
					GetDesignSurface().Dispose();
					SetDesignSurface(null);
                    elements = null;
					return;
				case LicenseState.ValidKey:
					break;
				default:
					GetDesignSurface().Dispose();
					SetDesignSurface(null);
					break;
			}
		}

		/// <summary>
		/// Refuses to start when the licence check cleared the view, then hooks the host's services
		/// and the view's events. Absent selection, component change, toolbox and menu services are
		/// tolerated. The designer event service, however, is used without a null check, so it must
		/// be present. The view receives the root picture only after the services are in place, and
		/// LoadComplete is hooked last so the rest of setup waits until the document has loaded.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			if (GetDesignSurface() == null)
			{
                throw elements == null ? new InvalidOperationException("The keycode or product version has expired.") : new InvalidOperationException("The keycode is invalid.");
			}
			TraceMessage("RootDesigner: Initialize begin");
			// If base initialization throws, the error is shown and all remaining setup is
			// skipped. The designer host then stays unset, so Dispose skips its teardown too.
			try
			{
				base.Initialize(component);
			}
			catch (Exception ex)
			{
				ShowException(ex);
				return;
			}
			// Theme registrations and picture defaults are reset each time a designer starts.
			// Picture.Default is given an empty default only when nothing has set one.
			ThemeManager.ClearRegistrations();
			Picture.ResetRequiresDefault = true;
			if (Picture.Default == null)
			{
				Picture.Default = PictureDefault.Empty;
			}
            SetDesignerHost((IDesignerHost)GetService(typeof(IDesignerHost)));
			// Counted here, past the licence check, as Dispose counts down only a designer with a host.
			instanceCount++;
			GetDesignerEventService().ActiveDesignerChanged += OnActiveDesignerChanged;
            SetSelectionService((ISelectionService)GetService(typeof(ISelectionService)));
			if (GetSelectionService() != null)
			{
				GetSelectionService().SelectionChanged += OnSelectionChanged;
				// Starts with the picture itself as the only selected component.
				SelectRootComponent();
			}
			// The view queries the selection service live on every call, so it never needs
			// refreshing when the selection changes.
			SetSelectionWrapper(new SelectedElementsView(GetSelectionService()));
			componentChangeSvc = (IComponentChangeService)GetService(typeof(IComponentChangeService));
			if (componentChangeSvc != null)
			{
				componentChangeSvc.ComponentAdded += OnComponentAdded;
                componentChangeSvc.ComponentRemoving += OnComponentRemoving;
                componentChangeSvc.ComponentRemoved += OnComponentRemoved;
                componentChangeSvc.ComponentChanged += OnComponentChanged;
                componentChangeSvc.ComponentRename += OnComponentRename;
			}
            SetToolboxService((IToolboxService)GetService(typeof(IToolboxService)));
			menuCommandService = (IMenuCommandService)GetService(typeof(IMenuCommandService));
			if (menuCommandService != null)
			{
                // Each command pairs a status handler, which sets Enabled and Checked, with an
                // action. For example, EditStatus, SelectionStatus and KeyStatus enable their
                // commands only while the select state is current.
                commands = new MenuCommand[]
                {
                    new ImmediateMenuCommand(EditStatus, SelectAll, StandardCommands.SelectAll),
                    new ImmediateMenuCommand(EditStatus, SelectNext, MenuCommands.KeySelectNext),
                    new ImmediateMenuCommand(EditStatus, SelectPrevious, MenuCommands.KeySelectPrevious),
                    new ImmediateMenuCommand(SelectionStatus, Cut, StandardCommands.Cut),
                    new ImmediateMenuCommand(SelectionStatus, Copy, StandardCommands.Copy),
                    new ImmediateMenuCommand(SelectionStatus, Paste, StandardCommands.Paste),
                    new ImmediateMenuCommand(SelectionStatus, DeleteSelectedElements, StandardCommands.Delete),
                    new ImmediateMenuCommand(GridStatus, ViewGrid, Packages.Commands.ShowGrid),
                    new ImmediateMenuCommand(LayoutStatus, AlignToGrid, StandardCommands.AlignToGrid),
                    new ImmediateMenuCommand(LayoutStatus, SizeToGrid, StandardCommands.SizeToGrid),
                    new ImmediateMenuCommand(LayoutStatus, AlignLeft, StandardCommands.AlignLeft),
                    new ImmediateMenuCommand(LayoutStatus, AlignRight, StandardCommands.AlignRight),
                    new ImmediateMenuCommand(LayoutStatus, AlignTop, StandardCommands.AlignTop),
                    new ImmediateMenuCommand(LayoutStatus, AlignBottom, StandardCommands.AlignBottom),
                    new ImmediateMenuCommand(LayoutStatus, AlignHorizontalCenters, StandardCommands.AlignHorizontalCenters),
                    new ImmediateMenuCommand(LayoutStatus, AlignVerticalCenters, StandardCommands.AlignVerticalCenters),
                    new ImmediateMenuCommand(LayoutStatus, SameWidth, StandardCommands.SizeToControlWidth),
                    new ImmediateMenuCommand(LayoutStatus, SameHeight, StandardCommands.SizeToControlHeight),
                    new ImmediateMenuCommand(LayoutStatus, SameSize, StandardCommands.SizeToControl),
                    new ImmediateMenuCommand(LayoutStatus, HorizontalSpaceMakeEqual, StandardCommands.HorizSpaceMakeEqual),
                    new ImmediateMenuCommand(LayoutStatus, HorizontalSpaceIncrease, StandardCommands.HorizSpaceIncrease),
                    new ImmediateMenuCommand(LayoutStatus, HorizontalSpaceDecrease, StandardCommands.HorizSpaceDecrease),
                    new ImmediateMenuCommand(LayoutStatus, HorizontalSpaceConcatenate, StandardCommands.HorizSpaceConcatenate),
                    new ImmediateMenuCommand(LayoutStatus, VerticalSpaceMakeEqual, StandardCommands.VertSpaceMakeEqual),
                    new ImmediateMenuCommand(LayoutStatus, VerticalSpaceIncrease, StandardCommands.VertSpaceIncrease),
                    new ImmediateMenuCommand(LayoutStatus, VerticalSpaceDecrease, StandardCommands.VertSpaceDecrease),
                    new ImmediateMenuCommand(LayoutStatus, VerticalSpaceConcatenate, StandardCommands.VertSpaceConcatenate),
                    new ImmediateMenuCommand(LayoutStatus, CenterHorizontally, StandardCommands.CenterHorizontally),
                    new ImmediateMenuCommand(LayoutStatus, CenterVertically, StandardCommands.CenterVertically),
                    new ImmediateMenuCommand(PrintStatus, Print, new CommandID(new Guid("{5EFC7975-14BC-11CF-9B2B-00AA00573819}"), 27)),
                    new ImmediateMenuCommand(PrintStatus, PrintPreview, new CommandID(new Guid("{5EFC7975-14BC-11CF-9B2B-00AA00573819}"), 227)),
                    new ImmediateMenuCommand(KeyStatus, KeyNudgeLeft, MenuCommands.KeyNudgeLeft),
                    new ImmediateMenuCommand(KeyStatus, KeyNudgeRight, MenuCommands.KeyNudgeRight),
                    new ImmediateMenuCommand(KeyStatus, KeyNudgeUp, MenuCommands.KeyNudgeUp),
                    new ImmediateMenuCommand(KeyStatus, KeyNudgeDown, MenuCommands.KeyNudgeDown),
                    new ImmediateMenuCommand(KeyStatus, KeyMoveLeft, MenuCommands.KeyMoveLeft),
                    new ImmediateMenuCommand(KeyStatus, KeyMoveRight, MenuCommands.KeyMoveRight),
                    new ImmediateMenuCommand(KeyStatus, KeyMoveUp, MenuCommands.KeyMoveUp),
                    new ImmediateMenuCommand(KeyStatus, KeyMoveDown, MenuCommands.KeyMoveDown),
                    new ImmediateMenuCommand(KeyStatus, KeyNudgeWidthIncrease, MenuCommands.KeyNudgeWidthIncrease),
                    new ImmediateMenuCommand(KeyStatus, KeyNudgeWidthDecrease, MenuCommands.KeyNudgeWidthDecrease),
                    new ImmediateMenuCommand(KeyStatus, KeyNudgeHeightIncrease, MenuCommands.KeyNudgeHeightIncrease),
                    new ImmediateMenuCommand(KeyStatus, KeyNudgeHeightDecrease, MenuCommands.KeyNudgeHeightDecrease),
                    new ImmediateMenuCommand(KeyStatus, KeySizeWidthIncrease, MenuCommands.KeySizeWidthIncrease),
                    new ImmediateMenuCommand(KeyStatus, KeySizeWidthDecrease, MenuCommands.KeySizeWidthDecrease),
                    new ImmediateMenuCommand(KeyStatus, KeySizeHeightIncrease, MenuCommands.KeySizeHeightIncrease),
                    new ImmediateMenuCommand(KeyStatus, KeySizeHeightDecrease, MenuCommands.KeySizeHeightDecrease)
                };
				foreach (MenuCommand m in commands)
				{
					menuCommandService.AddCommand(m);
				}
			}
			// The view is handed the picture to render only now, after base.Initialize has set
			// Component.
			GetDesignSurface().SetRootPicture(Picture);
			GetDesignSurface().KeyDown += OnKeyDown;
			GetDesignSurface().KeyUp += OnKeyUp;
			GetDesignSurface().MouseDown += OnMouseDown;
			GetDesignSurface().MouseUp += OnMouseUp;
			GetDesignSurface().IdleMouseMove += OnIdleMouseMove;
			GetDesignSurface().MouseLeave += OnMouseLeave;
			GetDesignSurface().DoubleClick += OnDoubleClick;
			GetDesignSurface().DragEnter += OnDragEnter;
			GetDesignSurface().DragLeave += OnDragLeave;
			GetDesignSurface().ClientDragOver += OnClientDragOver;
			GetDesignSurface().ClientIdleDragOver += OnClientIdleDragOver;
			GetDesignSurface().ClientDragDrop += OnClientDragDrop;
            // LoadComplete fires once the host has finished loading; OnLoadComplete removes itself
            // on its first call.
            GetDesignerHost().LoadComplete += OnLoadComplete;
			TraceMessage("RootDesigner: Initialize end");
		}

		/// <summary>
		/// Runs once after loading. It switches to the select state, shows the command bar,
		/// refreshes the toolbox items in the Drawing category and starts listening for display
		/// updates. When no toolbox service exists, everything from the toolbox step onward is
		/// skipped, including the save watcher attach and the Display.Updating handler.
		/// </summary>
		private void OnLoadComplete(object o, EventArgs e)
		{
            GetDesignerHost().LoadComplete -= OnLoadComplete;
			TraceMessage("RootDesigner: LoadComplete begin");
			GetDesignerState().SwitchTo(DesignState.SelectStateId);
			TraceMessage("RootDesigner: LoadComplete: ShowCommandBar");
			
			// The work below touches services that must be used on the UI thread; this throws if
			// called from another thread.
			ThreadHelper.ThrowIfNotOnUIThread("LoadComplete");
			
			DesignerEventBinder.Initialize(this);
			// A failure to show the command bar is only traced, so the rest of loading still runs.
			try
			{
				ToolbarUtility.ShowCommandBar();
			}
			catch (Exception ex)
			{
				RootDesigner.TraceException(ex);
			}
			Picture.AlwaysScaleOnPageChange = true;
			// Forces the toolbar's group list to be rebuilt on the next display update.
			topGroupsValid = false;
			if (GetToolboxService() == null)
			{
				return;
			}
            // The existing items are read once, before any additions. Each add call below checks
            // this collection for a stale entry with the same display name.
            ToolboxItemCollection toolboxItems = GetToolboxService().GetToolboxItems("Drawing");
            AddElementToToolboxItems(toolboxItems, typeof(Rectangle), "Rectangle", false, false, true, false);
            AddElementToToolboxItems(toolboxItems, typeof(Rectangle), "Rounded Rectangle", true, false, true, false);
            AddElementToToolboxItems(toolboxItems, typeof(Ellipse), "Ellipse", false, false, true, false);
            // Polygon and Polyline share one type and differ only in the closed and filled flags;
            // the two splines are distinguished the same way.
            AddElementToToolboxItems(toolboxItems, typeof(Polyline), "Polygon", false, true, true, true);
            AddElementToToolboxItems(toolboxItems, typeof(Polyline), "Polyline", false, false, false, true);
            AddElementToToolboxItems(toolboxItems, typeof(Spline), "Closed Spline", false, true, true, true);
            AddElementToToolboxItems(toolboxItems, typeof(Spline), "Spline", false, false, false, true);
            AddElementToToolboxItems(toolboxItems, typeof(Pie), "Pie", false, false, true, false);
            AddElementToToolboxItems(toolboxItems, typeof(Arc), "Arc", false, false, false, false);
            AddElementToToolboxItems(toolboxItems, typeof(PointText), "Point Text", false, false, false, false);
            AddCanvasToToolboxItems(toolboxItems);
			ResetPictureToolboxItem();
			PictureToolboxItem2.RegisterDesigner(this);
            GetToolboxService().SelectedCategory = "Drawing";
			SelectRootComponent();
			// Non-null only if the MyXamlExport setter has already switched export on.
			documentSaveWatcher?.Attach();
            // Display.Updating is a static event shared by all documents, which is why
            // OnDisplayUpdating filters on the active designer. Dispose removes this handler
            // again.
            Display.Updating += OnDisplayUpdating;
			PictureClipboard.LoadImporters("");
			TraceMessage("RootDesigner: LoadComplete end");
		}

        /// <summary>
        /// Adds one drawing tool unless an identical one is already registered. The bitmap resource
        /// name is the type name with a Rounded or Closed prefix, and rounded takes precedence.
        /// Rectangle with rounded true loads "RoundedRectangle"; Polyline with closed true loads
        /// "ClosedPolyline".
        /// </summary>
        private void AddElementToToolboxItems(ToolboxItemCollection toolboxItems, Type elementType, string displayName, bool rounded, bool closed, bool filled, bool multiPoint)
        {
            // Returns true if a Toolbox Item with this display name is already registered for this type and assembly.
            if (AddElementReturnOnError(toolboxItems, elementType, displayName))
            {
                return;
            }
            ElementToolboxItem newItem = new ElementToolboxItem(elementType, displayName)
            {
                Filled = filled,
                MultiPoint = multiPoint
            };
            if (rounded)
            {
                newItem.Rounded = true;
                newItem.Bitmap = GetBitmap("Rounded" + elementType.Name);
            }
            else if (closed)
            {
                newItem.Closed = true;
                newItem.Bitmap = GetBitmap("Closed" + elementType.Name);
            }
            else
            {
                newItem.Bitmap = GetBitmap(elementType.Name);
            }
            GetToolboxService().AddToolboxItem(newItem, "Drawing");
        }

        private void AddCanvasToToolboxItems(ToolboxItemCollection toolboxItems)
        {
            Type canvasType = typeof(Canvas);
            string displayName = canvasType.Name;
            if (AddElementReturnOnError(toolboxItems, canvasType, displayName))
            {
                return;
            }
            ToolboxItem canvasItem = new ToolboxItem(canvasType);
            // Canvas takes its bitmap from the Canvas type's own resources rather than from
            // GetBitmap's naming scheme.
            System.Drawing.Bitmap bitmap = EmbeddedResourceLoader.LoadBitmap(canvasType, displayName + ".bmp");
            canvasItem.Bitmap = bitmap;
            GetToolboxService().AddToolboxItem(canvasItem, "Drawing");
        }

        // Returns true if an item with this name is already registered for this type; an item with this name for another type is removed.
        private bool AddElementReturnOnError(ToolboxItemCollection toolboxItems, Type type, string displayName)
        {
            // Only the first item with a matching display name is examined. A "Rectangle" item
            // left over from another assembly is removed and false is returned, so the caller adds
            // a fresh one. A matching type and assembly returns true, and nothing is added.
            foreach (ToolboxItem item in toolboxItems)
            {
                if (item.DisplayName != displayName)
                {
                    continue;
                }
                if (item.TypeName != type.FullName || item.AssemblyName.FullName != type.Assembly.FullName)
                {
                    GetToolboxService().RemoveToolboxItem(item, "Drawing");
                    return false;
                }
                return true;
            }
            return false;
        }
		/// <summary>
		/// Replaces the linked toolbox item for this document's picture, choosing a theme item when
		/// the root is a Theme. It runs on load and on every rename of the root, so the item's name
		/// follows RootComponentClassName.
		/// </summary>
		private void ResetPictureToolboxItem()
		{
			if (pictureToolboxItem != null)
			{
				GetToolboxService().RemoveToolboxItem(pictureToolboxItem);
			}
			string name = GetDesignerHost().RootComponentClassName;
			pictureToolboxItem = Picture is Theme ? new ThemeToolboxItem(name) : (ElementToolboxItem)new PictureToolboxItem(name);
			try
			{
				// Add after initializing so that the RootComponentClassName property is valid.
				GetToolboxService().AddLinkedToolboxItem(pictureToolboxItem, "Drawing", GetDesignerHost());
			}
			catch (Exception)
			{
				// Ignore "list in use" exceptions.
			}
		}

		/// <summary>
		/// Teardown runs at most once, and only for a designer that obtained a host. When the last
		/// designer closes, the shared toolbox and toolbar items go; then event handlers and
		/// commands are removed, the view is disposed and the save watcher is released.
		/// base.Dispose runs in every case.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			ThreadHelper.ThrowIfNotOnUIThread("Dispose");
			// A designer refused by the licence check was never initialized and hooked nothing.
			if (disposing && !IsDisposing() && GetDesignerHost() != null)
			{
				// Runs for every closing designer, before the count check. The last designer
				// therefore adds its pictures first, and RemoveAllFromToolbox then removes
				// everything.
				PictureToolboxItem2.AddAllPicturesToToolbox(Picture, GetToolboxService());
                // Decrements and compares in one step. A count of 2 becomes 1 and keeps the shared
                // items; a count of 1 becomes 0 and removes them.
                if ((instanceCount = instanceCount - 1) == 0)
                {
                    ToolbarUtility.HideCommandBar();
                    PictureToolboxItem2.RemoveAllFromToolbox(GetToolboxService());
                    DesignerEventBinder.Detach();
                }
				// The state machine is moved to idle before its event sources are unhooked.
				GetDesignerState().SwitchTo(DesignState.IdleStateId);
				GetDesignerEventService().ActiveDesignerChanged -= OnActiveDesignerChanged;
				if (componentChangeSvc != null)
				{
					componentChangeSvc.ComponentAdded -= OnComponentAdded;
					componentChangeSvc.ComponentRemoved -= OnComponentRemoved;
					componentChangeSvc.ComponentChanged -= OnComponentChanged;
					componentChangeSvc.ComponentRename -= OnComponentRename;
				}
				if (GetSelectionService() != null)
				{
					GetSelectionService().SelectionChanged -= OnSelectionChanged;
				}
				if (commands != null && menuCommandService != null)
				{
					foreach (MenuCommand m in commands)
					{
						menuCommandService.RemoveCommand(m);
					}
					commands = null;
				}
				GetDesignSurface().KeyDown -= OnKeyDown;
				GetDesignSurface().KeyUp -= OnKeyUp;
				GetDesignSurface().MouseDown -= OnMouseDown;
				GetDesignSurface().MouseUp -= OnMouseUp;
				GetDesignSurface().MouseLeave -= OnMouseLeave;
				GetDesignSurface().IdleMouseMove -= OnIdleMouseMove;
				GetDesignSurface().DoubleClick -= OnDoubleClick;
				GetDesignSurface().DragEnter -= OnDragEnter;
				GetDesignSurface().DragLeave -= OnDragLeave;
				GetDesignSurface().ClientDragOver -= OnClientDragOver;
				GetDesignSurface().ClientIdleDragOver -= OnClientIdleDragOver;
				GetDesignSurface().ClientDragDrop -= OnClientDragDrop;
				GetDesignSurface().Dispose();
				if (documentSaveWatcher != null)
				{
					documentSaveWatcher.Dispose();
					documentSaveWatcher = null;
				}
				Display.Updating -= OnDisplayUpdating;
				// Marked only after the teardown, so a repeated Dispose(true) does nothing except
				// call the base.
				SetDisposing(true);
			}
			base.Dispose(disposing);
		}

		internal bool IsDisposing()
		{
			return isDisposing;
		}

		private void SetDisposing(bool value)
		{
			isDisposing = value;
		}

		/// <summary>
		/// Produces "&lt;site name&gt; picture: &lt;picture&gt;". Without a site, only the leading
		/// space remains before "picture:".
		/// </summary>
		public override string ToString()
		{
			StringBuilder b = new StringBuilder(Component?.Site?.Name + " ");
			b.AppendFormat("picture: {0}", Picture?.ToString());
			return b.ToString();
		}

		/// <summary>
		/// Returns the picture's live top-level collection: not a copy, and not including nested
		/// elements.
		/// </summary>
		public override ICollection AssociatedComponents
		{
			get
			{
				return Picture.Elements;
			}
		}

		internal IDesignerHost GetDesignerHost()
		{
            return designerHost;
        }

		private void SetDesignerHost(IDesignerHost value)
		{
			designerHost = value;
		}

		internal ISelectionService GetSelectionService()
		{
            return selection;
        }

		private void SetSelectionService(ISelectionService value)
		{
			selection = value;
		}

		/// <summary>
		/// The raw selection, including the root picture and any non-element components, unlike
		/// GetSelectedElements.
		/// </summary>
		internal ICollection GetSelectedComponents2()
		{
            return GetSelectionService().GetSelectedComponents();
        }

        internal SelectedElementsView GetSelectionWrapper()
		{
            return selectionWrapper;
        }

		private void SetSelectionWrapper(SelectedElementsView value)
		{
			selectionWrapper = value;
		}

        /// <summary>
        /// Null when there is no selection service or when the primary selection is not an Element.
        /// </summary>
        internal Element GetPrimarySelectedElement()
		{
			return GetSelectionService()?.PrimarySelection as Element;
		}

        /// <summary>
        /// Rebuilds the cache only when the selection has changed since the last call. It walks the
        /// whole element tree in iterator order, keeps the selected elements, and stops early once
        /// it has found as many as are selected, not counting the root. Example: the root plus two
        /// shapes selected gives a count of 3, reduced to 2, so the walk ends at the second match.
        /// The result is in tree order, and the list returned is the cache itself.
        /// </summary>
        internal IReadOnlyList<Element> GetSelectedElements()
		{
			if (elements == null)
			{
				return Array.Empty<Element>();
			}
            if (getElements)
			{
				int count = GetSelectionService().SelectionCount;
				// The walk below never visits the root, so leaving the root in the count would
				// keep the early exit from ever firing.
				if (GetSelectionService().GetComponentSelected(Picture))
				{
					count--;
				}
				elements.Clear();
				foreach (Element element in new RecursiveElementIterator(Picture.Elements, false))
				{
					if (GetSelectionService().GetComponentSelected(element))
					{
                        elements.Add(element);
						if (--count == 0)
						{
							break;
						}
					}
				}
                getElements = false;
			}
            return elements;
        }

		private ComponentSerializationService GetSerializationService()
		{
			return (ComponentSerializationService)GetService(typeof(ComponentSerializationService));
		}

		/// <summary>
		/// Serializes each element into one store and returns the saved bytes, or null when the
		/// host offers no serialization service. Copy stores the result as the clipboard data's
		/// Duplicates.
		/// </summary>
		private object SerializeToArray(ElementCollection elements)
		{
			ComponentSerializationService serializationService = GetSerializationService();
			if (serializationService == null)
			{
				return null;
			}
			SerializationStore serializationStore = serializationService.CreateStore();
			foreach (Element element in elements)
			{
				serializationService.Serialize(serializationStore, element);
			}
            MemoryStream stream = new MemoryStream();
			object obj;
			try
			{
				serializationStore.Save(stream);
				serializationStore.Close();
				stream.Seek(0L, SeekOrigin.Begin);
				obj = stream.ToArray();
			}
			finally
			{
				if (stream != null)
				{
					stream.Dispose();
				}
			}
			return obj;
		}

		/// <summary>
		/// Reverses SerializeToArray. The components are deserialized into a temporary container,
		/// taken out of it before it is disposed, and returned flattened so that each group's
		/// children come before the group. Returns null when no serialization service exists.
		/// </summary>
		private ICollection DeserializeFromArray(object clipboardData)
		{
			ComponentSerializationService serializationService = GetSerializationService();
			if (serializationService == null)
			{
				return null;
			}
            MemoryStream memoryStream = new MemoryStream(clipboardData as byte[]);
			SerializationStore serializationStore;
			ComponentCollection components;
			try
			{
				serializationStore = serializationService.LoadStore(memoryStream);
				try
				{
					DesignContainer container = new DesignContainer();
					try
					{
						serializationService.Deserialize(serializationStore, container);
						components = container.Components;
						foreach (IComponent component in components)
						{
							container.Remove(component);
						}
						return FlattenElements(components, components.Count);
					}
					finally
					{
						((IDisposable)container).Dispose();
					}
				}
				finally
				{
					if (serializationStore != null)
					{
						((IDisposable)serializationStore).Dispose();
					}
				}
			}
			finally
			{
				((IDisposable)memoryStream).Dispose();
			}
		}

		/// <summary>
		/// Returns a fixed-size array with one slot per component. Each top-level element (Parent
		/// null) is written via AddElement, which puts a group's children before the group;
		/// non-elements are copied as they come. Elements that have a parent are skipped here
		/// because their group writes them. Example: components G, A, B, C, where A and B belong to
		/// G, give [A, B, G, C].
		/// </summary>
		internal static ICollection FlattenElements(IEnumerable components, int count)
		{
			int j;
            object[] array = new object[count];
            j = 0;
            foreach (object o in components)
			{
				Element element = o as Element;
				if (element != null)
				{
					if (element.Parent == null)
					{
						j = AddElement(element, array, j);
					}
				}
				else
				{
					array[j++] = o;
				}
			}
			return array;
		}

		/// <summary>
		/// Depth-first with children first, returning the next free index. An outer group holding a
		/// group H that holds X writes X, then H, then the outer group.
		/// </summary>
		private static int AddElement(Element element, object[] array, int index)
		{
			Group composite = element as Group;
			if (composite != null)
			{
				foreach (Element item in composite.Elements)
				{
					index = AddElement(item, array, index);
				}
			}
			array[index++] = element;
			return index;
		}

		/// <summary>
		/// Looked up fresh on each call rather than cached.
		/// </summary>
		internal IDesignerEventService GetDesignerEventService()
		{
			return (IDesignerEventService)GetService(typeof(IDesignerEventService));
		}

		internal IToolboxService GetToolboxService()
		{
			return toolboxService;
		}

		private void SetToolboxService(IToolboxService value)
		{
			toolboxService = value;
		}

		/// <summary>
		/// Null when the host provides no DTE service.
		/// </summary>
		internal EnvDTE80.DTE2 GetDteService()
		{
			return (EnvDTE80.DTE2)GetService(typeof(EnvDTE.DTE));
		}

		internal DesignState[] GetDesignerStates()
		{
			return designerStates;
		}

		internal void SetDesignerStates(DesignState[] value)
		{
			designerStates = value;
		}

		internal DesignState GetDesignerState()
		{
			return designerState;
		}

		internal void SetDesignerState(DesignState value)
		{
			designerState = value;
		}

		/// <summary>
		/// The component this designer was initialized with; null until base.Initialize has run.
		/// </summary>
		public Picture Picture
		{
			get
			{
				return (Picture)Component;
			}
		}

		/// <summary>
		/// Null after a refused licence check or after Dispose has cleared it; RefreshDesignSurface
		/// checks for this.
		/// </summary>
		internal DesignerView GetDesignSurface()
		{
			return designerView;
		}

		private void SetDesignSurface(DesignerView value)
		{
			designerView = value;
		}

		internal ElementCollection GetClipboardElements()
		{
			return clipboardElements;
		}

		internal PointCollection GetClipboardPoints()
		{
			return clipboardPoints;
		}

		internal FRectangleCollection GetClipboardRectangles()
		{
			return clipboardRectangles;
		}

		internal ICollection GetPendingImages()
		{
			return pendingImages;
		}

		internal void SetPendingImages(ICollection value)
		{
			pendingImages = value;
		}

		internal System.Drawing.Point GetLastMousePosition()
		{
			return lastMouseLocation;
		}

		internal void SetLastMousePosition(System.Drawing.Point value)
		{
			lastMouseLocation = value;
		}

		internal CursorState GetCursorState()
		{
			return cursorState;
		}

		internal void SetCursorState(CursorState value)
		{
			cursorState = value;
		}

		internal PointCollection GetGridPoints()
		{
			return gridPoints;
		}

		internal FRectangleCollection GetSnapRectangles()
		{
			return snapRectangles;
		}

		internal FRectangleCollection GetPageRectangles()
		{
			return pageRectangles;
		}

		internal TransformationCollection GetTransformations()
		{
			return transformations;
		}

		internal TransformationReferenceCollection GetTransformationReferences()
		{
			return transformationReferences;
		}

		internal int GetSelectionCount()
		{
			return selectedCount;
		}

		private void SetSelectionCount(int value)
		{
			selectedCount = value;
		}

		internal bool HasNestedSelection()
		{
			UpdateSelectionFlags();
			return nestedSelection;
		}

		internal bool OnlyShapesSelected()
		{
			UpdateSelectionFlags();
			return onlyShapesSelected;
		}

		internal bool HasClippedChild()
		{
			UpdateSelectionFlags();
			return clippedChildSelected;
		}

		/// <summary>
		/// Recomputes the three flags in one pass over the selected elements, stopping at the first
		/// element that settles the outcome. Selecting the root picture clears onlyShapesSelected.
		/// An element whose parent is neither the picture nor the active group marks a nested
		/// selection. Otherwise onlyShapesSelected stays true only while every element is a Shape,
		/// and an empty selection leaves it true. A clipped child is any selected sub-picture other
		/// than the root with a valid clip rectangle.
		/// </summary>
		private void UpdateSelectionFlags()
		{
			if (!selectionFlagsDirty)
			{
				return;
			}
			nestedSelection = false;
			onlyShapesSelected = true;
			clippedChildSelected = false;
			SelectedElementsView.SelectedElementEnumerator enumerator = GetSelectionWrapper().GetSelectedEnumerator();
			while (enumerator.MoveNext())
			{
				Element element = enumerator.CurrentElement();
				Picture picture = element as Picture;
				if (picture != Picture && picture != null && picture.ClipRectangleIsValid)
				{
					clippedChildSelected = true;
				}
				if (element == Picture)
				{
					onlyShapesSelected = false;
					break;
				}
				// Example: with no active group, a shape inside a top-level group has that group
				// as its parent, so the selection counts as nested.
				if (element.Parent != Picture && element.Parent != activeGroup)
				{
					nestedSelection = true;
					onlyShapesSelected = false;
					break;
				}
				onlyShapesSelected &= element is Shape;
			}
			selectionFlagsDirty = false;
		}

		internal bool IsLayoutSuspended()
		{
			return layoutSuspended;
		}

		internal void SetLayoutSuspended(bool value)
		{
			layoutSuspended = value;
		}

		internal Vector GetDragOffset()
		{
			return dragOffset;
		}

		internal void SetDragOffset(Vector value)
		{
			dragOffset = value;
		}

		internal Vector GetLastDragPoint()
		{
			return lastDragPoint;
		}

		internal void SetLastDragPoint(Vector value)
		{
			lastDragPoint = value;
		}

		internal EditMode GetEditMode()
		{
			return editMode;
		}

		internal void SetEditMode(EditMode value)
		{
			editMode = value;
		}

		internal FRectangle GetLastBounds()
		{
			return lastBounds;
		}

		internal void SetLastBounds(FRectangle value)
		{
			lastBounds = value;
		}

		internal float GetSelectionRotation()
		{
			return selectionRotation;
		}

		internal void SetSelectionRotation(float value)
		{
			selectionRotation = value;
		}

		internal float GetSelectionShear()
		{
			return selectionShear;
		}

		internal void SetSelectionShear(float value)
		{
			selectionShear = value;
		}

		internal bool IsSnapSuspended()
		{
			return snapSuspended;
		}

		internal void SetSnapSuspended(bool value)
		{
			snapSuspended = value;
		}

		internal float GetBoundsAngle()
		{
			return boundsAngle;
		}

		internal void SetBoundsAngle(float value)
		{
			boundsAngle = value;
		}

		internal PointCollection GetOriginPoints()
		{
			return originPoints;
		}

		/// <summary>
		/// The caller owns the transaction and must commit or cancel it and then dispose it, as the
		/// methods below do in try/finally.
		/// </summary>
		internal DesignerTransaction CreateDesignerTransaction(string description)
		{
			return GetDesignerHost().CreateTransaction(description);
		}

		/// <summary>
		/// Only a rename of this designer's own root matters; the linked toolbox item is then
		/// rebuilt under the new class name.
		/// </summary>
		private void OnComponentRename(object sender, ComponentRenameEventArgs e)
		{
			ThreadHelper.ThrowIfNotOnUIThread("ComponentRename");
			if (e.Component == Component)
			{
				ResetPictureToolboxItem();
				// Re-apply so the export file name follows the new name.
				MyXamlExport = MyXamlExport;
			}
		}

		/// <summary>
		/// Only the default view technology is supported. A cleared view is replaced by a fresh one
		/// when asked for.
		/// </summary>
		object IRootDesigner.GetView(ViewTechnology technology)
		{
			if (technology != ViewTechnology.Default)
			{
				throw new ArgumentException("Not a supported view technology", "technology");
			}
			DesignerView view = GetDesignSurface();
			if (view == null)
			{
				view = new DesignerView(this);
				SetDesignSurface(view);
			}
			return view;
		}

		ViewTechnology[] IRootDesigner.SupportedTechnologies
		{
			get
			{
				return new ViewTechnology[] { ViewTechnology.Default };
			}
		}

		/// <summary>
		/// A tool that is not an ElementToolboxItem is resolved to a type through the host, then to
		/// the toolbox item that type declares, which may be an ElementToolboxItem. Anything that
		/// still is not one is ignored.
		/// </summary>
		void IToolboxUser.ToolPicked(ToolboxItem tool)
		{
			if (tool == null)
			{
				return;
			}
			ElementToolboxItem elementTool = tool as ElementToolboxItem;
			if (elementTool == null)
			{
				Type type = tool.GetType(GetDesignerHost());
				if (type == null)
				{
					return;
				}
				tool = ToolboxService.GetToolboxItem(type);
				elementTool = tool as ElementToolboxItem;
			}
			if (elementTool != null)
			{
				GetDesignerState().OnElementToolboxItemChosen(elementTool);
			}
		}

		/// <summary>
		/// Accepts every tool except one whose type is this document's own root class, so a picture
		/// cannot be placed inside itself.
		/// </summary>
		bool IToolboxUser.GetToolSupported(ToolboxItem tool)
		{
			return tool != null && tool.TypeName != GetDesignerHost().RootComponentClassName;
		}

		/// <summary>
		/// Applies the same resolution as ToolPicked to the toolbox's current selection; returns
		/// null when nothing suitable is selected.
		/// </summary>
		public ElementToolboxItem GetSelectedElementToolboxItem()
		{
			ToolboxItem selectedItem = GetToolboxService().GetSelectedToolboxItem();
			if (selectedItem == null)
			{
				return null;
			}
			ElementToolboxItem elementTool = selectedItem as ElementToolboxItem;
			if (elementTool == null)
			{
				Type type = selectedItem.GetType(GetDesignerHost());
				if (type == null)
				{
					return null;
				}
				selectedItem = ToolboxService.GetToolboxItem(type);
				elementTool = selectedItem as ElementToolboxItem;
			}
			return elementTool;
		}

		/// <summary>
		/// Builds a new collection on every read. The Save Bitmap verb is the shared field, while
		/// Display In Form is created anew each time.
		/// </summary>
		public override DesignerVerbCollection Verbs
		{
			get
			{
				return new DesignerVerbCollection(new DesignerVerb[] { saveBitmapVerb, new DesignerVerb("Display In Form", OnDisplayInForm) });
			}
		}

		/// <summary>
		/// Shows the picture in a modal form through the UI service, and does nothing when that
		/// service is absent. The form's first control is taken to be the Canvas whose picture is
		/// disposed after the dialog closes; the using block disposes the form itself.
		/// </summary>
		private void OnDisplayInForm(object sender, EventArgs e)
		{
			IUIService uiService = (IUIService)GetService(typeof(IUIService));
			if (uiService == null)
			{
				return;
			}
			using (Form form = Picture.DisplayInForm(new System.Drawing.Size(20, 20)))
			{
				form.Text = Picture.Name;
				uiService.ShowDialog(form);
				((Canvas)form.Controls[0]).Picture.Dispose();
			}
		}

		private void SaveBitmap(object sender, EventArgs e)
		{
			ShowLiteMessage("The Lite version does not support Save Bitmap.");
		}

		public string Name
		{
			get
			{
				return Picture.Name;
			}
			set
			{
				Picture.Name = value;
			}
		}

		/// <summary>
		/// Found by name by the designer serializer. Name is written only when SerializeNames is on
		/// and a name exists.
		/// </summary>
		private bool ShouldSerializeName()
		{
			return SerializeNames && !string.IsNullOrEmpty(Name);
		}

		[Description("Specifies whether Element Name property values will be serialized at design-time, making them available at run-time.")]
		[Category("Design")]
		[DesignOnly(true)]
		[DefaultValue(false)]
		public bool SerializeNames
		{
			get
			{
				return serializeNames;
			}
			set
			{
				serializeNames = value;
			}
		}

		/// <summary>
		/// The grid and back-color properties below all read and write the object that the view
		/// returns here.
		/// </summary>
		internal GridSettings GetGridSettings()
		{
			return GetDesignSurface().GetActiveTool();
		}

		/// <summary>
		/// Hidden from serialization because the spacing is persisted through GridWidth and
		/// GridHeight instead. Setting a value equal to the current one returns without touching
		/// the settings.
		/// </summary>
		[Description("Vertical and horizontal space between minor grid lines.")]
		[Category("Grid")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FSize GridSpacing
		{
			get
			{
				return GetGridSettings().GetSpacing();
			}
			set
			{
				if (GetGridSettings().GetSpacing() == value)
				{
					return;
				}
				GetGridSettings().SetSpacing(value);
			}
		}

		/// <summary>
		/// Reset method paired with GridSpacing by name.
		/// </summary>
		private void ResetGridSpacing()
		{
			GetGridSettings().SetSpacing(GridSettings.DefaultSpacing);
		}

		/// <summary>
		/// One persisted half of GridSpacing. The setter keeps the current height, so setting 12 on
		/// a 10 by 8 grid gives 12 by 8.
		/// </summary>
		[Browsable(false)]
		[DesignOnly(true)]
		public float GridWidth
		{
			get
			{
				return GetGridSettings().GetSpacing().Width;
			}
			set
			{
				GetGridSettings().SetSpacing(new FSize(value, GridHeight));
			}
		}

		/// <summary>
		/// Compares the whole spacing, so GridWidth and GridHeight are both written when either
		/// dimension differs from the default.
		/// </summary>
		private bool ShouldSerializeGridWidth()
		{
			return GetGridSettings().GetSpacing() != GridSettings.DefaultSpacing;
		}

		[Browsable(false)]
		[DesignOnly(true)]
		public float GridHeight
		{
			get
			{
				return GetGridSettings().GetSpacing().Height;
			}
			set
			{
				// Keeps the current width and replaces only the height.
				GetGridSettings().SetSpacing(new FSize(GridWidth, value));
			}
		}

		private bool ShouldSerializeGridHeight()
		{
			return GetGridSettings().GetSpacing() != GridSettings.DefaultSpacing;
		}

		[Description("Number of minor grid lines between each major line, plus one.")]
		[Category("Grid")]
		[DesignOnly(true)]
		[DefaultValue(10)]
		public int MinorLineCount
		{
			get
			{
				return GetGridSettings().GetMinorLineCount();
			}
			set
			{
				GetGridSettings().SetMinorLineCount(value);
			}
		}

		[Description("Specifies whether the grid is drawn.")]
		[Category("Grid")]
		[DesignOnly(true)]
		[DefaultValue(false)]
		public bool GridVisible
		{
			get
			{
				return GetGridSettings().IsVisible();
			}
			set
			{
				GetGridSettings().SetVisible(value);
			}
		}

		[Description("The color of the grid lines.")]
		[Category("Grid")]
		[DesignOnly(true)]
		public System.Drawing.Color GridColor
		{
			get
			{
				return GetGridSettings().GetColor();
			}
			set
			{
				GetGridSettings().SetColor(value);
			}
		}

		/// <summary>
		/// The color is written only when it differs from the default; ResetGridColor restores that
		/// default.
		/// </summary>
		private bool ShouldSerializeGridColor()
		{
			return GetGridSettings().GetColor() != GridSettings.DefaultGridColor;
		}

		private void ResetGridColor()
		{
			GetGridSettings().SetColor(GridSettings.DefaultGridColor);
		}

		[Description("If true, points selected with the mouse will be snapped to the Grid.")]
		[Category("Grid")]
		[DesignOnly(true)]
		[DefaultValue(false)]
		public bool GridSnap
		{
			get
			{
				return GetGridSettings().IsSnapEnabled();
			}
			set
			{
				GetGridSettings().SetSnapEnabled(value);
			}
		}

		[Description("The background color of the Picture at design-time. At run-time, the Picture has no background color.")]
		[Category("Design")]
		[DesignOnly(true)]
		public System.Drawing.Color BackColor
		{
			get
			{
				return GetGridSettings().GetBackColor();
			}
			set
			{
				GetGridSettings().SetBackColor(value);
			}
		}

		/// <summary>
		/// Same pattern as GridColor, but for the design-time background.
		/// </summary>
		private bool ShouldSerializeBackColor()
		{
			return GetGridSettings().GetBackColor() != GridSettings.DefaultBackColor;
		}

		private void ResetBackColor()
		{
			GetGridSettings().SetBackColor(GridSettings.DefaultBackColor);
		}

		/// <summary>
		/// Reads 0, and ignores writes, unless the current state is a MultiPointShapeTool.
		/// </summary>
		[DesignOnly(true)]
		[Browsable(false)]
		[DefaultValue(0)]
		public int PointIndex
		{
			get
			{
				MultiPointShapeTool tool = GetDesignerState() as MultiPointShapeTool;
				if (tool == null)
				{
					return 0;
				}
				return tool.ReversePoints();
			}
			set
			{
				MultiPointShapeTool tool = GetDesignerState() as MultiPointShapeTool;
				if (tool != null)
				{
					tool.SwitchTo(value);
				}
			}
		}

		/// <summary>
		/// Exposes the active group as its display name, indented by depth, or as
		/// ToolbarUtility.None. The setter ignores null. None clears the group. An unknown name
		/// clears it and refreshes the toolbar list. The current group is left alone, and any other
		/// group becomes active and is shown on the toolbar.
		/// </summary>
		[DesignOnly(true)]
		[Browsable(false)]
		public string ActiveGroup
		{
			get
			{
				if (activeGroup != null)
				{
					return GetGroupDisplayName(activeGroup);
				}
				return ToolbarUtility.None;
			}
			set
			{
				if (value == null)
				{
					return;
				}
				if (value == ToolbarUtility.None)
				{
					activeGroup = null;
					ToolbarUtility.UpdateActiveGroup(value);
					return;
				}
				// Trimming strips the indentation added by GetGroupDisplayName: toolbar text "
				// Inner" becomes "Inner" before FindGroup searches for it.
				value = value.Trim();
				Group group = FindGroup(value);
				if (group == null)
				{
					topGroupsValid = false;
					activeGroup = null;
					UpdateTopGroups();
					return;
				}
				if (group == activeGroup)
				{
					return;
				}
				activeGroup = group;
				ToolbarUtility.UpdateActiveGroup(ActiveGroup);
			}
		}

		/// <summary>
		/// Serialized only while a group is active.
		/// </summary>
		private bool ShouldSerializeActiveGroup()
		{
			return activeGroup != null;
		}

		/// <summary>
		/// Indents by two spaces per level below the picture. A top-level group "Outer" stays
		/// "Outer"; a group inside it shows as "  Inner".
		/// </summary>
		private string GetGroupDisplayName(Group group)
		{
			string name = group.Name;
			int depth = GetNestingDepth(group);
			if (depth != 0)
			{
				return new string(' ', 2 * depth) + name;
			}
			return name;
		}

		/// <summary>
		/// Returns the first group with that exact name in iterator order; the comparison is
		/// ordinal and case-sensitive.
		/// </summary>
		private Group FindGroup(string name)
		{
			foreach (Element element in new RecursiveElementIterator(Picture.Elements))
			{
				Group group = element as Group;
				if (group != null && group.Name == name)
				{
					return group;
				}
			}
			return null;
		}

		/// <summary>
		/// Counts the composites between the element and the root, so a direct child gives 0. If
		/// the chain ends at null before the picture, the number of ancestors walked is returned.
		/// </summary>
		private int GetNestingDepth(Element element)
		{
			Composite parent = element.Parent;
			int depth = 0;
			for (; parent != Picture && parent != null; parent = parent.Parent)
			{
				depth++;
			}
			return depth;
		}

		/// <summary>
		/// Sets ActiveGroup through the picture's property descriptor rather than calling the
		/// setter directly, so the component change service sees the change. Errors are shown, not
		/// thrown, and nothing happens before a picture exists.
		/// </summary>
		internal void SetActiveGroupProperty(string groupName)
		{
			if (Picture == null)
			{
				return;
			}
			try
			{
				TypeDescriptor.GetProperties(Picture)["ActiveGroup"].SetValue(Picture, groupName);
			}
			catch (Exception ex)
			{
				ShowException(ex);
			}
		}

		/// <summary>
		/// Where new elements go: the active group, or the picture when no group is active.
		/// </summary>
		internal Composite GetCurrentParent()
		{
			if (activeGroup != null)
			{
				return activeGroup;
			}
			return Picture;
		}

		/// <summary>
		/// Maps a point from picture coordinates into the active group's coordinates, using the
		/// inverse of the group's child-to-picture matrix; the point is unchanged when no group is
		/// active. Example: for a group translated by (10, 5), (30, 30) maps to (20, 25).
		/// </summary>
		internal Vector ToLocalVector(Vector point)
		{
			if (activeGroup != null)
			{
				FMatrix matrix = activeGroup.GetChildToAncestorMatrix(Picture);
				matrix = matrix.Inverse;
				return matrix.TransformPoint(point);
			}
			return point;
		}

		/// <summary>
		/// Hit tests stay within the active group when one is set.
		/// </summary>
		internal HitTestResult HitTestPoint(System.Drawing.Point point)
		{
			if (activeGroup != null)
			{
				return activeGroup.ElementHitTest(point);
			}
			return Picture.ElementHitTest(point);
		}

		/// <summary>
		/// Enclosure tests likewise search the active group when one is set, otherwise the whole
		/// picture; the composite fills the collection passed by reference.
		/// </summary>
		internal void CollectEnclosedElements(FRectangle rectangle, ref EnclosedElementCollection enclosed)
		{
			Composite parent = activeGroup;
			if (parent == null)
			{
				parent = Picture;
			}
			parent.EnclosedTest(rectangle, ref enclosed);
		}

		/// <summary>
		/// Shadows the picture's own PageUnit (see PreFilterProperties), so reads and writes go to
		/// the view's unit; PageScale below works the same way.
		/// </summary>
		public System.Drawing.GraphicsUnit PageUnit
		{
			get
			{
				return GetDesignSurface().GetPageUnit();
			}
			set
			{
				GetDesignSurface().SetPageUnit(value);
			}
		}

		public float PageScale
		{
			get
			{
				return GetDesignSurface().GetPageScale();
			}
			set
			{
				GetDesignSurface().SetPageScale(value);
			}
		}

		/// <summary>
		/// True when a watcher exists and has a non-empty file name. Turning export on creates the
		/// watcher if needed and names the file after the component's site. Turning it off does
		/// nothing when there is no watcher, and otherwise clears the name. OnComponentRename
		/// re-applies the current value so the file name follows a rename.
		/// </summary>
		[Description("If true, the designer will export this Picture to a file in MyXaml format when the Picture is saved.")]
		[Category("Export")]
		[DesignOnly(true)]
		[DefaultValue(false)]
		public bool MyXamlExport
		{
			get
			{
				return documentSaveWatcher != null && !string.IsNullOrEmpty(documentSaveWatcher.GetFileName());
			}
			set
			{
				if (documentSaveWatcher == null)
				{
					if (!value)
					{
						return;
					}
					documentSaveWatcher = new DocumentSaveWatcher(this);
				}
				ThreadHelper.ThrowIfNotOnUIThread("MyXamlExport");
				documentSaveWatcher.SetFileName(value ? Component.Site.Name : "");
			}
		}

		/// <summary>
		/// The whole options word, kept for serialization and hidden from the grid; the three
		/// Boolean properties below are its visible faces. The setter applies each bit through its
		/// own property so their side effects run. Example: 6 turns adornments off, makes disabled
		/// elements pickable and displays invisible ones.
		/// </summary>
		[Browsable(false)]
		[DesignOnly(true)]
		[DefaultValue(1)]
		public int DesignerFlags
		{
			get
			{
				return (int)designerOptions;
			}
			set
			{
				DesignerOptions options = (DesignerOptions)value;
				if (designerOptions == options)
				{
					return;
				}
				RotationShearingAdornmentVisible = (options & DesignerOptions.RotationShearingAdornmentVisible) != 0;
				DisabledArePickable = (options & DesignerOptions.DisabledArePickable) != 0;
				InvisibleAreDisplayed = (options & DesignerOptions.InvisibleAreDisplayed) != 0;
			}
		}

		/// <summary>
		/// Hidden from serialization because DesignerFlags persists this bit. A change also tells
		/// the view whether to show adornments.
		/// </summary>
		[Description("Specifies whether rotation and shearing adornments are shown for children.")]
		[Category("Design")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool RotationShearingAdornmentVisible
		{
			get
			{
				return (designerOptions & DesignerOptions.RotationShearingAdornmentVisible) != 0;
			}
			set
			{
				if (RotationShearingAdornmentVisible == value)
				{
					return;
				}
				if (value)
				{
					designerOptions |= DesignerOptions.RotationShearingAdornmentVisible;
				}
				else
				{
					designerOptions &= ~DesignerOptions.RotationShearingAdornmentVisible;
				}
				GetDesignSurface().SetAdornmentsEnabled(value);
			}
		}

		/// <summary>
		/// Turning it on forces Enabled true on every element in the tree. Turning it off calls
		/// ResetEnabled on each element's ElementDesigner, skipping elements that have none.
		/// Nothing happens when the value is unchanged.
		/// </summary>
		[Description("If set to true, you can click on any Element to select it, even if the Enabled property is set to false. Does not affect run-time behavior.")]
		[Category("Design")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DisabledArePickable
		{
			get
			{
				return (designerOptions & DesignerOptions.DisabledArePickable) != 0;
			}
			set
			{
				if (DisabledArePickable == value)
				{
					return;
				}
				IDesignerHost host = GetDesignerHost();
				foreach (Element element in new RecursiveElementIterator(Picture.Elements, false))
				{
					if (value)
					{
						element.Enabled = true;
					}
					else
					{
						(host.GetDesigner(element) as ElementDesigner)?.ResetEnabled();
					}
				}
				// The bit is set after the loop, so the getter still reports the old value while
				// the elements are being updated.
				if (value)
				{
					designerOptions |= DesignerOptions.DisabledArePickable;
					return;
				}
				designerOptions &= ~DesignerOptions.DisabledArePickable;
			}
		}

		/// <summary>
		/// Same pattern as DisabledArePickable, applied to Visible and ResetVisible.
		/// </summary>
		[Description("If set to true, all invisible Elements are visible at design-time. Does not affect run-time behavior.")]
		[Category("Design")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool InvisibleAreDisplayed
		{
			get
			{
				return (designerOptions & DesignerOptions.InvisibleAreDisplayed) != 0;
			}
			set
			{
				if (InvisibleAreDisplayed == value)
				{
					return;
				}
				IDesignerHost host = GetDesignerHost();
				foreach (Element element in new RecursiveElementIterator(Picture.Elements, false))
				{
					if (value)
					{
						element.Visible = true;
					}
					else
					{
						(host.GetDesigner(element) as ElementDesigner)?.ResetVisible();
					}
				}
				if (value)
				{
					designerOptions |= DesignerOptions.InvisibleAreDisplayed;
					return;
				}
				designerOptions &= ~DesignerOptions.InvisibleAreDisplayed;
			}
		}

		/// <summary>
		/// Adds the listed designer-only properties to the picture's property set, each as a
		/// descriptor bound to this designer type. It then replaces the picture's Name, PageUnit
		/// and PageScale with designer-bound copies, so reads and writes go through the designer's
		/// properties of the same name.
		/// </summary>
		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
			if (properties == null)
			{
				return;
			}
			Type designerType = typeof(RootDesigner);
			PropertyDescriptorCollection designerProperties = TypeDescriptor.GetProperties(designerType);
			foreach (string name in new string[] { "SerializeNames", "BackColor", "GridVisible", "GridColor", "GridSpacing", "GridWidth", "GridHeight", "MinorLineCount", "GridSnap", "PointIndex", "MyXamlExport", "RotationShearingAdornmentVisible", "DisabledArePickable", "InvisibleAreDisplayed", "DesignerFlags", "ActiveGroup" })
			{
				properties[name] = TypeDescriptor.CreateProperty(designerType, designerProperties[name], Array.Empty<Attribute>());
			}
			foreach (string name in new string[] { "Name", "PageUnit", "PageScale" })
			{
				properties[name] = TypeDescriptor.CreateProperty(designerType, (PropertyDescriptor)properties[name], Array.Empty<Attribute>());
			}
		}

		/// <summary>
		/// Hides the listed position, transform, style, visibility and clipping properties from the
		/// root picture's property set, then runs the base filtering.
		/// </summary>
		protected override void PostFilterProperties(IDictionary properties)
		{
			if (properties == null)
			{
				return;
			}
			foreach (string name in new string[] { "Location", "Size", "Scaling", "Shearing", "Rotation", "Translation", "TransformationReference", "Style", "Visible", "Enabled", "ClipRectangle" })
			{
				properties.Remove(name);
			}
			base.PostFilterProperties(properties);
		}

		/// <summary>
		/// Any change of the active designer, including a change to this one, tells the current
		/// state to deactivate.
		/// </summary>
		private void OnActiveDesignerChanged(object sender, ActiveDesignerEventArgs e)
		{
			GetDesignerState().OnDeactivate();
		}

		/// <summary>
		/// A null property reports a change to the component as a whole. The component change
		/// service must have been found in Initialize, because it is used here without a check.
		/// </summary>
		internal void NotifyComponentChanging(object component, string property)
		{
			PropertyDescriptor member = null;
			if (property != null)
			{
				member = TypeDescriptor.GetProperties(component)[property];
			}
			componentChangeSvc.OnComponentChanging(component, member);
		}

		internal void NotifyComponentChanged(object component, string property, object oldValue, object newValue)
		{
			// As NotifyComponentChanging: no property name means no member.
			PropertyDescriptor member = property != null ? TypeDescriptor.GetProperties(component)[property] : null;
			componentChangeSvc.OnComponentChanged(component, member, oldValue, newValue);
		}

		/// <summary>
		/// A changed notification that carries no old or new value.
		/// </summary>
		internal void NotifyComponentModified(object component, string property)
		{
			NotifyComponentChanged(component, property, null, null);
		}

        /// <summary>
        /// Adopts newly added elements into the current parent. It ignores the root, anything added
        /// during loading, themes, non-elements, and elements whose parent is a Group or already
        /// the current parent. Example: a pasted top-level shape with no parent is added to the
        /// active group, while a pasted group's child keeps its group.
        /// </summary>
        private void OnComponentAdded(object sender, ComponentEventArgs e)
		{
			if (e.Component == Component || GetDesignerHost().Loading)
			{
				return;
			}
			if (e.Component is Theme)
			{
				return;
			}
			Element element = e.Component as Element;
			if (element == null || element.Parent is Group || element.Parent == GetCurrentParent())
			{
				return;
			}

			NotifyComponentChanging(GetCurrentParent(), "Elements");
			AddElementToCurrentParent(element);
			NotifyComponentModified(GetCurrentParent(), "Elements");
		}

		/// <summary>
		/// Adding directly to the picture invalidates the top-group list when the new element is a
		/// Group; additions to the active group do not.
		/// </summary>
		internal void AddElementToCurrentParent(Element element)
		{
            if (activeGroup != null)
            {
                activeGroup.Elements.Add(element);
                return;
            }
            Picture.Elements.Add(element);
            if (element is Group)
            {
                topGroupsValid = false;
            }
        }

        /// <summary>
        /// A group's child elements are destroyed through its GroupDesigner before the group itself
        /// is removed.
        /// </summary>
        private void OnComponentRemoving(object sender, ComponentEventArgs e)
        {
            Group group = e.Component as Group;
            if (group != null)
            {
                (GetDesignerHost().GetDesigner(group) as GroupDesigner)?.DestroyElements();
            }
        }

        /// <summary>
        /// Mirrors OnComponentAdded by detaching the removed element from its parent inside change
        /// notifications. A removed group invalidates the top-group list, and if it was the active
        /// group, the active group is reset to none.
        /// </summary>
        private void OnComponentRemoved(object sender, ComponentEventArgs e)
        {
            if (e.Component == Component || GetDesignerHost().Loading)
            {
                return;
            }

            Element element = e.Component as Element;
            if (element == null)
            {
                return;
            }
            Composite parent = element.Parent;
            if (parent != null)
            {
                NotifyComponentChanging(parent, "Elements");
                parent.Elements.Remove(element);
                NotifyComponentModified(parent, "Elements");
            }
            if (element is Group)
            {
                topGroupsValid = false;
                if (element == activeGroup)
				{
					ActiveGroup = ToolbarUtility.None;
				}
			}
		}
        
        /// <summary>
        /// Marks deferred style rebinding, re-registers image data, keeps the group list and active
        /// group in step with group edits, marks the selection flags dirty on child-collection
        /// changes, and leaves Transform mode when geometry changes. Every case except image data
        /// then passes the event to the current state and repaints.
        /// </summary>
        private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e.Member != null)
			{
				if (e.Member.Name == "Styles")
				{
					styleUpdate = true;
				}
				// Image data changes return here, skipping the state notification and the repaint.
				if (e.Member.Name == "ImageDataObjects" || e.Component is ImageDataCollection)
				{
					PictureToolboxItem2.RegisterDesigner(this);
					return;
				}
                if (e.Component is Group)
				{
					switch (e.Member.Name)
					{
						case "Name":
							topGroupsValid = false;
							break;
						// The group list holds only translation-only groups, so an active group
						// that gains scaling, rotation or shearing is cleared.
						case "Scaling":
						case "Rotation":
						case "Shearing":
							topGroupsValid = false;
							if (e.Component == activeGroup && !IsGroupTranslationOnly(activeGroup))
							{
								SetActiveGroupProperty(ToolbarUtility.None);
							}
							break;
					}
				}
			}
			// A change to a non-empty style collection also schedules a rebind.
			Styles.StyleCollection styles = e.Component as Styles.StyleCollection;
			if (styles != null && styles.Count > 0)
			{
				styleUpdate = true;
			}
			// Adding or removing children can change what the selection flags report.
			if (e.Component is ChildCollection)
			{
				selectionFlagsDirty = true;
			}
			else if (GetEditMode() == EditMode.Transform && !GetDesignerState().IsLocked() && e.Member != null)
			{
				// Any change to a component's position, size or transform ends Transform mode,
				// unless the current state is locked.
				switch (e.Member.Name)
				{
					case "Location":
					case "Size":
					case "Bounds":
					case "Scaling":
					case "Rotation":
					case "Shearing":
					case "Translation":
						SetEditMode(EditMode.Normal);
						break;
				}
			}
			GetDesignerState().OnComponentChanged(e);
			GetDesignSurface().InvalidateView();
		}

        /// <summary>
        /// Marks the cached element list and selection flags stale, chooses the edit mode and
        /// repaints. A selection of one or none, or a count different from last time, returns to
        /// Normal. The same multi-element count with layoutSuspended set switches to Layout;
        /// otherwise the mode is kept. Example: 3 selected, then another 3 selected while
        /// layoutSuspended is true, gives Layout.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
		{
            ThreadHelper.ThrowIfNotOnUIThread("SelectionChanged");
            // The list is cleared only when it has been built; elements is null after an
            // expired-key check.
            if (!getElements)
            {
                getElements = true;
                elements?.Clear();
            }
			int count = GetSelectionService().SelectionCount;
			if (count <= 1 || count != GetSelectionCount())
			{
				SetEditMode(EditMode.Normal);
			}
			else if (IsLayoutSuspended())
			{
				SetEditMode(EditMode.Layout);
			}
			SetLayoutSuspended(false);
			SetSelectionCount(count);
			GetDesignSurface().InvalidateView();
			// Clearing the status bar is best-effort; any exception here is swallowed.
			try
			{
				GetDteService()?.StatusBar.Clear();
			}
			catch
			{
			}
			// The flags are marked dirty before the state is told, so any query the state makes
			// recomputes them.
			selectionFlagsDirty = true;
			GetDesignerState().OnSelectionChanged();
		}

		/// <summary>
		/// Briefly selects only the root, then restores the saved set with Replace, so the
		/// selection passes through a different state before returning.
		/// </summary>
		internal void RestoreSelection()
		{
			ICollection selectedComponents = GetSelectedComponents2();
			SelectRootComponent();
			GetSelectionService().SetSelectedComponents(selectedComponents, SelectionTypes.Replace);
		}

		internal void UpdateCustomCommand(CustomCommand command)
		{
			ControlID id = command.ControlID;
			// Every ControlID up to ZoomLevel, and ActiveGroup, is always enabled. This relies on
			// the order of the ControlID values.
			if (id <= ControlID.ZoomLevel || id == ControlID.ActiveGroup)
			{
				command.Enabled = true;
				return;
			}
			GetDesignerState().OnCustomCommand(command);
		}

		/// <summary>
		/// Returns at once when the licence check cleared the view; otherwise refreshes the zoom
		/// display and the toolbar's group list.
		/// </summary>
		internal void RefreshDesignSurface()
		{
			if (GetDesignSurface() == null)
			{
				return;
			}
			GetDesignSurface().UpdateZoomStatus();
			UpdateTopGroups();
		}

		/// <summary>
		/// Pushes the group list and the current active group name to the toolbar, rebuilding the
		/// list first if it is stale.
		/// </summary>
		private void UpdateTopGroups()
		{
			ValidateTopGroups();
			ToolbarUtility.UpdateTopGroups(topGroups, ActiveGroup);
		}

		/// <summary>
		/// Rebuilds the list from every element in the tree. A non-group gives null from the cast,
		/// which IsGroupTranslationOnly rejects, so only groups whose chain up to the picture is
		/// translation-only appear.
		/// </summary>
		private void ValidateTopGroups()
		{
			if (topGroupsValid)
			{
				return;
			}
			topGroups.Clear();
			foreach (Element element in new RecursiveElementIterator(Picture.Elements))
			{
                Group group = element as Group;
				if (IsGroupTranslationOnly(group))
				{
					topGroups.Add(GetGroupDisplayName(group));
				}
			}
			topGroupsValid = true;
		}

		/// <summary>
		/// Walks from the group up to the picture. Any composite with more than a translation, or a
		/// chain that ends at null before reaching the picture, gives false; the picture's own
		/// transformation is not checked. Example: a translated group inside a rotated group gives
		/// false.
		/// </summary>
		internal bool IsGroupTranslationOnly(Group group)
		{
			Composite composite = group;
			while (composite != Picture)
			{
				if (composite == null)
				{
					return false;
				}
				if (!composite.Transformation.IsTranslatedOnly)
				{
					return false;
				}
				composite = composite.Parent;
			}
			return true;
		}

		/// <summary>
		/// Handles toolbar commands: zoom steps by a factor of 1.25, centring, zoom-level text and
		/// the active-group choice. Any other command goes to the current state.
		/// </summary>
		internal void ExecuteCustomCommand(CustomCommand command, string commandName)
		{
			switch (command.ControlID)
			{
				case ControlID.ZoomIn:
					GetDesignSurface().Zoom *= 1.25;
					return;
				case ControlID.ZoomOut:
					GetDesignSurface().Zoom /= 1.25;
					return;
				case ControlID.CenterSelection:
					GetDesignSurface().CenterOnSelection();
					return;
				case ControlID.ZoomLevel:
					if (commandName == ToolbarUtility.ZoomToFit)
					{
						GetDesignSurface().ZoomTo(Picture.RectangleDeviceToElement((FRectangle)Picture.PixelBounds));
						return;
					}
					if (commandName == ToolbarUtility.ZoomToSelected)
					{
						GetDesignSurface().ZoomToFit();
						return;
					}
					// Zoom text such as "150%" parses to 150 and gives a scaling of 1.5. A
					// negative value is made positive, and zero or unparseable text leaves the
					// zoom unchanged.
					commandName = commandName.Replace("%", "");
					double percentage;
					if (double.TryParse(commandName, NumberStyles.Any, NumberFormatInfo.CurrentInfo, out percentage) && percentage != 0d)
					{
						GetDesignSurface().Zoom = new Scaling((float)Math.Abs(percentage / 100d));
					}
					return;
				case ControlID.ActiveGroup:
					// Asks for a group name when a UI service exists; cancelling the dialog puts
					// the toolbar's group box back to the current group.
					if (commandName == ToolbarUtility.NewGroup)
					{
						string groupName = "";
						IUIService uIService = (IUIService)GetService(typeof(IUIService));
						if (uIService != null)
						{
							NewGroupForm newGroupForm = new NewGroupForm();
							try
							{
								if (uIService.ShowDialog(newGroupForm) == DialogResult.OK)
								{
									groupName = newGroupForm.StringResult;
								}
								else
								{
									ToolbarUtility.UpdateActiveGroup(ActiveGroup);
									return;
								}
							}
							finally
							{
								((IDisposable)newGroupForm).Dispose();
							}
						}
						// Clearing the active group first means OnComponentAdded adopts the new
						// group into the picture itself.
						SetActiveGroupProperty(ToolbarUtility.None);
						DesignerTransaction designerTransaction = CreateDesignerTransaction("Create Group");
						try
						{
							Group group = new Group();
							IContainer container = GetDesignerHost().Container;
							// The typed name is used only when no component already has it;
							// otherwise, or when no name was given, the container picks the name.
							if (!string.IsNullOrEmpty(groupName) && container.Components[groupName] == null)
							{
								container.Add(group, groupName);
							}
							else
							{
								container.Add(group);
							}
							NotifyComponentChanging(Picture, "ActiveGroup");
							// The group's actual Name is used because the container may have
							// chosen it.
							ActiveGroup = group.Name;
							NotifyComponentModified(Picture, "ActiveGroup");
							designerTransaction.Commit();
						}
						finally
						{
							if (designerTransaction != null)
							{
								((IDisposable)designerTransaction).Dispose();
							}
						}
						return;
					}
					// The indented display name can be passed as it is, because the ActiveGroup
					// setter trims it.
					if (commandName != ActiveGroup)
					{
						// Activate another group.
						SetActiveGroupProperty(commandName);
					}
					return;
				default:
					GetDesignerState().OnCustomCommandExecuted(command);
					return;
			}
		}

		private void GridStatus(MenuCommand command)
		{
			command.Enabled = true;
			command.Checked = GridVisible;
		}

		/// <summary>
		/// Toggles through the property descriptor, so the change is reported like any property
		/// edit, then mirrors the new state onto the menu check mark.
		/// </summary>
		private void ViewGrid(object sender, EventArgs e)
		{
            TypeDescriptor.GetProperties(Picture)["GridVisible"].SetValue(Picture, !GridVisible);
            ((MenuCommand)sender).Checked = GridVisible;
		}

		/// <summary>
		/// Printing commands are enabled only while the state is a CanvasSelectionDesigner; both
		/// handlers only show a message.
		/// </summary>
		private void PrintStatus(MenuCommand command)
		{
			command.Enabled = GetDesignerState() is CanvasSelectionDesigner;
		}

		private void PrintPreview(object sender, EventArgs e)
		{
			ShowLiteMessage("This version does not support printing.");
		}

		private void Print(object sender, EventArgs e)
		{
			ShowLiteMessage("This version does not support printing.");
		}

		/// <summary>
		/// Fills the view's shadow picture with duplicates of the current selection. Copy puts the
		/// selection on the clipboard, the bytes are deserialized, and each parentless element is
		/// added to the shadow. Its location is recorded, and so is the clip rectangle of any
		/// sub-picture whose clip rectangle is set. Nothing happens if the shadow already holds
		/// elements or the clipboard lacks the native format.
		/// </summary>
		internal void PasteFromClipboard()
		{
			// The shadow picture is the target Composite.
			ChildCollection children = ((Composite)GetDesignSurface().GetShadowPicture()).Elements;
			if (children.Count > 0)
			{
				return;
			}
			Copy(this, EventArgs.Empty);
			IDataObject dataObject = Clipboard.GetDataObject();
			if (dataObject == null || !dataObject.GetDataPresent("Belvefen.Drawing.Binary"))
			{
				return;
			}
            ClipboardData clipboardData = dataObject.GetData("Belvefen.Drawing.Binary") as ClipboardData;
			foreach (Element element in DeserializeFromArray(clipboardData.Duplicates))
			{
				// Group children come back with their group as parent and arrive in the shadow
				// through that group.
				if (element.Parent != null)
				{
					continue;
				}
				children.Add(element);
				GetClipboardPoints().Add(element.Location);
				Picture picture = element as Picture;
				if (picture != null && picture.ClipRectangleIsSet)
				{
					GetClipboardRectangles().Add(picture.ClipRectangle);
				}
			}
			Picture.CopyAppearanceTo((Composite)GetDesignSurface().GetShadowPicture());
		}

		/// <summary>
		/// Select commands need the select state and at least one top-level element, which also
		/// keeps Picture.Elements[0] valid in SelectNext and SelectPrevious.
		/// </summary>
		private void EditStatus(MenuCommand command)
		{
			if (!GetDesignerState().IsCurrent(DesignState.SelectStateId) || Picture.Elements.Count == 0)
			{
				command.Enabled = false;
				return;
			}
			command.Enabled = true;
		}

		private void SelectAll(object sender, EventArgs e)
		{
			GetSelectionService().SetSelectedComponents(Picture.Elements, SelectionTypes.Replace);
		}

		/// <summary>
		/// Moves to the sibling after the last selected element, wrapping around: with three
		/// siblings and the last at index 2, index 0 is chosen. "Last" means last in tree order,
		/// since GetSelectedElements returns that order.
		/// </summary>
		private void SelectNext(object sender, EventArgs e)
		{
			if (GetSelectedElements().Count == 0)
			{
                SelectElement(Picture.Elements[0]);
				return;
			}
			Element oldElement = GetSelectedElements()[GetSelectedElements().Count - 1];
			ElementCollection oldElements = oldElement.Parent.Elements;
			int index = (oldElements.IndexOf(oldElement) + 1) % oldElements.Count;
			SelectElement(oldElements[index]);
		}

		/// <summary>
		/// Moves to the sibling before the first selected element, wrapping from index 0 to the
		/// last sibling.
		/// </summary>
		private void SelectPrevious(object sender, EventArgs e)
		{
			if (GetSelectedElements().Count == 0)
			{
                SelectElement(Picture.Elements[0]);
				return;
			}
			Element oldElement = GetSelectedElements()[0];
			ElementCollection oldElements = oldElement.Parent.Elements;
			int index = oldElements.IndexOf(oldElement) - 1;
			if (index < 0)
			{
				index = oldElements.Count - 1;
			}
			SelectElement(oldElements[index]);
		}

		internal void SelectRootComponent()
		{
            GetSelectionService().SetSelectedComponents(new object[] { Component }, SelectionTypes.Replace);
        }

		internal void SelectElement(Element element)
		{
			GetSelectionService().SetSelectedComponents(new object[]
				{
					element
				}, SelectionTypes.Replace);
		}

		/// <summary>
		/// All four commands need the select state. Cut, Copy and Delete need a selection other
		/// than the root alone: the root plus one shape enables them, the root alone does not.
		/// Paste needs the native clipboard format or an importer for what is on the clipboard.
		/// </summary>
		private void SelectionStatus(MenuCommand command)
		{
			if (inSelectionStatus)
			{
				command.Enabled = false;
				return;
			}
			inSelectionStatus = true;
			try
			{
				if (!GetDesignerState().IsCurrent(DesignState.SelectStateId))
				{
					command.Enabled = false;
				}
				else
				{
					CommandID id = command.CommandID;
					if (id == StandardCommands.Cut || id == StandardCommands.Copy || id == StandardCommands.Delete)
					{
						ICollection selectedComponents = GetSelectedComponents2();
						command.Enabled = (selectedComponents.Count != 0 && (selectedComponents.Count != 1 || !GetSelectionService().GetComponentSelected(Component)));
					}
					else
					{
						if (id == StandardCommands.Paste)
						{
							IDataObject dataObject = Clipboard.GetDataObject();
							command.Enabled = (dataObject != null && dataObject.GetDataPresent("Belvefen.Drawing.Binary") || PictureClipboard.HasClipboardImporter());
						}
					}
				}
			}
			finally
			{
				inSelectionStatus = false;
			}
		}

		/// <summary>
		/// Serializes the selection, plus every descendant of each selected group, together with
		/// the image data and styles they use, into a ClipboardData object stored under the native
		/// format. The true argument keeps the data on the clipboard after the application exits.
		/// </summary>
		private void Copy(object sender, EventArgs e)
		{
			if (GetSelectedElements().Count == 0)
			{
				return;
			}
			GetClipboardElements().Clear();
			ArrayList imageDataObjects = new ArrayList();
			ArrayList styles = new ArrayList();
			foreach (Element element in GetSelectedElements())
			{
				GetClipboardElements().Add(element);
				GetImagesAndStyles(element, imageDataObjects, styles);
				Group group = element as Group;
				if (group != null)
				{
					foreach (Element child in new RecursiveElementIterator(group.Elements, false))
					{
						GetClipboardElements().Add(child);
						GetImagesAndStyles(child, imageDataObjects, styles);
					}
				}
			}
			ClipboardData clipboardData = new ClipboardData
			{
				Duplicates = SerializeToArray(GetClipboardElements()),
				ImageDataObjects = imageDataObjects,
				Styles = styles
			};
			Clipboard.SetDataObject(new DataObject("Belvefen.Drawing.Binary", clipboardData), true);
			// Emptied after serialization, so the scratch collection holds no elements between
			// copies.
			GetClipboardElements().Clear();
		}

		/// <summary>
		/// Collects, without duplicates, the image data used by an Image element's own data, by
		/// image fills on the element, its text appearance and its stroke, and by its style chain.
		/// A null element or a null image list does nothing.
		/// </summary>
		public void GetImagesAndStyles(Element element, ArrayList images, ArrayList styles)
		{
			if (element == null || images == null)
			{
				return;
			}
			Image image = element as Image;
			if (image != null && !string.IsNullOrEmpty(image.ImageData))
			{
				// Looked up by name in this picture; an unknown name adds nothing.
				ImageData imageData = Picture.ImageDataObjects[image.ImageData];
				if (imageData != null && !images.Contains(imageData))
				{
					images.Add(imageData);
				}
			}
			AddFillImage(Picture, element, images);
			Styles.ITextAppearanceParent textParent = element as Styles.ITextAppearanceParent;
			if (textParent != null)
			{
				AddFillImage(Picture, textParent.TextAppearance, images);
			}
			Styles.IStrokeParent strokeParent = element as Styles.IStrokeParent;
			if (strokeParent != null)
			{
				AddFillImage(Picture, strokeParent.Stroke, images);
			}
			if (string.IsNullOrEmpty(element.Style))
			{
				return;
			}
			CollectStyleImages(Picture, element.Style, images, styles);
		}

		/// <summary>
		/// Follows the BaseStyle chain, adding each style and its image fills once. A style already
		/// in the list stops the walk, so a cycle of base styles terminates; unknown style names
		/// are skipped.
		/// </summary>
		internal static void CollectStyleImages(Picture picture, string styleName, ArrayList images, ArrayList styles)
		{
			Styles.Style style = picture.Styles[styleName];
			if (style != null && !styles.Contains(style))
			{
				styles.Add(style);
				AddFillImage(picture, style, images);
				AddFillImage(picture, style.TextAppearance, images);
				AddFillImage(picture, style.Stroke, images);
				if (!string.IsNullOrEmpty(style.BaseStyle))
				{
					CollectStyleImages(picture, style.BaseStyle, images, styles);
				}
			}
		}

		/// <summary>
		/// Counts only image fills with a non-empty ImageData name, and only when that name exists
		/// in the picture.
		/// </summary>
		private static void AddFillImage(Picture picture, object fillOwner, ArrayList images)
		{
			Styles.IFillParent fillParent = fillOwner as Styles.IFillParent;
			if (fillParent == null)
			{
				return;
			}
			Styles.ImageFill imageFill = fillParent.Fill as Styles.ImageFill;
			if (imageFill == null || string.IsNullOrEmpty(imageFill.ImageData))
			{
				return;
			}
			ImageData imageData = picture.ImageDataObjects[imageFill.ImageData];
			if (imageData != null && !images.Contains(imageData))
			{
				images.Add(imageData);
			}
		}

		/// <summary>
		/// Cancels the transaction when nothing is selected; otherwise destroys each selected
		/// element and leaves the root selected.
		/// </summary>
		internal void DeleteSelectedElements(object sender, EventArgs e)
		{
			DesignerTransaction designerTransaction = CreateDesignerTransaction("Delete component(s)");
			try
			{
				if (GetSelectedElements().Count == 0)
				{
					designerTransaction.Cancel();
				}
				else
				{
					// A copy: each destroyed element leaves the selection, which refills the cached list.
					foreach (Element element in new List<Element>(GetSelectedElements()))
					{
						GetDesignerHost().DestroyComponent(element);
					}
					SelectRootComponent();
					designerTransaction.Commit();
				}
			}
			finally
			{
				((IDisposable)designerTransaction).Dispose();
			}
		}

        /// <summary>
        /// Copy and Delete run inside one outer transaction, and Delete opens its own nested
        /// transaction within it.
        /// </summary>
        private void Cut(object sender, EventArgs e)
		{
			if (GetSelectedElements().Count == 0)
			{
				return;
			}
			DesignerTransaction designerTransaction = CreateDesignerTransaction("Cut component(s)");
			try
			{
				Copy(sender, e);
				DeleteSelectedElements(sender, e);
				designerTransaction.Commit();
			}
			finally
			{
				if (designerTransaction != null)
				{
					((IDisposable)designerTransaction).Dispose();
				}
			}
		}

        /// <summary>
        /// Adds the paste candidates. When the toolbar popup is showing, it also moves them so the
        /// top-left of their combined bounds lands on the grid-snapped last mouse position.
        /// Example: combined bounds at (10, 10) and a cursor that snaps to (50, 30) in child
        /// coordinates give a move of (40, 20). An empty result cancels the transaction.
        /// </summary>
        private void Paste(object sender, EventArgs e)
		{
			if (GetDesignerHost() == null)
			{
				return;
			}
			DesignerTransaction designerTransaction = CreateDesignerTransaction("Paste");
			try
			{
				ArrayList arrayList = GetPasteCandidates();
				if (arrayList == null || arrayList.Count == 0)
				{
					designerTransaction.Cancel();
				}
				else
				{
					if (ToolbarUtility.PopUpDisplayed)
					{
						Picture picture = Picture;
						FRectangle frectangle = FRectangle.Empty;
						foreach (object obj in arrayList)
						{
							Element element = (Element)obj;
							FRectangle bounds = element.GetRelativeBounds(picture);
							frectangle = frectangle.IsEmpty ? bounds : FRectangle.Union(frectangle, bounds);
						}
						Vector location = frectangle.Location;
						Vector v = GetGridSettings().SnapToGrid(ToChildPoint((Vector)GetLastMousePosition())) - location;
						if (!v.IsEmpty)
						{
							IDesignerHost host = GetDesignerHost();
							foreach (object obj2 in arrayList)
							{
								Element element2 = (Element)obj2;
								ElementTool.MoveElement(element2, v, picture, this, host);
							}
						}
					}
					// Only the list is cleared; the elements stay in the container and in the
					// selection.
					arrayList.Clear();
					designerTransaction.Commit();
				}
			}
			finally
			{
				if (designerTransaction != null)
				{
					((IDisposable)designerTransaction).Dispose();
				}
			}
		}

        /// <summary>
        /// Reads the clipboard, then validates and adds its contents; returns null when nothing can
        /// be pasted.
        /// </summary>
        internal ArrayList GetPasteCandidates()
		{
			GetClipboardContents(out ICollection DuplicatesIn, out ICollection ImageDataObjectsIn, out ICollection StylesIn);
			return AdjustCollection(DuplicatesIn, ImageDataObjectsIn, StylesIn);
		}

		/// <summary>
		/// Works like GetPasteCandidates for data dropped onto the view; an import error is shown
		/// and yields null.
		/// </summary>
		internal ArrayList GetDroppedElements(DragEventArgs e)
		{
			Picture picture = null;
			try
			{
				picture = PictureClipboard.TryImportDrop(e);
			}
			catch (Exception ex)
			{
				ShowException(ex);
			}
			if (picture == null)
			{
				return null;
			}
			ICollection DuplicatesIn;
			ICollection ImageDataObjectsIn;
			ICollection StylesIn;
			ElementToPicture(picture, out DuplicatesIn, out ImageDataObjectsIn, out StylesIn);
			return AdjustCollection(DuplicatesIn, ImageDataObjectsIn, StylesIn);
		}

        /// <summary>
        /// Gate for pasted and dropped elements. It returns null when there is nothing to add, when
        /// the total would exceed nine elements, or when a sub-picture contains another picture;
        /// the last two checks show their own message. Otherwise it adds image data and styles not
        /// already present, under change notifications, and puts the elements into the container.
        /// </summary>
        private ArrayList AdjustCollection(ICollection DuplicatesIn, ICollection ImageDataObjectsIn, ICollection StylesIn)
		{
			if (DuplicatesIn == null || DuplicatesIn.Count == 0)
			{
				return null;
			}
			// CanAddElements returns true when adding would exceed the limit, so true here means
			// the paste is refused.
			if (CanAddElements(DuplicatesIn) || ContainsNestedPicture(DuplicatesIn))
			{
				return null;
			}
			if (ImageDataObjectsIn != null && ImageDataObjectsIn.Count > 0)
			{
				NotifyComponentChanging(Picture, "ImageDataObjects");
				foreach (ImageData imageData in ImageDataObjectsIn)
				{
					// Merged by name: an entry whose name already exists in the picture is
					// dropped, so the existing data wins. Styles below follow the same rule.
					if (Picture.ImageDataObjects[imageData.Name] == null)
					{
						Picture.ImageDataObjects.Add(imageData);
					}
				}
				NotifyComponentModified(Picture, "ImageDataObjects");
			}
			if (StylesIn != null && StylesIn.Count > 0)
			{
				NotifyComponentChanging(Picture, "Styles");
				foreach (Styles.Style style in StylesIn)
				{
					if (Picture.Styles[style.Name] == null)
					{
						Picture.Styles.Add(style);
					}
				}
				NotifyComponentModified(Picture, "Styles");
			}
			return AddElementsToContainer(DuplicatesIn);
		}

        /// <summary>
        /// Adds each component under its site or element name when that name is still free,
        /// otherwise lets the container choose one. Adding raises ComponentAdded, so
        /// OnComponentAdded places top-level elements under the current parent. Only those elements
        /// are then selected and returned, which leaves group children out.
        /// </summary>
        internal ArrayList AddElementsToContainer(ICollection collection)
		{
			IContainer container = GetDesignerHost().Container;
			foreach (object obj in collection)
			{
				IComponent component = obj as IComponent;
				if (component == null)
				{
					continue;
				}
				string name = null;
				if (component.Site != null)
				{
					name = component.Site.Name;
				}
				else
				{
					Element named = obj as Element;
					if (named != null)
					{
						name = named.Name;
					}
				}
                // Example: a copy of "Rect1" pasted while Rect1 exists gets a name chosen by the
                // container; after Rect1 is deleted, it keeps "Rect1".
                if (!string.IsNullOrEmpty(name) && container.Components[name] == null)
				{
					container.Add(component, name);
				}
				else
				{
					container.Add(component);
				}
			}
            ArrayList selected = new ArrayList();
			foreach (object obj2 in collection)
			{
				Element element = obj2 as Element;
				if (element != null && element.Parent == GetCurrentParent())
				{
					selected.Add(element);
				}
			}
			GetSelectionService().SetSelectedComponents(selected, SelectionTypes.Replace);
			return selected;
		}

		/// <summary>
		/// An installed clipboard importer takes precedence, and its picture is flattened by
		/// ElementToPicture; an import failure returns nothing even when native data is present.
		/// Otherwise the native format supplies the serialized duplicates plus image data and
		/// styles. All outputs stay null when neither source applies.
		/// </summary>
		private void GetClipboardContents(out ICollection DuplicatesIn, out ICollection ImageDataObjectsIn, out ICollection StylesIn)
		{
			DuplicatesIn = null;
			ImageDataObjectsIn = null;
			StylesIn = null;
			if (PictureClipboard.HasClipboardImporter())
			{
				Picture picture = null;
				try
				{
					picture = PictureClipboard.ImportFromClipboard();
				}
				catch (Exception ex)
				{
					ShowException(ex);
				}
				if (picture == null)
				{
					return;
				}
				RootDesigner.ElementToPicture(picture, out DuplicatesIn, out ImageDataObjectsIn, out StylesIn);
				return;
			}
			IDataObject clipboardDataObject = Clipboard.GetDataObject();
			if (clipboardDataObject == null || !clipboardDataObject.GetDataPresent("Belvefen.Drawing.Binary"))
			{
				return;
			}
			var clipboardData = clipboardDataObject.GetData("Belvefen.Drawing.Binary") as ClipboardData;
			// Duplicates is null when no serialization service was available at copy time.
			DuplicatesIn = clipboardData.Duplicates == null ? null : DeserializeFromArray(clipboardData.Duplicates);
			ImageDataObjectsIn = clipboardData.ImageDataObjects;
			StylesIn = clipboardData.Styles;
		}

		/// <summary>
		/// Availability of the layout commands is left to the current state.
		/// </summary>
		private void LayoutStatus(MenuCommand command)
		{
            GetDesignerState().OnMenuCommand(command);
		}
		private void AlignToGrid(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutStarted();
		}
		private void SizeToGrid(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutEnded();
		}
		private void AlignLeft(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.AlignLeft);
		}
		private void AlignRight(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.AlignRight);
		}
		private void AlignTop(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.AlignTop);
		}
		private void AlignBottom(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.AlignBottom);
		}
		private void AlignHorizontalCenters(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.AlignHorizontalCenters);
		}
		private void AlignVerticalCenters(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.AlignVerticalCenters);
		}
		private void SameWidth(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.SameWidth);
		}
		private void SameHeight(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.SameHeight);
		}
		private void SameSize(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.SameSize);
		}
		private void HorizontalSpaceMakeEqual(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.EqualHorizontalSpace);
		}
		private void HorizontalSpaceIncrease(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.IncreaseHorizontalSpace);
		}
		private void HorizontalSpaceDecrease(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.DecreaseHorizontalSpace);
		}
		private void HorizontalSpaceConcatenate(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.RemoveHorizontalSpace);
		}
		private void VerticalSpaceMakeEqual(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.EqualVerticalSpace);
		}
		private void VerticalSpaceIncrease(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.IncreaseVerticalSpace);
		}
		private void VerticalSpaceDecrease(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.DecreaseVerticalSpace);
		}
		private void VerticalSpaceConcatenate(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.RemoveVerticalSpace);
		}
		private void CenterHorizontally(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.CenterHorizontally);
		}
		private void CenterVertically(object sender, EventArgs e)
		{
			GetDesignerState().OnLayoutCommand(States.LayoutCommand.CenterVertically);
		}
		/// <summary>
		/// Keyboard move and size commands need the select state and a non-empty selection.
		/// </summary>
		private void KeyStatus(MenuCommand command)
		{
            command.Enabled = GetDesignerState().IsCurrent(DesignState.SelectStateId) && GetSelectedComponents2().Count != 0;
        }
		private void KeyNudgeLeft(object sender, EventArgs e)
		{
            MoveSelection("Move Left", ToPageOffset(new Vector(-1f, 0f)));
        }
        private void KeyNudgeRight(object sender, EventArgs e)
		{
            MoveSelection("Move Right", ToPageOffset(new Vector(1f, 0f)));
        }
        private void KeyNudgeUp(object sender, EventArgs e)
		{
            MoveSelection("Move Up", ToPageOffset(new Vector(0f, -1f)));
        }
        private void KeyNudgeDown(object sender, EventArgs e)
		{
            MoveSelection("Move Down", ToPageOffset(new Vector(0f, 1f)));
        }
        private void KeyMoveLeft(object sender, EventArgs e)
		{
            MoveSelection("Move Left Grid", ToGridOffset(new Vector(-1f, 0f)));
        }
        private void KeyMoveRight(object sender, EventArgs e)
		{
            MoveSelection("Move Right Grid", ToGridOffset(new Vector(1f, 0f)));
        }
        private void KeyMoveUp(object sender, EventArgs e)
		{
            MoveSelection("Move Up Grid", ToGridOffset(new Vector(0f, -1f)));
        }
        private void KeyMoveDown(object sender, EventArgs e)
		{
            MoveSelection("Move Down Grid", ToGridOffset(new Vector(0f, 1f)));
        }
        /// <summary>
        /// Converts a one-pixel step into page units: with a page-to-device scaling of 2, a nudge
        /// becomes 0.5.
        /// </summary>
        internal Vector ToPageOffset(Vector direction)
		{
			return direction / Picture.GetPageToDeviceScaling();
		}
		/// <summary>
		/// Scales the direction by the grid spacing: a spacing of 8 by 10 turns (0, -1) into (0,
		/// -10).
		/// </summary>
		internal Vector ToGridOffset(Vector direction)
		{
			return direction * new Scaling(GetGridSettings().GetSpacing().Width, GetGridSettings().GetSpacing().Height);
		}
        /// <summary>
        /// Moves every selected element that allows moving, within one transaction. If any single
        /// move fails, the whole transaction is cancelled; if no element could move, the
        /// transaction is left uncommitted.
        /// </summary>
        private void MoveSelection(string changeDescription, Vector v)
		{
			if (GetSelectionWrapper().Count == 0)
			{
				return;
			}
			IDesignerHost host = GetDesignerHost();
			Picture picture = Picture;
			DesignerTransaction designerTransaction = CreateDesignerTransaction(changeDescription);
			try
			{
				bool flag = false;
				SelectedElementsView.SelectedElementEnumerator enumerator = GetSelectionWrapper().GetSelectedEnumerator();
				while (enumerator.MoveNext())
				{
					Element element = enumerator.CurrentElement();
					if ((ElementDesigner.GetEditCapabilities(element) & AdornerKind.Move) != 0)
					{
						if (!ElementTool.MoveElement(element, v, picture, this, host))
						{
							designerTransaction.Cancel();
							return;
						}
						flag = true;
					}
				}
				if (flag)
				{
					designerTransaction.Commit();
				}
			}
			finally
			{
				if (designerTransaction != null)
				{
					((IDisposable)designerTransaction).Dispose();
				}
			}
		}
		private void KeyNudgeWidthIncrease(object sender, EventArgs e)
		{
			ResizeSelection("Increase Width", ToPageOffset(new Vector(1f, 0f)));
		}
		private void KeyNudgeWidthDecrease(object sender, EventArgs e)
		{
			ResizeSelection("Decrease Width", ToPageOffset(new Vector(-1f, 0f)));
		}
		private void KeyNudgeHeightIncrease(object sender, EventArgs e)
		{
			ResizeSelection("Increase Height", ToPageOffset(new Vector(0f, 1f)));
		}
		private void KeyNudgeHeightDecrease(object sender, EventArgs e)
		{
			ResizeSelection("Decrease Height", ToPageOffset(new Vector(0f, -1f)));
		}
		private void KeySizeWidthIncrease(object sender, EventArgs e)
		{
			ResizeSelection("Increase Width Grid", ToGridOffset(new Vector(1f, 0f)));
		}
		private void KeySizeWidthDecrease(object sender, EventArgs e)
		{
			ResizeSelection("Decrease Width Grid", ToGridOffset(new Vector(-1f, 0f)));
		}
		private void KeySizeHeightIncrease(object sender, EventArgs e)
		{
			ResizeSelection("Increase Height Grid", ToGridOffset(new Vector(0f, 1f)));
		}
		private void KeySizeHeightDecrease(object sender, EventArgs e)
		{
			ResizeSelection("Decrease Height Grid", ToGridOffset(new Vector(0f, -1f)));
		}
        /// <summary>
        /// Grows or shrinks each selected element that can resize along every nonzero axis of v,
        /// skipping any whose new width or height would not stay positive. Example: width 1 with
        /// v.X = -1 would reach 0, so that element is skipped. The element's designer applies the
        /// bounds when it has one, otherwise the element does. The transaction commits only if
        /// something changed.
        /// </summary>
        private void ResizeSelection(string changeDescription, Vector v)
		{
			if (GetSelectionWrapper().Count == 0)
			{
				return;
			}
			Picture bounds;
            DesignerTransaction designerTransaction;
            IDesignerHost host;
            bool flag;
            FRectangle relativeBounds;
            ElementDesigner elementDesigner;
			host = GetDesignerHost();
			bounds = Picture;
			designerTransaction = CreateDesignerTransaction(changeDescription);
			try
			{
				flag = false;
				SelectedElementsView.SelectedElementEnumerator enumerator = GetSelectionWrapper().GetSelectedEnumerator();
				while (enumerator.MoveNext())
				{
					Element element = enumerator.CurrentElement();
					AdornerKind adornerKinds = ElementDesigner.GetEditCapabilities(element);
					if ((v.X == 0f || (adornerKinds & AdornerKind.ResizeWidth) != 0) && (v.Y == 0f || (adornerKinds & AdornerKind.ResizeHeight) != 0))
					{
						relativeBounds = element.GetRelativeBounds(bounds);
						if ((v.X == 0f || relativeBounds.Width + v.X > 0f) && (v.Y == 0f || relativeBounds.Height + v.Y > 0f))
						{
							relativeBounds.Width += v.X;
							relativeBounds.Height += v.Y;
							elementDesigner = host.GetDesigner(element) as ElementDesigner;
							if (elementDesigner == null)
							{
								element.SetRelativeBounds(relativeBounds, bounds);
							}
							else
							{
								elementDesigner.SetRelativeBounds_(relativeBounds);
							}
							flag = true;
						}
					}
				}
				if (flag)
				{
					designerTransaction.Commit();
				}
			}
			finally
			{
				if (designerTransaction != null)
				{
					((IDisposable)designerTransaction).Dispose();
				}
			}
		}
		/// <summary>
		/// Keys are handed to the current state, which reports whether it handled them.
		/// </summary>
		internal bool ProcessCommandKey(Keys key)
		{
			return GetDesignerState().HandleKeyDown(key);
		}
		private void OnKeyDown(object sender, KeyEventArgs e)
		{
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    GetDesignerState().OnDeleteRequested();
                    break;
                case Keys.Delete:
                    GetDesignerState().OnCopyRequested();
                    break;
                case Keys.ControlKey:
                case Keys.Control:
                    GetDesignerState().OnCutRequested();
                    break;
            }

            // With Control held: plus and minus zoom by a factor of 1.25, 0 returns to a scaling
            // of 1, and Home centres on the selection.
            if ((e.Modifiers & Keys.Control) != Keys.None)
            {
                switch (e.KeyCode)
                {
                    case Keys.Oemplus:
                        GetDesignSurface().Zoom *= 1.25;
                        break;
                    case Keys.OemMinus:
                        GetDesignSurface().Zoom /= 1.25;
                        break;
                    case Keys.D0:
                        GetDesignSurface().Zoom = new Scaling(1f);
                        break;
                    case Keys.Home:
                        GetDesignSurface().CenterOnSelection();
                        break;
                }
            }
        }
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    GetDesignerState().OnPasteRequested();
                    break;

                case Keys.Delete:
                    GetDesignerState().OnUndoRequested();
                    break;

                case Keys.ControlKey:
                case Keys.Control:
                    GetDesignerState().OnRedoRequested();
                    break;
            }
        }
		/// <summary>
		/// Refreshes the toolbox choice, records the press position and detects a double-click by
		/// hand. Two left presses count when they fall within the system double-click time and
		/// their positions differ by at most half the double-click size on each axis; a 4 by 4 size
		/// allows 2 pixels each way. The position is recorded for every button, so the comparison
		/// uses the previous press of any button.
		/// </summary>
		private void OnMouseDown(object sender, MouseEventArgs e)
		{
			UpdateToolboxSelection();
			System.Drawing.Point position = new System.Drawing.Point(e.X, e.Y);
			System.Drawing.Point p = GetLastMousePosition();
			SetLastMousePosition(position);
            if (e.Button == MouseButtons.Left)
            {
                DateTime now = lastMouseClick;
                lastMouseClick = DateTime.Now;
                TimeSpan timeSpan = lastMouseClick - now;
                if (timeSpan.TotalMilliseconds <= SystemInformation.DoubleClickTime)
                {
                    System.Drawing.Size doubleClickSize = SystemInformation.DoubleClickSize;
                    if (Math.Abs(p.X - position.X) <= doubleClickSize.Width / 2f && Math.Abs(p.Y - position.Y) <= doubleClickSize.Height / 2f)
                    {
                        GetDesignerState().OnGotFocus();
                    }
                }
                // The press itself is forwarded whether or not it completed a double-click.
                GetDesignerState().OnMouseDown(position);
                return;
            }
            if (e.Button == MouseButtons.Right)
            {
                GetDesignerState().OnMouseUp(position);
            }
        }
		private void OnMouseUp(object sender, MouseEventArgs e)
		{
			UpdateToolboxSelection();
			System.Drawing.Point position = new System.Drawing.Point(e.X, e.Y);
			if (e.Button == MouseButtons.Left)
			{
				GetDesignerState().OnMouseMove(position);
				return;
			}
			if (e.Button == MouseButtons.Right)
			{
				GetDesignerState().OnMouseDoubleClick(position);
			}
		}
		private void OnIdleMouseMove(object sender, MouseEventArgs e)
		{
			UpdateToolboxSelection();
			System.Drawing.Point position = new System.Drawing.Point(e.X, e.Y);
            if (e.Button == MouseButtons.Left)
            {
                GetDesignerState().OnMouseLeave(position);
                return;
            }
            if (e.Button == MouseButtons.None)
            {
                GetDesignerState().OnMouseHover(position);
            }
        }
		private void OnMouseLeave(object sender, EventArgs e)
		{
			GetDesignerState().OnMouseCaptureLost();
		}
		private void OnDoubleClick(object sender, EventArgs e)
		{
			GetDesignerState().OnLostFocus();
		}
		/// <summary>
		/// Display.Updating fires for all documents, so only the active designer acts on it. It
		/// syncs the toolbox choice, rebuilds the group list if stale and applies any deferred
		/// style rebinding.
		/// </summary>
		private void OnDisplayUpdating(object sender, EventArgs e)
		{
            IDesignerEventService designerEventService = GetDesignerEventService();
			if (designerEventService != null && designerEventService.ActiveDesigner == GetDesignerHost())
			{
				UpdateToolboxSelection();

                if (!topGroupsValid)
                {
					UpdateTopGroups();
				}
                if (styleUpdate)
                {
                    styleUpdate = false;
                    Picture.RebindOverridableStyles();
                }
			}
		}
		/// <summary>
		/// Called from mouse events and display updates; the state hears about a toolbox selection
		/// only when it differs from the last one seen.
		/// </summary>
		private void UpdateToolboxSelection()
		{
            ToolboxItem selectedToolboxItem = GetToolboxService().GetSelectedToolboxItem(GetDesignerHost());
            if (selectedToolboxItem == lastToolboxItem)
            {
                return;
            }
            GetDesignerState().OnToolboxItemChosen(selectedToolboxItem);
            lastToolboxItem = selectedToolboxItem;
        }
		private void OnDragEnter(object sender, DragEventArgs e)
		{
            GetDesignerState().OnDragEnter(e);
        }
		private void OnDragLeave(object sender, EventArgs e)
		{
			GetDesignerState().OnDragLeave();
		}
		private void OnClientDragOver(object sender, DragEventArgs e)
		{
            GetDesignerState().OnDragDrop(e);
        }
		/// <summary>
		/// The source designer is read from the drag data and is null when the drag does not carry
		/// one; OnClientDragDrop does the same.
		/// </summary>
		private void OnClientIdleDragOver(object sender, DragEventArgs e)
		{
            RootDesigner rootDesigner = (RootDesigner)e.Data.GetData(typeof(RootDesigner));
            GetDesignerState().OnDragEnterFrom(e, rootDesigner);
		}
		private void OnClientDragDrop(object sender, DragEventArgs e)
		{
			RootDesigner rootDesigner = (RootDesigner)e.Data.GetData(typeof(RootDesigner));
			GetDesignerState().OnDragDropFrom(e, rootDesigner);
		}
        /// <summary>
        /// Adds one image entry to the picture inside its own transaction, then offers it on the
        /// toolbox once the transaction has been disposed. An exception before the commit skips the
        /// toolbox step.
        /// </summary>
        internal ImageData AddImageData(string imageStr, System.Drawing.Image image)
		{
			ImageData imageData = null;
			DesignerTransaction designerTransaction = CreateDesignerTransaction("Add ImageData");
			try
			{
				NotifyComponentChanging(Picture, "ImageDataObjects");
				imageData = new ImageData(imageStr, image);
				Picture.ImageDataObjects.Add(imageData);
				NotifyComponentModified(Picture, "ImageDataObjects");
				designerTransaction.Commit();
			}
			finally
			{
				((IDisposable)designerTransaction).Dispose();
			}
			PictureToolboxItem2.AddPictureToToolbox(Picture, imageData, GetToolboxService());
            return imageData;
		}
        /// <summary>
        /// Traces first, then prefers the UI service's error dialog. Without that service, a
        /// message box shows the message, or the full exception text when the message is empty.
        /// </summary>
        internal void ShowException(Exception ex)
		{
            TraceException(ex);
            IUIService uIService = (IUIService)GetService(typeof(IUIService));
            if (uIService != null)
            {
                uIService.ShowError(ex);
                return;
            }
            string exceptionMessage = ex.Message;
            if (exceptionMessage == null || exceptionMessage.Length == 0)
            {
                exceptionMessage = ex.ToString();
            }
            MessageBox.Show(GetDesignSurface(), exceptionMessage, null, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
		/// <summary>
		/// Uses the UI service when available, otherwise a message box owned by the view.
		/// </summary>
		internal void ShowLiteMessage(string trialMessage)
		{
			IUIService uIService = (IUIService)GetService(typeof(IUIService));
            if (uIService != null)
            {
                uIService.ShowMessage(trialMessage, "Lite Version Limitation");
				return;
			}
			MessageBox.Show(GetDesignSurface(), trialMessage, null, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
        /// <summary>
        /// A true result means refused: the container's element count plus count would exceed nine.
        /// Example: 7 elements plus 3 gives 10, so a message is shown and true is returned.
        /// </summary>
        internal bool CanAddElements(int count)
		{
			return ExceedsLiteLimit(GetElementCount() + count);
		}
		/// <summary>
		/// Counts each element, and every descendant of each group, one at a time, stopping at the
		/// first count that would exceed nine; non-elements are not counted. Example: 7 existing
		/// elements and a pasted group with two children count 8, 9, 10, so the paste is refused at
		/// the second child.
		/// </summary>
		internal bool CanAddElements(ICollection collection)
		{
			int num = GetElementCount();
			foreach (object obj in collection)
			{
				Element element = obj as Element;
				if (element != null)
				{
					if (ExceedsLiteLimit(++num))
					{
						return true;
					}
					Group group = element as Group;
					if (group != null)
					{
						foreach (Element item in new RecursiveElementIterator(group.Elements))
						{
							if (ExceedsLiteLimit(++num))
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		private bool ExceedsLiteLimit(int count)
		{
            // Nine is the most allowed: a total of 9 passes, while 10 shows the message.
            if (count > 9)
            {
                ShowLiteMessage("The Lite version cannot create more than 9 Elements.");
                return true;
            }
            return false;
        }
		/// <summary>
		/// Counts every component in the host container except the root picture.
		/// </summary>
		private int GetElementCount()
		{
			return GetDesignerHost().Container.Components.Count - 1;
		}
        internal bool ContainsNestedPicture(ICollection collection)
		{
			foreach (object obj in collection)
			{
				Element element = obj as Element;
				if (element != null && IsNestedPictureNotAllowed(element))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Shows the nesting message whenever it refuses.
		/// </summary>
		internal bool IsNestedPictureNotAllowed(Element element)
		{
			bool flag = ContainsPictureChild(element);
            if (flag)
            {
                ShowLiteMessage("Sub Picture nesting is limited to a single level in the Lite version. The full version allows unlimited levels of nesting.");
            }
            return flag;
        }
        /// <summary>
        /// True only for a Picture that has another Picture somewhere beneath it; a plain
        /// sub-picture is allowed.
        /// </summary>
        internal static bool ContainsPictureChild(Element element)
        {
            Picture picture = element as Picture;
            if (picture == null)
            {
                return false;
            }
            // Searches every level, so a picture nested two deep is also found.
            foreach (Element element2 in new RecursiveElementIterator(picture.Elements))
            {
                if (element2 is Picture)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Converts device (mouse) coordinates to the picture's child coordinates; ToDevicePoint is
        /// the inverse.
        /// </summary>
        internal Vector ToChildPoint(Vector mousePoint)
		{
			return Picture.PointDeviceToChild(mousePoint);
		}
		internal Vector ToDevicePoint(Vector childPoint)
		{
			return Picture.PointChildToDevice(childPoint);
		}

		/// <summary>
		/// Live view of the selection service filtered to Elements. Nothing is cached, so each
		/// Count or enumeration reads the current selection.
		/// </summary>
		internal sealed class SelectedElementsView : ICollection
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private readonly ISelectionService selectionService;

			public SelectedElementsView(ISelectionService selectionService)
			{
				this.selectionService = selectionService;
			}

			/// <summary>
			/// Counts Elements only, so the root picture counts, being an Element, while other
			/// components do not.
			/// </summary>
			public int Count
			{
				get
				{
					ICollection selectedComponents = selectionService.GetSelectedComponents();
					int count = 0;
					foreach (object component in selectedComponents)
					{
						if (component is Element)
						{
							count++;
						}
					}
					return count;
				}
			}

			bool ICollection.IsSynchronized
			{
				get
				{
					return false;
				}
			}

			void ICollection.CopyTo(Array array, int index)
			{
				selectionService.GetSelectedComponents().CopyTo(array, index);
			}

			object ICollection.SyncRoot
			{
				get
				{
					return this;
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetSelectedEnumerator();
			}

			public SelectedElementEnumerator GetSelectedEnumerator()
			{
				return new SelectedElementEnumerator(selectionService.GetSelectedComponents());
			}

			/// <summary>
			/// Struct enumerator that the designer's loops use directly. MoveNext skips non-Element
			/// components, so CurrentElement is an Element after every true result.
			/// </summary>
			public struct SelectedElementEnumerator : IEnumerator
			{
				[DebuggerBrowsable(DebuggerBrowsableState.Never)]
				private IEnumerator inner;

				public SelectedElementEnumerator(ICollection components)
				{
					inner = components.GetEnumerator();
				}

				public void Reset()
				{
					inner.Reset();
				}

				public Element CurrentElement()
				{
					return inner.Current as Element;
				}

				object IEnumerator.Current
				{
					get
					{
						return CurrentElement();
					}
				}

				/// <summary>
				/// Example: a selection of [component X, shape A] skips X and stops on A.
				/// </summary>
				public bool MoveNext()
				{
					bool moved;
					do
					{
						moved = inner.MoveNext();
					}
					while (moved && !(inner.Current is Element));
					return moved;
				}
			}
		}
	}
}
