using System.ComponentModel;

namespace Belvefen.Drawing
{
	/// <summary>
	/// A Composite that gathers child elements so they can be moved, sized, transformed and styled
	/// together. Its Bounds are the union of the children's transformed bounds, in the group's own
	/// coordinate system, which is also the children's.
	/// </summary>
	[Designer("Belvefen.Drawing.Design.GroupDesigner, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c")]
	public sealed class Group : Composite
	{
		/// <summary>
		/// Union of the children's transformed bounds, valid while boundsStale is false.
		/// </summary>
		private FRectangle bounds;
		private bool boundsStale = true;

		/// <summary>
		/// Initializes a new, empty Group.
		/// </summary>
		public Group()
		{
		}

		/// <summary>
		/// Copies the group with a clone of every child.
		/// </summary>
		private Group(Group original)
			: base(original)
		{
		}

		protected override Element CloneCore()
		{
			return new Group(this);
		}

		/// <summary>
		/// Recomputes the cached bounds from the children when a change has made them stale.
		/// </summary>
		internal override void EnsureBounds()
		{
			if (!boundsStale)
				return;
			// ResetTextAppearance2 returns the union and sets boundsValid to whether any child
			// contributed.
			bounds = ResetTextAppearance2();
			boundsStale = false;
		}

		/// <summary>
		/// Children are placed in the group's coordinate system, so only the group's own
		/// transformation lies between them and the parent.
		/// </summary>
		public override FMatrix GetChildToParentMatrix()
		{
			return Matrix;
		}

		/// <summary>
		/// Handles the group's own changes and those its children pass up, the way Picture does:
		/// AdvanceStateDetailed also accepts the child kinds, which AdvanceState would reject.
		/// </summary>
		internal override void NotifyChange(ChangeKind change)
		{
			ThrowIfInDisplayPass();
			// Any change, including one passed up from a child, may move the children, so the
			// cached union is recomputed on the next read, and a transformation reference that
			// follows the bounds is resolved again.
			boundsStale = true;
			RefreshTransformCache();
			ChangeKind parentChange;
			bool register, invalidateDisplay;
			if (elementState.AdvanceStateDetailed(change, out parentChange, out register, out invalidateDisplay))
			{
				if (parentComposite != null)
					parentComposite.ApplyChildChange(this, parentChange, register);
			}
		}

		/// <summary>
		/// Gets or sets the upper-left corner of the group. Setting it moves every child by the same
		/// offset.
		/// </summary>
		public override Vector Location
		{
			get
			{
				return Bounds.Location;
			}
			set
			{
				Vector delta = value - Location;
				if (delta.IsEmpty)
					return;
				// ChangeRelativeLocation moves each child's rendered bounds by exactly delta, also
				// for children with an absolute transformation reference.
				for (int i = 0; i < Children.Count; i++)
					Children[i].ChangeRelativeLocation(delta, this);
			}
		}

		/// <summary>
		/// Gets or sets the size of the group. Setting it scales the children about the group's
		/// Location.
		/// </summary>
		public override FSize Size
		{
			get
			{
				return Bounds.Size;
			}
			set
			{
				FRectangle current = Bounds;
				if (current.Size == value)
					return;
				Check.Argument(value.Height >= 0 && value.Width >= 0, "value", "Neither Height nor Width may be less than 0.");
				MapChildren(current, new FRectangle(current.Location, value));
			}
		}

		/// <summary>
		/// Gets or sets the bounds of the group. Setting them moves and scales the children so their
		/// union fills the new bounds.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override FRectangle Bounds
		{
			get
			{
				EnsureBounds();
				return bounds;
			}
			set
			{
				FRectangle current = Bounds;
				if (current == value)
					return;
				Check.Argument(value.Height >= 0 && value.Width >= 0, "value", "Neither Height nor Width may be less than 0.");
				MapChildren(current, value);
			}
		}

		/// <summary>
		/// Maps each child's transformed bounds from the current group bounds onto the target. An
		/// axis of zero extent cannot be scaled, so an empty group or a group with no width or height
		/// is only moved.
		/// </summary>
		private void MapChildren(FRectangle current, FRectangle target)
		{
			if (current.Width == 0 || current.Height == 0)
			{
				Location = target.Location;
				return;
			}
			ScalingTranslation mapping = new ScalingTranslation(current, target);
			if (mapping.IsIdentity)
				return;
			for (int i = 0; i < Children.Count; i++)
			{
				Element child = Children[i];
				child.SetRelativeBounds(mapping.TransformRectangle(child.GetRelativeBounds(this)), this);
			}
		}

		/// <summary>
		/// Moves the group's transformation into its children and resets the group's own
		/// transformation, so the children keep their rendered geometry.
		/// </summary>
		public void ApplyTransformation()
		{
			if (!IsTransformed)
				return;
			FMatrix matrix = Matrix;
			for (int i = 0; i < Children.Count; i++)
				Children[i].TransformBy(matrix);
			ResetTransformation();
		}

		/// <summary>
		/// Moves the children into the group's parent, at the group's position in the drawing order,
		/// and removes the group from its parent. The group's transformation is applied to the
		/// children first, so they keep their rendered geometry.
		/// </summary>
		public void Ungroup()
		{
			Composite parent = Parent;
			Check.Operation(parent != null, "A Group without a Parent cannot be ungrouped.");
			ApplyTransformation();
			int position = parent.Elements.IndexOf(this);
			Element[] children = new Element[Children.Count];
			for (int i = 0; i < children.Length; i++)
				children[i] = Children[i];
			for (int i = 0; i < children.Length; i++)
			{
				Children.Remove(children[i]);
				// Each child goes just above the previous one, so the order is kept and the
				// children sit where the group was.
				parent.Elements.Insert(position + i, children[i]);
			}
			parent.Elements.Remove(this);
		}

		/// <summary>
		/// Draws the children: all of them when the outer boundary is pending, otherwise only those
		/// queued on the prepare list by the group's property nodes.
		/// </summary>
		internal sealed override void Draw(DrawContext dc)
		{
			ElementFlags flags = dc.ComposeFlags(elementState);
			dc.SetPrepareDrawList(null);
			try
			{
				elementState.SetDetachedMode(true);
				this.RenderProperties(dc);
				ElementGroup prepareList = dc.GetPrepareDrawList();
				// When no boundary is pending, queued draw states are cleared and no children are
				// drawn.
				if (!flags.IsBoundaryPending())
				{
					if (prepareList != null)
					{
						for (int count = prepareList.GetCount(), i = 0; i < count; i++)
							prepareList[i].ClearDrawState();
					}
					return;
				}
				if (flags.IsSpanBound() && !pixelBounds.IsEmpty)
					pixelBounds.Offset(dc.DeviceTranslationX, dc.DeviceTranslationY);
				if (flags.IsOuterBoundary())
				{
					for (int count = Children.Count, i = 0; i < count; i++)
						Children[i].Draw(dc);
				}
				else if (prepareList != null)
				{
					for (int count = prepareList.GetCount(), i = 0; i < count; i++)
						prepareList[i].Draw(dc);
				}
				if (prepareList != null && !prepareList.IsEmpty())
				{
					System.Drawing.Rectangle groupBounds = prepareList.GetBounds();
					if (flags.IsSpanBound())
						groupBounds.Offset(dc.DeviceTranslationX, dc.DeviceTranslationY);
					dc.GetClipRegionState().ClipTo(groupBounds);
				}
			}
			finally
			{
				this.PrepareProperties(dc);
				elementState.ClearTransient();
				dc.ClearFlags();
			}
		}

		/// <summary>
		/// Lets each child prepare its drawing and, when the group's pixel bounds are being
		/// rebuilt, collects them from the children's pixel bounds.
		/// </summary>
		internal sealed override bool CanDraw(DrawContext dc)
		{
			ElementFlags flags = dc.ComposeInverseFlags(elementState);
			bool draw = true;
			try
			{
				elementState.SetDetachedMode(true);
				this.DrawProperties(dc);
				bool useClipping = true;
				if (flags.IsPathBased())
					dc.EnterEmptyPixelBounds();
				else if (flags.IsPrimaryRegion())
				{
					// The children are visited only if the group is not wholly outside the clip
					// region.
					useClipping = dc.IntersectsClipRegion(pixelBounds);
				}

				int count = Children.Count;
				if (flags.IsDetailRegion() & useClipping || flags.IsPathBased())
				{
					try
					{
						for (int i = 0; i < count; i++)
						{
							if (!Children[i].CanDraw(dc))
							{
								draw = false;
								break;
							}
						}
					}
					catch
					{
						draw = false;
					}
				}
				else if (elementState.HasAnyPrimaryPending())
				{
					for (int i = 0; i < count; i++)
						Children[i].EndPass();
				}

				if (flags.IsPathBased())
					pixelBounds = dc.GetParentPixelBounds();
			}
			finally
			{
				if (flags.IsPathBased())
					dc.ExitPixelBounds();
				if (flags.IsPartialPathBased())
					dc.SetParentPixelBounds(pixelBounds);
				this.FinishProperties(dc);
				elementState.ClearHover();
				dc.ClearFlags();
			}
			return draw;
		}
	}
}
