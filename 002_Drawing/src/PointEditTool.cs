using System.ComponentModel.Design;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Belvefen.Drawing.Packages;
using Point = System.Drawing.Point;

/// <summary>
/// Point editing state: the anchor points of the selected multi-point shapes are shown, a press
/// on a point selects it, and dragging moves it (snapped to the grid) as one undoable change;
/// Delete Point removes the selected point. A press anywhere else, Escape, Exit Edit Points, or a
/// selection without a multi-point shape ends the state.
/// </summary>
internal sealed class PointEditTool : MultiPointShapeTool
{
	/// <summary>
	/// Same radius as AnchorPointEditor's hit test: half the point size plus 3.5 pixels.
	/// </summary>
	private const float HitDistance = 6.5f;

	private int pointIndex = -1;
	private Vector originalPoint;
	private bool pointMoved;

	public PointEditTool(RootDesigner designer) : base(designer)
	{
	}

	protected override void OnActivate()
	{
		shape = designer.GetPrimarySelectedElement() as MultiPointShape;
		if (shape == null)
		{
			Leave();
			return;
		}
		pointIndex = -1;
		designer.GetDesignSurface().SetInteractiveMode(true);
		designer.GetDesignSurface().InvalidateView();
	}

	public override void OnMouseDown(Point point)
	{
		base.OnMouseDown(point);
		MultiPointShape hitShape;
		int index;
		if (!HitTestPoint(point, out hitShape, out index))
		{
			// A press away from the points ends point editing and acts as a press in the
			// selection state.
			Leave();
			designer.GetDesignerState().OnMouseDown(point);
			return;
		}
		if (hitShape != designer.GetPrimarySelectedElement())
		{
			designer.GetSelectionService().SetSelectedComponents(new object[] { hitShape }, SelectionTypes.Primary);
		}
		shape = hitShape;
		// Selects the point on the surface, corrected to an index the shape can select.
		SwitchTo(index);
		pointIndex = index;
		originalPoint = shape.AnchorPoints[index];
		pointMoved = false;
		designer.GetDesignSurface().InvalidateView();
	}

	/// <summary>
	/// A move with the left button down drags the pressed point once past the drag threshold.
	/// </summary>
	public override void OnMouseLeave(Point point)
	{
		base.OnMouseLeave(point);
		if (pointIndex < 0 || !dragStarted)
		{
			return;
		}
		Vector location = Local(point, shape);
		if (shape.AnchorPoints[pointIndex] == location)
		{
			return;
		}
		shape.AnchorPoints[pointIndex] = location;
		pointMoved = true;
		designer.GetDesignSurface().InvalidateView();
	}

	/// <summary>
	/// Releasing the left button commits a moved point: it is put back first, so the undo unit
	/// records the old value, and set again between the change notifications.
	/// </summary>
	public override void OnMouseMove(Point point)
	{
		if (pointIndex < 0)
		{
			return;
		}
		int index = pointIndex;
		pointIndex = -1;
		if (!pointMoved)
		{
			return;
		}
		pointMoved = false;
		Vector location = shape.AnchorPoints[index];
		shape.AnchorPoints[index] = originalPoint;
		using (DesignerTransaction transaction = designer.CreateDesignerTransaction("Move Point"))
		{
			try
			{
				designer.NotifyComponentChanging(shape, null);
				shape.AnchorPoints[index] = location;
				designer.NotifyComponentModified(shape, null);
				transaction.Commit();
			}
			catch (CheckoutException)
			{
				shape.AnchorPoints[index] = originalPoint;
				transaction.Cancel();
			}
		}
		designer.GetDesignSurface().InvalidateView();
	}

	public override void OnSelectionChanged()
	{
		if (!(designer.GetPrimarySelectedElement() is MultiPointShape))
		{
			Leave();
		}
	}

	public override void OnCustomCommand(CustomCommand command)
	{
		switch (command.ControlID)
		{
			case ControlID.EditPoints:
				command.Enabled = true;
				command.Checked = true;
				return;
			case ControlID.ExitEditPoints:
				command.Enabled = true;
				return;
			case ControlID.DeletePoint:
				// A shape keeps at least two points.
				command.Enabled = shape != null && shape.AnchorPoints.Count > 2;
				return;
		}
		base.OnCustomCommand(command);
	}

	/// <summary>
	/// Edit Points (a second time) and Exit Edit Points end point editing; Delete Point removes
	/// the selected point.
	/// </summary>
	public override void OnCustomCommandExecuted(CustomCommand command)
	{
		switch (command.ControlID)
		{
			case ControlID.EditPoints:
				command.Checked = false;
				Leave();
				return;
			case ControlID.ExitEditPoints:
				Leave();
				return;
			case ControlID.DeletePoint:
				DeleteSelectedPoint();
				return;
		}
	}

	private void DeleteSelectedPoint()
	{
		if (shape == null || shape.AnchorPoints.Count <= 2)
		{
			return;
		}
		CancelDrag();
		int index = shape.AnchorPoints.CorrectedSelection(designer.GetDesignSurface().GetHandleSize());
		using (DesignerTransaction transaction = designer.CreateDesignerTransaction("Delete Point"))
		{
			try
			{
				designer.NotifyComponentChanging(shape, null);
				shape.AnchorPoints.RemoveAt(index);
				designer.NotifyComponentModified(shape, null);
				transaction.Commit();
			}
			catch (CheckoutException)
			{
				transaction.Cancel();
			}
		}
		// The point before the removed one becomes the selected point.
		SwitchTo(index > 0 ? index - 1 : 0);
		designer.GetDesignSurface().InvalidateView();
	}

	/// <summary>
	/// Escape gives up a drag in progress and ends point editing.
	/// </summary>
	public override void OnEnter()
	{
		Leave();
	}

	public override void OnDeactivate()
	{
		CancelDrag();
		designer.GetDesignSurface().SetInteractiveMode(false);
	}

	private void CancelDrag()
	{
		if (pointIndex >= 0 && pointMoved && shape != null)
		{
			shape.AnchorPoints[pointIndex] = originalPoint;
		}
		pointIndex = -1;
		pointMoved = false;
	}

	private void Leave()
	{
		OnDeactivate();
		shape = null;
		((DesignState)this).SwitchTo(SelectStateId);
	}

	/// <summary>
	/// Finds the anchor point under a device point among the selected multi-point shapes, the
	/// primary selection first.
	/// </summary>
	private bool HitTestPoint(Point device, out MultiPointShape hitShape, out int index)
	{
		if (HitTestPoint(device, designer.GetPrimarySelectedElement() as MultiPointShape, out index))
		{
			hitShape = (MultiPointShape)designer.GetPrimarySelectedElement();
			return true;
		}
		RootDesigner.SelectedElementsView.SelectedElementEnumerator elements = designer.GetSelectionWrapper().GetSelectedEnumerator();
		while (elements.MoveNext())
		{
			hitShape = elements.CurrentElement() as MultiPointShape;
			if (HitTestPoint(device, hitShape, out index))
			{
				return true;
			}
		}
		hitShape = null;
		index = -1;
		return false;
	}

	private static bool HitTestPoint(Point device, MultiPointShape candidate, out int index)
	{
		index = -1;
		if (candidate == null)
		{
			return false;
		}
		FMatrix elementToDevice = candidate.GetElementToDeviceMatrix();
		IAnchorPointCollection points = candidate.AnchorPoints;
		// Tested from the last point, which is drawn on top.
		for (int i = points.Count; i-- > 0;)
		{
			if (((Vector)device - elementToDevice.TransformPoint(points[i])).Length <= HitDistance)
			{
				index = i;
				return true;
			}
		}
		return false;
	}
}
