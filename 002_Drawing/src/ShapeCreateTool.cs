/*
 * Creates one element from the selected toolbox item. Activation places it at the last mouse
 * position (centered there for arcs and pies), captures the mouse and suspends the surface.
 * OnMouseLeave then sizes a hidden preview once the drag passes the threshold. OnMouseMove commits
 * the element: it is detached from its parent and added to the host container in a transaction,
 * its properties are set through descriptors, and it is selected. end releases capture, resumes
 * the surface, clears the last bounds and returns to the toolbox or select state.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Point = System.Drawing.Point;

sealed class ShapeCreateTool : ElementCreationTool
{
	public ShapeCreateTool( RootDesigner designer ) : base( designer ) {}
	
	Element newElement;
	/// <summary>
	/// ArcPieBase elements are positioned by center and get a quadrant start angle.
	/// </summary>
	bool arcPie;
	Vector firstMouseLocation;
	/// <summary>
	/// Only meaningful while boundsIsSet is true.
	/// </summary>
	float aspectRatio;
	bool boundsIsSet;
	
	static float Sign( float f, float value )
	{
		if( f >= 0 )
			return value;
		
		return -value;
	}
	
	protected override void OnActivate()
	{
		ElementToolboxItem toolboxItem;
		newElement = CreateElementFromToolbox( out toolboxItem );
		if( newElement == null )
			return;
		
		firstMouseLocation = ToPictureLocation( designer.GetLastMousePosition() );
		
		if( newElement is ArcPieBase )
		{
			arcPie = true;
			newElement.Center = firstMouseLocation;
		}
		else
		{
			arcPie = false;
			newElement.Location = firstMouseLocation;
		}
		
		// Shapes start at the default size; the resulting bounds become the last bounds below.
		if( newElement is Shape )
			newElement.Size = GetDefaultElementSize();
		
		Rectangle rectangle = newElement as Rectangle;
		if( rectangle != null && toolboxItem.Rounded == true )
			rectangle.Rounded = true;
		
		Image image = newElement as Image;
		if( image != null )
			image.MatchImageSize(designer.Picture);
		
		designer.SetLastBounds( newElement.Bounds );
		// A zero-size axis disables the Shift aspect lock.
		if( designer.GetLastBounds().Width == 0 || designer.GetLastBounds().Height == 0 )
		{
			boundsIsSet = false;
		}
		else
		{
			boundsIsSet = true;
			aspectRatio = designer.GetLastBounds().Width / designer.GetLastBounds().Height;
		}
		
		designer.GetDesignSurface().Capture = true;
		designer.GetDesignSurface().Suspend();
		
		// PointText is committed right away, without waiting for a drag.
		if( newElement is PointText )
			OnMouseMove( designer.GetLastMousePosition() );
	}
	
	public override void OnMouseLeave( Point newMouseLocation ) 
	{
		Vector elementLocation;
		FRectangle bounds = GetBounds( newMouseLocation, out elementLocation );
		// Boxes with zero width or height are ignored.
		if( bounds.Width == 0 || bounds.Height == 0 )
			return;

		if( newElement.Visible == false )
		{
			// The preview stays hidden until the pointer passes the drag threshold.
			if( IsBeyondDragThreshold( newMouseLocation ) == false )
				return;
			newElement.Visible = true;
		}
		
		if( arcPie )
		{
			// The direction from the start picks the quadrant; for example, 135 degrees gives
			// StartAngle 90. Size is doubled because the box spans from center to corner, so a
			// 40x30 drag gives an 80x60 arc.
			double angle = (elementLocation - firstMouseLocation).DegreeAngle;
			ArcPieBase arcPieElement = (ArcPieBase) newElement;
			if( angle >= 0 && angle < 90 )
			{
				arcPieElement.StartAngle = 0;
			}
			else if( angle >= 90 && angle < 180 )
			{
				arcPieElement.StartAngle = 90;
			}
			else
			{
				arcPieElement.StartAngle = angle >= 180 && angle < 270 ? 180 : 270;
			}

			arcPieElement.Size = bounds.Size * 2.0;
			arcPieElement.Center = firstMouseLocation;
		}
		else
			newElement.Bounds = bounds;
		
		ThreadHelper.ThrowIfNotOnUIThread( "MouseMoveLeft" );
		designer.GetDesignSurface().UpdateStatusBar( newElement );
		designer.GetDesignSurface().RefreshControl();
	}
	
	FRectangle GetBounds( Point newMouseLocation, out Vector elementLocation )
	{
		elementLocation = ToCanvasPoint( newMouseLocation );
		#region adjust lines
		if( designer.GetGridSettings().HasSnappedPoints() )
		{
			// A snapped coordinate equal to the start is pushed one snap distance toward the
			// pointer's side, which keeps the box from collapsing.
			if( elementLocation.X == firstMouseLocation.X )
			{
				elementLocation.X += Sign( designer.ToChildPoint( (Vector) newMouseLocation ).X - firstMouseLocation.X, designer.GetGridSettings().GetSnappedPointsDistance().Width );
			}
			if( elementLocation.Y == firstMouseLocation.Y )
			{
				elementLocation.Y += Sign( designer.ToChildPoint( (Vector) newMouseLocation ).Y - firstMouseLocation.Y, designer.GetGridSettings().GetSnappedPointsDistance().Height );
			}
		}
		#endregion
		elementLocation = designer.ToLocalVector( elementLocation );
		#region binding to ascpect ratio 
		if( ((Control.ModifierKeys & Keys.Shift) != 0) && boundsIsSet )
			CoordMath.ConstrainAspect( aspectRatio, firstMouseLocation, ref elementLocation );
		#endregion
		FRectangle bounds = new FRectangle( firstMouseLocation, elementLocation );
		// Alt grows the box symmetrically about the start. For example, start (10,10) and pointer
		// (30,20) gives (10,10,20,10), which becomes (-10,0,40,20).
		if( (Control.ModifierKeys & Keys.Alt) != 0 )
		{
			if( elementLocation.X > firstMouseLocation.X )
				bounds.X -= bounds.Width;
			if( elementLocation.Y > firstMouseLocation.Y )
				bounds.Y -= bounds.Height;
			bounds.Width *= 2;
			bounds.Height *= 2;
		}
		return bounds;
	}

	public override void OnMouseHover( Point newMouseLocation )
	{
		OnEnter();
	}
	
	public override void OnMouseCaptureLost()
	{
		OnEnter();
	}
	
	public override void OnMouseMove( Point newMouseLocation )
	{
		try
		{
			newElement.Parent.Elements.Remove( newElement );
			
			// The dragged bounds are read first, because Bounds is then reset to the activation
			// bounds and Location and Size are set through descriptors inside the transaction.
			FRectangle bounds = newElement.Bounds;
			newElement.Visible = true;
			
			string transactionDescriptor = string.Format( CultureInfo.InvariantCulture, "Create {0}", newElement.GetType().Name );
			using( DesignerTransaction transaction = designer.CreateDesignerTransaction( transactionDescriptor ) )
			{
				designer.GetDesignerHost().Container.Add( newElement );
				newElement.Bounds = designer.GetLastBounds();

				PropertyDescriptorCollection propertyDescriptorCollection = TypeDescriptor.GetProperties( newElement );
				
				propertyDescriptorCollection[ "Location" ].SetValue( newElement, bounds.Location );

				if( newElement is PointText )
				{
					// PointText receives its Name as text instead of a size.
					propertyDescriptorCollection[ "Text" ].SetValue( newElement, newElement.Name );
				}
				else
				{
					propertyDescriptorCollection[ "Size" ].SetValue( newElement, bounds.Size );
				}
				
				designer.SelectElement( newElement );
				transaction.Commit();
			}
			
			designer.GetToolboxService().SelectedToolboxItemUsed();
		}
		catch
		{
			// Any failure disposes the element via OnEnter.
			OnEnter();
			return;
		}
		
		end();
	}
	
	
	public override void OnEnter()
	{
		newElement?.Dispose();
		
		end();
	}
	
	void end()
	{
		newElement = null;

		designer.GetDesignSurface().Capture = false;
		designer.GetDesignSurface().Resume();

		designer.SetLastBounds( FRectangle.Empty );

		// With no item still selected, the tool falls back to select; otherwise it returns to
		// toolbox placement.
		if( designer.GetToolboxService().GetSelectedToolboxItem() == null )
		{
			SwitchTo( SelectStateId );
			return;
		}
		
		SwitchTo( ToolboxStateId );
	}
}
