using System.ComponentModel.Design;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Point = System.Drawing.Point;

/// <summary>
/// Base of the resize, rotate and shear states. On activation the state of every selected element
/// is saved; each mouse move restores it and previews the transformation (the subclass's
/// OnMouseMove); on mouse up the result is applied once more inside one undoable transaction.
/// </summary>
internal abstract class TransformToolBase : ContinuousTool
{
	protected TransformToolBase(RootDesigner designer) : base(designer)
	{
	}

	/// <summary>
	/// The name of the undo unit, for example "Rotate".
	/// </summary>
	protected abstract string GetName();

	protected virtual bool IsScaled()
	{
		return false;
	}

	protected virtual bool HasAngleChanged()
	{
		return false;
	}

	protected virtual bool HasShearChanged()
	{
		return false;
	}

	private bool HasChanged()
	{
		return IsScaled() || HasAngleChanged() || HasShearChanged();
	}

	protected override void OnActivate()
	{
		ClearSavedState();
		RootDesigner.SelectedElementsView.SelectedElementEnumerator elements = designer.GetSelectionWrapper().GetSelectedEnumerator();
		while (elements.MoveNext())
		{
			SaveElement(elements.CurrentElement());
		}
		// The designer forwards a left button release as OnMouseMove, which the subclasses use
		// for the last preview; this handler, added after the designer's, then applies it.
		((Control)designer.GetDesignSurface()).MouseUp += OnSurfaceMouseUp;
	}

	/// <summary>
	/// A move with the left button down previews the transformation at the mouse position.
	/// </summary>
	public override void OnMouseLeave(Point point)
	{
		OnMouseMove(point);
	}

	private void OnSurfaceMouseUp(object sender, MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Left && IsCurrent(GetStateIndex()))
		{
			Apply();
		}
	}

	private int GetStateIndex()
	{
		DesignState[] states = designer.GetDesignerStates();
		for (int i = 0; i < states.Length; i++)
		{
			if (states[i] == this)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Saves what the transformation changes; the lists are indexed in selection order.
	/// </summary>
	protected virtual void SaveElement(Element element)
	{
		designer.GetTransformations().Add(element.Transformation);
	}

	protected virtual void ClearSavedState()
	{
		designer.GetTransformations().Clear();
	}

	protected virtual void RestoreElement(Element element, int boundsIndex, int clipRectangleIndex)
	{
		element.Transformation = designer.GetTransformations()[boundsIndex];
	}

	/// <summary>
	/// Applies the transformation to an element whose saved state has just been restored.
	/// </summary>
	protected virtual void ApplyElement(Element element, int boundsIndex, int clipRectangleIndex)
	{
		ApplyElementTransformation(element, designer.GetTransformations()[boundsIndex]);
	}

	protected virtual void ApplyElementTransformation(Element element, Transformation transformation)
	{
		element.Transformation = transformation;
	}

	/// <summary>
	/// Changes an element from its bounds relative to the picture to new relative bounds.
	/// </summary>
	protected void Transform(Element element, FRectangle oldBounds, FRectangle newBounds)
	{
		if (newBounds != oldBounds)
		{
			element.SetRelativeBounds(newBounds, designer.Picture);
		}
	}

	protected virtual void ResetState()
	{
		ClearSavedState();
		designer.SetSnapSuspended(false);
	}

	private void RestoreAll()
	{
		int boundsIndex = 0;
		int clipRectangleIndex = 0;
		RootDesigner.SelectedElementsView.SelectedElementEnumerator elements = designer.GetSelectionWrapper().GetSelectedEnumerator();
		while (elements.MoveNext())
		{
			Element element = elements.CurrentElement();
			RestoreElement(element, boundsIndex++, clipRectangleIndex);
			Picture picture = element as Picture;
			if (picture != null && picture.ClipRectangleIsSet)
			{
				++clipRectangleIndex;
			}
		}
	}

	/// <summary>
	/// Each element is first put back to its saved state, so the undo unit records the old values,
	/// and then transformed between the change notifications.
	/// </summary>
	private void Apply()
	{
		if (HasChanged())
		{
			using (DesignerTransaction transaction = designer.CreateDesignerTransaction(GetName()))
			{
				try
				{
					int boundsIndex = 0;
					int clipRectangleIndex = 0;
					RootDesigner.SelectedElementsView.SelectedElementEnumerator elements = designer.GetSelectionWrapper().GetSelectedEnumerator();
					while (elements.MoveNext())
					{
						Element element = elements.CurrentElement();
						RestoreElement(element, boundsIndex, clipRectangleIndex);
						designer.NotifyComponentChanging(element, null);
						ApplyElement(element, boundsIndex, clipRectangleIndex);
						designer.NotifyComponentModified(element, null);
						++boundsIndex;
						Picture picture = element as Picture;
						if (picture != null && picture.ClipRectangleIsSet)
						{
							++clipRectangleIndex;
						}
					}
					transaction.Commit();
					ClearSavedState();
				}
				catch (CheckoutException)
				{
					transaction.Cancel();
					RestoreAll();
				}
			}
		}
		else
		{
			RestoreAll();
		}
		Finish();
	}

	private void Finish()
	{
		OnDeactivate();
		designer.GetDesignSurface().InvalidateView();
		SwitchTo(SelectStateId);
	}

	/// <summary>
	/// Escape or a reset gives up the operation: the elements go back to their saved state.
	/// </summary>
	public override void OnEnter()
	{
		RestoreAll();
		Finish();
	}

	public override void OnDeactivate()
	{
		((Control)designer.GetDesignSurface()).MouseUp -= OnSurfaceMouseUp;
		// Deactivated in the middle of an operation, for example when another designer becomes
		// active: the preview is undone.
		if (designer.GetTransformations().Count > 0)
		{
			RestoreAll();
		}
		ResetState();
	}
}
