/*
 * List editor dialog whose item panel holds one SegmentControl per segment, backed by a single
 * SegmentCollection. OnItemsRefreshed fills the panel from the collection, and GetSegments
 * rebuilds the collection from the panel. OnListChanged reapplies the per-position type rules
 * after every change. The fillingForm and updatingSegments flags keep these handlers from
 * re-entering each other while boxes are added or reconfigured.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;

using Belvefen.Drawing;

internal sealed class SegmentListEditorForm : ListEditorForm {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Container components;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly SegmentCollection segments;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool fillingForm;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool updatingSegments;

    public SegmentListEditorForm()
    {
        InitializeComponent();
        FocusItem(1);
        SetNewButtonTooltip(ActionKind.Add, "Add a new Segment after the selected Segment");
        SetDeleteTooltip("Delete the selected Segment.");

        var path = new PathPointCollection();
        // GetSegments clears and refills this same collection instance, so every caller gets the
        // same shared reference.
        this.segments = path.Segments;
        this.fillingForm = false;
        this.updatingSegments = false;
    }

    private void InitializeComponent()
    {
        this.SuspendLayout();
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.ClientSize = new Size(595, 459);
        this.Name = "SegmentListEditorForm";
        this.Text = "Modify Segments";
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Forces a box to a concrete type, defaulting an untyped box to Line, and turns its type
    /// options off. A null box is ignored, which covers a missing neighbour.
    /// </summary>
    private static void FixUpSegment(SegmentControl segbox)
    {
        if(ReferenceEquals(segbox, null)) return;
        if(segbox.GetSegmentType() == SegmentType.None) {
            segbox.SetSegmentType(SegmentType.Line);
        }
        segbox.SetTypeOptions(false);
    }

    protected override void Dispose(bool disposing)
    {
        if(disposing) {
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    protected override string ItemName() => "Segment";

    public SegmentCollection GetSegments()
    {
        this.segments.Clear();
        // The panel is walked from the highest child index down to 0, so the segments come out in
        // reverse child order.
        for(int i = GetItemPanel().Controls.Count-1; i >= 0; --i) {
            SegmentControl segBox = (SegmentControl) GetItemPanel().Controls[i];
            segments.Add(segBox.BuildSegment());
        }
        return segments;
    }

    protected override void OnItemsRefreshed()
    {
        // Calls made during a refill are ignored. The flag is cleared in finally, so an exception
        // cannot leave the form stuck in filling mode.
        if(fillingForm) return;
        try {
            fillingForm = true;
            // Layout and auto-scroll are paused while all boxes are inserted and restored once at
            // the end.
            GetItemPanel().AutoScroll = false;
            GetItemPanel().SuspendLayout();
            ClearItems();
            SegmentControl lastSegBox = null;
            SelectItem(null);
            for(int i = 0; i < segments.Count; ++i) {
                lastSegBox = MakeNewSegmentBox();
                lastSegBox.LoadSegment(segments[i]);
                // The box is selected before the next MakeNewSegmentBox call, which inserts at
                // GetCurrentIndex().
                SelectItem(lastSegBox);
            }
            GetItemPanel().ResumeLayout(true);
            GetItemPanel().AutoScroll = true;
            if(!ReferenceEquals(lastSegBox, null)) PopulateCaptions(lastSegBox.GetEditor());
            OnListChanged();
        }
        finally {
            fillingForm = false;
        }
    }

    protected override void OnNewButtonClick(ActionKind position)
    {
        // Only the Add action is expected here; any other position fails the check.
        Check.Operation(position == ActionKind.Add);
        SegmentControl segBox = MakeNewSegmentBox();
        segBox.Focus();
        OnCurrentItemChanged(segBox);
    }

    private SegmentControl MakeNewSegmentBox()
    {
        var segBox = new SegmentControl();
        this.InsertItem(segBox, GetCurrentIndex());
        return segBox;
    }

    protected internal override void OnCurrentItemChanged(ListItemControl box)
    {
        // Changes raised during a refill, or while OnListChanged is adjusting boxes, are ignored.
        if(fillingForm || updatingSegments) return;
        OnListChanged();
    }

    protected override void OnListChanged()
    {
        if(updatingSegments) return;
        try {
            updatingSegments = true;
            // Remove is enabled only when there are three or more boxes.
            GetRemoveButton().Enabled = GetItemPanel().Controls.Count >= 3;
            // lastSeg counts down as the loop walks child order, so with 3 boxes the children
            // receive indexes 2, 1 and 0. Child 0 takes the Count-1 branch and child 2 takes the
            // lastSeg == 0 branch. With a single box the lastSeg == 0 branch runs first, and
            // FixUpSegment(null) does nothing.
            var lastSeg = GetItemPanel().Controls.Count - 1;
            SegmentControl prevSegBox = null;
            foreach(SegmentControl segBox in GetItemPanel().Controls) {
                // The last child becomes the untyped start box, and the box before it is forced to
                // a real type.
                if(lastSeg == 0) {
                    segBox.SetTypeOptions(true);
                    segBox.SetSegmentType(SegmentType.None);
                    segBox.SetTypeEnabled(true);
                    FixUpSegment(prevSegBox);
                }
                else if(lastSeg == GetItemPanel().Controls.Count-1) {
                    FixUpSegment(segBox);
                    segBox.SetClosedBoxVisible(true);
                }
                else if(segBox.GetSegmentType() == SegmentType.None) {
                    FixUpSegment(prevSegBox);
                }
                else if(prevSegBox.GetSegmentType() == SegmentType.None) {
                    FixUpSegment(segBox);
                    segBox.SetClosedBoxVisible(true);
                }
                else {
                    HandleStartCheckbox(segBox);
                    segBox.SetClosedBoxVisible(false);
                }
                segBox.SetIndex(lastSeg--);
                prevSegBox = segBox;
            }
        }
        finally {
            updatingSegments = false;
        }
    }

    /// <summary>
    /// Enables type options unless the previous child in the panel is untyped; child 0 has no
    /// previous child and always gets them.
    /// </summary>
    private void HandleStartCheckbox(SegmentControl segBox)
    {
        if(ReferenceEquals(segBox, null)) return;
        int childIndex = GetItemPanel().Controls.GetChildIndex(segBox);
        if(childIndex > 0) {
            if(((SegmentControl)GetItemPanel().Controls[childIndex-1]).GetSegmentType() == SegmentType.None) return;
        }
        segBox.SetTypeOptions(true);
    }
}
