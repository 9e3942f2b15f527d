/*
 * Base class for the interaction states of a RootDesigner. It declares virtual handlers for mouse,
 * keyboard, drag, clipboard, command and layout events that do nothing by default, so each
 * subclass overrides only what it handles. InitializeStates builds one instance per static id into
 * an array indexed by that id, hands the array to the designer and activates the idle state.
 * States change by id through SwitchTo, which sets the designer's current state and calls
 * OnActivate on the new one.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;

using Belvefen.Drawing.Packages;
using Belvefen.Drawing.Design;
using Belvefen.Drawing.Design.States;


abstract class DesignState {

	/// <summary>
	/// The static SwitchTo also receives this designer, so a state can switch the designer it
	/// belongs to.
	/// </summary>
	protected readonly RootDesigner designer;

	public DesignState(RootDesigner designer) {
		this.designer = designer;
	}

	/// <summary>
	/// The ids depend on the order of these field initializers, which run before InitializeStates
	/// uses counter as the array length. Adding an id after PointEditStateId or reordering them
	/// changes every index.
	/// </summary>
	static int counter = 0;

	/// <summary>
	/// Ids run from 0 to 10 in declaration order. Each id is also the index of its state in the
	/// array built by InitializeStates.
	/// </summary>
	public static readonly int IdleStateId = counter++;
	public static readonly int SelectStateId = counter++;
	public static readonly int RubberBandStateId = counter++;
	public static readonly int MoveStateId = counter++;
	public static readonly int ResizeStateId = counter++;
	public static readonly int RotateStateId = counter++;
	public static readonly int ShearStateId = counter++;
	public static readonly int ToolboxStateId = counter++;
	public static readonly int CreateShapeStateId = counter++;
	public static readonly int CreateMultiPointStateId = counter++;
	public static readonly int PointEditStateId = counter++;

	public static void InitializeStates(RootDesigner designer) {

		// counter is 11 here, giving one slot per id.
		var array = new DesignState[counter];

		array[IdleStateId] = new DefaultTool(designer);
		array[SelectStateId] = new CanvasSelectionDesigner(designer);
		array[RubberBandStateId] = new RubberBandSelectTool(designer);
		array[MoveStateId] = new DragDropTool(designer);
		array[ResizeStateId] = new ResizeTool(designer);
		array[RotateStateId] = new RotateTool(designer);
		array[ShearStateId] = new ShearTool(designer);
		array[ToolboxStateId] = new ToolboxSelectTool(designer);
		array[CreateShapeStateId] = new ShapeCreateTool(designer);
		array[CreateMultiPointStateId] = new MultiPointCreateTool(designer);
		array[PointEditStateId] = new PointEditTool(designer);

		designer.SetDesignerStates(array);
		// This must follow SetDesignerStates, because SwitchTo looks the state up in the
		// designer's array.
		SwitchTo(designer, IdleStateId);
	}

	static void SwitchTo(RootDesigner designer, int stateIndex) {

		var state = designer.GetDesignerStates()[stateIndex];

		// Switching to the state that is already current does nothing, so OnActivate is not run
		// again.
		if (designer.GetDesignerState() == state) {
			return;
		}

		// The designer's state is set before OnActivate runs, so the new state is already current
		// while it activates.
		designer.SetDesignerState(state);
		state.OnActivate();
	}

	public virtual bool IsLocked() {
		return false;
	}

	public void SwitchTo(int index) {
		SwitchTo(designer, index);
	}

	public virtual void OnEnter() {
	}

	/// <summary>
	/// This compares against the array entry for the id, not the designer's active state. It tells
	/// whether this instance is the state registered under that id.
	/// </summary>
	public bool IsCurrent(int index) {
		return this == designer.GetDesignerStates()[index];
	}

	protected virtual void OnActivate() {
	}

	public virtual void OnDeactivate() {
	}

	public virtual void OnComponentChanged(ComponentChangedEventArgs e) {
	}

	/// <summary>
	/// The base disables every custom command, so a state that supports one must override this and
	/// set Enabled itself.
	/// </summary>
	public virtual void OnCustomCommand(CustomCommand command) {
		command.Enabled = false;
	}

	public virtual void OnCustomCommandExecuted(CustomCommand command) {
	}

	/// <summary>
	/// Menu commands are likewise disabled unless a state overrides this.
	/// </summary>
	public virtual void OnMenuCommand(MenuCommand command) {
		command.Enabled = false;
	}

	public virtual void OnToolboxItemChosen(System.Drawing.Design.ToolboxItem item) {
	}

	public virtual void OnElementToolboxItemChosen(ElementToolboxItem item) {
	}

	public virtual void OnSelectionChanged() {
	}

	/// <summary>
	/// The base handles no key and returns false.
	/// </summary>
	public virtual bool HandleKeyDown(Keys keyData) {
		return false;
	}

	public virtual void OnDeleteRequested() {
	}

	public virtual void OnCopyRequested() {
	}

	public virtual void OnCutRequested() {
	}

	public virtual void OnPasteRequested() {
	}

	public virtual void OnUndoRequested() {
	}

	public virtual void OnRedoRequested() {
	}

	public virtual void OnMouseDown(Point location) {
	}

	public virtual void OnMouseMove(Point location) {
	}

	public virtual void OnMouseUp(Point location) {
	}

	public virtual void OnMouseDoubleClick(Point location) {
	}

	public virtual void OnMouseHover(Point location) {
	}

	public virtual void OnMouseLeave(Point location) {
	}

	public virtual void OnMouseCaptureLost() {
	}

	public virtual void OnGotFocus() {
	}

	public virtual void OnLostFocus() {
	}

	public virtual void OnDragEnter(DragEventArgs e) {
	}

	public virtual void OnDragLeave() {
	}

	public virtual void OnDragDrop(DragEventArgs e) {
	}

	public virtual void OnDragEnterFrom(DragEventArgs e, RootDesigner rootDesigner) {
	}

	public virtual void OnDragDropFrom(DragEventArgs e, RootDesigner rootDesigner) {
	}

	public virtual void OnLayoutStarted() {
	}

	public virtual void OnLayoutEnded() {
	}

	public virtual void OnLayoutCommand(LayoutCommand command) {
	}
}
