namespace Belvefen.Drawing.Styles
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Runtime.Serialization;

	/// <summary>
	/// Base class of the appearances that paint with a <see cref="Styles.Fill"/>:
	/// <see cref="Stroke"/> and <see cref="TextAppearance"/>. The fill is owned by this object,
	/// which reports the fill's changes to its own parent.
	/// </summary>
	[Serializable]
	public abstract class FillParent : Appearance, ISerializable, IFillParent, FillHost, IAppearanceParent
	{
		private Fill fill;

		internal FillParent()
		{
		}

		/// <summary>
		/// Starts with a solid fill of the specified color.
		/// </summary>
		internal FillParent(Color color)
		{
			this.SetFill(new SolidFill(color));
		}

		/// <summary>
		/// Starts with the specified fill, which becomes owned by this object.
		/// </summary>
		internal FillParent(Fill fill)
		{
			this.SetFill(fill);
		}

		/// <summary>
		/// Restores the fill written by <see cref="GetObjectData"/>.
		/// </summary>
		internal FillParent(SerializationInfo info, StreamingContext context)
		{
			this.fill = info.GetValue("fill", typeof(Fill)) as Fill;
		}

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			this.GetObjectData(info, context);
		}

		/// <summary>
		/// Writes the state; subclasses add their own values after calling this.
		/// </summary>
		internal virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("fill", this.fill);
		}

		/// <summary>Returns the color used when no solid fill color is set.</summary>
		internal abstract Color GetDefaultColor();

		/// <summary>Reports a change of this object, or of its fill, to the parent.</summary>
		internal abstract void NotifyChanged(ChangeKind kind);

		/// <summary>
		/// Returns the fill as displayed under the given root, with inherited values resolved.
		/// </summary>
		public abstract Fill GetDisplayedFill(Picture root);

		/// <summary>
		/// Draws a sample of the displayed fill; see <see cref="Fill.DrawFillSample"/>.
		/// </summary>
		internal abstract FRectangle RenderSample(Graphics graphics, FRectangle destination, Picture root, out ScalingTranslation scaling);

		/// <summary>
		/// Gets or sets the fill. Null means not set, so the fill is inherited. A fill owned by
		/// another object is taken from it.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Fill Fill
		{
			get
			{
				return this.fill;
			}
			set
			{
				if (ReferenceEquals(this.fill, value))
				{
					return;
				}
				this.SetFill(value);
				this.NotifyChanged(ChangeKind.FillAppearance);
			}
		}

		/// <summary>
		/// Replaces the fill without raising a change notice.
		/// </summary>
		internal void SetFill(Fill value)
		{
			if (ReferenceEquals(this.fill, value))
			{
				return;
			}
			Fill old = this.fill;
			this.fill = value;
			// The old fill is detached only if it still points here.
			if (old != null && ReferenceEquals(old.GetParent(), this))
			{
				old.SetParent(null);
			}
			if (value != null)
			{
				value.SetParent(this);
			}
		}

		/// <summary>
		/// Gets whether a fill is set.
		/// </summary>
		[Browsable(false)]
		public bool FillIsSet
		{
			get { return this.fill != null; }
		}

		internal bool ShouldSerializeFill()
		{
			return this.FillIsSet;
		}

		/// <summary>
		/// Unsets the fill.
		/// </summary>
		public void ResetFill()
		{
			this.Fill = null;
		}

		/// <summary>
		/// Gets or sets the color of a solid fill. Without a solid fill color the default color
		/// is returned; setting a color keeps the opacity of an existing solid fill and replaces
		/// any other fill with a new <see cref="SolidFill"/>.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color Color
		{
			get
			{
				SolidFill solidFill = this.fill as SolidFill;
				if (solidFill != null && solidFill.ColorIsSet)
				{
					return solidFill.Color;
				}
				return this.GetDefaultColor();
			}
			set
			{
				SolidFill solidFill = this.fill as SolidFill;
				if (solidFill != null)
				{
					// The fill reports the change through ChildChanged.
					solidFill.Color = value;
				}
				else
				{
					this.Fill = new SolidFill(value);
				}
			}
		}

		internal bool ShouldSerializeColor()
		{
			SolidFill solidFill = this.fill as SolidFill;
			return solidFill != null && solidFill.ColorIsSet;
		}

		/// <summary>
		/// Gets or sets the opacity of the fill; 1 when no fill is set. Setting it without a fill
		/// sets a new <see cref="SolidFill"/> whose color stays unset.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float Opacity
		{
			get { return this.fill == null ? 1f : this.fill.Opacity; }
			set
			{
				if (this.fill != null)
					this.fill.Opacity = value;
				else
					this.Fill = new SolidFill(value);
			}
		}

		/// <summary>
		/// Gets whether nothing would be visible: the fill is set and fully transparent.
		/// </summary>
		[Browsable(false)]
		public virtual bool IsInvisible
		{
			get { return this.fill != null && this.fill.IsInvisible; }
		}

		/// <summary>
		/// Gets whether a brush made from this object depends on its owner, so it must be made
		/// again for every owner.
		/// </summary>
		internal virtual bool HasContent()
		{
			return this.fill != null && this.fill.IsParentOwned();
		}

		/// <summary>
		/// Gets whether no property is set.
		/// </summary>
		public override bool IsDefault
		{
			get { return !this.FillIsSet; }
		}

		/// <summary>
		/// Unsets the fill.
		/// </summary>
		public override void Reset()
		{
			this.ResetFill();
		}

		/// <summary>
		/// Keeps the fill only when the other object has a fill of the same type; the fills are
		/// then intersected.
		/// </summary>
		public override void Intersect(Appearance appearance)
		{
			FillParent other = (FillParent)appearance;
			if (this.fill == null)
			{
				return;
			}
			if (other.fill == null || other.fill.GetType() != this.fill.GetType())
			{
				this.ResetFill();
				return;
			}
			this.fill.Intersect(other.fill);
		}

		/// <summary>
		/// Rescales the coordinates of the fill.
		/// </summary>
		public override void ScaleCoordinates(Scaling scaling)
		{
			base.ScaleCoordinates(scaling);
			if (this.fill != null)
			{
				this.fill.ScaleCoordinates(scaling);
			}
		}

		internal override void ReleaseCachedImage()
		{
			if (this.fill != null)
			{
				this.fill.ReleaseCachedImage();
			}
		}

		/// <summary>
		/// Compares the fills: both unset, or both set and equivalent.
		/// </summary>
		internal bool Equivalent(FillParent other)
		{
			if (other == null)
			{
				return false;
			}
			if (this.FillIsSet != other.FillIsSet)
			{
				return false;
			}
			return !this.FillIsSet || this.fill.Equivalent(other.fill);
		}

		/// <summary>
		/// Gives result the fill displayed when this object is applied over child: a fill set here
		/// is resolved against the child's fill, otherwise the child's fill is copied.
		/// </summary>
		internal void ActualAppearance(FillParent child, FillParent result, DrawContextBase context)
		{
			if (this.FillIsSet)
			{
				if (child != null && child.FillIsSet)
				{
					result.SetFill(this.fill.ResolveFill(child.fill, context));
				}
				else
				{
					result.SetFill(context == null ? (Fill)this.fill.Clone() : this.fill.CloneForContext(context));
				}
			}
			else if (child != null && child.FillIsSet)
			{
				result.SetFill(context == null ? (Fill)child.fill.Clone() : child.fill.CloneForContext(context));
			}
		}

		#region FillHost and IAppearanceParent
		void FillHost.InvalidateFill()
		{
			// The fill has already switched to its new owner, so it is only forgotten here.
			this.fill = null;
			this.NotifyChanged(ChangeKind.FillAppearance);
		}

		FRectangle FillHost.RenderSample(Graphics graphics, FRectangle bounds, Picture root, out ScalingTranslation scaling)
		{
			return this.RenderSample(graphics, bounds, root, out scaling);
		}

		void IAppearanceParent.ChildChanged(ChangeKind change)
		{
			this.NotifyChanged(change);
		}
		#endregion
	}
}
