/*
 * Runs a marquee selection on the design surface. Activation picks the starting list by modifier
 * key. The pointer handler recomputes the enclosed elements and, with Shift or Control held,
 * merges them with the prior selection. The commit handler makes the pending list the new
 * selection, and every exit goes through Cleanup, which releases capture, empties the lists and
 * returns to the select state.
 */
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

internal sealed class RubberBandSelectTool : ShapeTool
{
	public RubberBandSelectTool(RootDesigner designer) : base (designer)
	{
		this.marqueeElements = new EnclosedElementCollection();
		this.controlElements = new ElementCollection();
		this.selectedElements = new ElementCollection();
		this.elementHash = new Hashtable();
	}
	#region Overrides ShapeTool


	protected override void OnActivate()
	{
		// Control takes precedence: with both keys down, only isControlPressed is set.
		this.isControlPressed = RootDesigner.IsControlPressed();
		this.isShiftPressed = !isControlPressed && RootDesigner.IsShiftPressed();

		// With a modifier, the prior selection minus the root picture is kept and controlElements
		// becomes the pending list; otherwise the raw marquee result is the pending list.
		if (this.isShiftPressed || this.isControlPressed)
		{
			foreach (Element element in designer.GetSelectionWrapper())
			{
				if (element != designer.Picture) // Ignore Picture
				{
					this.selectedElements.Add(element);
				}
			}
			designer.SetPendingImages(this.controlElements);
		}
		else
		{
			designer.SetPendingImages(this.marqueeElements);
		}

		((Control)designer.GetDesignSurface()).Capture = true;
	}

	public override void OnMouseLeave(Point point)
	{
		bool contained;
		Rectangle rectangle = ((RootDesignerViewBase)designer.GetDesignSurface()).UpdateSelectionRectangle(
			designer.GetLastMousePosition(), point, out contained);
		if (!contained)
			return;

		if (rectangle.Width != 0 || rectangle.Height != 0) // Skip if no rectangle is computed.
		{
			// Shrinks the rectangle by one pixel per side, so 10, 10, 50 x 30 becomes 11, 11, 48 x
			// 28.
			rectangle.Offset(1, 1); // rectangle must be offset on ScrollControl- and Picture bounds.
			rectangle.Width -= 2;
			rectangle.Height -= 2;
			designer.CollectEnclosedElements(
				CoordMath.RectangleToFloat(rectangle), ref marqueeElements);

			if (this.isShiftPressed || this.isControlPressed)
			{
				// Create new list
				this.controlElements.Clear();
				if (this.isControlPressed || this.isShiftPressed)
				{
					ISelectionService selectionService = designer.GetSelectionService();

					// Add selectedElements if needed
					if (this.isShiftPressed)
						this.controlElements.AddRange(this.selectedElements);

					// With Shift, the list is the previous selection plus the marquee elements not
					// yet selected. With Control, it is the marquee elements not yet selected,
					// with previous selections outside the marquee inserted at the front in their
					// original order, so the marquee toggles selection.
					foreach (Element element in marqueeElements)
					{
						// Add elements to lookup table
						if (this.isControlPressed)
							this.elementHash.Add(element, element);

						// Add none-selected elements only
						if (!selectionService.GetComponentSelected(element))
							this.controlElements.Add(element);
					}

					if (this.isControlPressed)
					{
						// First re-insert previously selected elements
						int index = 0;
						foreach (Element element in this.selectedElements)
						{
							if (!this.elementHash.ContainsKey(element))
								this.controlElements.Insert(index++, element);
						}
						this.elementHash.Clear();
					}
				}
			}
		}

		designer.GetDesignSurface().InvalidateView();
	}

	public override void OnMouseHover(Point point)
	{
		OnEnter();
	}

	public override void OnMouseCaptureLost()
	{
		OnEnter();
	}

	public override void OnMouseMove(Point point)
	{
		// A non-empty pending list replaces the selection; an empty marquee without modifiers
		// selects the root component instead.
		if (designer.GetPendingImages().Count > 0)
		{
			designer.GetSelectionService().SetSelectedComponents(
				designer.GetPendingImages(),
				SelectionTypes.Replace);
		}
		else if (!this.isShiftPressed && !this.isControlPressed)
		{
			// Select Picture element
			designer.SelectRootComponent();
		}

		// Release capture from scroll control
		Cleanup();
	}
	#endregion

	//-----------------------------------------------

	private void Cleanup()
	{
		((Control)designer.GetDesignSurface()).Capture = false;

		// Clear the rubber band rectangle
		designer.GetDesignSurface().ResetSelectionRectangle();

		// The lists are emptied for the next use because the tool instance keeps them.
		this.controlElements.Clear();
		this.marqueeElements.Clear();
		this.selectedElements.Clear();
		designer.GetDesignSurface().InvalidateView();

		SwitchTo(SelectStateId);
	}

	public override void OnEnter()
	{
		Cleanup();
	}

	#region Data Members

	/// <summary>
	/// marqueeElements is not readonly because CollectEnclosedElements receives it by ref.
	/// </summary>
	EnclosedElementCollection marqueeElements;
	readonly ElementCollection controlElements, selectedElements;
	bool isControlPressed;
	bool isShiftPressed;
	readonly Hashtable elementHash;

	#endregion
}
