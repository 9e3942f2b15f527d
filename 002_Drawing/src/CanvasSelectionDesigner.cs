/*
 * Acts as the selection state of a shape-editing designer: it reports whether grouping, z-order,
 * point, transform and layout commands are available, runs them, and turns mouse input into
 * selection changes or switches to other states. Each command arrives twice, first through a query
 * override that sets Enabled, Visible or Checked, then through an execute override that dispatches
 * to a private handler. The layout handlers open a designer transaction and commit it only when at
 * least one element's bounds changed; otherwise the transaction is disposed without a commit. A
 * mouse press hit tests the surface and updates the selection, then either arms the mouse_down
 * flag or switches to the resize, rotate, shear or rubber-band state; a later leave past the drag
 * threshold turns an armed press into a move. The groups list is shared scratch space for grouping
 * and ungrouping and is emptied around each use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Belvefen.Drawing.Packages;
using States = Belvefen.Drawing.Design.States;

/// <summary>
/// Selection state of the root designer: selects, groups, orders, aligns and spaces elements.
/// </summary>
internal sealed class CanvasSelectionDesigner : ShapeTool
{
    #region Private Members

    /// <summary>
    /// TRUE if the tool has a valid left mouse down and may generate a drag.
    /// </summary>
    private bool mouse_down;

    /// <summary>
    /// A temporary space to compute lists of elements that are involved
    /// in Group and UnGroup operations.
    /// </summary>
    private readonly List<Belvefen.Drawing.Composite> groups;

    #endregion

    #region Constructor

    /// <summary>
    /// Creates the selection tool and associates it with a particular RootDesigner.
    /// </summary>
    public CanvasSelectionDesigner(RootDesigner designer) : base(designer)
    {
        // The scratch list is created once and reused by both the group and the ungroup handler,
        // which clear it before and after use.
        this.groups = new List<Belvefen.Drawing.Composite>();
    }

    #endregion

    #region Layout commands

    /// <summary>
    /// Returns TRUE if the picture itself is selected.
    /// </summary>
    private bool LockSelected()
    {
        // The picture is the root element. While it is part of the selection, every availability
        // property below that calls this returns false, and so does OnMenuCommand.
        return this.designer.GetSelectionService().GetComponentSelected(this.designer.Picture);
    }

    #region Layout helper methods

    /// <summary>
    /// Abandons drags in process and selects the root component when nothing is selected.
    /// </summary>
    protected override void OnActivate()
    {
        // Entering this state clears any press left over from another state, so a later
        // OnMouseLeave cannot start a move from a press this state never saw.
        this.mouse_down = false;
        this.designer.GetDesignSurface().Cursor = DesignerView.DefaultCursor;
        // With an empty selection the root component is selected, so command queries and handlers
        // see a non-empty selection.
        if (this.designer.GetSelectedComponents2().Count == 0)
        {
            this.designer.SelectRootComponent();
        }
    }

    /// <summary>
    /// Returns the number of selected components.
    /// </summary>
    private int SelectionCount
    {
        // This is the raw count from the selection service. It includes the picture when the
        // picture is selected, unlike SelectedElement.
        get { return this.designer.GetSelectionService().SelectionCount; }
    }

    /// <summary>
    /// Returns the currently selected element, except the picture, which is
    /// considered not selected.
    /// </summary>
    private Element SelectedElement
    {
        get
        {
            // The primary selection is used. A picture selection is reported as null, so every
            // caller must treat null as nothing usable being selected.
            Element element = this.designer.GetPrimarySelectedElement();
            return (element != this.designer.Picture ? element : null);
        }
    }

    /// <summary>
    /// Returns TRUE if the current selection is a single Group element.
    /// </summary>
    private bool SingleSelectedGroup
    {
        get
        {
            // Requires exactly one selected component and leaves the Group test to the designer. A
            // selection that is not a Group reaches IsGroupTranslationOnly as null through the as
            // cast.
            return (this.SelectionCount == 1 &&
                    this.designer.IsGroupTranslationOnly(this.SelectedElement as Group));
        }
    }

    /// <summary>
    /// Returns TRUE if Group is an OK command.
    /// </summary>
    private bool IsGroupOk
    {
        get
        {
            // Grouping needs at least two selected components, the picture not among them, and
            // both designer checks, HasNestedSelection and HasClippedChild, must return false.
            return (!LockSelected() &&
                    !this.designer.HasNestedSelection() &&
                    !this.designer.HasClippedChild() &&
                    this.SelectionCount > 1);
        }
    }

    /// <summary>
    /// Returns TRUE if several elements are selected and all of them are shapes.
    /// </summary>
    private bool IsUnGroupOk
    {
        get
        {
            // This rule enables JoinShapes. It needs at least two components, no picture, and a
            // true result from the designer's OnlyShapesSelected.
            return (!LockSelected() &&
                    this.SelectionCount > 1 &&
                    this.designer.OnlyShapesSelected());
        }
    }

    /// <summary>
    /// Returns TRUE if a single Shape that is not a Path is selected.
    /// </summary>
    private bool IsEditTransformOk
    {
        get
        {
            // SelectedElement is null when the picture is primary or nothing is selected, and null
            // fails the Shape test, so those cases are disabled too. This rule enables
            // ConvertToPath.
            return (!LockSelected() &&
                    this.SelectionCount == 1 &&
                    this.SelectedElement is Shape &&
                    !(this.SelectedElement is Path));
        }
    }

    /// <summary>
    /// Returns TRUE if Apply Transformation is an OK command for a single
    /// selected transformed Group or MultiPointShape, or a selection of shapes.
    /// </summary>
    private bool IsApplyTransformOk
    {
        get
        {
            // There are two ways to qualify. One is exactly one component that is a transformed
            // Group or MultiPointShape. The other is a selection the designer reports as only
            // shapes, where neither the count nor the transform state is checked here.
            // ExecuteApplyTransform cancels its transaction if none of them turns out to be
            // transformed.
            return (
                        !LockSelected() &&
                        (
                            (this.SelectionCount == 1 && (this.SelectedElement is Group || this.SelectedElement is MultiPointShape) && this.SelectedElement.IsTransformed)
                            ||
                            this.designer.OnlyShapesSelected()
                        )
                  );
        }
    }

    /// <summary>
    /// Returns TRUE if only shapes are selected and, for a single selection,
    /// the shape is a MultiPointShape.
    /// </summary>
    private bool IsEditPointsOk
    {
        get
        {
            // The shapes-only test comes first. With exactly one component, that component must
            // also be a MultiPointShape; with several, the shapes-only test alone decides.
            bool status = (
                              !this.LockSelected() &&
                              this.designer.OnlyShapesSelected()
                          );
            if (status && this.SelectionCount == 1)
            {
                return (this.SelectedElement is MultiPointShape);
            }
            return status;
        }
    }

    #endregion

    #region Layout command handlers

    /// <summary>
    /// Queries the availability and status of layout commands that are
    /// handled by this tool.
    /// </summary>
    public override void OnCustomCommand(CustomCommand cmd)
    {
        // Checked is reset first, so in this query only ExitActiveGroup, which sets it back,
        // reports a checked state. The MultiPointShape cast is done once because two cases need
        // it.
        cmd.Checked = false;
        MultiPointShape mpshape = this.SelectedElement as MultiPointShape;
        switch (cmd.ControlID)
        {
            case ControlID.Group:
                cmd.Enabled = this.IsGroupOk;
                return;
            case ControlID.Ungroup:
                // Ungroup is offered only for exactly one selected Group, although ExecuteUnGroup
                // itself ungroups every Group in the selection.
                cmd.Enabled = (
                                  this.SelectionCount == 1 &&
                                  this.SelectedElement is Group
                              );
                return;
            case ControlID.MakeActiveGroup:
                cmd.Enabled = (
                                  this.SingleSelectedGroup
                              );
                // The enter command is visible only at picture level.
                cmd.Visible = (this.designer.GetCurrentParent() == this.designer.Picture);
                return;
            case ControlID.ExitActiveGroup:
                // The exit command is enabled and visible only inside an active group, so exactly
                // one of the two group commands is visible at a time.
                cmd.Enabled = (this.designer.GetCurrentParent() != this.designer.Picture);
                cmd.Visible = cmd.Enabled;
                cmd.Checked = true;
                return;
            case ControlID.EditPoints:
                // CanEditPoints is reached only after the null check. mpshape is null for the
                // picture, for an empty selection and for elements that are not MultiPointShapes.
                cmd.Enabled = (
                                  (mpshape != null) &&
                                  MultiPointShapeDesigner.CanEditPoints(mpshape)
                              );
                return;
            case ControlID.SplitPath:
                // Splitting needs a single MultiPointShape for which HasSegments returns true.
                cmd.Enabled = (
                                  this.SelectionCount == 1 &&
                                  (mpshape != null) &&
                                  MultiPointShapeDesigner.HasSegments(mpshape)
                              );
                return;
            case ControlID.JoinShapes:
                // JoinShapes uses the same rule as IsUnGroupOk: two or more shapes and no picture.
                cmd.Enabled = this.IsUnGroupOk;
                return;
            case ControlID.ConvertToPath:
                cmd.Enabled = this.IsEditTransformOk;
                return;
            case ControlID.ApplyTransformation:
                cmd.Enabled = this.IsApplyTransformOk;
                return;
            case ControlID.ReversePoints:
                cmd.Enabled = this.IsEditPointsOk;
                return;
            case ControlID.BringForward:
            case ControlID.SendBackward:
            case ControlID.BringToFront:
            case ControlID.SendToBack:
                // The four z-order commands share one query, which compares the primary element's
                // index with the number of its siblings.
                cmd.Enabled = this.QueryZOrderAvailability(cmd.ControlID);
                return;
            default:
                break;
        }

        // Commands not listed here fall through to the base tool.
        base.OnCustomCommand(cmd);
    }

    /// <summary>
    /// Handles layout commands that are processed by this tool.
    /// </summary>
    public override void OnCustomCommandExecuted(CustomCommand cmd)
    {
        switch (cmd.ControlID)
        {
            case ControlID.Group:
                this.ExecuteGroup();
                return;
            case ControlID.Ungroup:
                this.ExecuteUnGroup();
                return;
            case ControlID.MakeActiveGroup:
                this.ExecuteSelectGroup();
                return;
            case ControlID.ExitActiveGroup:
                this.ExecuteSelectPicture();
                return;
            case ControlID.EditPoints:
                // EditPoints marks the command checked and hands control to the point-editing
                // state. This state does nothing further with the command.
                cmd.Checked = true;
                this.SwitchTo(PointEditStateId);
                return;
            case ControlID.SplitPath:
                // Splitting is passed to the base tool's point notification rather than to a
                // handler here.
                base.NotifyPointsChanged();
                return;
            case ControlID.JoinShapes:
                // Joining and converting to a path only show a message through the designer and
                // change no elements.
                this.designer.ShowLiteMessage("The Lite version cannot create Paths.");
                return;
            case ControlID.ConvertToPath:
                this.designer.ShowLiteMessage("The Lite version cannot create Paths.");
                return;
            case ControlID.ApplyTransformation:
                this.ExecuteApplyTransform();
                return;
            case ControlID.ReversePoints:
                base.ReversePoints();
                return;
            case ControlID.BringForward:
                // Each z-order command passes its menu text, which becomes the name of the
                // designer transaction.
                this.ExecuteZOrder("Bring Forward", ControlID.BringForward);
                return;
            case ControlID.SendBackward:
                this.ExecuteZOrder("Send Backward", ControlID.SendBackward);
                return;
            case ControlID.BringToFront:
                this.ExecuteZOrder("Bring to Front", ControlID.BringToFront);
                return;
            case ControlID.SendToBack:
                this.ExecuteZOrder("Send to Back", ControlID.SendToBack);
                return;
            default:
                break;
        }

        base.OnCustomCommandExecuted(cmd);
    }

    /// <summary>
    /// Moves the selected elements into a new Group.
    /// </summary>
    private void ExecuteGroup()
    {
        // The outer try ensures the scratch list is emptied even if the transaction or a
        // notification throws.
        try
        {
            // Creating the group, moving the children, sending the notifications and setting the
            // new selection all happen inside one named transaction.
            DesignerTransaction dt = this.designer.CreateDesignerTransaction("Create Group");
            try
            {
                this.groups.Clear();

                // When CanAddElements(1) returns true, the transaction is cancelled and no group
                // is created.
                if (this.designer.CanAddElements(1))
                {
                    dt.Cancel();
                    return;
                }

                Group group = new Group();
                // The new Group is added to the host container before it receives any children.
                this.designer.GetDesignerHost().Container.Add(group);

                // The group is announced as changing before any child is added and as modified
                // after the loop, so the notifications bracket all of the additions.
                this.designer.NotifyComponentChanging(group, "Elements");
                foreach (Element element in this.designer.GetSelectedElements())
                {
                    // Each distinct parent is recorded once in the scratch list, so it gets one
                    // changing notification here and one modified notification below. For example,
                    // three elements from two parents produce two changing and two modified
                    // notifications.
                    Belvefen.Drawing.Composite common = element.Parent;
                    // The parent is checked to be non-null before it is used as a key in the
                    // scratch list.
                    Check.Operation(common != null, "No Parent can be null");
                    if (!this.groups.Contains(common))
                    {
                        this.groups.Add(common);
                        this.designer.NotifyComponentChanging(common, "Elements");
                    }
                    group.Elements.Add(element);
                }

                foreach (Belvefen.Drawing.Composite common in this.groups)
                {
                    this.designer.NotifyComponentModified(common, "Elements");
                }

                this.designer.NotifyComponentModified(group, "Elements");
                // The new group becomes the selection before the commit.
                this.designer.SelectElement(group);
                dt.Commit();
            }
            finally
            {
                // Disposing a DesignerTransaction that was never committed cancels it, so an
                // exception inside the block rolls the work back here.
                if (dt != null)
                    ((IDisposable)dt).Dispose();
            }
        }
        finally
        {
            /**
             * Memory management.
             */
            this.groups.Clear();
        }
    }

    /// <summary>
    /// Ungroups every selected Group and selects its former children.
    /// </summary>
    private void ExecuteUnGroup()
    {
        // Every selected Group is collected, not only the primary one, and other elements are
        // ignored. With no groups the method returns before any transaction is opened.
        this.groups.Clear();
        foreach (Element element in this.designer.GetSelectedElements())
        {
            if (element is Group) this.groups.Add((Group)element);
        }

        if (this.groups.Count == 0) return;
        using (DesignerTransaction dt = this.designer.CreateDesignerTransaction("Ungroup"))
        {
            List<Element> cachedSelection = new List<Element>();
            foreach (Belvefen.Drawing.Composite group in this.groups)
            {
                // The children are copied before Ungroup runs, so the new selection is built from
                // the group's contents as they were before the call.
                cachedSelection.AddRange(System.Linq.Enumerable.Cast<Element>(group.Elements));
                ((this.designer.GetDesignerHost().GetDesigner(group) as GroupDesigner)).Ungroup();
            }
            // The list is cleared before the selection changes, so the scratch list holds no
            // groups after the operation.
            this.groups.Clear();
            // Replace makes the former children the whole selection. For example, ungrouping two
            // groups of three children each leaves six elements selected.
            this.designer.GetSelectionService().SetSelectedComponents(
                cachedSelection,
                SelectionTypes.Replace);
            dt.Commit();
        }
    }

    /// <summary>
    /// Makes the single selected Group the active group, so that its
    /// contents can be edited.
    /// </summary>
    private void ExecuteSelectGroup()
    {
        // SingleSelectedGroup already requires a one-item selection. The second test skips the
        // call when that group is already the current parent, and the group's Name is what is
        // passed to the designer's active-group property.
        Group group = this.SelectedElement as Group;
        if (
               this.SingleSelectedGroup &&
               group != this.designer.GetCurrentParent()
           )
        {
            this.designer.SetActiveGroupProperty(group.Name);
        }
    }

    /// <summary>
    /// Returns from group editing to the picture level.
    /// </summary>
    private void ExecuteSelectPicture()
    {
        // Only when not at picture level is the active group reset, by setting the property to
        // ToolbarUtility.None.
        if (this.designer.GetCurrentParent() != this.designer.Picture)
        {
            this.designer.SetActiveGroupProperty(ToolbarUtility.None);
        }
    }

    /// <summary>
    /// Applies the transformation of any selected transformed groups and shapes.
    /// </summary>
    private void ExecuteApplyTransform()
    {
        // Each selected element is tried once. The transaction commits only if at least one
        // pending transformation was applied, and is cancelled otherwise.
        using (DesignerTransaction dt = this.designer.CreateDesignerTransaction("Apply Transformation"))
        {
            bool took_action = false;
            foreach (Element element in this.designer.GetSelectedElements())
            {
                // Groups are handed to their GroupDesigner. Other elements must be Shapes whose
                // designer is a MultiPointShapeDesigner, so a transformed shape with a different
                // designer type is skipped and does not count as action.
                Group group = element as Group;
                if (group != null)
                {
                    if (group.IsTransformed)
                    {
                        GroupDesigner g = this.designer.GetDesignerHost().GetDesigner(group) as GroupDesigner;
                        if (g != null)
                        {
                            g.ApplyPendingTransformation();
                            took_action = true;
                        }
                    }
                }
                else
                {
                    Shape shape = element as Shape;
                    if (shape != null && shape.IsTransformed)
                    {
                        MultiPointShapeDesigner s = this.designer.GetDesignerHost().GetDesigner(shape) as MultiPointShapeDesigner;
                        if (s != null)
                        {
                            s.ApplyTransformation(this, EventArgs.Empty);
                            took_action = true;
                        }
                    }
                }
            }
            if (took_action)
            {
                dt.Commit();
            }
            else
            {
                dt.Cancel();
            }
        }
    }

    /// <summary>
    /// Queries the availability of the standard alignment, sizing and spacing commands.
    /// </summary>
    public override void OnMenuCommand(MenuCommand cmd)
    {
        // An empty selection, or one that includes the picture, disables every standard command
        // that reaches this method.
        if (this.SelectionCount == 0 || this.LockSelected())
        {
            cmd.Enabled = false;
            return;
        }
        // Any command not named below stays enabled.
        cmd.Enabled = true;
        CommandID id = cmd.CommandID;
        // Aligning, sizing to a control and stepping the spacing need a reference plus at least
        // one other element, so they need two or more components.
        if (
                id == StandardCommands.AlignLeft ||
                id == StandardCommands.AlignRight ||
                id == StandardCommands.AlignTop ||
                id == StandardCommands.AlignBottom ||
                id == StandardCommands.AlignHorizontalCenters ||
                id == StandardCommands.AlignVerticalCenters ||
                id == StandardCommands.SizeToControl ||
                id == StandardCommands.SizeToControlWidth ||
                id == StandardCommands.SizeToControlHeight ||
                id == StandardCommands.HorizSpaceIncrease ||
                id == StandardCommands.HorizSpaceDecrease ||
                id == StandardCommands.HorizSpaceConcatenate ||
                id == StandardCommands.VertSpaceIncrease ||
                id == StandardCommands.VertSpaceDecrease ||
                id == StandardCommands.VertSpaceConcatenate
           )
        {
            cmd.Enabled = this.SelectionCount > 1;
            return;
        }
        // Making the spacing equal needs three or more components, because two components have
        // only one gap and nothing to equalize.
        if (
                id == StandardCommands.HorizSpaceMakeEqual ||
                id == StandardCommands.VertSpaceMakeEqual
           )
        {
            cmd.Enabled = this.SelectionCount > 2;
        }
    }

    /// <summary>
    /// Queries the appropriateness of ZOrder commands.
    /// </summary>
    private bool QueryZOrderAvailability(ControlID command)
    {
        // Null means the picture is primary or nothing is selected. Only the primary element is
        // examined, even when several elements are selected.
        if (this.SelectedElement == null)
        {
            return false;
        }
        // Index 0 is treated as the back and Count - 1 as the front. For example, with 5 siblings,
        // an element at index 4 cannot go forward or to the front, and one at index 0 cannot go
        // backward or to the back.
        ChildCollection col = this.SelectedElement.Parent.Elements;
        int off = col.IndexOf(this.SelectedElement);
        switch (command)
        {
            case ControlID.BringForward:
            case ControlID.BringToFront:
                return off < col.Count - 1;
            default:
                return off > 0;
        }
    }

    /// <summary>
    /// Handles ZOrder commands.
    /// </summary>
    private void ExecuteZOrder(string name, ControlID command)
    {
        // Only selected elements that share the primary element's parent are moved; other elements
        // in the selection are skipped in both loops.
        Belvefen.Drawing.Composite common = this.SelectedElement.Parent;
        int bound = -1;

        /**
         * Compute bounds in case of forward or backwards movement.
         */
        if (command == ControlID.BringForward || command == ControlID.SendBackward)
        {
            // For BringForward the bound is the highest index among those siblings, and for
            // SendBackward it is the lowest; -1 means none has been found yet. With selected
            // siblings at 2 and 4, forward gives 4 and backward gives 2.
            foreach (Element e in this.designer.GetSelectedElements())
            {
                if (e.Parent == common)
                {
                    int index = e.Parent.Elements.IndexOf(e);
                    if (command == ControlID.BringForward && index > bound)
                    {
                        bound = index;
                    }
                    else if (command == ControlID.SendBackward)
                    {
                        if (bound == -1 || index < bound)
                        {
                            bound = index;
                        }
                    }
                }
            }
        }

        /**
         * For bring actions, iterate the selection in order;
         * for send actions, iterate it in reverse order.
         */
        using (DesignerTransaction dt = this.designer.CreateDesignerTransaction(name))
        {
            // The selection is read again by index on every pass. Bring commands walk it from
            // first to last, and send commands walk it from last to first.
            for (int i = 0; i < this.designer.GetSelectedElements().Count; i++)
            {
                Element e = (
                                (
                                    command == ControlID.BringForward ||
                                    command == ControlID.BringToFront
                                )
                                ?
                                this.designer.GetSelectedElements()[i]
                                :
                                this.designer.GetSelectedElements()[this.designer.GetSelectedElements().Count - 1 - i]
                            );

                if (e.Parent == common)
                {
                    // Each moved element is wrapped in its own changing and changed notification
                    // on the shared parent.
                    this.designer.NotifyComponentChanging(common, "Elements");
                    switch (command)
                    {
                        case ControlID.BringForward:
                            // When the bound is already the top index, BringForward moves nothing.
                            // Otherwise each element is passed bound + 1, so with selected
                            // siblings at 2 and 4 out of 6, both are passed index 5.
                            if (bound == -1 || bound == common.Elements.Count - 1)
                            {
                                /**
                                 * top
                                 */
                                continue;
                            }
                            common.Elements.MoveToIndex(e, bound + 1);
                            break;
                        case ControlID.BringToFront:
                            // Moving to the front needs no bound: each element in turn is moved to
                            // the tail.
                            common.Elements.MoveToTail(e);
                            break;
                        case ControlID.SendBackward:
                            // SendBackward passes bound - 1, so with selected siblings at 2 and 4,
                            // both are passed index 1. A bound of 0 means the elements are already
                            // at the back.
                            if (bound == -1 || bound == 0)
                            {
                                /**
                                 * bottom
                                 */
                                continue;
                            }
                            common.Elements.MoveToIndex(e, bound - 1);
                            break;
                        case ControlID.SendToBack:
                            // Moving to the back needs no bound: each element in turn is moved to
                            // the head.
                            common.Elements.MoveToHead(e);
                            break;
                        default:
                            break;
                    }
                    this.designer.NotifyComponentChanged(common, "Elements", null, null);
                }
            }
            dt.Commit();
        }
    }

    /// <summary>
    /// Handles command alignment to grid.
    /// </summary>
    public override void OnLayoutStarted()
    {
        // Snaps each selected element's location to the grid and keeps its size.
        AlignCommand("Align to Grid", false);
    }

    /// <summary>
    /// Handles command size to grid.
    /// </summary>
    public override void OnLayoutEnded()
    {
        // Snaps both the location and the far corner, so the size is snapped as well.
        AlignCommand("Size to Grid", true);
    }

    /// <summary>
    /// Handles command align to grid.
    /// </summary>
    private void AlignCommand(string align, bool size)
    {
        // apply stays false until some bounds update succeeds. With no change, or after a checkout
        // failure, the transaction is disposed uncommitted and therefore cancelled.
        bool apply = false;
        using (DesignerTransaction dt = this.designer.CreateDesignerTransaction(align))
        {
            RootDesigner.SelectedElementsView.SelectedElementEnumerator enumerator = this.designer.GetSelectionWrapper().GetSelectedEnumerator();
            while (enumerator.MoveNext())
            {
                Element element = enumerator.CurrentElement();
                try
                {
                    // An element with a MultiPointShapeDesigner has its pending transformation
                    // applied before its bounds are read.
                    MultiPointShapeDesigner myd = (this.designer.GetDesignerHost().GetDesigner(element) as MultiPointShapeDesigner);
                    if (myd != null)
                    {
                        myd.ApplyTransformation(this, EventArgs.Empty);
                    }
                    // Bounds are taken relative to the picture, and the snapped location is the
                    // grid point returned for their top-left corner.
                    FRectangle rb = element.GetRelativeBounds(this.designer.Picture);
                    Vector p = this.designer.GetGridSettings().AlignToGrid(rb.Location);
                    SizeF snappedSize;

                    /**
                     * Snapped size or bounds size.
                     */
                    if (size)
                    {
                        // The far corner is snapped on its own, and the size is the difference
                        // between the two snapped points. If both corners snap to the same grid
                        // line on either axis, that dimension would be zero, so the element keeps
                        // its original size instead.
                        Vector q = this.designer.GetGridSettings().AlignToGrid(rb.Location + new Vector((SizeF)rb.Size));
                        snappedSize = new SizeF((PointF)(q - p));
                        if (snappedSize.Width == 0.0f || snappedSize.Height == 0.0f)
                        {
                            snappedSize = (SizeF)rb.Size;
                        }
                    }
                    else
                    {
                        snappedSize = (SizeF)rb.Size;
                    }

                    if (base.UpdateElementBounds(element, rb, new FRectangle(p, (FSize)snappedSize)))
                    {
                        apply = true;
                    }
                }
                catch (CheckoutException)
                {
                    // A checkout failure stops the loop and forces apply to false, which discards
                    // the updates already made in this transaction.
                    apply = false;
                    break;
                }
            }
            if (apply)
            {
                dt.Commit();
            }
        }
    }

    /// <summary>
    /// Handles command layout operations.
    /// </summary>
    public override void OnLayoutCommand(States.LayoutCommand state)
    {
        // The primary element is the reference that the other elements are aligned to. When only
        // the picture is selected, nothing happens.
        Element lo = this.SelectedElement;
        if (lo == null)
        {
            return;
        }
        // The enum name is split before each capital letter except the first to form a readable
        // transaction name. For example, AlignLeft becomes "Align Left" and SameSize becomes "Same
        // Size".
        string s = state.ToString();
        string name = "";
        bool first = true;
        foreach (char c in s)
        {
            if (char.IsUpper(c) && !first)
            {
                /**
                 * Add space, do not add space to beginning.
                 */
                name += " ";
            }
            name += c.ToString();
            first = false;
        }

        /**
         * Spacing commands are handled separately.
         */
        if (
                state == States.LayoutCommand.EqualHorizontalSpace ||
                state == States.LayoutCommand.IncreaseHorizontalSpace ||
                state == States.LayoutCommand.DecreaseHorizontalSpace ||
                state == States.LayoutCommand.RemoveHorizontalSpace ||
                state == States.LayoutCommand.EqualVerticalSpace ||
                state == States.LayoutCommand.IncreaseVerticalSpace ||
                state == States.LayoutCommand.DecreaseVerticalSpace ||
                state == States.LayoutCommand.RemoveVerticalSpace
           )
        {
            // Spacing commands are passed on with the reference element and the same transaction
            // name.
            SpacialLayoutCommand(state, lo, name);
            return;
        }

        if (
                state == States.LayoutCommand.CenterHorizontally ||
                state == States.LayoutCommand.CenterVertically
           )
        {
            // Centering shifts the selection as a block and does not use the reference element.
            CenterCommand(state, name);
            return;
        }

        // The reference bounds are read once, before any element moves.
        FRectangle active = lo.GetRelativeBounds(this.designer.Picture);
        bool apply = false;
        using (DesignerTransaction dt = this.designer.CreateDesignerTransaction(name))
        {
            RootDesigner.SelectedElementsView.SelectedElementEnumerator enumerator = this.designer.GetSelectionWrapper().GetSelectedEnumerator();
            while (enumerator.MoveNext())
            {
                Element element = enumerator.CurrentElement();
                // The reference element itself is never moved.
                if (element == lo)
                {
                    continue;
                }
                try
                {
                    FRectangle bounds = element.GetRelativeBounds(this.designer.Picture);
                    float x = bounds.Left, y = bounds.Top;
                    float width = bounds.Width, height = bounds.Height;
                    // Each command changes only the coordinates it concerns. For AlignRight, with
                    // the reference spanning 100 to 160 and an element 20 wide, x becomes 140, so
                    // both right edges sit at 160. AlignHorizontalCenters changes y and
                    // AlignVerticalCenters changes x.
                    switch (state)
                    {
                        case States.LayoutCommand.AlignLeft:
                            x = active.Left;
                            break;
                        case States.LayoutCommand.AlignRight:
                            x = active.Right - width;
                            break;
                        case States.LayoutCommand.AlignTop:
                            y = active.Top;
                            break;
                        case States.LayoutCommand.AlignBottom:
                            y = active.Bottom - height;
                            break;
                        case States.LayoutCommand.AlignHorizontalCenters:
                            y = active.Center.Y - (height / 2);
                            break;
                        case States.LayoutCommand.AlignVerticalCenters:
                            x = active.Center.X - (width / 2);
                            break;
                        case States.LayoutCommand.SameWidth:
                            width = active.Width;
                            break;
                        case States.LayoutCommand.SameHeight:
                            height = active.Height;
                            break;
                        case States.LayoutCommand.SameSize:
                            width = active.Width;
                            height = active.Height;
                            break;
                        default:
                            // Commands not listed skip the element without touching apply.
                            continue;
                    }
                    if (base.UpdateElementBounds(element, bounds, new FRectangle(x, y, width, height)))
                    {
                        apply = true;
                    }
                }
                catch (CheckoutException)
                {
                    apply = false;
                    break;
                }
            }
            if (apply)
            {
                dt.Commit();
            }
        }
    }

    /// <summary>
    /// Handles spacial layout commands.
    /// </summary>
    private void SpacialLayoutCommand(States.LayoutCommand state, Element of, string name)
    {
        ElementCollection sorted;
        float space;
        Vector thumb;
        int i, index;

        // horizontal, equal and remove classify the eight spacing commands, so one sort and one
        // placement loop serve all of them.
        bool horizontal = (
                              state == States.LayoutCommand.EqualHorizontalSpace ||
                              state == States.LayoutCommand.IncreaseHorizontalSpace ||
                              state == States.LayoutCommand.DecreaseHorizontalSpace ||
                              state == States.LayoutCommand.RemoveHorizontalSpace
                          );
        bool equal = (
                         state == States.LayoutCommand.EqualHorizontalSpace ||
                         state == States.LayoutCommand.EqualVerticalSpace
                     );
        bool apply;
        bool remove = (
                          state == States.LayoutCommand.RemoveHorizontalSpace ||
                          state == States.LayoutCommand.RemoveVerticalSpace
                      );
        /* Sorted contains the selected elements ordered by position. */
        if (equal && this.designer.GetSelectionWrapper().Count < 3)
        {
            // Equal spacing needs at least three selected elements; with fewer, the method returns
            // before opening a transaction.
            return;
        }

        sorted = new ElementCollection();
        space = 0.0f;

        FRectangle bounds = FRectangle.Empty;
        RootDesigner.SelectedElementsView.SelectedElementEnumerator enumerator = this.designer.GetSelectionWrapper().GetSelectedEnumerator();
        while (enumerator.MoveNext())
        {
            Element element = enumerator.CurrentElement();
            FRectangle b = element.GetRelativeBounds(this.designer.Picture);
            // For equal spacing, the union of all bounds and the sum of the widths, or heights,
            // are accumulated to find the free space to share.
            if (equal)
            {
                bounds = bounds.IsEmpty ? b : FRectangle.Union(bounds, b);
                if (horizontal)
                {
                    space += b.Width;
                }
                else
                {
                    space += b.Height;
                }
            }
            // This is an insertion sort by left edge, or by top edge for vertical commands. An
            // element tied with one already in the list goes after it, and an element past all of
            // them is appended.
            for (index = 0; index < sorted.Count; index++)
            {
                FRectangle c = sorted[index].GetRelativeBounds(this.designer.Picture);
                if ((horizontal && b.X < c.X) || (!horizontal && b.Y < c.Y))
                {
                    sorted.Insert(index, element);
                    break;
                }
            }
            if (index == sorted.Count)
            {
                sorted.Add(element);
            }
        }

        float uniform = 0.0f;
        if (equal)
        {
            /**
             * Determine uniform separation between pieces.
             */
            float total = horizontal ? bounds.Width - space : bounds.Height - space;
            // Overlapping elements can make the free space negative, so it is clamped to zero and
            // the gap is never negative.
            if (total < 0.0f) total = 0.0f;
            // For example, widths 10, 20 and 10 inside a union 100 wide leave 60 of free space, so
            // the uniform gap between three elements is 30.
            uniform = total / (sorted.Count - 1);
        }

        /**
         * Unit step in the direction of movement.
         */
        thumb = new Vector(1.0f, 0.0f);
        // The step is one unit along X, converted to a grid offset when grid snapping is on and to
        // a page offset otherwise.
        thumb = this.designer.GridSnap ? this.designer.ToGridOffset(thumb) : this.designer.ToPageOffset(thumb);
        // For vertical commands the step is turned perpendicular, so the same arithmetic moves
        // elements along Y.
        if (!horizontal)
        {
            /**
             * Switch the thumb to make our code independent of direction.
             */
            thumb = thumb.Perpendicular;
        }

        apply = false;
        // The transaction is disposed in the finally block, which cancels it when apply never
        // became true.
        DesignerTransaction dt = this.designer.CreateDesignerTransaction(name);
        try
        {
            int count = sorted.Count;

            /**
             * When equalizing space, the first element stays fixed and,
             * with a positive separation, the last one is not moved.
             */
            if (equal)
            {
                // With a positive gap the last element is left out, so the outer edges of the
                // group stay fixed. With a zero gap, every element after the first is packed
                // against its predecessor.
                if (uniform > 0.0f)
                {
                    count = sorted.Count - 1;
                }
                // Equal spacing anchors the first element in sorted order.
                index = 0;
            }
            else
            {
                // Remove also anchors the first element, while increase and decrease anchor the
                // reference element wherever it falls in the order.
                index = remove ? 0 : sorted.IndexOf(of);
            }

            /**
             * Apply layout.
             */
            FRectangle previous = sorted[0].GetRelativeBounds(this.designer.Picture);
            // previous holds the bounds just assigned to the last placed element, so each target
            // is computed from where its neighbour ended up rather than where it started.
            for (i = 0; i < count; i++)
            {
                // The anchor is not moved; its current bounds seed previous.
                if (i == index)
                {
                    /**
                     * Fixed.  Set previous to our updated position.
                     */
                    previous = sorted[i].GetRelativeBounds(this.designer.Picture);
                    continue;
                }

                Element element = sorted[i];
                FRectangle bounds2 = element.GetRelativeBounds(this.designer.Picture), target = bounds2;
                switch (state)
                {
                    // Equal spacing places each element's left edge one gap past the previous
                    // right edge. In the example above, the second element starts 30 past the
                    // first element's right edge.
                    case States.LayoutCommand.EqualHorizontalSpace:
                        target.X = previous.Right + uniform;
                        break;
                    case States.LayoutCommand.EqualVerticalSpace:
                        target.Y = previous.Bottom + uniform;
                        break;
                    case States.LayoutCommand.IncreaseHorizontalSpace:
                    case States.LayoutCommand.IncreaseVerticalSpace:
                        // Increase moves each element by its distance from the anchor in sorted
                        // order, counted in steps. With the anchor at position 1, the element at
                        // position 3 moves two steps forward and the one at position 0 moves one
                        // step back, so every gap widens by one step.
                        target.Location += (i - index) * thumb;
                        break;
                    case States.LayoutCommand.DecreaseHorizontalSpace:
                        // Decrease moves elements the opposite way by the same multiple. An
                        // element whose left edge equals the reference element's Location.X is
                        // left where it is.
                        if (target.X != of.Location.X)
                        {
                            target.Location -= (i - index) * thumb;
                        }
                        break;
                    case States.LayoutCommand.DecreaseVerticalSpace:
                        if (target.Y != of.Location.Y)
                        {
                            target.Location -= (i - index) * thumb;
                        }
                        break;
                    case States.LayoutCommand.RemoveHorizontalSpace:
                        // Remove butts each element against the previous right edge, closing every
                        // gap in the chain.
                        target.X = previous.Right;
                        break;
                    case States.LayoutCommand.RemoveVerticalSpace:
                        target.Y = previous.Bottom;
                        break;
                }
                try
                {
                    // A target equal to the current bounds is not sent to the base update.
                    if ((target != bounds2) && base.UpdateElementBounds(element, bounds2, target))
                    {
                        apply = true;
                    }
                }
                catch (CheckoutException)
                {
                    apply = false;
                    break;
                }
                /**
                 * Record previous element location for next iteration.
                 */
                previous = target;
            }
            if (apply)
            {
                dt.Commit();
            }
        }
        finally
        {
            if (dt != null)
                ((IDisposable)dt).Dispose();
        }

        // The temporary sorted collection is emptied after the transaction has been disposed.
        sorted.Clear();
    }

    /// <summary>
    /// Executes a center horizontally or vertically command.
    /// </summary>
    private void CenterCommand(States.LayoutCommand state, string name)
    {
        bool apply = false;
        // The transaction is opened before any bounds are read, and the finally block below
        // disposes it.
        DesignerTransaction dt = this.designer.CreateDesignerTransaction(name);
        
        // d is the offset from the centre of the design surface's GetElementsBounds to the centre
        // of the picture's bounds. With picture bounds 0,0,200,100 and element bounds centred at
        // 60,40, d is 40,10, so CenterHorizontally adds 40 to every X.
        FRectangle pictureArea = this.designer.GetDesignSurface().GetElementsBounds();
        FRectangle r = this.designer.Picture.Bounds;
        Vector d = r.Center - pictureArea.Center;

        try
        {
            RootDesigner.SelectedElementsView.SelectedElementEnumerator enumerator = this.designer.GetSelectionWrapper().GetSelectedEnumerator();
            while (enumerator.MoveNext())
            {
                Element element = enumerator.CurrentElement();
                // Every element gets the same shift along one axis, so positions within the
                // selection keep their relation to each other.
                FRectangle bounds = element.GetRelativeBounds(this.designer.Picture);
                FRectangle target = bounds;
                if (state == States.LayoutCommand.CenterHorizontally)
                {
                    target.X += d.X;
                }
                else
                {
                    target.Y += d.Y;
                }
                try
                {
                    if ((target != bounds) && base.UpdateElementBounds(element, bounds, target))
                    {
                        apply = true;
                    }
                }
                catch (CheckoutException)
                {
                    // A checkout failure stops the loop and clears apply, so the disposal cancels
                    // the transaction.
                    apply = false;
                    break;
                }
            }
            if (apply)
            {
                dt.Commit();
            }
        }
        finally
        {
            if (dt != null)
                ((IDisposable)dt).Dispose();
        }
    }

    #endregion

    #endregion

    #region Mouse handling

    /// <summary>
    /// Handles a mouse press: selects the hit element or starts a handle drag.
    /// </summary>
    public override void OnMouseDown(Point p)
    {
        ElementKind action;
        TransformHandleAdorner handle;
        ItemRendererBase renderer;
        ResizeAdorner resizer;
        bool left;
        // Holding Alt skips hit testing and leaves the selection unchanged, and the press is
        // treated as a hit on nothing.
        if (RootDesigner.IsAltPressed())
        {
            action = ElementKind.None;
            renderer = null;
            left = true;
        }
        else
        {
            Element hit;
            // Otherwise SelectAt hit tests the point and updates the selection, and left reports
            // whether the item that was hit may be dragged.
            action = this.SelectAt(p, false, out hit, out renderer, out left);
        }
        // The handle checks run only when something is selected after the hit test.
        if (this.designer.GetSelectionCount() > 0)
        {
            // Pressing on an element only arms a drag; the move state starts later in
            // OnMouseLeave, once the drag threshold is passed.
            if (action == ElementKind.Element)
            {
                this.mouse_down = true;
                return;
            }
            if (action == ElementKind.Adorner)
            {
                // On an adorner, a drag is armed only when the adorner is movable.
                this.mouse_down = left;
                return;
            }
            handle = renderer as TransformHandleAdorner;
            if (action.GetPrimary() == HandleKind.Resize)
            {
                // The handle's secondary kind is stored as the cursor state, and the resize
                // adorner's device rectangle becomes the starting bounds before the switch.
                this.designer.SetCursorState(action.GetSecondary());
                resizer = renderer as ResizeAdorner;
                Check.Operation(this.designer.GetCursorState() != 0 && resizer != null);
                this.designer.SetLastBounds(resizer.GetDeviceRect());
                this.SwitchTo(ResizeStateId);
                return;
            }
            if (action.GetPrimary() == HandleKind.Rotate)
            {
                Check.Operation(handle != null);
                // The handle's current rotation is stored as the starting angle for the rotate
                // state.
                this.designer.SetSelectionRotation(handle.GetRotation());
                this.SwitchTo(RotateStateId);
                return;
            }
            if (action.GetPrimary() == HandleKind.Shear)
            {
                Check.Operation(handle != null);
                this.SwitchTo(ShearStateId);
                return;
            }
        }
        // Anything else, including a miss or an empty selection, starts a rubber-band selection.
        this.SwitchTo(RubberBandStateId);
    }

    /// <summary>
    /// Starts moving the selection once the pressed mouse has left the drag threshold.
    /// </summary>
    public override void OnMouseLeave(Point p)
    {
        // Only a press armed by OnMouseDown that has moved past the drag threshold starts a move.
        // The current element bounds are saved as the starting bounds, and the flag is cleared so
        // this fires once per press.
        if (this.mouse_down && base.IsBeyondDragThreshold(p))
        {
            this.designer.SetLastBounds(this.designer.GetDesignSurface().GetElementsBounds());
            this.mouse_down = false;
            this.SwitchTo(MoveStateId);
        }
    }

    /// <summary>
    /// A toolbox item chosen while selecting hands the mouse to the toolbox state, which picks the
    /// tool that creates the item on the next press.
    /// </summary>
    public override void OnToolboxItemChosen(System.Drawing.Design.ToolboxItem item)
    {
        // A null item leaves this state active.
        if (item != null)
        {
            this.SwitchTo(ToolboxStateId);
        }
    }

    /// <summary>
    /// Abandons a pending drag when the mouse capture is lost.
    /// </summary>
    public override void OnMouseCaptureLost()
    {
        this.mouse_down = false;
    }

    /// <summary>
    /// Abandons a pending drag.
    /// </summary>
    public override void OnMouseMove(Point p)
    {
        // Any move reported to this state clears the armed press, so only OnMouseLeave turns a
        // press into a move.
        this.mouse_down = false;
    }

    /// <summary>
    /// Selects the element under the mouse and shows the popup menu.
    /// </summary>
    public override void OnMouseDoubleClick(Point p)
    {
        Point screen;
        Element hit;
        ItemRendererBase renderer;
        bool left;
        // keepSelection is true here, so a double click on empty space does not reset the
        // selection to the root.
        this.SelectAt(p, true, out hit, out renderer, out left);
        this.designer.SetLastMousePosition(p);
        this.designer.GetDesignSurface().Cursor = DesignerView.DefaultCursor;
        // The popup opens at the click position converted to screen coordinates.
        screen = this.designer.GetDesignSurface().PointToScreen(p);
        ToolbarUtility.ShowPopUp(screen.X, screen.Y);
    }

    /// <summary>
    /// Hit tests a mouse position and updates the selection accordingly.
    /// </summary>
    private ElementKind SelectAt(Point p, bool keepSelection, out Element hit, out ItemRendererBase renderer, out bool left)
    {
        ArrayList nested;
        Belvefen.Drawing.Composite parent;
        ElementKind result = this.UpdateCursor(p, out hit, out renderer, out left);
        if (result == ElementKind.None)
        {
            // A miss resets the selection to the root unless Shift or Control is held or the
            // caller asked to keep the selection.
            if (!keepSelection && !RootDesigner.IsShiftPressed() && !RootDesigner.IsControlPressed())
            {
                this.designer.SelectRootComponent();
            }
        }
        else if (hit != null)
        {
            if (result.GetPrimary() == HandleKind.Element || result.GetPrimary() == HandleKind.Adorner)
            {
                // Layout is suspended through the designer before the hit element is passed to the
                // selection service with Click semantics.
                this.designer.SetLayoutSuspended(true);
                this.designer.GetSelectionService().SetSelectedComponents(new object[] { hit }, SelectionTypes.Click);
                // The tidy-up below runs only when more than one component is selected and the hit
                // element is one of them.
                if (this.designer.GetSelectionService().SelectionCount > 1 && this.IsSelected(hit))
                {
                    /**
                     * Deselect selected descendants of the clicked composite.
                     */
                    Belvefen.Drawing.Composite composite = hit as Belvefen.Drawing.Composite;
                    if (composite != null)
                    {
                        // All descendants of the clicked composite are walked. remaining counts
                        // down from the selection size and ends the walk early once that many
                        // selected descendants have been found.
                        RecursiveElementIterator iterator = new RecursiveElementIterator(composite.Elements, false);
                        int remaining = this.designer.GetSelectionService().SelectionCount;
                        nested = null;
                        foreach (Element child in iterator)
                        {
                            if (this.IsSelected(child))
                            {
                                if (nested == null)
                                {
                                    nested = new ArrayList();
                                }
                                nested.Add(child);
                                if (--remaining == 0)
                                {
                                    break;
                                }
                            }
                        }
                        if (nested != null)
                        {
                            // The new selection starts with the clicked element and adds each
                            // selected element that is not among the collected descendants;
                            // Replace then makes this the whole selection.
                            ArrayList selection = new ArrayList(this.designer.GetSelectionService().SelectionCount - nested.Count) { hit };
                            RootDesigner.SelectedElementsView.SelectedElementEnumerator enumerator = this.designer.GetSelectionWrapper().GetSelectedEnumerator();
                            while (enumerator.MoveNext())
                            {
                                Element element = enumerator.CurrentElement();
                                if (!nested.Contains(element))
                                {
                                    selection.Add(element);
                                }
                            }
                            this.designer.GetSelectionService().SetSelectedComponents(selection, SelectionTypes.Replace);
                        }
                    }

                    /**
                     * If an ancestor is selected too, select the clicked element alone.
                     */
                    bool ancestorSelected = false;
                    // Parents are checked from the nearest upward. The walk stops after the
                    // picture has been checked, so anything above the picture is ignored.
                    for (parent = hit.Parent; parent != null; parent = parent.Parent)
                    {
                        if (this.IsSelected(parent))
                        {
                            ancestorSelected = true;
                            break;
                        }
                        if (parent == this.designer.Picture)
                        {
                            break;
                        }
                    }
                    if (ancestorSelected)
                    {
                        this.designer.SelectElement(hit);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns TRUE if the element is selected.
    /// </summary>
    private bool IsSelected(Element element)
    {
        return this.designer.GetSelectionService().GetComponentSelected(element);
    }

    /// <summary>
    /// Abandons a pending drag and updates the cursor.
    /// </summary>
    public override void OnMouseHover(Point p)
    {
        // Hovering clears an armed press and refreshes the cursor for the point.
        this.mouse_down = false;
        Element hit;
        ItemRendererBase renderer;
        bool left;
        this.UpdateCursor(p, out hit, out renderer, out left);
    }

    /// <summary>
    /// Hit tests a mouse position and assigns the matching cursor.
    /// </summary>
    private ElementKind UpdateCursor(Point p, out Element hit, out ItemRendererBase renderer, out bool left)
    {
        // left starts false and the default cursor is used unless a case below picks another one.
        left = false;
        Cursor c = DesignerView.DefaultCursor;
        ElementKind result;
        // With Alt held, no hit test is made and the default cursor is kept.
        if (RootDesigner.IsAltPressed())
        {
            renderer = null;
            hit = null;
            result = ElementKind.None;
        }
        else
        {
            result = this.designer.GetDesignSurface().HitTest(p, out hit, out renderer);
        }
        switch (result.GetPrimary())
        {
            case HandleKind.Element:
                // On a selected element, left is set when its edit capabilities include Movable.
                // An unselected element gets the select cursor instead.
                if (this.designer.GetSelectionService().GetComponentSelected(hit))
                {
                    left = (ElementDesigner.GetEditCapabilities(hit) & AdornerKind.Movable) != 0;
                }
                else
                {
                    c = DesignerView.SelectCursor;
                }
                break;
            case HandleKind.Adorner:
                {
                    Adorner grabbed = renderer as Adorner;
                    // An adorner can be dragged only when it is an Adorner that reports itself as
                    // movable.
                    left = ((grabbed != null) && grabbed.IsMovable());
                    break;
                }
            case HandleKind.Resize:
                // Opposite corners share a diagonal cursor, and opposite edges share a straight
                // one.
                switch (result.GetSecondary())
                {
                    case CursorState.TopLeft:
                    case CursorState.BottomRight:
                        c = Cursors.SizeNWSE;
                        break;
                    case CursorState.TopRight:
                    case CursorState.BottomLeft:
                        c = Cursors.SizeNESW;
                        break;
                    case CursorState.Top:
                    case CursorState.Bottom:
                        c = Cursors.SizeNS;
                        break;
                    case CursorState.Left:
                    case CursorState.Right:
                        c = Cursors.SizeWE;
                        break;
                }
                break;
            case HandleKind.Rotate:
                c = DesignerView.RotateCursor;
                break;
            case HandleKind.Shear:
                c = DesignerView.ShearCursor;
                break;
            default:
                break;
        }

        // A draggable hit overrides any cursor chosen above with the four-way move cursor.
        if (left)
        {
            c = Cursors.SizeAll;
        }

        this.designer.GetDesignSurface().Cursor = c;
        return result;
    }

    /// <summary>
    /// When the picture is in the selection as focus arrives, the active group is reset to picture
    /// level.
    /// </summary>
    public override void OnGotFocus()
    {
        if (this.LockSelected())
        {
            this.ExecuteSelectPicture();
        }
    }

    /// <summary>
    /// When the picture is selected, the active group is reset. Otherwise ExecuteSelectGroup makes
    /// a single selected group the active group, and does nothing when its conditions are not met.
    /// </summary>
    public override void OnLostFocus()
    {
        if (this.LockSelected())
        {
            this.ExecuteSelectPicture();
            return;
        }
        this.ExecuteSelectGroup();
    }

    /// <summary>
    /// Abandons a pending drag when the state is entered.
    /// </summary>
    public override void OnEnter()
    {
        // The flag is cleared before the base tool runs its own entry handling.
        this.mouse_down = false;
        base.OnEnter();
    }

    #endregion
}
