/*
 * Defines a value type that pairs a handle kind with a cursor state, and a tool that drags the
 * current selection across the design surface. On activation the tool snapshots element locations
 * and clip rectangles, then blocks in a WinForms DoDragDrop loop. While that loop runs, the drag
 * callbacks re-place the elements from those snapshots plus the pointer offset. A Copy effect
 * shows a shadow picture of pasted elements instead of moving the originals, and a timer pans the
 * view while the pointer rests near an edge. On drop the offset is committed inside a designer
 * transaction, and afterwards the surface settings are restored and the tool returns to the select
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Point = System.Drawing.Point;

/// <summary>
/// A kind is either a plain handle kind with no cursor state, or the Resize handle kind paired with
/// a cursor state; equality compares both parts.
/// </summary>
internal readonly struct ElementKind {
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly HandleKind primary;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly CursorState secondary;

	private ElementKind(HandleKind kind) {
		this.primary = kind;
		this.secondary = CursorState.None;
	}

	/// <summary>
	/// Cursor-state instances always use HandleKind.Resize as their primary part, so Top and
	/// TopLeft differ only in the secondary part.
	/// </summary>
	private ElementKind(CursorState state) {
		this.primary = HandleKind.Resize;
		this.secondary = state;
	}

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind None = new ElementKind(HandleKind.None);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind Adorner = new ElementKind(HandleKind.Adorner);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind Element = new ElementKind(HandleKind.Element);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind Transform = new ElementKind(HandleKind.Transform);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind Rotate = new ElementKind(HandleKind.Rotate);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind Shear = new ElementKind(HandleKind.Shear);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind TopLeft = new ElementKind(CursorState.TopLeft);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind Top = new ElementKind(CursorState.Top);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind TopRight = new ElementKind(CursorState.TopRight);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind Left = new ElementKind(CursorState.Left);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind Right = new ElementKind(CursorState.Right);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind BottomLeft = new ElementKind(CursorState.BottomLeft);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind Bottom = new ElementKind(CursorState.Bottom);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind BottomRight = new ElementKind(CursorState.BottomRight);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind AnchorPoint = new ElementKind(CursorState.AnchorPoint);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind PreviousControlPoint = new ElementKind(CursorState.PreviousControlPoint);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind NextControlPoint = new ElementKind(CursorState.NextControlPoint);
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ElementKind MovePoint = new ElementKind(CursorState.MovePoint);

	public HandleKind GetPrimary() {
		return this.primary;
	}

	public CursorState GetSecondary() {
		return this.secondary;
	}

	/// <summary>
	/// Two kinds are equal only when both the handle kind and the cursor state match.
	/// </summary>
	public static bool operator ==(ElementKind a, ElementKind b) {
		return a.GetPrimary() == b.GetPrimary() &&
			a.GetSecondary() == b.GetSecondary();
	}

	public static bool operator !=(ElementKind a, ElementKind b) {
		return !(a == b);
	}

	public override bool Equals(object obj) {
		if (obj is ElementKind) {
			ElementKind other = (ElementKind)obj;
			return this == other;
		}

		return false;
	}

	/// <summary>
	/// Packs the low byte of the primary into bits 8-15 and the low byte of the secondary into bits
	/// 0-7. For enum values 3 and 5 the hash is 3 * 256 + 5 = 773, so kinds that are equal under ==
	/// get equal hashes.
	/// </summary>
	public override int GetHashCode() {
		return (byte)this.GetPrimary() << 8 |
			(byte)this.GetSecondary();
	}
}

// ---- Dragging State
internal sealed class DragDropTool : ContinuousTool {
	/// <summary>
	/// Edges of the view the pointer is near; a corner combines two flags, e.g. Left | Top = 5.
	/// </summary>
	[Flags]
	private enum ScrollEdges {
		None = 0,
		Left = 1,
		Right = 2,
		Top = 4,
		Bottom = 8
	}

	/// <summary>
	/// The scroll timer fires every 100 ms, but its handler does nothing unless a DoDragDrop loop
	/// is running.
	/// </summary>
	public DragDropTool(RootDesigner designer)
		: base(designer) {
		this.scrollTimer = new Timer();
		this.scrollTimer.Interval = 100;
		this.scrollTimer.Tick += this.OnScrollTimerTick;
	}

	private ChildCollection GetShadowElements() {
		return this.designer.GetDesignSurface().GetShadowPicture().Elements;
	}

	/// <summary>
	/// Runs the whole drag: take the snapshots, run the blocking DoDragDrop loop, then undo the
	/// temporary surface settings and switch back to the select state.
	/// </summary>
	protected override void OnActivate() {
		// Every drag offset is measured from this point, taken from the designer's last bounds.
		this.startLocation = this.designer.GetLastBounds().Location;
		this.lastDelta = Belvefen.Drawing.Vector.Empty;

		// Grid points and page rectangles receive the snapshot of the selected locations and clip
		// rectangles, and the clipboard lists are cleared for the copy path. Both snapshots are
		// later read by index in selection order, and a clip rectangle is stored only for a
		// picture that has one set.
		this.designer.GetGridPoints().Clear();
		this.designer.GetPageRectangles().Clear();
		this.designer.GetClipboardPoints().Clear();
		this.designer.GetClipboardRectangles().Clear();
		foreach (Element element in this.designer.GetSelectionWrapper()) {
			this.designer.GetGridPoints().Add(element.Location);
			Picture pictureObject = element as Picture;
			if (pictureObject != null && pictureObject.ClipRectangleIsSet) {
				this.designer.GetPageRectangles().Add(pictureObject.ClipRectangle);
			}
		}

		this.designer.SetLastDragPoint(this.designer.GetDragOffset());

		// Adornments stay off and scrolling is forced to Always during the drag; the previous
		// values are restored after the loop.
		bool autoScroll = this.designer.GetDesignSurface().GetAdornmentsEnabled();
		this.designer.GetDesignSurface().SetAdornmentsEnabled(false);

		this.isCopying = false;
		ScrollingMode scrollingMode = this.designer.Picture.ScrollingMode;
		this.designer.GetDesignSurface().SetScrollingMode(ScrollingMode.Always);
		this.isDragging = true;
		DragDropEffects dragDropEffects;
		// DoDragDrop blocks until the drop or the cancel, and the drag callbacks and timer ticks
		// run inside it. The finally block resets isDragging even if the call throws.
		try {
			dragDropEffects = ((Control)this.designer.GetDesignSurface()).DoDragDrop(this.designer,
				DragDropEffects.Copy | DragDropEffects.Move);
		} finally {
			this.isDragging = false;
		}

		this.scrollTimer.Enabled = false;
		this.isScrollPending = false;
		// When the loop ends with a Move result, the selected elements are deleted; OnDragDropFrom
		// sets the effect of the event it handles to None.
		if (dragDropEffects == DragDropEffects.Move) {
			this.designer.DeleteSelectedElements(this, EventArgs.Empty);
		}

		this.designer.GetDesignSurface().SetAdornmentsEnabled(autoScroll);
		this.designer.GetDesignSurface().SetScrollingMode(scrollingMode);

		this.GetShadowElements().DisposeAll();
		this.SwitchTo(SelectStateId);
	}

	/// <summary>
	/// When the pointer leaves, the preview is undone: a copy shadow is hidden, or the moved
	/// elements go back to their snapshot positions.
	/// </summary>
	public override void OnDragLeave() {
		// Restores position and size.
		if (this.isCopying) {
			this.HideCopyShadow();
		} else {
			this.RestorePositions();
		}

		// Stop auto-scrolling.
		this.scrollTimer.Enabled = false;
		this.isScrollPending = false;
	}

	/// <summary>
	/// Gives each selected element its snapshot location and, for a picture with a clip set, its
	/// snapshot clip rectangle. The two indexes advance separately, so the selection must have the
	/// same members in the same order as at activation.
	/// </summary>
	private void RestorePositions() {
		int positionIndex = 0;
		int clipIndex = 0;
		foreach (Element element in this.designer.GetSelectionWrapper()) {
			element.Location = this.designer.GetGridPoints()[positionIndex++];
			Picture pictureObject = element as Picture;
			if (pictureObject != null && pictureObject.ClipRectangleIsSet) {
				pictureObject.ClipRectangle = this.designer.GetPageRectangles()[clipIndex++];
			}
		}

		this.designer.SetDragOffset(this.designer.GetLastDragPoint());
		this.designer.GetDesignSurface().InvalidateView();
	}

	/// <summary>
	/// A drag with no source designer is ignored, and auto-scroll starts only when the source is
	/// this designer.
	/// </summary>
	public override void OnDragEnterFrom(DragEventArgs e, RootDesigner sourceDesigner) {
		if (sourceDesigner == null) return;
		this.UpdateDrag(new Vector(e.X, e.Y), e.Effect);
		if (sourceDesigner == this.designer && !this.scrollTimer.Enabled) { // start auto-scrolling.
			this.scrollTimer.Enabled = true;
		}
	}

	/// <summary>
	/// An unchanged delta returns early, so repeated events at the same point do not re-place the
	/// elements.
	/// </summary>
	private void UpdateDrag(Vector location, DragDropEffects effect) {
		Vector delta = this.ToDragLocation(location) - this.startLocation;
		if (delta == this.lastDelta) return;
		this.lastDelta = delta;
		this.ApplyOffset(effect, delta);
	}

	/// <summary>
	/// Scrolls only after the pointer dwells in an edge zone. The first tick in a zone just records
	/// the position and time; a later tick scrolls once the pointer has moved slower than 20 pixels
	/// per second over at least 0.1 s.
	/// </summary>
	private void OnScrollTimerTick(object sender, EventArgs e) {
		// Only scroll while dragging.
		if (!this.isDragging) {
			return;
		}

		Vector controlLocation = (Vector)((Control)this.designer.GetDesignSurface()).PointToClient(Control.MousePosition);

		// Retrieve region.
		ScrollEdges inDropZone = this.GetScrollEdges(controlLocation);

		if (inDropZone == ScrollEdges.None) {
			this.isScrollPending = false;
			return;
		}

		// Check whether we're already started trying to enter a drop zone.
		if (!this.isScrollPending) {
			this.isScrollPending = true;
			this.scrollCheckLocation = controlLocation;
			this.scrollCheckTime = DateTime.Now;
			return;
		}

		// Calculate the speed we're changing location in pixel/second.
		var now = DateTime.Now;
		double elapsedSeconds = (now - this.scrollCheckTime).TotalSeconds;
		if (elapsedSeconds < 0.1) {
			return;
		}

		// Moving 1 pixel in 0.1 s gives 10 px/s, which scrolls; moving 5 pixels gives 50 px/s,
		// which does not.
		double speed = (controlLocation - this.scrollCheckLocation).Length / elapsedSeconds;

		// Store values for next round.
		bool inZone = speed < 20.0;
		this.scrollCheckLocation = controlLocation;
		this.scrollCheckTime = now;

		// Moving too fast to scroll.
		if (!inZone) {
			return;
		}

		// Do scrolling.
		DesignerView mainScrollControl = this.designer.GetDesignSurface();
		// Each step is one twentieth of the client size, so a 400 x 300 client gives a step of 20,
		// 15.
		var clientRectangle = (FRectangle)((Control)mainScrollControl).ClientRectangle;
		int divider = 20; // arbitrary factor that controls speed
		var delta = new Vector(
			(int)(clientRectangle.Width / divider),
			(int)(clientRectangle.Height / divider));

		// Only react on horizontal or vertical when in shadow region.
		if ((inDropZone & ScrollEdges.Left) != 0) {
			delta.X = -delta.X;
		} else if ((inDropZone & ScrollEdges.Right) == 0) {
			delta.X = 0;
		}

		if ((inDropZone & ScrollEdges.Top) != 0) {
			delta.Y = -delta.Y;
		} else if ((inDropZone & ScrollEdges.Bottom) == 0) {
			delta.Y = 0;
		}

		// The step is in device pixels and is converted to child coordinates before it is added to
		// the pan. The stored last mouse position then moves by minus the step, so ToDragLocation,
		// which subtracts it, shifts the dragged elements along with the view.
		mainScrollControl.Pan += this.designer.Picture.VectorDeviceToChild(delta);
		mainScrollControl.InvalidateView();

		// Compensate for scrolling.
		this.designer.SetLastMousePosition(new Point(
			(int)(this.designer.GetLastMousePosition().X - delta.X),
			(int)(this.designer.GetLastMousePosition().Y - delta.Y)));

		// Update the drag shadow.
		this.UpdateDrag(controlLocation, this.currentEffect);
	}

	// Returns which region is active during drag.
	private ScrollEdges GetScrollEdges(Vector location) {
		// Compensate for scrollbars.
		float scrollbarWidth = 0.0f;
		float scrollbarHeight = 0.0f;
		// Visible horizontal and vertical scroll bars among the surface's child controls reduce
		// the usable height and width.
		foreach (Control control in ((Control)this.designer.GetDesignSurface()).Controls) {
			var horiz = control as HScrollBar;
			if (horiz != null && horiz.Visible) {
				scrollbarHeight = horiz.Height;
			}

			var vert = control as VScrollBar;
			if (vert != null && vert.Visible) {
				scrollbarWidth = vert.Width;
			}
		}

		// Shrink to area where picture is visible.
		var mainClientRect = (FRectangle)((Control)this.designer.GetDesignSurface()).ClientRectangle;
		// The ruler inset is taken off the left and top, and the inset plus the scroll bar size
		// off the right and bottom.
		int pictureCompensation = this.designer.GetGridSettings().GetRulerInset();
		mainClientRect.X += pictureCompensation;
		mainClientRect.Y += pictureCompensation;
		mainClientRect.Width -= scrollbarWidth + pictureCompensation;
		mainClientRect.Height -= scrollbarHeight + pictureCompensation;

		// Each edge zone is as wide as the system vertical scroll bar, so a view smaller than two
		// zones in either direction never auto-scrolls.
		double dropZoneSize = SystemInformation.VerticalScrollBarWidth;
		if (mainClientRect.Width < 2 * dropZoneSize ||
			mainClientRect.Height < 2 * dropZoneSize) {
			return ScrollEdges.None;
		}

		FRectangle shrinkedRect = mainClientRect;
		shrinkedRect.Inflate(-(float)dropZoneSize, -(float)dropZoneSize);

		// Determine the area we're in.
		var dropRegion = ScrollEdges.None;
		// A point inside the rectangle shrunk by the zone size gets None. With zone 17 and inset
		// 40 the shrunk left edge is 57, so x = 50 sets Left; a corner sets two flags.
		if (location.X < shrinkedRect.Left) {
			dropRegion |= ScrollEdges.Left;
		}
		if (location.X > shrinkedRect.Right) {
			dropRegion |= ScrollEdges.Right;
		}
		if (location.Y < shrinkedRect.Top) {
			dropRegion |= ScrollEdges.Top;
		}
		if (location.Y > shrinkedRect.Bottom) {
			dropRegion |= ScrollEdges.Bottom;
		}

		return dropRegion;
	}

	/// <summary>
	/// Places the elements for the effect. Copy works on the shadow elements and the clipboard
	/// snapshots, Move works on the selection and its snapshots, and any other effect changes
	/// nothing.
	/// </summary>
	private void ApplyOffset(DragDropEffects effect, Vector delta) {
		Picture picture;
		ICollection elements;
		PointCollection points;
		FRectangleCollection clipRectangles;
		if (effect == DragDropEffects.Copy) {
			if (!this.isCopying) {
				this.ShowCopyShadow();
			}

			picture = this.designer.GetDesignSurface().GetShadowPicture();
			elements = this.GetShadowElements();
			points = this.designer.GetClipboardPoints();
			clipRectangles = this.designer.GetClipboardRectangles();
		} else if (effect == DragDropEffects.Move) {
			// Ensure no shadow of copy
			if (this.isCopying) {
				this.HideCopyShadow();
			}

			picture = this.designer.Picture;
			elements = this.designer.GetSelectionWrapper();
			points = this.designer.GetGridPoints();
			clipRectangles = this.designer.GetPageRectangles();
		} else {
			return;
		}

		// Each element restarts from its snapshot and moves by the full delta relative to the
		// chosen picture, so repeated calls do not add up.
		int positionIndex = 0;
		int clipIndex = 0;
		foreach (Element element in elements) {
			element.Location = points[positionIndex++];
			element.ChangeRelativeLocation(delta, picture);
			Picture pictureObject = element as Picture;
			if (pictureObject != null && pictureObject.ClipRectangleIsSet) {
				DragDropTool.TranslateClipRectangle(pictureObject, delta, picture, clipRectangles[clipIndex++]);
			}
		}

		this.designer.SetDragOffset(this.designer.GetLastDragPoint() + delta);
		this.designer.GetDesignSurface().InvalidateView();
	}

	/// <summary>
	/// Moves a picture's clip rectangle by an offset and reports the old and new values through the
	/// designer's change notifications. An empty offset, or an element with no clip rectangle set,
	/// is left untouched.
	/// </summary>
	public static void MoveClipRectangle(RootDesigner designer, Element element, Vector offset, Picture ancestor) {
		if (offset.IsEmpty) return;
		var pictureObject = element as Picture;
		if (pictureObject != null && pictureObject.ClipRectangleIsSet) {
			designer.NotifyComponentChanging(pictureObject, "ClipRectangle");
			FRectangle cacheClipRectangle = pictureObject.ClipRectangle;
			DragDropTool.TranslateClipRectangle(pictureObject, offset, ancestor, pictureObject.ClipRectangle);
			designer.NotifyComponentChanged(pictureObject, "ClipRectangle", cacheClipRectangle, pictureObject.ClipRectangle);
		}
	}

	/// <summary>
	/// The offset is in the ancestor's coordinates and is mapped through the inverse of the
	/// picture's parent-to-ancestor matrix; with a matrix that scales by 2, an offset of 10, 0
	/// becomes 5, 0.
	/// </summary>
	private static void TranslateClipRectangle(Picture pictureObject, Vector offset, Picture ancestor, FRectangle clipRectangle) {
		FMatrix transformWithClip = pictureObject.GetParentToAncestorMatrix(ancestor);
		clipRectangle.Translate(transformWithClip.Inverse.TransformVector(offset));
		pictureObject.ClipRectangle = clipRectangle;
	}

	/// <summary>
	/// Adds the pointer's travel since the stored last mouse position, in child coordinates, to the
	/// start location. Start 100, 100 with the pointer moving from 50, 50 to 60, 45 gives 110, 95
	/// before ToCanvasVector.
	/// </summary>
	private Vector ToDragLocation(Vector location) {
		return base.ToCanvasVector(this.startLocation + this.designer.ToChildPoint(location) - this.designer.ToChildPoint((Vector)this.designer.GetLastMousePosition()));
	}

	/// <summary>
	/// Stores the effect for timer-driven updates. The preview is rebuilt, reusing the last delta,
	/// only on a switch between copy and move.
	/// </summary>
	public override void OnEffectChanged(DragDropEffects effect) {
		this.currentEffect = effect;
		// Nothing to do if the shadow already matches the effect.
		if ((effect == DragDropEffects.Copy && this.isCopying) ||
			(effect == DragDropEffects.Move && !this.isCopying)) {
			return;
		}
		this.ApplyOffset(effect, this.lastDelta);
	}

	private void ShowCopyShadow() {
		this.RestorePositions(); // restore position

		this.designer.PasteFromClipboard();

		// Create copy shadow
		this.designer.GetDesignSurface().GetShadowPicture().Visible = true;

		this.isCopying = true;
	}

	private void HideCopyShadow() {
		// Hide copy shadow
		this.designer.GetDesignSurface().GetShadowPicture().Visible = false;

		this.isCopying = false;
	}

	/// <summary>
	/// Commits the drop in a designer transaction named Duplicate or Move; isDragging is cleared
	/// first so timer ticks stop panning.
	/// </summary>
	public override void OnDragDropFrom(DragEventArgs e, RootDesigner sourceDesigner) {
		this.isDragging = false;
		Check.Argument(sourceDesigner == this.designer, "sourceDesigner", "Must be equal to target.");
		ICollection elements;
		PointCollection points;
		FRectangleCollection clipRectangles;
		string description;
		if (this.isCopying) {
			elements = this.GetShadowElements();
			points = this.designer.GetClipboardPoints();
			clipRectangles = this.designer.GetClipboardRectangles();
			description = "Duplicate";

			// In case the element can't be pasted, refuse the move.
			if (this.designer.CanAddElements(elements) || this.designer.ContainsNestedPicture(elements)) {
				// Reached when either check returns true: the drop gets effect None and returns
				// before any transaction is created.
				e.Effect = DragDropEffects.None;
				this.designer.GetDesignSurface().InvalidateClient();
				return;
			}
		} else {
			elements = this.designer.GetSelectionWrapper();
			points = this.designer.GetGridPoints();
			clipRectangles = this.designer.GetPageRectangles();
			description = "Move";
		}

		// Required to keep track of element changes.
		DesignerTransaction designerTransaction = this.designer.CreateDesignerTransaction(description);
		try {
			Vector delta = this.ToDragLocation(new Vector(e.X, e.Y));
			// A move whose MoveElements call returns false is cancelled, while a copy is committed
			// either way.
			if (!ElementTool.MoveElements(elements, points, clipRectangles, this.startLocation, delta, this.designer) &&
				!this.isCopying) {
				designerTransaction.Cancel();
			} else {
				if (this.isCopying) {
					var elementCollection = new ElementCollection();
					// Collects the shadow elements and their nested children. The shadow list is
					// cleared so that DisposeAll at the end of OnActivate does not dispose them,
					// and the flattened result is added to the container.
					IEnumerator<Element> enumerator = new RecursiveElementIterator((ElementCollection)this.GetShadowElements()).GetEnumerator();
					try {
						while (enumerator.MoveNext()) {
							Element element = enumerator.Current;
							elementCollection.Add(element);
						}
					} finally {
						if (enumerator != null)
							enumerator.Dispose();
					}

					this.GetShadowElements().Clear();
					ICollection pasteElements =
						RootDesigner.FlattenElements(elementCollection, elementCollection.Count);
					this.designer.AddElementsToContainer(pasteElements);
				}

				designerTransaction.Commit(); // Dispose in Finally-block
			}
		} finally {
			if (designerTransaction != null)
				((IDisposable)designerTransaction).Dispose();
		}

		e.Effect = DragDropEffects.None;
		this.designer.GetDesignSurface().InvalidateView();
	}

	#region Data Members

	/// <summary>
	/// true if copying, false if moving.
	/// </summary>
	private bool isCopying;

	/// <summary>
	/// startLocation is where every offset is measured from; lastDelta is the last applied offset,
	/// reused when the effect changes.
	/// </summary>
	private Vector startLocation, lastDelta;

	private readonly Timer scrollTimer;

	/// <summary>
	/// True only while the DoDragDrop loop in OnActivate runs, and cleared early by OnDragDropFrom.
	/// </summary>
	private bool isDragging;

	private DragDropEffects currentEffect;

	/// <summary>
	/// Set on the first tick inside an edge zone, and cleared when the pointer leaves every zone or
	/// the drag ends.
	/// </summary>
	private bool isScrollPending;

	private DateTime scrollCheckTime;

	private Vector scrollCheckLocation;

	#endregion
}
