/*
 * Base for designer states that put elements on a picture: it turns mouse points into grid-snapped
 * picture coordinates, creates elements from toolbox items inside designer transactions, and
 * handles drops of toolbox items, supported files and elements dragged from another designer. Drag
 * handling is split across calls: OnDragEnter records whether the data holds a supported file,
 * OnDragDrop sets the effect using that record, and OnDragDropFrom does the actual work.
 * MoveElements first puts dropped elements back at their recorded locations and then shifts each
 * one through MoveElement by the offset between the old and new origin.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;

internal abstract class ElementTool : DesignState
{
    /// <summary>
    /// Set in OnDragEnter and read in OnDragDrop, so it describes the data seen at the last drag
    /// enter.
    /// </summary>
    bool isFileDrag;

    public ElementTool(RootDesigner designer)
        : base(designer)
    {
    }

    /// <summary>
    /// Determines whether a distance exceeds half the system drag size.
    /// </summary>
    private static bool ExceedsDragSize(float dx, float dy)
    {
        // Each axis is tested on its own against half the drag size, using integer division: a
        // DragSize of 5x5 gives a threshold of 2, so a move of 3 pixels on either axis is enough.
        System.Drawing.Size dragSize = SystemInformation.DragSize;
        return dx > dragSize.Width / 2 || dy > dragSize.Height / 2;
    }

    /// <summary>
    /// Determines whether the dragged data holds a file with a supported extension.
    /// </summary>
    private static bool IsFileDrag(IDataObject data)
    {
        // Checked first so the string[] cast below only runs on data that carries the file-drop
        // format.
        if (!data.GetDataPresent(DataFormats.FileDrop))
        {
            return false;
        }
        // One supported file among several is enough to accept the whole drag.
        foreach (string fileName in (string[])data.GetData(DataFormats.FileDrop))
        {
            FileInfo fileInfo = new FileInfo(fileName);
            if (PictureClipboard.IsSupportedExtension(fileInfo.Extension))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The default element size
    /// </summary>
    protected FSize GetDefaultElementSize()
    {
        FSize dsize;

		// The base size depends on the page unit and is divided by PageScale for every known unit;
		// unknown units take the default bounds size unscaled.
		switch (designer.PageUnit)
		{
			case GraphicsUnit.Pixel:
				dsize = BoundedShape.DefaultBounds.Size / (double)designer.PageScale;
				break;
			case GraphicsUnit.Document:
				dsize = new FSize(400, 400) / (double)designer.PageScale;
				break;
			case GraphicsUnit.Inch:
				dsize = new FSize(1, 1) / (double)designer.PageScale;
				break;
			case GraphicsUnit.Millimeter:
				dsize = new FSize(20, 20) / (double)designer.PageScale;
				break;
			case GraphicsUnit.Point:
				dsize = new FSize(100, 100) / (double)designer.PageScale;
				break;
			default:
				dsize = BoundedShape.DefaultBounds.Size;
				break;
		}

		// The size is snapped so a new element lines up with the grid.
		return SnapSize(dsize);
    }

	/// <summary>
	/// The default location
	/// </summary>
	protected Vector GetDefaultSizeVector()
	{
		FSize defaultSize = GetDefaultElementSize();
		return new Vector(defaultSize.Width, defaultSize.Height);
	}

    /// <summary>
    /// Determines whether the point is beyond the drag threshold from the last mouse position.
    /// </summary>
    protected bool IsBeyondDragThreshold(System.Drawing.Point p)
    {
		// Absolute differences from the designer's last mouse position, in device pixels, so the
		// drag direction does not matter.
		return ExceedsDragSize((float)Math.Abs(p.X - designer.GetLastMousePosition().X), (float)Math.Abs(p.Y - designer.GetLastMousePosition().Y));
	}

    /// <summary>
    /// The logical coordinates of the point.
    /// </summary>
    protected Vector ToPictureLocation(System.Drawing.Point p)
	{
		// Device point to child point, snapped to the grid, then converted to a local vector.
		return designer.ToLocalVector(designer.GetGridSettings().SnapToGrid(designer.ToChildPoint((Vector)p)));
	}

	/// <summary>
	/// Snapping happens in picture space first, then the inverse of the element-to-picture matrix
	/// maps the snapped point into the element's own coordinates.
	/// </summary>
	protected Vector Local(System.Drawing.Point p, Element element)
	{
		FMatrix m = element.GetElementToAncestorMatrix(designer.Picture);
		m = m.Inverse;
		return m.TransformPoint(designer.GetGridSettings().SnapToGrid(designer.ToChildPoint((Vector)p)));
	}

    protected Vector ToCanvasPoint(System.Drawing.Point p)
	{
		return designer.GetGridSettings().SnapToGrid(designer.ToChildPoint((Vector)p));
	}

    protected Vector ToCanvasVector(Vector p)
	{
		return designer.GetGridSettings().SnapToGrid(p);
	}

	private FSize SnapSize(FSize p)
	{
		return designer.GetGridSettings().SnapSizeToGrid(p);
	}

    public override void OnDeleteRequested()
    {
        // A delete request restarts the state by entering it again.
        OnEnter();
    }

    public override void OnElementToolboxItemChosen(ElementToolboxItem item)
    {
		// With no pointer position, the default size vector is also used as the location of the
		// new element.
		CreateToolboxElements(item, GetDefaultSizeVector());
	}

    protected void CreateToolboxElements(ElementToolboxItem item, Vector p)
    {
		// Themes are not placed as elements; they become a reference on the picture, and nothing
		// happens if creation fails or a theme with the same key is already referenced.
		if (item is ThemeToolboxItem themeItem)
		{
			Theme createdTheme = themeItem.CreateUnsitedElement(designer.GetDesignerHost()) as Theme;
			if (createdTheme == null || designer.Picture.ThemeReferences.Contains(createdTheme.Key))
			{
				return;
			}

			string transactionText = "Add ThemeReference";

			using (DesignerTransaction transaction = designer.CreateDesignerTransaction(transactionText))
			{
				try
				{
					// The changing and modified notifications bracket the list edit so the change
					// is recorded within the open transaction.
					designer.NotifyComponentChanging(designer.Picture, "ThemeReferences");
					designer.Picture.ThemeReferences.Add(new ThemeReference(createdTheme));
					designer.NotifyComponentModified(designer.Picture, "ThemeReferences");
					transaction.Commit();
					OnEnter();
				}
				catch (Exception ex)
				{
					// On failure the transaction is cancelled and OnEnter is not called.
					transaction.Cancel();
					designer.ShowException(ex);
				}
			}
			return;
		}
		string text = string.Format(CultureInfo.CurrentCulture, "Create {0}", RootDesigner.GetShortTypeName(item.TypeName));

		if (designer.CanAddElements(1))
		{
			return;
		}

		using (DesignerTransaction transaction = designer.CreateDesignerTransaction(text))
		{
			try
			{
				// The new components become the selection before their properties are set.
				IComponent[] comps = item.CreateComponents(designer.GetDesignerHost());
				designer.GetSelectionService().SetSelectedComponents(comps);
				foreach (System.ComponentModel.IComponent component in comps)
				{
					if (component is Element element)
					{
						PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(element);
						// Properties are set through descriptors so the designer sees each change.
						properties["Location"].SetValue(element, p);
						Shape shape = element as Shape;
						if (element is Shape)
						{
							// Only shapes get the default size; other elements keep their own.
							properties["Size"].SetValue(element, GetDefaultElementSize());
						}
						if (element is Belvefen.Drawing.Rectangle && item.Rounded)
						{
							properties["Rounded"].SetValue(element, true);
						}
						if (shape != null && item.Filled == false)
						{
							// Items marked as not filled draw only the path.
							properties["DrawAction"].SetValue(element, ShapeDrawAction.Path);
						}
						if (element is PointText)
						{
							// A new point text shows its own name as its initial text.
							properties["Text"].SetValue(element, element.Name);
						}
						if (element is Belvefen.Drawing.Image image)
						{
							if (!string.IsNullOrEmpty(image.ImageData))
							{
								string imageString = image.ImageData;
								// The data is cleared and set again through the descriptor so the
								// change goes through the property rather than the field already
								// holding the value.
								image.ImageData = "";
								properties["ImageData"].SetValue(image, imageString);
							}
							// The image is sized to its picture and the new size is pushed through
							// the descriptor as well.
							image.MatchImageSize(designer.Picture);
							properties["Size"].SetValue(image, image.Size);
						}
					}
				}
				transaction.Commit();
				OnEnter();
				designer.GetToolboxService().SelectedToolboxItemUsed();
				// If the toolbox service still reports a selected item after use, the tool stays
				// in toolbox state; otherwise it returns to select state.
				if (designer.GetToolboxService().GetSelectedToolboxItem() == null)
				{
					base.SwitchTo(SelectStateId);
				}
				else
				{
					base.SwitchTo(ToolboxStateId);
				}
			}
			catch (Exception ex)
			{
				transaction.Cancel();
				designer.ShowException(ex);
			}
		}
	}

    public override void OnDragEnter(DragEventArgs e)
    {
		IDataObject data = e.Data;
		// Data carrying the designer's type is an element drag and may be copied or moved; other
		// data is only copied, and only for toolbox items or supported files.
		if (data.GetDataPresent(designer.GetType()))
		{
			e.Effect = DragDropEffects.Copy | DragDropEffects.Move;
		}
		else
		{
			isFileDrag = IsFileDrag(data);
			e.Effect = (designer.GetToolboxService().IsToolboxItem(data, designer.GetDesignerHost()) || isFileDrag) ? DragDropEffects.Copy : DragDropEffects.None;
		}
    }

    public override void OnDragDrop(DragEventArgs e)
    {
		IDataObject data = e.Data;
		if (data.GetDataPresent(designer.GetType()))
		{
			if ((e.Effect & (DragDropEffects.Copy | DragDropEffects.Move)) != 0)
			{
				// Bit 8 of KeyState is the Ctrl key: with Ctrl held the drop copies, otherwise it
				// moves.
				if ((e.KeyState & 8) != 0)
				{
					SetEffect(e, DragDropEffects.Copy);
				}
				else
				{
					SetEffect(e, DragDropEffects.Move);
				}
			}
		}
		else
		{
			// Relies on isFileDrag set by the preceding OnDragEnter.
			e.Effect = (designer.GetToolboxService().IsToolboxItem(data, designer.GetDesignerHost()) || (data.GetDataPresent(DataFormats.FileDrop) && isFileDrag)) ? DragDropEffects.Copy : DragDropEffects.None;
		}
    }

    private void SetEffect(DragEventArgs e, DragDropEffects effect)
    {
		// OnEffectChanged is raised only when the effect actually changes.
		if (e.Effect == effect)
		{
			return;
		}
		e.Effect = effect;
		OnEffectChanged(effect);
	}

	/// <summary>
	/// Empty hook for derived tools that react to a copy/move switch.
	/// </summary>
	public virtual void OnEffectChanged(DragDropEffects effect)
	{

	}

    public override void OnDragEnterFrom(DragEventArgs e, RootDesigner source)
    {
    }

    public override void OnDragDropFrom(DragEventArgs e, RootDesigner source)
    {
		bool isPictureDrag;

		// A null source means the drop comes from outside any designer: a toolbox item or files.
		if (source == null)
		{
			IDataObject data = e.Data;

			if (designer.GetToolboxService().IsToolboxItem(data, designer.GetDesignerHost()))
			{
				System.Drawing.Design.ToolboxItem item2 = designer.GetToolboxService().DeserializeToolboxItem(data, designer.GetDesignerHost());
				ElementToolboxItem item = item2 as ElementToolboxItem;
				// An item of another toolbox type is resolved to its type and looked up again; an
				// unresolvable type ends the drop.
				if (item == null)
				{
					Type type = item2.GetType(designer.GetDesignerHost());
					if (type == null)
					{
						return;
					}
					item2 = System.Drawing.Design.ToolboxService.GetToolboxItem(type);
					item = item2 as ElementToolboxItem;
				}
				if (item != null)
				{
					// Multi-point items are not created by a drop.
					if (!item.MultiPoint)
					{
						CreateToolboxElements(item, ToCanvasPoint(new System.Drawing.Point(e.X, e.Y)));
					}
				}
				return;
			}
			if (data.GetDataPresent(DataFormats.FileDrop))
			{
				isPictureDrag = true;
			}
			else
			{
				return;
			}
		}
		else
		{
			// Called before GetPasteCandidates reads the elements to drop.
			source.PasteFromClipboard();
			isPictureDrag = false;
		}

		using (DesignerTransaction t = designer.CreateDesignerTransaction("Drop"))
		{
			OnEnter();

			ArrayList dragElements = isPictureDrag ? designer.GetDroppedElements(e) : designer.GetPasteCandidates();
			// With nothing to drop, the transaction is cancelled.
			if (dragElements == null || dragElements.Count == 0)
			{
				t.Cancel();
				return;
			}
			Vector location = designer.ToChildPoint(new Vector(e.X, e.Y));

			if (isPictureDrag)
			{
				// Of dropped files, only a single group is moved to the drop point.
				if (dragElements.Count == 1)
				{
					if (dragElements[0] is Group group)
					{
						TypeDescriptor.GetProperties(group)["Location"].SetValue(group, location);
					}
				}
			}
			else
			{
				Vector oldOrigin = source.GetLastBounds().Location;
				// Example: source bounds origin (10,10), source mouse at (15,15) and drop at
				// (40,30) give an offset of (25,15) and a new origin of (35,25) before snapping.
				Vector offset = location - source.ToChildPoint((Vector)source.GetLastMousePosition());
				Vector newOrigin = this.ToCanvasVector(oldOrigin + offset);

				MoveElements(dragElements, source.GetClipboardPoints(), source.GetClipboardRectangles(), oldOrigin, newOrigin, designer);
			}
			dragElements.Clear();
			t.Commit();
		}
	}

	/// <summary>
	/// Move all elements in <paramref name="dragElements"/> to same relative position to primary element.
	/// </summary>
	/// <param name="dragElements"></param>
	/// <param name="dragPoints"></param>
	/// <param name="dragRectangles"></param>
	/// <param name="oldOrigin">
	/// Origin of primary drag element before drop.
	/// </param>
	/// <param name="newOrigin">
	/// New position (in local coordinates) of primary drag element after drop.
	/// </param>
	/// <param name="designer"></param>
	protected static bool MoveElements(ICollection dragElements, PointCollection dragPoints, FRectangleCollection dragRectangles, Vector oldOrigin, Vector newOrigin, RootDesigner designer)
	{
		bool result;
		Vector offset = newOrigin - oldOrigin;

		result = true;
		if (offset.IsEmpty)
		{
			result = false;
		}
		int dragPointLocalIndex = 0;
		int dragRectangleLocalIndex = 0;
		foreach (Belvefen.Drawing.Element element in dragElements)
		{
			// Points are consumed in order, one per element, so dragPoints must match the element
			// order.
			element.Location = dragPoints[dragPointLocalIndex++];
			Belvefen.Drawing.Picture picture = element as Belvefen.Drawing.Picture;
			if (picture != null && picture.ClipRectangleIsSet)
			{
				// Rectangles are consumed only by pictures with a set clip rectangle, so
				// dragRectangles holds one entry per such picture, in order.
				picture.ClipRectangle = dragRectangles[dragRectangleLocalIndex++];
			}
		}
		if (result)
		{
			// Every element is moved relative to the picture parent of the first element.
			Belvefen.Drawing.Picture parentPicture = null;
			IDesignerHost designerHost = designer.GetDesignerHost();
			foreach (Element element in dragElements)
			{
				if (parentPicture == null)
				{
					parentPicture = element.PictureParent;
				}
				if(!MoveElement(element, offset, parentPicture, designer, designerHost))
				{
					// Stops at the first refused move; elements moved before it keep their new
					// location.
					return false;
				}
			}
		}
		return result;
	}

	public static bool MoveElement(Element element, Vector offset, Belvefen.Drawing.Picture picture, RootDesigner designer, IDesignerHost designerHost)
	{
		try
		{
			// The offset is in picture space; the inverse matrix maps it into the space the
			// element's location lives in, and TransformVector ignores translation.
			FMatrix ra = (element.TransformationReference.Type == TransformationReferenceType.OwnerPicture) ? element.GetElementToAncestorMatrix(picture) : element.GetParentToAncestorMatrix(picture);
			Vector l = element.Location + ra.Inverse.TransformVector(offset);
			ElementDesigner elementDesigner = designerHost.GetDesigner(element) as ElementDesigner;
			// Going through the element designer when there is one lets it handle the change.
			if (elementDesigner != null)
			{
				elementDesigner.Location = l;
			}
			else
			{
				element.Location = l;
			}
			if (element is Picture)
			{
				DragDropTool.MoveClipRectangle(designer, element, offset, picture);
			}
		}
		catch (CheckoutException)
		{
			// A checkout refusal reports the move as failed instead of throwing.
			return false;
		}
		return true;
	}

	/// <summary>
	/// Forwards the command to the designer of the primary selected element.
	/// </summary>
	protected void NotifyPointsChanged()
	{
		MultiPointShapeDesigner ui;

		// Only the primary selected element is used; nothing happens unless its designer is a
		// MultiPointShapeDesigner.
		ui = this.designer.GetDesignerHost().GetDesigner(designer.GetPrimarySelectedElement()) as MultiPointShapeDesigner;
		if (ui != null)
		{
			ui.ArrowReverse(this, EventArgs.Empty);
		}
	}

	protected void ReversePoints()
	{
		using (DesignerTransaction transaction = designer.CreateDesignerTransaction("Reverse Points"))
		{
			bool result = false;
			// Selected elements that are not a Shape are skipped.
			foreach (Belvefen.Drawing.Shape shape in designer.GetSelectedElements().OfType<Belvefen.Drawing.Shape>())
			{
				MultiPointShapeDesigner shapeDesigner = this.designer.GetDesignerHost().GetDesigner(shape) as MultiPointShapeDesigner;
				if (shapeDesigner != null)
				{
					shapeDesigner.ReverseSegmentsInPosition(this, EventArgs.Empty);
					result = true;
				}
			}
			// The transaction is committed only if at least one shape had a
			// MultiPointShapeDesigner, otherwise it is cancelled.
			if (result)
			{
				transaction.Commit();
				return;
			}
			transaction.Cancel();
		}
	}
}
