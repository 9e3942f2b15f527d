/*
 * Rotates the selection around the drag offset. The angle of the vector from that pivot to the
 * mouse becomes the bounds angle, snapping to multiples of 90 near them and to 15-degree steps
 * while Shift is held. Each move resets every selected element to its saved transformation, by
 * selection-order index, and then applies the rotation. A single selected element gets the angle
 * directly. With several, each turns by the difference from the starting selection rotation, and
 * its translation is moved so it turns about the pivot.
 */
using System;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Point = System.Drawing.Point;

sealed class RotateTool : TransformToolBase
{
	public RotateTool( RootDesigner designer ) : base( designer ) {}

	
	protected override string GetName()
	{
		return "Rotate";
	}
	
	
	/// <summary>
	/// The angle counts as changed once the bounds angle differs from the value read at activation.
	/// </summary>
	protected override bool HasAngleChanged()
	{
		return designer.GetBoundsAngle() != rotation;
	}
	
	/// <summary>
	/// True when exactly one element is selected.
	/// </summary>
	bool overObject;
	float rotation;
	EditMode lastEditMode;
	/// <summary>
	/// Pivot-to-mouse vector, replaced by a unit vector when the angle is constrained.
	/// </summary>
	Vector delta;
	
	protected override void OnActivate()
	{
		base.OnActivate();
		
		overObject = designer.GetSelectionCount() == 1;

		lastEditMode = designer.GetEditMode();
		if( !overObject && designer.GetEditMode() == EditMode.None )
			designer.SetEditMode( EditMode.Bounds );
		designer.SetSnapSuspended( true );
		designer.GetDesignSurface().Cursor = Cursors.Cross;
		
		old = designer.GetDragOffset();
		rotation = designer.GetSelectionRotation();
	}
	
	Vector old;
		
	public override void OnMouseMove( Point newMouseLocation ) 
	{
		delta = designer.ToChildPoint( (Vector) newMouseLocation ) - old;
		if( delta.IsEmpty )
			return;
		
		designer.SetBoundsAngle( (float) delta.DegreeAngle );

		// Snaps near multiples of 90. For example, 89.8 gives 90.05 % 90 = 0.05, which is within
		// 0.5, so the angle becomes 90.
		if( Math.Abs( (designer.GetBoundsAngle() + 0.25f) % 90f ) <= 0.5f )
			ConstrainTransformation( 90 );
		else if( (Control.ModifierKeys & Keys.Shift) != 0 )
			ConstrainTransformation( 15 );
		
		int index = default(int);
		RootDesigner.SelectedElementsView.SelectedElementEnumerator elements = designer.GetSelectionWrapper().GetSelectedEnumerator();
		while( elements.MoveNext() )
		{
			Element element = elements.CurrentElement();
			// The saved transformation is restored so rotations never stack across moves.
			element.Transformation = designer.GetTransformations()[index++];
			
			Transform( element );
		}
		
		designer.GetDesignSurface().RefreshControl();
	}
	
	void ConstrainTransformation( float constrainValue )
	{
		// Rounds to the nearest step. For example, 37 degrees with step 15 gives round(2.47) = 2,
		// so 30.
		float constrainedAngle = CoordMath.Round( designer.GetBoundsAngle() / constrainValue ) * constrainValue;
		delta = new Vector( 1, 0 ).Rotate( constrainedAngle );
		designer.SetBoundsAngle( constrainedAngle );
	}
	
	protected override void ApplyElementTransformation( Element element, Transformation transformation ) 
	{
		Transform( element );
	}
	
	void Transform( Element element )
	{
		FMatrix parentAncestor = element.GetParentToAncestorMatrix( designer.Picture );
		FMatrix inverse = parentAncestor.Inverse;
		
		Vector toParentAngle = inverse.TransformVector( delta );
		if( overObject )
		{
			// With a negative X scaling, the negated vector's angle is used.
			element.Rotation = (float) (element.Scaling.X >= 0 ? toParentAngle.DegreeAngle : toParentAngle.Negate().DegreeAngle);
			return;
		}
		
		// The relative turn is the parent-space mouse angle minus the starting rotation mapped
		// into parent space.
		float deltaToParentAngle = (float) (toParentAngle.DegreeAngle - inverse.TransformAngle( rotation ));
		element.Rotation += deltaToParentAngle;
		
		Vector transformationReference = element.TransformationReferencePoint;
		Vector newReferencingWindowLocation = inverse.TransformPoint( old );
		if( transformationReference != newReferencingWindowLocation )
		{
			transformationReference += element.Translation;
			// The reference point, in parent space plus translation, is rotated about the pivot,
			// and translation shifts by that displacement.
			element.Translation += transformationReference.Rotate( deltaToParentAngle, newReferencingWindowLocation ) - transformationReference;
		}
	}

	public override void OnDeactivate()
	{
		designer.SetEditMode( lastEditMode );
		base.OnDeactivate();
	}
}
