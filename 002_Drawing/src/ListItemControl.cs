/*
 * A list row control that paints its own background and, while it has focus, a highlight tint and
 * border; entering it reports it to the host ItemListForm as the current item, and NotifyHost lets
 * derived code report changes the same way.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Belvefen.Drawing;

internal class ListItemControl : UserControl {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected ToolTip HoverTips;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IContainer components;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool focused;

    public ListItemControl() {
        // With Opaque and AllPaintingInWmPaint set, no background is erased for the control, so
        // OnPaint must clear the whole area itself.
        SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, true);
        InitializeComponent();
    }

    /// <devdoc>
    ///     Required method for Designer support - do not modify
    ///     the contents of this method with the code editor.
    /// </devdoc>
    private void InitializeComponent() {
        this.components = new Container();
        this.HoverTips = new ToolTip(this.components);
        this.SuspendLayout();
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Margin = new Padding(0);
        this.Name = "ListItemControl";
        this.Padding = new Padding(1);
        this.Size = new System.Drawing.Size(464, 48);
        this.ResumeLayout(false);
    }

    /// <summary>
    ///     Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
        base.Dispose(disposing);
    }

    protected ItemListForm GetHost() {
        // ParentForm is null when the control sits on no form; the cast then gives null, which the
        // ?. calls skip.
        return (ItemListForm)this.ParentForm;
    }

    protected internal void NotifyHost() {
        this.GetHost()?.OnCurrentItemChanged(this);
    }

    public virtual SpanTable GetEditor() {
        return null;
    }

    protected override void OnEnter(EventArgs e) {
        base.OnEnter(e);
        this.GetHost()?.SetCurrentItem(this);
        focused = true;
        // The focused background combines the parent's back colour with the highlight colour at
        // alpha 30.
        this.BackColor = ColorUtility.ColorCombine(this.Parent.BackColor, Color.FromArgb(30, SystemColors.Highlight));
    }

    protected override void OnLeave(EventArgs e) {
        focused = false;
        if (this.Parent != null) {
            this.BackColor = this.Parent.BackColor;
        }
        base.OnLeave(e);
    }

    protected override void OnResize(EventArgs e) {
        base.OnResize(e);
        this.Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e) {
        base.OnPaint(e);

        if (e == null) {
            return;
        }

        e.Graphics.ResetClip();
        e.Graphics.Clear(this.BackColor);

        if (!focused) {
            return;
        }

        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
        // One pixel less in each direction keeps the right and bottom edges of the outline inside
        // the client area.
        Rectangle rect = new Rectangle(0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
        e.Graphics.DrawRectangle(SystemPens.Highlight, rect);

    }
}
