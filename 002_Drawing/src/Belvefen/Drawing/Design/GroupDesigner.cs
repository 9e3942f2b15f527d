/*
 * Designer for Group, built on ElementDesigner, that adds Ungroup and Apply Transformation verbs
 * and hides Location and Size from serialization. Changes to location, size, bounds or
 * transformation also raise a change notification for each element yielded by a
 * RecursiveElementIterator over the group's elements. Ungroup, the pending-transformation step and
 * DestroyElements run inside the caller's transaction, since the base Raise helpers act only
 * within one.
 */
using Belvefen.Drawing;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Designer for the Group class.
	/// </summary>
	public class GroupDesigner : ElementDesigner
	{
		#region Fields

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly DesignerVerbCollection verbs;

		/// <summary>
		/// The verb list is created in the constructor. This flag makes sure the root's save-bitmap
		/// verb is inserted at index 0 at most once, on the first Verbs get. If no root designer
		/// exists then, the verb is never added.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool updated;
		
		#endregion

		#region Factory Methods

		/// <summary>
		/// Default constructor.
		/// </summary>
		public GroupDesigner()
		{
			verbs = new DesignerVerbCollection(new DesignerVerb[]{
					new DesignerVerb("Ungroup", OnUngroup),
					new DesignerVerb("Apply Transformation", OnCompositeTransform)
					});
		}

		private Group GetOwnerGroup()
		{
            return (Group)Component;
		}

		#endregion
		#region Designer Overrides

		/// <exclude/>
		public override DesignerVerbCollection Verbs
		{
			get
			{
				if (!updated)
				{
					RootDesigner r = RootDesigner;
					if (r != null)
					{
						verbs.Insert(0, r.saveBitmapVerb);
					}
					updated = true;
				}
				return verbs;
			}
		}
		/// <exclude/>
		public override ICollection AssociatedComponents 
		{
			get 
			{ 
				// This exposes the group's members as components associated with the group for the
				// design host.
				return GetOwnerGroup().Elements;
			}
		}

		#endregion
		#region Bounds Access

		/// <summary>
		/// Gets or sets the base point of the element in the coordinate system of its parent Group.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Vector Location
		{
			get
			{
                return GetOwnerGroup().Location;
			}
			set
			{
                if (GetOwnerGroup().Location == value)
				{
					return;
				}

				// Only the member elements are notified here, not the group itself.
				RaiseChanging();
				GetOwnerGroup().Location = value;
				RaiseChanged();
			}
		}

		/// <summary>
		/// Gets or sets the nominal size of the element.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FSize Size
		{
			get
			{
                return GetOwnerGroup().Size;
			}
			set
			{
                Group group = GetOwnerGroup();
                if (group.Size == value)
				{
					return;
				}
				RaiseChanging();
				group.Size = value;
				RaiseChanged();
			}
		}

		#endregion

		#region Element Methods

		internal override FRectangle GetRelativeBounds2()
		{
			return GetOwnerGroup().GetRelativeBounds(RootPicture);
		}

		internal override void SetRelativeBounds_(FRectangle value)
		{
			FRectangle oldBounds = GetOwnerGroup().GetRelativeBounds(RootPicture);

			if (value == oldBounds) 
			{
				return;
			}

			Transformation transformation = GetOwnerGroup().Transformation;

			// The group gets one whole-component Changing, then each member gets one, before the
			// bounds are applied.
			RaiseComponentChanging();
			RaiseChanging();
			GetOwnerGroup().SetRelativeBounds(value, RootPicture);
			RaiseChanged();

			if (transformation.Scaling != GetOwnerGroup().Scaling)
			{
				RaiseComponentChanged("Scaling");
			}
			if (transformation.Shearing != GetOwnerGroup().Shearing)
			{
				RaiseComponentChanged("Shearing");
			}
			if (transformation.Rotation != GetOwnerGroup().Rotation)
			{
				RaiseComponentChanged("Rotation");
			}
			if (transformation.Translation != GetOwnerGroup().Translation)
			{
				RaiseComponentChanged("Translation");
			}
		}

		internal override void SetRelativeLocation_(Vector value)
		{
			RaiseComponentChanging();
			RaiseChanging();
			Group group = GetOwnerGroup();

			// With a Translate reference on a transformed group, the offset is first mapped
			// through the inverse matrix. For example, under a uniform scale of 2 an offset of
			// (10, 0) becomes (5, 0).
			if (group.IsTransformed && group.TransformationReference.Type == TransformationReferenceType.Translate)

			{
				FMatrix matrix = group.Matrix;
				matrix = matrix.Inverse;
				value = matrix.TransformVector(value);
			}

			Group innerGroup = GetOwnerGroup();
			// Here the value is an offset added to Location, whereas the base class passes it to
			// ChangeRelativeLocation.
			innerGroup.Location += value;
			RaiseChanged();
		}

		private void RaiseChanging()
		{
            var elements = new RecursiveElementIterator(GetOwnerGroup().Elements);
			foreach (Element element in elements)
			{
				RaiseComponentChanging(element);
			}
		}

        private void RaiseChanged()
        {
            var elements = new RecursiveElementIterator(GetOwnerGroup().Elements);
            foreach (Element element in elements)
            {
                RaiseComponentChanged(element);
            }
        }

        #endregion

        #region Customized Property Associations

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
		protected override void PreFilterProperties(System.Collections.IDictionary properties)
		{
			base.PreFilterProperties(properties);

			if (properties == null)
			{
				return;
			}

			Type t = typeof(GroupDesigner);

			properties["Location"] = TypeDescriptor.CreateProperty(t, (PropertyDescriptor)properties["Location"], DesignerSerializationVisibilityAttribute.Hidden);
			properties["Size"] = TypeDescriptor.CreateProperty(t, (PropertyDescriptor)properties["Size"], DesignerSerializationVisibilityAttribute.Hidden);
		}

		#endregion
		#region Commands

		/// <summary>
		/// Members are copied before Ungroup destroys the group, so they can be selected
		/// afterwards, replacing the current selection.
		/// </summary>
		private void OnUngroup(object sender, EventArgs e)
		{
			using (DesignerTransaction dT = CreateTransaction("Ungroup"))
			{
				ArrayList newItems = new ArrayList();
                Group group = GetOwnerGroup();
                newItems.AddRange(group.Elements);
				ISelectionService selSvc = SelectionService;
				Ungroup();
				selSvc.SetSelectedComponents(newItems, SelectionTypes.Replace);
				dT.Commit();
			}
		}

		internal void Ungroup()
		{
			// The pending transformation is applied first. Then Elements changes are raised on
			// both the group and its parent before the group component is destroyed.
			ApplyPendingTransformation();
			Composite parentComposite = GetOwnerGroup().Parent;
			RaiseComponentChanging("Elements");
			RaiseComponentChanging(parentComposite, "Elements");
            var group = GetOwnerGroup();
            group.Ungroup();
			RaiseComponentChanged("Elements");
			RaiseComponentChanged(parentComposite, "Elements");
            DesignerHost.DestroyComponent(group);
		}

        private void OnCompositeTransform(object sender, EventArgs e)
		{
			if (!GetOwnerGroup().IsTransformed)
			{
				return;
			}
			
			using (DesignerTransaction dT = CreateTransaction("Apply Transformation"))
			{
				ApplyPendingTransformation();
				dT.Commit();
			}
		}

		internal void ApplyPendingTransformation()
		{
			// The transformation is captured before it is applied, so the flags below describe
			// what was applied. An identity transformation returns with no events.
			Transformation transform = GetOwnerGroup().Transformation;
			
			if (transform.IsIdentity)
			{
				return;
			}

			RaiseComponentChanging();
			RaiseChanging();
			GetOwnerGroup().ApplyTransformation();
			RaiseChanged();

			if (transform.IsRotated)
			{
				RaiseComponentChanged("Rotation");
			}
			if (transform.IsScaled)
			{
				RaiseComponentChanged("Scaling");
			}
			if (transform.IsSheared)
			{
				RaiseComponentChanged("Shearing");
			}
			if (transform.IsTranslated)
			{
				RaiseComponentChanged("Translation");
			}
		}

		internal void DestroyElements()
		{
            // We must make a copy of the tree because when a child in the tree is destroyed, it no
            // longer exists in the Group and the tree changes under us while we iterate through it.

            var newComponents = new ArrayList(GetOwnerGroup().Elements.Count);
            newComponents.AddRange(GetOwnerGroup().Elements);
            IDesignerHost host = DesignerHost;
            foreach (Element element in newComponents)
            {
                // Each member is destroyed through the host from the copied list, not from the
                // live collection.
                host.DestroyComponent(element);
            }
        }
        #endregion
    }
}
