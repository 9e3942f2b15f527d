/*
 * Shears the selection along the direction of the selection rotation. The shear of the
 * pivot-to-mouse vector against that direction becomes the new skew, and its difference from the
 * starting skew is applied. Each move restores every selected element's saved transformation by
 * index before shearing. Elements whose parent chain scales unequally, or whose rotation differs
 * from the selection rotation, are sheared by a relative matrix about the drag offset. The others
 * get their Shearing changed and their translation shifted.
 */
using System;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Point = System.Drawing.Point;

sealed class ShearTool : TransformToolBase
{
	public ShearTool( RootDesigner designer ) : base( designer ) {}
	
	
	protected override string GetName()
	{
		return "Shear";
	}
	
	
	protected override bool HasShearChanged()
	{
		return deltaSkew != 0;	
	}
	
	
	Vector current;
	EditMode lastEditMode;
	/// <summary>
	/// Shear of the selection at activation, measured against baseVector.
	/// </summary>
	float baseSkew;
	/// <summary>
	/// Applied change of shear; HasShearChanged is true while it is nonzero.
	/// </summary>
	float deltaSkew;
	Vector baseVector;
	/// <summary>
	/// Set when the skew snaps to zero with a single selection; Transform then sets Shearing to 0.
	/// </summary>
	bool resetShear;

	protected override void OnActivate()
	{
		base.OnActivate();

		lastEditMode = designer.GetEditMode();
		if( designer.GetSelectionCount() != 1 && designer.GetEditMode() == EditMode.None )
			designer.SetEditMode( EditMode.Bounds );
		designer.SetSnapSuspended( true );
		designer.GetDesignSurface().Cursor = Cursors.Cross;
		
		current = designer.GetDragOffset();
		
		baseVector = new Vector( 1, 0 ).Rotate( designer.GetSelectionRotation() );
		baseSkew = new Vector( 1, 0 ).Rotate( designer.GetSelectionShear() ).GetShear( baseVector );

		deltaSkew = 0;
	}
		
	
	public override void OnMouseMove( Point newMouseLocation ) 
	{
		Vector delta = designer.ToChildPoint( (Vector) newMouseLocation ) - current;
		if( delta.IsEmpty )
			return;
		
		float newSkewAngle = delta.GetShear( baseVector );

		// Skews beyond 30 are ignored and the previous preview stays.
		if( Math.Abs( newSkewAngle ) > 30 )
			return;

		// Values within 0.008 snap to exactly zero.
		if( Math.Abs( newSkewAngle ) <= 0.008f )
		{
			newSkewAngle = 0;
			if( designer.GetSelectionCount() == 1 )
				resetShear = true;
		}
		else
			resetShear = false;

		// For example, a base of 5 and a new skew of 12 give a delta of 7.
		deltaSkew = newSkewAngle - baseSkew;

		int index = default(int);
		RootDesigner.SelectedElementsView.SelectedElementEnumerator elements = designer.GetSelectionWrapper().GetSelectedEnumerator();
		while( elements.MoveNext() )
		{
			Element element = elements.CurrentElement();
			element.Transformation = designer.GetTransformations()[index++];
			
			Transform( element );
		}
		
		designer.GetDesignSurface().RefreshControl();
	}
	

	protected override void ApplyElementTransformation( Element element, Transformation transformation ) 
	{
		Transform( element );
	}

	void Transform( Element element )
	{
		bool overObject = false;
		FMatrix parentAncestor = element.GetParentToAncestorMatrix( designer.Picture );
		if( parentAncestor.IsUnequalScale )
			overObject = true;

		FMatrix transform = element.Matrix * parentAncestor;
		if( !overObject && (float) transform.RotationAngle != designer.GetSelectionRotation() )
			overObject = true;
		
		if( overObject )
		{
			// Moves the pivot to the origin, unrotates, shears X by deltaSkew, then rotates and
			// moves back. This shears along the selection's direction about the pivot.
			FMatrix relShear = FMatrix.Identity;
	
			relShear = relShear.Translate( - designer.GetDragOffset() );
			relShear = relShear.Rotate( -designer.GetSelectionRotation() );
			relShear = relShear.Shear( deltaSkew, 0 );
			relShear = relShear.Rotate( designer.GetSelectionRotation() );
			relShear = relShear.Translate( designer.GetDragOffset() );
			
			element.TransformByRelativeMatrix( relShear, designer.Picture );	
			
			return;
		}
		
		if( resetShear )
			element.Shearing = 0;
		else
			element.Shearing += deltaSkew;
					
		#region Show the effects of the transformation graphically
		Vector transformationReference = element.TransformationReferencePoint;
		
		FMatrix inverse = parentAncestor.Inverse;
		Vector newReferencingWindowLocation = inverse.TransformPoint( designer.GetDragOffset() );
		
		if( transformationReference != newReferencingWindowLocation )
		{
			transformationReference += element.Translation;

			Vector elementVector = new Vector( 1, 0 ).Rotate( element.Rotation );
			Vector elementPerpendicular = elementVector.Perpendicular;
			
			// Distance from the reference point to the pivot along the element's perpendicular.
			// Translation moves back along the element direction by that distance times deltaSkew.
			double oldDistance = newReferencingWindowLocation.Dot( elementPerpendicular ) - transformationReference.Dot( elementPerpendicular );
			Vector deformation = elementVector * oldDistance * deltaSkew;
			element.Translation -= deformation;
			
		}
		#endregion
	}
	
	
	public override void OnDeactivate()
	{
		designer.SetEditMode( lastEditMode );
		base.OnDeactivate();
	}
}
