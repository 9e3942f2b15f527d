/*
 * Builds a multi-point shape from the selected toolbox item. Activation puts the first point at
 * the last mouse position, captures the mouse and turns on handles and interactive mode, and later
 * mouse events add or move the trailing point. The insertingPoints and control flags decide what a
 * mouse down does: move the last point, start a gesture on an anchor handle, or leave the tool. A
 * mouse move on a visible shape commits it to the designer host in a transaction and switches to
 * point editing. OnEnter and Complete both call Shutdown before switching state.
 */
using System.ComponentModel.Design;
using System.Globalization;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Point = System.Drawing.Point;

sealed class MultiPointCreateTool : MultiPointShapeTool
{
	
	public MultiPointCreateTool( RootDesigner designer ) : base( designer ) {}
	
	/// <summary>
	/// Start point in the shape's coordinates. MoveLastPoint ignores any position equal to it.
	/// </summary>
	Vector firstMouseLoc;
	/// <summary>
	/// Canvas copy of the start point, which OnMouseCaptureLost writes back into origin point 0.
	/// </summary>
	Vector firstRelativeMouseLoc;
	/// <summary>
	/// Set when a mouse down hits an anchor handle, and cleared by the next mouse move or by
	/// capture loss.
	/// </summary>
	bool control;
	/// <summary>
	/// While false, a mouse down ends the tool through OnEnter. Reset sets it.
	/// </summary>
	bool insertingPoints;
	
	protected override void OnActivate()
	{
		ElementToolboxItem toolboxItem;
		shape = CreateElementFromToolbox( out toolboxItem ) as SimpleMultiPointShape;
		// No SimpleMultiPointShape came from the toolbox, so no capture is taken and shape stays
		// null.
		if( shape == null )
			return;
		
		firstMouseLoc = ToPictureLocation( designer.GetLastMousePosition() );
		firstRelativeMouseLoc = ToCanvasPoint( designer.GetLastMousePosition() );

		NotifyPointsChanged().Add( firstMouseLoc );
		designer.GetOriginPoints().Clear();
		// Origin points hold only the canvas start point; MoveLastPoint later overwrites index 0.
		designer.GetOriginPoints().Add( firstRelativeMouseLoc );
		
		designer.GetDesignSurface().Capture = true;
		designer.GetDesignSurface().SetShowHandles( true );
		designer.GetDesignSurface().SetInteractiveMode( true );
		
		insertingPoints = false;
		control = false;
		
		SwitchTo( 0 );
	}

	
	public override void OnMouseDown( Point newMouseLocation ) 
	{
		base.OnMouseDown( newMouseLocation );

		int locIndex;
		if( designer.GetDesignSurface().HitTestHandle( newMouseLocation, out locIndex ) == ElementKind.AnchorPoint )
		{
			control = true;
			SwitchTo( 0 );
			return;
		}

		if( insertingPoints == false )
		{
			OnEnter();
			return;
		}

		MoveLastPoint( newMouseLocation );
	}

	public override void OnMouseLeave( Point newMouseLocation )
	{
		base.OnMouseLeave( newMouseLocation );
		MoveLastPoint( newMouseLocation );
	}

	void MoveLastPoint( Point newMouseLocation )
	{
		Vector newMouseLoc = Local( newMouseLocation, shape );

		if( firstMouseLoc == newMouseLoc )
		{
			return;
		}
		else if( control == false && shape.Visible == false )
		{
			shape.Visible = true;
			NotifyPointsChanged().Add( newMouseLoc );
			SwitchTo( 1 );
		}
		else
			NotifyPointsChanged().Last = newMouseLoc;
		
		designer.GetOriginPoints()[0] = ToCanvasPoint( newMouseLocation );
		
		designer.GetDesignSurface().RefreshControl();
	}

	public override void OnMouseCaptureLost()
	{
		if( control )
		{
			designer.GetOriginPoints()[0] = firstRelativeMouseLoc;
			designer.GetDesignSurface().RefreshControl();
			control = false;
		}
	}
	
	public override void OnMouseMove( Point newMouseLocation )
	{
		if( control )
		{
			// If a drag began during the anchor gesture, its new position becomes the start point.
			if( dragStarted )
			{
				firstMouseLoc = Local( newMouseLocation, shape );
				firstRelativeMouseLoc = ToCanvasPoint( newMouseLocation );
			}
			
			control = false;
			Reset();
			
			return;
		}
		
		// A hidden shape never received a second point, so the mouse move only enables inserting.
		if( shape.Visible == false )
		{
			Reset();
			return;
		}
		
		try
		{
			// The shape is detached from its parent and then added to the host container inside
			// one transaction, described as "Create " plus the type name.
			shape.Parent.Elements.Remove( shape );
			
			string transactionDescriptor = string.Format( CultureInfo.CurrentCulture, "Create {0}", shape.GetType().Name );
			using( DesignerTransaction transaction = designer.CreateDesignerTransaction( transactionDescriptor ) )
			{
				designer.GetDesignerHost().Container.Add( shape );
				designer.SelectElement( shape );
				transaction.Commit();
			}
		}
		catch
		{
			// Any exception disposes the shape and leaves through OnEnter.
			OnEnter();
			return;
		}
		
		Complete();
	}

	
	void Reset()
	{
		insertingPoints = true;
	}
	

	public sealed override void OnToolboxItemChosen( System.Drawing.Design.ToolboxItem toolboxItem ) 
	{
		OnEnter();
	}


	public override void OnDeactivate()
	{
		OnEnter();
	}

	public override void OnEnter()
	{
		// shape is null if activation found no suitable item.
		shape?.Dispose();
		Shutdown();

		if( designer.GetToolboxService().GetSelectedToolboxItem() == null )
		{
			((DesignState) this).SwitchTo( SelectStateId );
			return;
		}
		
		((DesignState) this).SwitchTo( ToolboxStateId );
	}

	void Complete()
	{
		Shutdown();
		((DesignState) this).SwitchTo( PointEditStateId );
	}
	
	void Shutdown()
	{
		shape = null;

		designer.GetOriginPoints().Clear();
		designer.GetDesignSurface().Capture = false;
		designer.GetDesignSurface().SetShowHandles( false );
		designer.GetDesignSurface().SetInteractiveMode( false );
	}
}
