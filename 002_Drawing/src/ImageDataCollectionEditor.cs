/*
 * Edits an ImageDataCollection where each entry is shown as an ImageDataControl in the base form's
 * item panel. Embedded and external entries are first picked through a NamedBitmapEditor and
 * dropped if nothing is chosen, while dynamic entries are added at once with a placeholder name.
 * OnItemsRefreshed rebuilds the panel from _collection, and BuildCollection does the reverse,
 * refilling _collection from the panel. SetServiceProvider must be called before EditImageData,
 * which passes the provider to the bitmap editor.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using Belvefen.Drawing;
using Image = System.Drawing.Image;

internal sealed class ImageDataCollectionEditor : ListEditorForm
{
    // Fields
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]private System.ComponentModel.Container components;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]private ImageDataCollection _collection;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]private IServiceProvider _provider;
    // Methods
    public ImageDataCollectionEditor()
    {
        this.InitializeComponent();
        this.SuspendLayout();
        base.SetDeleteTooltip("Delete the selected ImageData");
        this.SetNewButtonLabel(ActionKind.Embedded, "Add E&mbedded...", "Add an ImageData to be embedded in the resx file");
        this.SetNewButtonLabel(ActionKind.External, "Add E&xternal...", "Add an ImageData loaded from an external file at run-time");
        this.SetNewButtonLabel(ActionKind.Dynamic, "Add D&ynamic", "Add an ImageData to be dynamically loaded with custom code at run-time");
        this.CaptionPanel.Visible = false;
        this.ResumeLayout();
        this._collection = new ImageDataCollection();
    }
    private void InitializeComponent()
    {
        this.SuspendLayout();
        // 
        // ImageDataCollectionForm
        //
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.ClientSize = new Size(433, 427);
        this.Name = "ImageDataCollectionForm";
        this.Text = "ImageDataCollection Editor";
        this.ResumeLayout(false);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (this.components != null)
            {
                this.components.Dispose();
                this.components = null;
            }
            if (this._collection != null)
            {
                // BuildCollection hands out this same instance, so a caller still holding it sees
                // it empty after the form is disposed.
                this._collection.Clear();
                this._collection = null;
            }
            this._provider = null;
        }
        base.Dispose(disposing);
    }

    protected override string ItemName()
    {
        return "ImageData";
    }

    public ImageDataCollection BuildCollection()
    {
        this._collection.Clear();
        // The panel is walked from the last control to the first, so with controls A, B, C at
        // indexes 0 to 2 the collection becomes C, B, A; every panel child must be an
        // ImageDataControl or the cast throws.
        for (int i = this.GetItemPanel().Controls.Count - 1; i >= 0; i--)
        {
            ImageDataControl control = (ImageDataControl)this.GetItemPanel().Controls[i];
            this._collection.Add(control.GetImageData());
        }
        return this._collection;
    }

    public void ClearItems2()
    {
        this._collection.Clear();
    }

    internal void SetServiceProvider(IServiceProvider provider)
    {
        this._provider = provider;
    }

    protected override void OnItemsRefreshed()
    {
        // AutoScroll is off and layout suspended while the panel is rebuilt, so the panel lays out
        // once after all controls are added rather than once per item.
        this.GetItemPanel().AutoScroll = false;
        this.GetItemPanel().SuspendLayout();

        this.ClearItems();

        // Each added control is selected in turn, so after the loop the collection's last item is
        // selected, or nothing when the collection is empty.
        base.SelectItem(null);
        ImageData item;
        foreach (ImageData current in this._collection)
        {
            item = current;

            ImageDataControl control = this.ItemList_Add(item);
            base.SelectItem(control);
        }
        this.GetItemPanel().ResumeLayout(true);
        this.GetItemPanel().AutoScroll = true;
        this.OnListChanged();
    }

    protected override void OnNewButtonClick(ActionKind index)
    {
        switch (index)
        {
            case ActionKind.Embedded:
                this.AddImageData(ImageLoadType.Embedded);
                return;

            case ActionKind.External:
                this.AddImageData(ImageLoadType.Extern);
                return;

            case ActionKind.Dynamic:
                this.ItemList_Add(new ImageData("Temp"));
                return;
        }
    }

    private void AddImageData(ImageLoadType loadType)
    {
        ImageData id1 = new ImageData()
        {
            LoadType = loadType
        };
        if (!this.EditImageData(id1))
        {
            return;
        }
        this.ItemList_Add(id1);
    }

    private ImageDataControl ItemList_Add(ImageData id)
    {
        ImageDataControl control = new ImageDataControl();
        control.SetImageData(id);

        // The new control is inserted at the base list's current index, then gets focus and raises
        // the current-item and list-changed notifications.
        this.InsertItem(control, this.GetCurrentIndex());

        control.Focus();
        this.OnCurrentItemChanged(control);
        this.OnListChanged();

        return control;
    }

    internal bool EditImageData(ImageData imgData)
    {
        NamedBitmapEditor form = new NamedBitmapEditor();
        Image image = null;
        try
        {
            // An ArgumentException from the bitmap editor is treated like a cancelled choice:
            // image stays null and the method returns false without touching imgData.
            image = (Image)form.EditValue(this._provider, null);
        }
        catch (ArgumentException)
        {
        }
        if (image == null)
        {
            return false;
        }
        imgData.Name = form.GetFileName();
        // Only external entries keep the file path, since they are loaded from that file at run
        // time; embedded entries get an empty location.
        imgData.Location = (imgData.LoadType == ImageLoadType.Extern) ? form.GetFilePath() : "";
        imgData.SystemImage = image;
        return true;
    }
}
