/*
 * Builds editor pieces for a drawing designer. GradientPositionControl is one list row: a position
 * slider and text box, plus value, color and opacity inputs that subclasses wire up through empty
 * virtual handlers. BlendFactorControl fills in the value half and yields a BlendFactor.
 * GradientPositionsEditor hosts such rows over a normalized copy of a LinearGradientFill and
 * repaints its samples and rows whenever the list or the current row changes. ElementCreationTool
 * and MultiPointShapeTool build elements from the selected toolbox item and track handle selection
 * and dragging, while ItemDrawArgs carries an extra item alongside draw-item arguments.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Belvefen.Drawing.Styles;

//---------------------------------------------------------------------
#region GradientPositionControl

internal class GradientPositionControl : ListItemControl {
    /// <summary>
    /// Position slider and its text box are kept in step both ways. Each edit on one rewrites the
    /// other and then notifies the host list.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected TextBox PositionBox;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected GradientArrowSlider PositionBar;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected TextBox ValueBox;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected GradientArrowSlider ValueBar;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected OpacityControl OpacityControl;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected ColorPickerButton ColorButton;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private FlowLayoutPanel _panel;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private float _position;

	//-----------------------------------------------------------------

	public GradientPositionControl() {
		InitializeComponent();
        // Rows start halfway along the gradient line until a subclass or caller sets a real
        // position.
        SetPosition(0.5f);
    }
	//-----------------------------------------------------------------

	#region Windows Form Designer generated code
	//-----------------------------------------------------------------
	/// <summary>
	/// Required method for Designer support -
	/// do not modify the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent() {
		this.PositionBox = new TextBox();
        this.PositionBar = new GradientArrowSlider();
        this.ValueBox = new TextBox();
        this.ValueBar = new GradientArrowSlider();
        this.OpacityControl = new OpacityControl();
        this.ColorButton = new ColorPickerButton();
        this._panel = new FlowLayoutPanel();
        this._panel.SuspendLayout();
		this.SuspendLayout();
		// 
		// PositionBox
		// 
        this.PositionBox.Anchor = AnchorStyles.Left;
		this.PositionBox.Location = new System.Drawing.Point(147, 3);
		this.PositionBox.Margin = new Padding(1);
		this.PositionBox.Name = "_positionBox";
		this.PositionBox.Size = new System.Drawing.Size(48, 20);
		this.PositionBox.TabIndex = 1;
		this.PositionBox.Text = "1";
        this.HoverTips.SetToolTip(PositionBox, "Enter Position, a number between 0 and 1 specifying the distance along the gradient line. 0 is equal to the beginning of the line, and 1 the end.");
        this.PositionBox.Validating += new System.ComponentModel.CancelEventHandler(this.Position_Box_Validating);
		// 
		// PositionBar
		// 
        this.PositionBar.Anchor = AnchorStyles.Left;
		this.PositionBar.Location = new System.Drawing.Point(1, 1);
		this.PositionBar.Margin = new Padding(1);
		this.PositionBar.Name = "_positionBar";
		this.PositionBar.Size = new System.Drawing.Size(144, 24);
		this.PositionBar.TabIndex = 0;
        this.HoverTips.SetToolTip(PositionBar, "Select a Position along the gradient line");
		this.PositionBar.ValueChanged += new System.EventHandler(this.Position_Bar_PositionChanged);
		// 
		// ValueBox
		// 
        this.ValueBox.Anchor = AnchorStyles.Left;
        this.ValueBox.Location = new System.Drawing.Point(345, 3);
		this.ValueBox.Margin = new Padding(1);
		this.ValueBox.Name = "_valueBox";
		this.ValueBox.Size = new System.Drawing.Size(48, 20);
		this.ValueBox.TabIndex = 5;
		this.ValueBox.Text = "1";
        this.HoverTips.SetToolTip(ValueBox, "Enter the Value, a number between 0 and 1 specifying the fraction of the EndColor mixed in at this Position");
        this.ValueBox.Validating += new System.ComponentModel.CancelEventHandler(this.OnValueValidating);
		// 
		// ValueBar
		// 
        this.ValueBar.Anchor = AnchorStyles.Left;
		this.ValueBar.Location = new System.Drawing.Point(199, 1);
        this.ValueBar.Margin = new Padding(3,1,1,1);
		this.ValueBar.Name = "_valueBar";
		this.ValueBar.Size = new System.Drawing.Size(144, 24);
		this.ValueBar.TabIndex = 4;
        this.HoverTips.SetToolTip(ValueBar, "Select the fraction of EndColor to mix in at this Position");
		this.ValueBar.ValueChanged += new System.EventHandler(this.OnValueChanged);
		// 
		// OpacityControl
		// 
        this.OpacityControl.Anchor = AnchorStyles.Left;
        this.OpacityControl.AutoSize = true;
        this.OpacityControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.OpacityControl.Location = new System.Drawing.Point(526, 0);
        this.OpacityControl.Margin = new Padding(0);
        this.OpacityControl.Name = "_opacityControl";
        this.OpacityControl.SetOpacity(1.0f);
        this.OpacityControl.Size = new System.Drawing.Size(212, 26);
        this.OpacityControl.TabIndex = 5;
        this.OpacityControl.OpacityChanged += new System.EventHandler(this.OnOpacityChanged);
        // 
        // ColorButton
        // 
        this.ColorButton.ShowNotSet = false;
        this.ColorButton.Anchor = AnchorStyles.Left;
        this.ColorButton.FlatStyle = FlatStyle.Flat;
        this.ColorButton.Location = new System.Drawing.Point(397, 1);
        this.ColorButton.Margin = new Padding(3, 1, 1, 1);
        this.ColorButton.Name = "_colorButton";
        this.ColorButton.SetSelectedColor(System.Drawing.Color.Gray);
        this.ColorButton.Size = new System.Drawing.Size(128, 23);
        this.ColorButton.TabIndex = 4;
        this.HoverTips.SetToolTip(ColorButton, "Select the Color at this Position");
        this.ColorButton.AddSelectedColorChanged(new EventHandler(OnColorButtonClick));
		// 
		// _panel
		// 
        this._panel.AutoSize = true;
        this._panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this._panel.Controls.Add(this.PositionBar);
        this._panel.Controls.Add(this.PositionBox);
        this._panel.Controls.Add(this.ValueBar);
        this._panel.Controls.Add(this.ValueBox);
        this._panel.Controls.Add(this.ColorButton);
        this._panel.Controls.Add(this.OpacityControl);
        this._panel.Dock = DockStyle.Fill;
        this._panel.Location = new System.Drawing.Point(1, 1);
        this._panel.Margin = new Padding(0, 0, 0, 0);
        this._panel.Name = "_panel";
        this._panel.Size = new System.Drawing.Size(738, 26);
        this._panel.TabIndex = 3;
        this._panel.WrapContents = false;
		this._panel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_OnMouseDown);
		// 
		// GradientPositionControl
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        this.AutoSize = true;
        this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.Controls.Add(this._panel);
		this.Name = "GradientPositionControl";
		this.Size = new System.Drawing.Size(740, 28);
        this._panel.ResumeLayout(false);
        this._panel.PerformLayout();
		this.ResumeLayout(false);
        this.PerformLayout();
	}
	//-----------------------------------------------------------------
	#endregion
    //-------------------------------------------------------------
    protected static float ParseFraction(string str, float oldValue) {
        // Parses a fraction in the current culture and returns oldValue on any failure. With no
        // sign allowed, "-0.5" and "+0.3" fail, while "2.5e-1" gives 0.25 thanks to AllowExponent.
        double value;
        if (double.TryParse(
                str,
                System.Globalization.NumberStyles.AllowLeadingWhite |
                    System.Globalization.NumberStyles.AllowTrailingWhite |
                    System.Globalization.NumberStyles.AllowDecimalPoint |
                    System.Globalization.NumberStyles.AllowExponent,
                System.Globalization.NumberFormatInfo.CurrentInfo,
                out value) == false) {
            return oldValue;
        }
        // The comparisons are written negated so that NaN, which fails both, also falls back. For
        // example "1.5" returns oldValue and "0.75" returns 0.75f.
        if (!(value >= 0.0) || !(value <= 1.0)) {
            return oldValue;
        }
        return (float)value;
    }
    //-------------------------------------------------------------
    public new bool GetHost() {
        // Returns true exactly when the position slider is disabled. The editor uses this to keep
        // the Remove button off for such rows.
        return (PositionBar.Enabled == false);
    }
    //-------------------------------------------------------------
    public void SetInputEnabled(bool value) {
        // Passing true disables both position inputs and passing false enables them.
        PositionBar.Enabled = (value == false);
        PositionBox.Enabled = (value == false);
    }
    //-------------------------------------------------------------
    protected float ParsePositionText() {
        // Reads the typed text, not the slider. Invalid or out-of-range text yields the last
        // accepted position.
        return ParseFraction(PositionBox.Text, this._position);
    }
    //-----------------------------------------------------------------
    protected void SetPosition(float newPosition) {
        // The field is stored first so the text box and slider both show the same normalized
        // value.
        this._position  = newPosition;
		this.PositionBox.Text = this._position.ToString(System.Globalization.CultureInfo.CurrentCulture);
        this.PositionBar.Value = this._position;
    }
    //-------------------------------------------------------------
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [Browsable(false)]
	public LinearGradientFill Gradient {
		get {
			// The gradient lives only on the position slider. The value slider's gradient is set
			// separately by BlendFactorControl.
			return PositionBar.GradientFill;
		}
		set {
			PositionBar.GradientFill = value;
		}
	}
	//-------------------------------------------------------------
	public new void NotifyHost() {
		// Hides the inherited NotifyHost. Here it only repaints the position slider, which the
		// editor calls on every row when the current item changes.
		PositionBar.Invalidate();
	}
	//-------------------------------------------------------------
	private void Position_Box_Validating(
            object sender,
			System.ComponentModel.CancelEventArgs e) {
        // On leaving the box, bad text reverts to the previous position. For example, "abc" typed
        // over 0.5 is rewritten as "0.5".
        this._position = ParsePositionText();
        this.PositionBar.Value = this._position;
        this.PositionBox.Text = this._position.ToString(System.Globalization.CultureInfo.CurrentCulture);

        // Calls the inherited ListItemControl notification, not this class's repaint-only
        // NotifyHost.
        base.NotifyHost();
    }

	private void Position_Bar_PositionChanged(
            object sender, EventArgs e) {
        // Slider moves are taken as already valid, so no parsing is needed, only the text is
        // refreshed.
        this._position = this.PositionBar.Value;
        this.PositionBox.Text = this._position.ToString(System.Globalization.CultureInfo.CurrentCulture);

        base.NotifyHost();
    }

	/// <summary>
	/// Empty hooks for the value, color and opacity inputs. BlendFactorControl overrides the two
	/// value hooks, and the color and opacity hooks do nothing here.
	/// </summary>
	protected virtual void OnValueChanged(
			object sender,
			System.EventArgs e) {}

	protected virtual void OnValueValidating(
			object sender,
			System.ComponentModel.CancelEventArgs e) {}

	protected virtual void OnColorButtonClick(
			object sender, EventArgs e) {}

    protected virtual void OnOpacityChanged(
            object sender, EventArgs e) {}

	/// <summary>
	/// Clicking the panel background gives this row the keyboard focus.
	/// </summary>
	private void Control_OnMouseDown(object sender, MouseEventArgs e) {
		Focus();
	}
}

#endregion

//---------------------------------------------------------------------
#region ElementCreationTool

internal abstract class ElementCreationTool : ElementTool {
    /// <summary>
    /// Base for tools that place a new element from the currently selected toolbox item.
    /// </summary>
    public ElementCreationTool(RootDesigner rootDesigner)
        : base(rootDesigner) {
    }

	public override void OnToolboxItemChosen(System.Drawing.Design.ToolboxItem item) {
        // A null item means the selection was cleared, so the tool re-enters its idle state.
        if (item == null) {
            OnEnter();
        }
    }

    /// <summary>
    /// Returns null on every bail-out path, so callers must check the result. The chosen toolbox
    /// item is still passed back through eti.
    /// </summary>
    protected Element CreateElementFromToolbox(out ElementToolboxItem eti) {
        eti = designer.GetSelectedElementToolboxItem();
        // The selected toolbox item must be an ElementToolboxItem, and this check enforces that.
        Belvefen.Drawing.Check.Operation(eti != null,
            "Toolbox item is not type ElementToolboxItem. The ToolboxItemAttribute may be incorrect on the class you wish to create.");

        // When CanAddElements(1) returns true the tool resets and creates nothing.
        if (designer.CanAddElements(1)) {
            OnEnter();
            return null;
        }

        Element element;
        try {
            element = eti.CreateUnsitedElement(designer.GetDesignerHost());

            if (designer.IsNestedPictureNotAllowed(element)) {
                OnEnter();
                return null;
            }

            Belvefen.Drawing.Check.Operation(element != null,
                string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    "Failed to create Element using Toolbox item {0}.",
                    eti.DisplayName));

            // Shapes take their fill or stroke mode from the toolbox item, and multi-point shapes
            // also take its Closed flag.
            if (element is Shape) {
                Shape shape = (element as Shape);
                shape.DrawAction =
                    eti.Filled ?
                        ShapeDrawAction.Fill :
                        ShapeDrawAction.Stroke;

                if (shape is MultiPointShape) {
                    (shape as MultiPointShape).Closed = eti.Closed;
                }
            }
        }
        catch (Exception e) {
            // On any failure the toolbox selection is marked used and the tool resets before the
            // error is shown, so the same item is not retried.
            designer.GetToolboxService().SelectedToolboxItemUsed();
            OnEnter();
            designer.ShowException(e);
            return null;
        }

        // The element starts hidden when it is added to the current parent.
        element.Visible = false;
        designer.AddElementToCurrentParent(element);
        return element;
    }
}

#endregion

//---------------------------------------------------------------------
#region MultiPointShapeTool

internal abstract class MultiPointShapeTool : ElementCreationTool {
    /// <summary>
    /// The shape being built or edited; ReversePoints treats null as nothing to select.
    /// </summary>
    protected MultiPointShape shape;
	/// <summary>
	/// Latches true once the mouse leaves beyond the drag threshold and is cleared on the next
	/// mouse down.
	/// </summary>
	protected bool dragStarted;

	//-----------------------------------------------------------------

	public MultiPointShapeTool(RootDesigner rootDesigner) : base(rootDesigner) {}

    //-----------------------------------------------------------------

	protected static Vector ProjectPoint(Vector v1, Vector v2, Vector projection, Vector projectedPt){
		// Scales the reversed v1→v2 direction by the ratio of distances from v1. For example
		// v1=(0,0), v2=(2,0), projection=(4,0) and projectedPt=(2,0) give ratio 0.5 and the result
		// (-1,0).
		double lengthMultiple = (projectedPt - v1).Length / (projection - v1).Length;
		return (-(v2 - v1) * lengthMultiple) + v1;
	}
	//-----------------------------------------------------------------

    protected static new bool GetDefaultElementSize() {
        // Polls the live keyboard state; true while Ctrl is held.
        return ((System.Windows.Forms.Control.ModifierKeys & Keys.Control) != 0);
	}

    protected static new bool GetDefaultSizeVector() {
        // True while Alt is held at the moment of the call.
        return ((System.Windows.Forms.Control.ModifierKeys & Keys.Alt) != 0);
    }

	//-----------------------------------------------------------------

    protected new IAnchorPointCollection NotifyPointsChanged() {
        // Gives the anchor points of the current shape.
        return shape.AnchorPoints;
    }

	//-----------------------------------------------------------------

    internal new int ReversePoints() {
        // Returns -1 when there is no shape. Otherwise it clamps the design surface's stored index
        // into the point range.
        if (shape == null) {
            return -1;
        }

        int index = designer.GetDesignSurface().GetHandleSize();
		if (index < 0) {
			return 0;
		}
        // Clamps at the top end. With 4 points, 7 becomes 3 and -2 becomes 0. With no points any
        // non-negative index yields -1.
        if (index >= ((ICollection)this.NotifyPointsChanged()).Count) {
            return ((ICollection)this.NotifyPointsChanged()).Count - 1;
        }
		return index;
	}
	
	//-----------------------------------------------------------------

    internal void SwitchTo(int value) {
        // Skips the update when the requested index is already current.
        if (designer.GetDesignSurface().GetHandleSize() == value) {
            return;
        }

        // The point collection adjusts the index before the design surface stores it.
        value = this.NotifyPointsChanged().CorrectedSelection(value);
        designer.GetDesignSurface().SetHandleSize(value);
	}

	//-----------------------------------------------------------------

    public override void OnMouseDown(System.Drawing.Point screenMouseDownPt) {
		// Each press starts a new gesture with no drag detected yet.
		dragStarted = false;
	}

	//-----------------------------------------------------------------

    public override void OnMouseLeave(System.Drawing.Point screenMouseDownPt) {
		if (!dragStarted) {
            // Once a drag is detected it stays detected, and later leaves are not re-tested.
            dragStarted = base.IsBeyondDragThreshold(screenMouseDownPt);
		}
	}

	//-----------------------------------------------------------------

	public override void OnMouseHover(System.Drawing.Point screenPt){
		ElementKind filter;
        int nodeIndex;
		// The move-point cursor appears over anchor points and both control points. Any other hit
		// shows the cross.
		filter = designer.GetDesignSurface().HitTestHandle(screenPt, out nodeIndex);
        designer.GetDesignSurface().Cursor = 
            (filter == ElementKind.AnchorPoint ||
             filter == ElementKind.PreviousControlPoint ||
             filter == ElementKind.NextControlPoint)
                ? DesignerView.MovePointCursor
                : Cursors.Cross;
	}
}

#endregion

//---------------------------------------------------------------------
#region GradientPositionsEditor

internal class GradientPositionsEditor : ListEditorForm {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	protected LinearGradientFill editedGradient;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	protected bool isUpdating;

	//-----------------------------------------------------------------

	public GradientPositionsEditor(){
		isUpdating = false;

		InitializeComponent();

		// Focuses the second item, which is the first inner slot when both end rows are kept.
		base.FocusItem(1);

		this.SortBtn.Visible = true;
		this.WhiteSample.Visible = true;
		this.BlackSample.Visible = true;
	}
	
	//-----------------------------------------------------------------

    public virtual void SetGradient(
            LinearGradientFill brush) {
		// Edits a clone and resets it to a unit rectangle, absolute coordinates and zero angle,
		// independent of the caller's layout.
		editedGradient = (LinearGradientFill)brush.Clone();
		editedGradient.Bounds = new FRectangle(0,0,1,1);
		editedGradient.CoordinateType = FillCoordinateType.AbsoluteCoordinates;
		editedGradient.Angle = 0.0f;
	}
	//-----------------------------------------------------------------

	#region Overriden Methods of ListEditorForm

	protected override void OnNewButtonClick(ActionKind kind) {
		// Add is the only action this editor accepts.
		Belvefen.Drawing.Check.Operation(kind == ActionKind.Add);

		// Inserts without displacing the first or last row, then focuses the new row and refreshes
		// the list.
		GradientPositionControl gpc = InsertPositionControl(true);
		gpc.Focus();
		OnCurrentItemChanged(gpc);
		OnListChanged();
	}

	//-----------------------------------------------------------------

	protected GradientPositionControl InsertPositionControl(bool keepEnds) {
		int firstIndex, lastIndex;

		// With keepEnds and 4 items, inserts land between index 1 and 3, so the new row never
		// precedes the first row or follows the last one. Without keepEnds the range is 0 to the
		// item count.
		if (keepEnds) {
			firstIndex = 1;
			lastIndex = GetItemCount() - 1;
		}
		else {
			firstIndex = 0;
			lastIndex = GetItemCount();
		}

		int newIndex;
		if (GetCurrentItem() == null) {
			// With no current row, the insert goes to the first allowed slot.
			newIndex = firstIndex;
		}
		else {
			newIndex = GetCurrentIndex();
			if (newIndex > lastIndex) {
				newIndex = lastIndex;
			}
			if (newIndex < firstIndex) {
				newIndex = firstIndex;
			}
		}

		// Relies on a subclass override, since this base returns null.
		GradientPositionControl gpc = CreatePositionControl();
		gpc.Gradient = editedGradient;
		InsertItem(gpc, newIndex);
		return gpc;
	}

	//-----------------------------------------------------------------

	protected virtual GradientPositionControl CreatePositionControl() {
		return null;
	}

	//-----------------------------------------------------------------

	protected override void OnSortClick(object sender, EventArgs e) {
		// Sorting is delegated to ApplyEdit before the rows are rebuilt.
		ApplyEdit();
		OnItemsRefreshed();
	}

	//-----------------------------------------------------------------

	protected virtual void ApplyEdit() {}

	//-----------------------------------------------------------------

	protected override void ResetButtonClick() {
        // Restores the subclass's array, rebuilds the rows and clears the selection.
        ResetArray();
		OnItemsRefreshed();
        OnCurrentItemChanged(null);
	}

	//-----------------------------------------------------------------

	protected virtual void ResetArray() {}
    
	//-----------------------------------------------------------------

	protected override void OnListChanged() {
		if (isUpdating) return;
		// Remove is allowed only while more than two rows exist and the current row's position
		// input is enabled, so the two end rows always survive.
		GetRemoveButton().Enabled = (GetItemCount() > 2 &&
             ((GradientPositionControl)GetCurrentItem()).GetHost() == false);
        RefreshControls();
		// Both sample swatches repaint to show the edited gradient.
		WhiteSample.Invalidate();
        BlackSample.Invalidate();
	}

	//-----------------------------------------------------------------

	protected internal override void SetCurrentItem(ListItemControl item) {
		base.SetCurrentItem(item);
		OnListChanged();
	}
	
	//-----------------------------------------------------------------

    protected internal override void OnCurrentItemChanged(ListItemControl item) {
        // The base handler runs before the update guard, so selection bookkeeping happens even
        // during bulk updates.
        base.OnCurrentItemChanged(item);
		if (isUpdating) return;
        RefreshControls();
        WhiteSample.Invalidate();
        BlackSample.Invalidate();
        // Every row's position slider is repainted. This assumes the item panel holds only
        // GradientPositionControl rows.
        foreach (object gpc in GetItemPanel().Controls) {
            ((GradientPositionControl)gpc).NotifyHost();
        }
	}

	//-----------------------------------------------------------------

	protected virtual void RefreshControls() {}

    //-----------------------------------------------------------------

    protected override void OnSamplePaint(
            object sender, PaintEventArgs e) {
        // Each sample control is filled edge to edge with the gradient sized to its own client
        // area, and the brush is disposed after the fill.
        System.Windows.Forms.Control previewControl = (System.Windows.Forms.Control)sender;
        FRectangle clientRect = new FRectangle(0.0f, 0.0f, previewControl.Width, previewControl.Height);
        using (System.Drawing.Brush brush = editedGradient.ToBrush(clientRect)) {
            e.Graphics.FillRectangle(brush, (RectangleF)clientRect);
        }
    }

    //-----------------------------------------------------------------

	#endregion
	//-----------------------------------------------------------------

    #region Windows Form Designer generated code

    private void InitializeComponent() {
		this.SuspendLayout();
		// 
		// GradientPositionsEditor
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(618, 489);
		this.Name = "GradientPositionsForm";
		this.Text = "Modify BlendFactors";
		this.ResumeLayout(false);
	}

    //-------------------------------------------------------------

    #endregion
}

#endregion
//---------------------------------------------------------------------
#region BlendFactorControl

internal sealed class BlendFactorControl : GradientPositionControl {
    /// <summary>
    /// Last accepted blend value, the fallback for unparseable value text.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private float _value;

    //-------------------------------------------------------------
	public BlendFactorControl() {
        // Blend factors have no color or opacity, so those inputs are hidden.
        ColorButton.Visible = OpacityControl.Visible = false;
        SetValue(0.5f);
	}
	//-------------------------------------------------------------
    public LinearGradientFill GetValueGradient() {
        return this.ValueBar.GradientFill;
	}
	//-------------------------------------------------------------
    public void SetValueGradient(
			LinearGradientFill value) {
        this.ValueBar.GradientFill = value;
	}
	//-------------------------------------------------------------
	public new BlendFactor NotifyHost() {
		// Builds the factor from the text boxes. Valid typed text counts before validation, and
		// invalid text falls back to the last accepted numbers.
		return new BlendFactor(ParsePositionText(), GetValue());
	}
	//-------------------------------------------------------------
    public void SetBlendFactor(
			BlendFactor blendFactor) {
        // Sets position then value, each updating its box and slider.
        base.SetPosition(blendFactor.Position);
		SetValue(blendFactor.Value);
	}
	//-------------------------------------------------------------
	private float GetValue() {
        // Uses the same 0–1 parsing rule as position.
        return GradientPositionControl.ParseFraction(ValueBox.Text, this._value);
	}
	
	//-----------------------------------------------------------------

    private void SetValue(float newValue) {
        this._value = newValue;
		this.ValueBox.Text = this._value.ToString(System.Globalization.CultureInfo.CurrentCulture);
        this.ValueBar.Value = this._value;
    }
    
	//-----------------------------------------------------------------

	public override SpanTable GetEditor() {
		// Column headings are laid out over the two sliders' left edges, with the table ending at
		// the value box's right edge.
		return new SpanTable(ValueBox.Right, new LabelSlot[] { new LabelSlot(PositionBar.Left, "Position"), new LabelSlot(ValueBar.Left, "Value") });
	}

    //-----------------------------------------------------------------

    protected override void OnValueValidating(
			object sender,
			System.ComponentModel.CancelEventArgs e) {
        // Mirrors position validation: bad value text reverts, then both inputs are
        // resynchronized.
        this._value = GetValue();
        this.ValueBar.Value = this._value;
		this.ValueBox.Text = this._value.ToString(System.Globalization.CultureInfo.CurrentCulture);
        
        ((ListItemControl)this).NotifyHost();
    }

    protected override void OnValueChanged(
            object sender, EventArgs e) {
        // The cast below reaches the inherited notification rather than this class's
        // BlendFactor-returning NotifyHost.
        this._value = this.ValueBar.Value;
        this.ValueBox.Text = this._value.ToString(System.Globalization.CultureInfo.CurrentCulture);

        ((ListItemControl)this).NotifyHost();
    }
}

#endregion

//---------------------------------------------------------------------
#region ItemDrawArgs

internal sealed class ItemDrawArgs : DrawItemEventArgs {
    /// <summary>
    /// Extra object drawn in place of the list's own item.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly object Item;

	//-----------------------------------------------------------------

	public ItemDrawArgs(DrawItemEventArgs e, Graphics g, object item, System.Drawing.Rectangle r) : base(g,e.Font,r,e.Index,e.State,e.ForeColor,e.BackColor) {
		Item = item;
	}
	//-----------------------------------------------------------------

	public object GetValue(){
		// Returns the item passed to the constructor.
		return Item;
	}
}

#endregion
