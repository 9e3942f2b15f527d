/*
 * Abstract base for fills. Subclasses supply opacity, brush creation and resolution against an
 * inherited fill, while this class keeps the link to the owning parent. A fill with a parent
 * forwards change notifications, displayed-fill lookup and sample rendering to that parent,
 * treated as a FillHost; a detached fill resolves or paints itself. The public ToBrush methods
 * return brushes the caller may dispose, cloning any brush that CreateBrush reports as shared.
 */
namespace Belvefen.Drawing.Styles
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using Belvefen.Drawing.Design;
	using Belvefen.Drawing.Styles.Design;

	[Serializable]
	[Editor("Belvefen.Drawing.Styles.Design.FillEditor, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c", typeof(System.Drawing.Design.UITypeEditor))]
	[TypeConverter(typeof(Belvefen.Drawing.Styles.Design.FillConverter))]
	public abstract class Fill : Appearance
	{
		/// <summary>
		/// Owner of this fill. It is null while detached, set through SetParent and cleared by
		/// Dispose.
		/// </summary>
		private IFillParent parent;

		internal abstract PenType GetPenType();

		public abstract float Opacity { get; set; }
		public abstract bool OpacityIsSet { get; }
		public abstract void ResetOpacity();

		public abstract bool Equivalent(Fill fill);
		internal abstract Fill ResolveFill(Fill inheritedFill, DrawContextBase context);
		internal abstract Brush CreateBrush(DrawContext context, BoundsSource source, out bool shared);

		protected Fill()
			: base()
		{
		}

		public override void Dispose()
		{
			this.parent = null;
		}

		internal IFillParent GetParent()
		{
			return this.parent;
		}

		/// <summary>Sets the new parent. Do not call this method unless you know what you are doing.</summary>
		/// <param name="parent">The new parent.</param>
		internal void SetParent(IFillParent parent)
		{
			// Reattaching to the same parent returns early, so OnParentAttached does not run
			// again.
			if (ReferenceEquals(this.parent, parent))
			{
				return;
			}

			// Moving between two non-null parents first invalidates the old one, which must be a
			// FillHost or the cast throws. Detaching with null skips this step.
			if (parent != null && this.parent != null)
			{
				//not ok to change parents, so existing parent should be removed first
				((FillHost)this.parent).InvalidateFill();
			}

			this.parent = parent;
			// Runs after every actual change of parent, including detaching to null.
			this.OnParentAttached();
		}

		internal override void AttachParent(IAppearanceParent parent)
		{
			this.SetParent(parent as IFillParent);
		}

		internal virtual void OnParentAttached()
		{
		}


		internal virtual bool IsParentOwned()
		{
			return false;
		}

		public bool IsInvisible
		{
			get
			{
				// Exact comparison: only an opacity of exactly 0 counts as invisible.
				return this.Opacity == 0;
			}
		}

		internal void NotifyChildChanged(ChangeKind kind)
		{
			// A detached fill drops change notifications.
			if (this.parent != null)
			{
				((IAppearanceParent)this.parent).ChildChanged(kind);
			}
		}

		public Fill GetDisplayedFill(Picture root)
		{
			// Detached fills handle this themselves. Without a root the caller gets a clone; with
			// one, the fill is resolved against the root picture's displayed fill.
			if (this.parent == null)
			{
				if (root == null)
				{
					return (Fill)this.Clone();
				}
				else
				{
					return this.ResolveFill(root.GetDisplayedFill(null), null);
				}
			}
			else
			{
				return ((FillHost)this.parent).GetDisplayedFill(root);
			}
		}

		public FRectangle DrawFillSample(Graphics graphics, FRectangle destination, Picture root, out ScalingTranslation transformation)
		{
			if (this.parent == null)
			{
				FRectangle output;
				try
				{
					// Scaling is applied to the graphics and the destination. The finally block
					// resets the transform even if painting throws.
					transformation = (ScalingTranslation)Picture.ApplyPictureScaling(graphics, root, ref destination);
					// The displayed fill is disposed right after painting.
					using (Fill displayedFill = this.GetDisplayedFill(root))
					{
						displayedFill.PaintRectangle(graphics, destination);
					}
					output = destination * transformation;
				}
				finally
				{
					Picture.ResetTransformPageUnitScale(graphics);
				}
				return output;
			}
			else
			{
				return ((FillHost)this.parent).RenderSample(graphics, destination, root, out transformation);
			}
		}

		internal void PaintRectangle(Graphics graphics, FRectangle rect)
		{
			// ToBrush returns a brush the caller owns, so disposing it here leaves any shared
			// brush intact.
			using (Brush brush = this.ToBrush(rect))
			{
				graphics.FillRectangle(brush, (RectangleF)rect);
			}
		}

		internal virtual Fill CloneForContext(DrawContextBase context)
		{
			return (Fill)this.Clone();
		}

		public Brush ToBrush()
		{
			bool shared;
			Brush brush = this.CreateBrush(null, BoundsSource.DefaultRectangle, out shared);
			// The brush from CreateBrush may be shared; then the caller gets a copy that it can
			// dispose.
			if (shared)
			{
				return (Brush)brush.Clone();
			}
			else
			{
				return brush;
			}
		}

		public virtual Brush ToBrush(FRectangle rectangle)
		{
			bool shared;
			// Works like ToBrush(), but asks CreateBrush for the CurrentRectangle bounds source.
			Brush brush = this.CreateBrush(null, BoundsSource.CurrentRectangle, out shared);
			if (shared)
			{
				return (Brush)brush.Clone();
			}
			else
			{
				return brush;
			}
		}
	}
}
