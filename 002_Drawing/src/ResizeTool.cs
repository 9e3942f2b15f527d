/*
 * Resizes the selection by dragging a bounds handle. The cursor state picks which corner or edge
 * follows the mouse while the opposite one stays fixed, and the new box becomes a
 * ScalingTranslation from the last bounds. On each move, every selected element is first restored
 * from what SaveElement recorded and then transformed, so scaling does not accumulate across
 * moves. SaveElement, RestoreElement and ClearSavedState keep three designer lists in selection
 * order. Page rectangles are indexed separately, counting only pictures that have a clip
 * rectangle. In Bounds edit mode, the drag offset and bounds angle follow the transform and are
 * put back on deactivation.
 */
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Point = System.Drawing.Point;

sealed class ResizeTool : TransformToolBase
{
	public ResizeTool( RootDesigner designer ) : base( designer ) {}
	
	protected override string GetName()
	{
		return "Resize";
	}
	
	
	protected override bool IsScaled()
	{
		return transformation.IsIdentity == false;
	}

	/// <summary>
	/// Maps the last bounds to the dragged box. Identity means nothing has been scaled, which is
	/// what IsScaled reports.
	/// </summary>
	ScalingTranslation transformation = ScalingTranslation.Identity;
	
	float rotationAngle;
	bool rotationIsSet;

	/// <summary>
	/// True when the last bounds have width (or height). A zero-size axis cannot be scaled from, so
	/// GetBounds collapses corner handles to edges, and snapping and the aspect lock skip that
	/// axis.
	/// </summary>
	bool xRelatedSizeIsSet;
	bool yRelatedSizeIsSet;
	/// <summary>
	/// Width divided by height, for example 200x100 gives 2. It is only computed when both axes are
	/// nonzero.
	/// </summary>
	float aspectRatio;
	
	protected override void OnActivate()
	{
		base.OnActivate();
		
		// In Bounds edit mode the drag offset and bounds angle are moved with the resize, so their
		// starting values are kept here and put back on deactivation.
		rotationIsSet = designer.GetEditMode() == EditMode.Bounds;
		if( rotationIsSet )
		{
			designer.SetSnapSuspended( false );
			designer.SetLastDragPoint( designer.GetDragOffset() );
			rotationAngle = designer.GetBoundsAngle();
		}
		
		xRelatedSizeIsSet = designer.GetLastBounds().Width != 0;
		yRelatedSizeIsSet = designer.GetLastBounds().Height != 0;
		if( xRelatedSizeIsSet && yRelatedSizeIsSet )
			aspectRatio = designer.GetLastBounds().Width / designer.GetLastBounds().Height;

		transformation = ScalingTranslation.Identity;
	}
	
	
	protected override void SaveElement( Element element ) 
	{
		base.SaveElement( element );
		// The appends must follow selection order, because RestoreElement reads these lists back
		// by position.
		designer.GetSnapRectangles().Add( element.Bounds );
		designer.GetTransformationReferences().Add( element.TransformationReference );
		
		Picture picture = element as Picture;
		// A page rectangle is stored only for a picture with a clip rectangle, hence the separate
		// clipRectangleIndex.
		if( picture != null && picture.ClipRectangleIsSet )
			designer.GetPageRectangles().Add( picture.ClipRectangle );
	}
	
	protected override void ClearSavedState() 
	{
		base.ClearSavedState();
		designer.GetSnapRectangles().Clear();
		designer.GetTransformationReferences().Clear();
		designer.GetPageRectangles().Clear();
	}


	protected override void RestoreElement( Element element, int boundsIndex, int clipRectangleIndex ) 
	{
		base.RestoreElement( element, boundsIndex, clipRectangleIndex );

		element.Bounds = designer.GetSnapRectangles()[boundsIndex];
		element.TransformationReference = designer.GetTransformationReferences()[boundsIndex];

		Picture picture = element as Picture;
		if( picture != null && picture.ClipRectangleIsSet )
			picture.ClipRectangle = designer.GetPageRectangles()[clipRectangleIndex];
	}
	
	
	public override void OnMouseMove( Point newMouseLocation ) 
	{
		FRectangle bounds = GetBounds( newMouseLocation );	
		// A box that collapses an axis which had size would give a zero scale. Such moves are
		// dropped and the previous preview stays.
		if( (bounds.Width == 0 && xRelatedSizeIsSet) || (bounds.Height == 0 && yRelatedSizeIsSet) )
			return;

		transformation = new ScalingTranslation( designer.GetLastBounds(), bounds );

		// boundsIndex advances for every element, clipRectangleIndex only after a clipped picture.
		// For example, selection [clipped picture, shape, clipped picture] reads bounds 0,1,2 and
		// clip rectangles 0 and 1.
		int boundsIndex = default(int);
		int clipRectangleIndex = default(int);
		
		Picture picture = designer.Picture;
		RootDesigner.SelectedElementsView.SelectedElementEnumerator elements = designer.GetSelectionWrapper().GetSelectedEnumerator();
		while( elements.MoveNext() )
		{
			Element element = elements.CurrentElement();
			// Restoring first makes each move scale from the saved bounds rather than from the
			// previous preview.
			RestoreElement( element, boundsIndex++, clipRectangleIndex );

			FRectangle elementBounds = element.GetRelativeBounds( picture );
			Transform( element, elementBounds, transformation * elementBounds );

			Picture elementPicture = element as Picture;
			if( elementPicture != null && elementPicture.ClipRectangleIsSet )
				++clipRectangleIndex;
		}
		
		if( rotationIsSet )
		{
			// The pivot and angle are derived from the values captured on activation, not from the
			// last preview.
			designer.SetDragOffset( transformation.TransformPoint( designer.GetLastDragPoint() ) );
			designer.SetBoundsAngle( transformation.TransformAngle( rotationAngle ) );
		}

		designer.GetDesignSurface().RefreshControl();
	}
	
	
	FRectangle GetBounds( Point newMouseLocation )
	{
		#region Edge Mode Adjustments
		// With zero width, corner handles become top or bottom edges; with zero height, they
		// become left or right. This changes the designer's cursor state for the rest of the drag.
		if( xRelatedSizeIsSet == false )
		{
			switch( designer.GetCursorState() )
			{
				case CursorState.TopLeft:
				case CursorState.TopRight:
					designer.SetCursorState( CursorState.Top );
					break;
				case CursorState.BottomLeft:
				case CursorState.BottomRight:
					designer.SetCursorState( CursorState.Bottom );
					break;
			}
		}
		else if( yRelatedSizeIsSet == false )
		{
			switch( designer.GetCursorState() )
			{
				case CursorState.TopRight:
				case CursorState.BottomRight:
					designer.SetCursorState( CursorState.Right );
					break;
				case CursorState.TopLeft:
				case CursorState.BottomLeft:
					designer.SetCursorState( CursorState.Left );
					break;
			}
		}
		#endregion
		
		Vector mouseLocation = ToCanvasPoint( newMouseLocation );
		FRectangle currentBounds = designer.GetLastBounds();
		FRectangle bounds = FRectangle.Empty;
		
		#region determine base bounds
		// Each case passes the moving point and the fixed opposite corner. For an edge handle, one
		// coordinate of the moving point comes from the current bounds. For example, Top uses
		// (Left, mouse Y) against RightBottom, so only the top edge moves. An unlisted state
		// leaves FRectangle.Empty.
		switch( designer.GetCursorState() )
		{
			case CursorState.TopLeft:
				bounds = CalculateBounds( mouseLocation, currentBounds.RightBottom, (Vector) newMouseLocation );
				break;
			case CursorState.Top:
				bounds = CalculateBounds( new Vector( currentBounds.Left, mouseLocation.Y ), currentBounds.RightBottom, (Vector) newMouseLocation );
				break;
			case CursorState.TopRight:
				bounds = CalculateBounds( mouseLocation, currentBounds.LeftBottom, (Vector) newMouseLocation );
				break;
			case CursorState.Left:
				bounds = CalculateBounds( new Vector( mouseLocation.X, currentBounds.Top ), currentBounds.RightBottom, (Vector) newMouseLocation );
				break;
			case CursorState.Right:
				bounds = CalculateBounds( new Vector( mouseLocation.X, currentBounds.Bottom ), currentBounds.Location, (Vector) newMouseLocation );
				break;
			case CursorState.BottomLeft:
				bounds = CalculateBounds( mouseLocation, currentBounds.RightTop, (Vector) newMouseLocation );
				break;
			case CursorState.Bottom:
				bounds = CalculateBounds( new Vector( currentBounds.Right, mouseLocation.Y ), currentBounds.Location, (Vector) newMouseLocation );
				break;
			case CursorState.BottomRight:
				bounds = CalculateBounds( mouseLocation, currentBounds.Location, (Vector) newMouseLocation );
				break;
		}
		#endregion

		return bounds;
	}
	
	
	FRectangle CalculateBounds( Vector mouse, Vector presetPoint, Vector newMouseLocation )
	{
		#region snapping
		// If the moving coordinate snapped onto the fixed one, it is pushed one snap distance
		// toward the side newMouseLocation lies on. Example: preset X 100, snapped X 100,
		// newMouseLocation X 97, distance 10 gives X 90.
		if( designer.GetGridSettings().HasSnappedPoints() )
		{
			if( mouse.X == presetPoint.X && xRelatedSizeIsSet )
			{
				mouse.X += Sign( newMouseLocation.X - presetPoint.X, designer.GetGridSettings().GetSnappedPointsDistance().Width );
			}
			if( mouse.Y == presetPoint.Y && yRelatedSizeIsSet )
			{
				mouse.Y += Sign( newMouseLocation.Y - presetPoint.Y, designer.GetGridSettings().GetSnappedPointsDistance().Height );
			}
		}
		#endregion
		#region binding to ascpect ratio
		// Shift keeps the original aspect ratio around the fixed corner, but only if both axes had
		// size.
		if( (Control.ModifierKeys & Keys.Shift) != 0 && xRelatedSizeIsSet && yRelatedSizeIsSet )
			CoordMath.ConstrainAspect( aspectRatio, presetPoint, ref mouse );
		#endregion
		return new FRectangle( mouse, presetPoint );
	}
	
	/// <summary>
	/// Returns value signed like f; zero counts as positive.
	/// </summary>
	static float Sign( float f, float value )
	{
		if( f >= 0 )
			return value;
		
		return -value;
	}
	
	protected override void ApplyElement( Element element, int boundsIndex, int clipRectangleIndex ) 
	{
		// The element is always restored first, so an unscaled tool leaves it in its saved state.
		RestoreElement( element, boundsIndex, clipRectangleIndex );
		if( IsScaled() == false )
			return;

		FRectangle elementBounds = element.GetRelativeBounds( designer.Picture );
		Transform( element, elementBounds, transformation * elementBounds );
	}
	
	
	public override void OnDeactivate()
	{
		// Puts back the drag offset and bounds angle captured on activation, undoing the live
		// preview of them.
		if( rotationIsSet )
		{
			designer.SetDragOffset( designer.GetLastDragPoint() );
			designer.SetBoundsAngle( rotationAngle );
		}
		base.OnDeactivate();
	}


	protected override void ResetState()
	{
		// Clears the last bounds, transformation and cursor state before the base reset runs.
		designer.SetLastBounds( FRectangle.Empty );
		transformation.Reset();
		designer.SetCursorState( CursorState.None );
		base.ResetState();
	}
}
