/*
 * Edits an ordered list of theme references against a fixed pool of available ones, in a dialog
 * with two panels. The right panel is handled through the ItemListForm overrides and mirrors the
 * live collection. The left panel is run by the nested AvailableListController and lists each
 * available reference whose key is not in that collection. UpdateCurrentReferences must run before
 * OnItemsRefreshed, because the refresh restores the live collection from the snapshot it takes.
 * The add, remove and move handlers shift controls between or within the panels, and each then
 * calls OnListChanged, which rebuilds the collection from the panel and updates the buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Belvefen.Drawing;

internal sealed class ThemeReferenceEditorForm : ItemListForm
{
    /// <summary>
    /// Full pool of references the user may pick from; UpdateCollections filters it against the
    /// live collection.
    /// </summary>
    private readonly ThemeReferenceCollection available;
    /// <summary>
    /// Live collection being edited; OnListChanged rebuilds it from the right panel after every
    /// change.
    /// </summary>
    private ThemeReferenceCollection collection;
    /// <summary>
    /// Snapshot taken by UpdateCurrentReferences; OnItemsRefreshed copies it back into the live
    /// collection.
    /// </summary>
    private ThemeReferenceCollection original;
    private readonly AvailableListController availableManager;

    private IContainer components;

    protected Button OkButton;
    /// <summary>
    /// Hides Form.CancelButton; InitializeComponent assigns this button to base.CancelButton so
    /// Escape still closes the dialog.
    /// </summary>
    protected new Button CancelButton;
    private ToolTip toolTip;
    protected Button ResetButton;
    protected Button RemoveButton;
    /// <summary>
    /// Holds the available-item controls and is handed to the AvailableListController.
    /// </summary>
    private Panel _unusedPanel;
    private TableLayoutPanel _table;
    private FlowLayoutPanel _bottomButtonPanel;
    private FlowLayoutPanel _middleButtonPanel;
    private Button _addButton;
    private Button _moveUpButton;
    private Button _moveDownButton;
    private Panel _panel;
    private Label _themeReferencesLabel;
    private Label _availableLabel;

    public ThemeReferenceEditorForm(ThemeReferenceCollection available)
    {
        Check.ArgumentNotNull(available, "available");

        InitializeComponent();

        this.available = available;

        // Built after InitializeComponent because the panel it manages is created there.
        availableManager = new AvailableListController(_unusedPanel);
    }

    private static ThemeReferenceControl CreateItemControl(ThemeReference reference)
    {
        ThemeReferenceControl control = new ThemeReferenceControl();
        control.SetThemeReference(reference);
        return control;
    }

    public void UpdateCurrentReferences(ThemeReferenceCollection value)
    {
        Check.ArgumentNotNull(value, "value");
        // Same instance: the snapshot is kept, so edits are not discarded.
        if (collection == value)
        {
            return;
        }

        collection = value;
        if (value == null)
        {
            original = null;
        }

        // Copies into a new collection so later edits to the live one leave the snapshot
        // unchanged.
        original = new ThemeReferenceCollection(collection.Count);
        collection.CopyTo(original);
    }

    protected override Panel GetItemPanel()
    {
        return _panel;
    }

    // controls that are referenced by the base class
    protected override Button GetRemoveButton()
    {
        return RemoveButton;
    }
    protected override Button GetAddButton()
    {
        return _addButton;
    }
    protected override ToolTip GetToolTip()
    {
        return toolTip;
    }

    // Properties that must be customized
    protected override string ItemName() {
        return "ThemeReference";
    }

    // methods that must be customized
    // --------------------------------------------
    protected override void OnItemsRefreshed()
    {
        // we just use what was passed in
        collection.Clear();
        // Restores the snapshot before the controls are rebuilt from it.
        original.CopyTo(collection);

        // clear out our own controls and references
        GetItemPanel().AutoScroll = false;
        // Auto-scroll is off and layout suspended so the panel lays out once after all items are
        // inserted.
        GetItemPanel().SuspendLayout();
        base.ClearItems();
        // add the controls for each object here
        base.SelectItem(null);
        for (int index = 0; index < collection.Count; ++index)
        {
            ThemeReferenceControl control = CreateItemControl(collection[index]);
            // Each new control goes in at the current selection and is then selected, so the next
            // one is inserted relative to it.
            InsertItem(control, GetCurrentIndex());
            base.SelectItem(control);
        }

        // reset layout
        GetItemPanel().ResumeLayout(true);
        GetItemPanel().AutoScroll = true;

        // the available control
        UpdateCollections();

        // update the UpDown buttons
        OnListChanged();
    }

    protected override void RemoveItem(ListItemControl tag)
    {
        // get any values here if available
        if (tag == null)
        {
            return;
        }

        // Reads the reference before the base removal so it can be re-offered in the available
        // list.
        ThemeReference theme = ((ThemeReferenceControl)tag).GetThemeReference();

        // don't remove yet, just pass off the added control
        base.RemoveItem(tag);
        // A new control is made for the same reference rather than moving the removed one between
        // panels.
        availableManager.AddItem(CreateItemControl(theme));
        OnListChanged();
    }

    protected internal override void SetCurrentItem(ListItemControl control)
    {
        base.SetCurrentItem(control);
        UpdateMoveButtons();
    }

    // update internal collection with changes
    // --------------------------------------------
    protected override void OnListChanged()
    {
        // add to the collection
        collection.Clear();

        // The cast requires every child of the item panel to be a ThemeReferenceControl.
        foreach (ThemeReferenceControl control in GetItemPanel().Controls)
        {
            // Inserting at the front makes the collection the reverse of the panel's child-index
            // order.
            collection.Insert(0, control.GetThemeReference());
        }

        UpdateMoveButtons();
    }

    // handle button state
    // --------------------------------------------
    private void UpdateMoveButtons()
    {
        _addButton.Enabled = availableManager.GetItemCount() > 0;

        bool itemsAvailable = (GetItemPanel().Controls.Count > 0);
        RemoveButton.Enabled = itemsAvailable;

        int selectedIndex = GetCurrentIndex();
        // Move up raises the child index by one, so it is allowed only below the last index; with
        // 3 items it is enabled for indices 0 and 1.
        _moveUpButton.Enabled = itemsAvailable && selectedIndex >= 0 && selectedIndex < GetItemPanel().Controls.Count - 1;
        // Move down lowers the child index, so index 0 cannot move down.
        _moveDownButton.Enabled = itemsAvailable && selectedIndex > 0;
    }


    // update the available items window
    // --------------------------------------------
    private void UpdateCollections()
    {
        ThemeReferenceCollection controlCollection = new ThemeReferenceCollection();

        foreach (ThemeReference theme in available)
        {
            string name = theme.Key;
            // A null collection offers the whole pool; keys already in the collection are left
            // out.
            if (collection == null || !collection.Contains(name))
            {
                controlCollection.Add(theme);
            }
            else
            {
                controlCollection.Remove(name);
            }
        }

        availableManager.Reset(controlCollection);
    }

    // Button events
    // --------------------------------------------
    private void OnMoveDown(object sender, EventArgs e)
    {
        ChangeSelection(-1);
    }

    private void OnMoveUp(object sender, EventArgs e)
    {
        ChangeSelection(1);
    }

    /// <summary>
    /// Moves the selected control by step child positions; positive is up, negative is down.
    /// </summary>
    private void ChangeSelection(int step)
    {
        ListItemControl itemToMove = GetCurrentItem();

        if (itemToMove == null || GetItemPanel() == null || GetItemPanel().Controls.Contains(itemToMove) == false)
        {
            return;
        }

        int newIndex = GetItemPanel().Controls.GetChildIndex(itemToMove) + step;

        // Example: 3 items, selected index 2, step +1 gives 3, which is out of range, so nothing
        // moves.
        if (newIndex >= GetItemPanel().Controls.Count || newIndex < 0)
        {
            return;
        }

        GetItemPanel().Controls.SetChildIndex(itemToMove, newIndex);
        base.FocusItem(newIndex);
        OnListChanged();
    }

    private void OnAdd(object sender, EventArgs e)
    {
        // get top control of available panel
        ThemeReferenceControl targetControl = availableManager.RemoveSelectedItem();
        // Relies on the add button being disabled when the available list is empty, since
        // RemoveSelectedItem then returns null.
        ThemeReference theme = targetControl.GetThemeReference();
        // The control leaving the available panel is disposed and a fresh one is made for the item
        // panel.
        targetControl.Dispose();
        ThemeReferenceControl control = CreateItemControl(theme);
        // Inserts just after the selection, clamped to the end; with 5 items and index 4 selected
        // the new item goes to position 5.
        int index = GetCurrentIndex() + 1;
        if (index > GetItemPanel().Controls.Count)
        {
            index = GetItemPanel().Controls.Count;
        }

        // add the custom control
        InsertItem(control, index);
        control.Focus();

        OnCurrentItemChanged(control);

        // update the buttons
        OnListChanged();
    }

    private void OnRemove(object sender, EventArgs e)
    {
        RemoveItem(GetCurrentItem());
    }

    private void OnReset(object sender, EventArgs e)
    {
        ResetButtonClick();
    }

    // Dispose
    // --------------------------------------------
    #region Dispose 
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion
    // Windows Form Designer generated code
    // --------------------------------------------
    #region Boilerplate
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        this.OkButton = new System.Windows.Forms.Button();
        this.CancelButton = new System.Windows.Forms.Button();
        this.toolTip = new System.Windows.Forms.ToolTip(this.components);
        this.ResetButton = new System.Windows.Forms.Button();
        this.RemoveButton = new System.Windows.Forms.Button();
        this._unusedPanel = new System.Windows.Forms.Panel();
        this._table = new System.Windows.Forms.TableLayoutPanel();
        this._themeReferencesLabel = new System.Windows.Forms.Label();
        this._availableLabel = new System.Windows.Forms.Label();
        this._panel = new System.Windows.Forms.Panel();
        this._bottomButtonPanel = new System.Windows.Forms.FlowLayoutPanel();
        this._middleButtonPanel = new System.Windows.Forms.FlowLayoutPanel();
        this._addButton = new System.Windows.Forms.Button();
        this._moveUpButton = new System.Windows.Forms.Button();
        this._moveDownButton = new System.Windows.Forms.Button();
        this._table.SuspendLayout();
        this._bottomButtonPanel.SuspendLayout();
        this._middleButtonPanel.SuspendLayout();
        this.SuspendLayout();
        // 
        // _okButton
        // 
        this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.OkButton.Location = new System.Drawing.Point(1, 1);
        this.OkButton.Margin = new System.Windows.Forms.Padding(1);
        this.OkButton.Name = "_okButton";
        this.OkButton.Size = new System.Drawing.Size(75, 23);
        this.OkButton.TabIndex = 0;
        this.OkButton.Text = "OK";
        // 
        // _cancelButton
        // 
        this.CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.CancelButton.Location = new System.Drawing.Point(78, 1);
        this.CancelButton.Margin = new System.Windows.Forms.Padding(1);
        this.CancelButton.Name = "_cancelButton";
        this.CancelButton.Size = new System.Drawing.Size(75, 23);
        this.CancelButton.TabIndex = 1;
        this.CancelButton.Text = "Cancel";
        // 
        // _resetButton
        // 
        this.ResetButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.ResetButton.Location = new System.Drawing.Point(155, 1);
        this.ResetButton.Margin = new System.Windows.Forms.Padding(1);
        this.ResetButton.Name = "_resetButton";
        this.ResetButton.Size = new System.Drawing.Size(75, 23);
        this.ResetButton.TabIndex = 2;
        this.ResetButton.Text = "&Reset";
        this.toolTip.SetToolTip(this.ResetButton, "Reset the collection to its default state");
        this.ResetButton.Click += new System.EventHandler(this.OnReset);
        // 
        // _removeButton
        // 
        this.RemoveButton.AutoSize = true;
        this.RemoveButton.Dock = System.Windows.Forms.DockStyle.Top;
        this.RemoveButton.Location = new System.Drawing.Point(1, 26);
        this.RemoveButton.Margin = new System.Windows.Forms.Padding(1);
        this.RemoveButton.Name = "_removeButton";
        this.RemoveButton.Size = new System.Drawing.Size(90, 23);
        this.RemoveButton.TabIndex = 3;
        this.RemoveButton.Text = "<- &Remove";
        this.toolTip.SetToolTip(this.RemoveButton, "Delete the selected item.");
        this.RemoveButton.Click += new System.EventHandler(this.OnRemove);
        // 
        // _unusedPanel
        // 
        this._unusedPanel.AutoScroll = true;
        this._unusedPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this._unusedPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this._unusedPanel.Location = new System.Drawing.Point(1, 18);
        this._unusedPanel.Margin = new System.Windows.Forms.Padding(1);
        this._unusedPanel.Name = "_unusedPanel";
        this._table.SetRowSpan(this._unusedPanel, 2);
        this._unusedPanel.Size = new System.Drawing.Size(261, 267);
        this._unusedPanel.TabIndex = 1;
        // 
        // _table
        // 
        this._table.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this._table.ColumnCount = 3;
        this._table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this._table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
        this._table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this._table.Controls.Add(this._themeReferencesLabel, 2, 0);
        this._table.Controls.Add(this._availableLabel, 0, 0);
        this._table.Controls.Add(this._panel, 2, 1);
        this._table.Controls.Add(this._bottomButtonPanel, 0, 3);
        this._table.Controls.Add(this._middleButtonPanel, 1, 1);
        this._table.Controls.Add(this._unusedPanel, 0, 1);
        this._table.Dock = System.Windows.Forms.DockStyle.Fill;
        this._table.Location = new System.Drawing.Point(0, 0);
        this._table.Margin = new System.Windows.Forms.Padding(0);
        this._table.Name = "_table";
        this._table.RowCount = 4;
        this._table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this._table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this._table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this._table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        this._table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this._table.Size = new System.Drawing.Size(618, 311);
        this._table.TabIndex = 13;
        // 
        // _themeReferencesLabel
        // 
        this._themeReferencesLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
        this._themeReferencesLabel.AutoSize = true;
        this._themeReferencesLabel.Location = new System.Drawing.Point(439, 3);
        this._themeReferencesLabel.Margin = new System.Windows.Forms.Padding(1, 3, 1, 1);
        this._themeReferencesLabel.Name = "_themeReferencesLabel";
        this._themeReferencesLabel.Size = new System.Drawing.Size(95, 13);
        this._themeReferencesLabel.TabIndex = 17;
        this._themeReferencesLabel.Text = "ThemeReferences";
        this._themeReferencesLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
        // 
        // _availableLabel
        // 
        this._availableLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
        this._availableLabel.AutoSize = true;
        this._availableLabel.Location = new System.Drawing.Point(106, 3);
        this._availableLabel.Margin = new System.Windows.Forms.Padding(1, 3, 1, 1);
        this._availableLabel.Name = "_availableLabel";
        this._availableLabel.Size = new System.Drawing.Size(50, 13);
        this._availableLabel.TabIndex = 16;
        this._availableLabel.Text = "Available";
        this._availableLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
        // 
        // _panel
        // 
        this._panel.AutoScroll = true;
        this._panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this._panel.Dock = System.Windows.Forms.DockStyle.Fill;
        this._panel.Location = new System.Drawing.Point(356, 18);
        this._panel.Margin = new System.Windows.Forms.Padding(1);
        this._panel.Name = "_panel";
        this._table.SetRowSpan(this._panel, 2);
        this._panel.Size = new System.Drawing.Size(261, 267);
        this._panel.TabIndex = 15;
        // 
        // _bottomButtonPanel
        // 
        this._bottomButtonPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this._bottomButtonPanel.AutoSize = true;
        this._bottomButtonPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this._table.SetColumnSpan(this._bottomButtonPanel, 3);
        this._bottomButtonPanel.Controls.Add(this.OkButton);
        this._bottomButtonPanel.Controls.Add(this.CancelButton);
        this._bottomButtonPanel.Controls.Add(this.ResetButton);
        this._bottomButtonPanel.Location = new System.Drawing.Point(387, 286);
        this._bottomButtonPanel.Margin = new System.Windows.Forms.Padding(0);
        this._bottomButtonPanel.Name = "_bottomButtonPanel";
        this._bottomButtonPanel.Size = new System.Drawing.Size(231, 25);
        this._bottomButtonPanel.TabIndex = 13;
        this._bottomButtonPanel.WrapContents = false;
        // 
        // _middleButtonPanel
        // 
        this._middleButtonPanel.AutoSize = true;
        this._middleButtonPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this._middleButtonPanel.Controls.Add(this._addButton);
        this._middleButtonPanel.Controls.Add(this.RemoveButton);
        this._middleButtonPanel.Controls.Add(this._moveUpButton);
        this._middleButtonPanel.Controls.Add(this._moveDownButton);
        this._middleButtonPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
        this._middleButtonPanel.Location = new System.Drawing.Point(263, 17);
        this._middleButtonPanel.Margin = new System.Windows.Forms.Padding(0);
        this._middleButtonPanel.Name = "_middleButtonPanel";
        this._middleButtonPanel.Size = new System.Drawing.Size(92, 102);
        this._middleButtonPanel.TabIndex = 14;
        this._middleButtonPanel.WrapContents = false;
        // 
        // _addButton
        // 
        this._addButton.AutoSize = true;
        this._addButton.Dock = System.Windows.Forms.DockStyle.Top;
        this._addButton.Location = new System.Drawing.Point(1, 1);
        this._addButton.Margin = new System.Windows.Forms.Padding(1);
        this._addButton.Name = "_addButton";
        this._addButton.Size = new System.Drawing.Size(90, 23);
        this._addButton.TabIndex = 0;
        this._addButton.Text = "&Add ->";
        this._addButton.Click += new System.EventHandler(this.OnAdd);
        // 
        // _moveUpButton
        // 
        this._moveUpButton.AutoSize = true;
        this._moveUpButton.Dock = System.Windows.Forms.DockStyle.Top;
        this._moveUpButton.Location = new System.Drawing.Point(1, 53);
        this._moveUpButton.Margin = new System.Windows.Forms.Padding(1, 3, 1, 1);
        this._moveUpButton.Name = "_moveUpButton";
        this._moveUpButton.Size = new System.Drawing.Size(90, 23);
        this._moveUpButton.TabIndex = 5;
        this._moveUpButton.Text = "Move &Up";
        this._moveUpButton.UseVisualStyleBackColor = true;
        this._moveUpButton.Click += new System.EventHandler(this.OnMoveUp);
        // 
        // _moveDownButton
        // 
        this._moveDownButton.AutoSize = true;
        this._moveDownButton.Dock = System.Windows.Forms.DockStyle.Top;
        this._moveDownButton.Location = new System.Drawing.Point(1, 78);
        this._moveDownButton.Margin = new System.Windows.Forms.Padding(1);
        this._moveDownButton.Name = "_moveDownButton";
        this._moveDownButton.Size = new System.Drawing.Size(90, 23);
        this._moveDownButton.TabIndex = 6;
        this._moveDownButton.Text = "Move &Down";
        this._moveDownButton.UseVisualStyleBackColor = true;
        this._moveDownButton.Click += new System.EventHandler(this.OnMoveDown);
        // 
        // ThemeReferenceCollectionForm2
        // 
        this.AcceptButton = this.OkButton;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        base.CancelButton = this.CancelButton;
        this.ClientSize = new System.Drawing.Size(618, 311);
        this.Controls.Add(this._table);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
        this.Name = "ThemeReferenceCollectionForm2";
        this.ShowInTaskbar = false;
        this.Text = "Modify ThemeReferences";
        this._table.ResumeLayout(false);
        this._table.PerformLayout();
        this._bottomButtonPanel.ResumeLayout(false);
        this._middleButtonPanel.ResumeLayout(false);
        this._middleButtonPanel.PerformLayout();
        this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Runs the available panel: keeps one ThemeReferenceControl per available reference and tracks
    /// which one has focus through its Enter event.
    /// </summary>
    private sealed class AvailableListController
    {
        private readonly Panel panel;

        private ThemeReferenceControl activeControl; // the currently selected control

        public AvailableListController(Panel panel)
        {
            this.panel = panel;
        }

        // Selection and count
        // --------------------------------------------
        public int GetSelectedIndex()
        {
            // Access the selected index
            if (activeControl == null)
            {
                // With nothing selected, index 0 is reported.
                return 0;
            }

            // Passing false makes GetChildIndex return -1 rather than throw when the control is no
            // longer in the panel.
            return panel.Controls.GetChildIndex(activeControl, false);
        }

        public void FocusItemAt(int value)
        {
            // Make sure param is in range
            int count = GetItemCount();
            if (count == 0)
            {
                return;
            }

            // Clamps into range; with 3 items a request for 5 focuses item 2 and -1 focuses item
            // 0.
            if (value >= count)
            {
                value = count - 1;
            }
            else if (value < 0)
            {
                value = 0;
            }

            // Move the selection
            panel.Controls[value].Focus();
        }

        public int GetItemCount()
        {
            return panel.Controls.Count;
        }

        // Clear out all the controls and create new ones
        public void Reset(ThemeReferenceCollection collection)
        {
            // clear out our own controls and references
            panel.AutoScroll = false;
            panel.SuspendLayout();
            panel.Controls.Clear();
            // Cleared because the controls it may point to have just been removed.
            activeControl = null;

            // add the controls for each object here
            foreach (ThemeReference theme in collection)
            {
                AddItem(CreateItemControl(theme));
            }

            // reset layout
            panel.ResumeLayout(true);
            panel.AutoScroll = true;

            // the available control
            FocusItemAt(0);
        }

        public void AddItem(ThemeReferenceControl control)
        {
            int index = panel.Controls.Count;
            // Appends at the end and makes the new control active even though it is not focused.
            SetControl(index, control);
            activeControl = control;
        }

        private void SetControl(int index, ThemeReferenceControl control)
        {
            // Focusing the control fires Enter, which updates activeControl; RemoveSelectedItem
            // unhooks this before removal.
            control.Enter += new System.EventHandler(OnActiveControlChanged);
            control.Dock = DockStyle.Top;
            panel.Controls.Add(control);
            panel.Controls.SetChildIndex(control, index);
        }

        public ThemeReferenceControl RemoveSelectedItem()
        {
            if (GetItemCount() == 0)
            {
                return null;
            }

            // Remove a control from the collection
            ThemeReferenceControl Control = activeControl;
            if (Control == null)
            {
                // With no active control the last control is taken.
                Control = panel.Controls[GetItemCount() - 1] as ThemeReferenceControl;
            }

            // get the position and remove
            int index = GetSelectedIndex();
            Control.Enter -= new System.EventHandler(OnActiveControlChanged);
            panel.Controls.Remove(Control);

            // move to the next available object
            if (index >= GetItemCount())
            {
                index = GetItemCount() - 1;
            }

            if (index >= 0)
            {
                // Focusing fires Enter, which makes this control the new activeControl.
                panel.Controls[index].Focus();
            }
            else if (GetItemCount() == 0)
            {
                // An emptied panel leaves no active control, so the next GetSelectedIndex returns
                // 0.
                activeControl = null;
            }

            return Control;
        }

        // Events
        // --------------------------------------------
        private void OnActiveControlChanged(object sender, System.EventArgs e)
        {
            activeControl = (ThemeReferenceControl)sender;
        }
    }
}
