using System.Drawing;

using Belvefen.Drawing;

/// <summary>
/// Edits the points of a multi-point shape, one PointEditor per point. Like the segment editor,
/// the item panel holds the editors in reverse order, so control 0 is the last point.
/// </summary>
internal sealed class PointEditorForm : ListEditorForm {
    private readonly PointCollection points;

    private bool fillingForm;

    private bool updatingPoints;

    public PointEditorForm()
    {
        InitializeComponent();
        // Only the first New button is used.
        FocusItem(1);
        SetNewButtonTooltip(ActionKind.Add, "Add a new Point after the selected Point");
        SetDeleteTooltip("Delete the selected Point.");
        this.points = new PointCollection();
    }

    private void InitializeComponent()
    {
        this.SuspendLayout();
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.ClientSize = new Size(360, 420);
        this.Name = "PointEditorForm";
        this.Text = "Modify Points";
        this.ResumeLayout(false);
    }

    protected override string ItemName() => "Point";

    /// <summary>
    /// Returns the form's points, rebuilt from the editors. Before the form is shown there are
    /// no editors, so the empty collection is returned for the caller to fill; showing the form
    /// then lists what it holds.
    /// </summary>
    public PointCollection GetPoints()
    {
        this.points.Clear();
        // The panel is walked backwards so that the points come out in shape order.
        for(int i = GetItemPanel().Controls.Count-1; i >= 0; --i) {
            PointEditor editor = (PointEditor) GetItemPanel().Controls[i];
            this.points.Add(editor.GetValue());
        }
        return this.points;
    }

    protected override void OnItemsRefreshed()
    {
        // Guard against re-entry, because adding and selecting editors raises change callbacks.
        if(fillingForm) return;
        try {
            fillingForm = true;
            GetItemPanel().AutoScroll = false;
            GetItemPanel().SuspendLayout();
            ClearItems();
            PointEditor lastEditor = null;
            SelectItem(null);
            for(int i = 0; i < points.Count; ++i) {
                lastEditor = MakeNewPointEditor();
                lastEditor.SetValue(points[i]);
                SelectItem(lastEditor);
            }
            GetItemPanel().ResumeLayout(true);
            GetItemPanel().AutoScroll = true;
            if(!ReferenceEquals(lastEditor, null)) PopulateCaptions(lastEditor.GetEditor());
            OnListChanged();
        }
        finally {
            fillingForm = false;
        }
    }

    /// <summary>
    /// The new point starts at the value of the selected one, so it appears beside it.
    /// </summary>
    protected override void OnNewButtonClick(ActionKind position)
    {
        Check.Operation(position == ActionKind.Add);
        PointEditor current = GetCurrentItem() as PointEditor;
        PointEditor editor = MakeNewPointEditor();
        if(current != null) editor.SetValue(current.GetValue());
        if(GetItemPanel().Controls.Count == 1) PopulateCaptions(editor.GetEditor());
        editor.Focus();
        OnListChanged();
    }

    private PointEditor MakeNewPointEditor()
    {
        var editor = new PointEditor();
        this.InsertItem(editor, GetCurrentIndex());
        return editor;
    }

    protected override void OnListChanged()
    {
        if(updatingPoints) return;
        try {
            updatingPoints = true;
            // A shape keeps at least two points, so removal is allowed only while three or more
            // remain.
            GetRemoveButton().Enabled = GetItemPanel().Controls.Count >= 3;
            // The index counts down because the panel order is the reverse of shape order.
            int index = GetItemPanel().Controls.Count - 1;
            foreach(PointEditor editor in GetItemPanel().Controls) {
                editor.SetIndex(index--);
            }
        }
        finally {
            updatingPoints = false;
        }
    }
}
