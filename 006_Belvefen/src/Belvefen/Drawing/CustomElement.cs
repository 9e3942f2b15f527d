/*
 * Supplies the shared behaviour of a leaf element whose rectangle is kept by a subclass. The
 * public Location, Size and Bounds properties read through GetBoundsCore and write through
 * SetBoundsCore, and they raise a change notification only when that call's result allows it.
 * Stroke, Fill and TextAppearance are exposed as designer properties whose storage, invalidation
 * and displayed values are handled by helper calls. The element also renders samples for the
 * stroke and fill editors. During drawing, RenderBody caches the pixel bounds that the subclass
 * computes, and hit testing reports only this element.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using Belvefen.Drawing.Design;
using Belvefen.Drawing.Styles;

namespace Belvefen.Drawing
{
	/// <summary>
	/// Represents an element in the tree that may have a <see cref="Belvefen.Drawing.Styles.Style"/> applied.
	/// </summary>
	/// <remarks>
	/// <para>For internal implementation information, see the base class, <see cref="Belvefen.Drawing.Element"/>.</para>
	/// </remarks>
	public abstract class CustomElement : LeafElement, IFillParent, FillHost, IStrokeParent, IAppearanceSampler, ITextAppearanceParent, ITextAppearanceDisplay
	{
		protected CustomElement()
		{ }

		protected CustomElement(CustomElement original)
			: base(original)
		{
		}

		public sealed override Vector Location
		{
			get { return GetBoundsCore().Location; }
			set
			{
				// Setting the current value does nothing and raises no notification. Otherwise the
				// size is kept and only the Location flag is passed, and a false result from
				// SetBoundsCore suppresses NotifyChange.
				if (Location == value)
					return;

				if (SetBoundsCore(new FRectangle(value, this.Size), BoundsChanges.Location))
					NotifyChange(ChangeKind.Location);
			}
		}

		protected internal virtual bool ShouldSerializeLocation()
		{
			return true;
		}

		protected internal virtual void ResetLocation()
		{
			// do nothing. Implementors must override this.
		}

		public sealed override FSize Size
		{
			get { return GetBoundsCore().Size; }
			set
			{
				if (Size == value)
					return;

				// A size change is reported as ChangeKind.Bounds rather than a separate size kind.
				if (SetBoundsCore(new FRectangle(this.Location, value), BoundsChanges.Size))
					NotifyChange(ChangeKind.Bounds);
			}
		}

		protected internal virtual bool ShouldSerializeSize()
		{
			return true;
		}

		protected virtual void ResetSize()
		{
			// do nothing. Implementors must override this.
		}

		public sealed override FRectangle Bounds
		{
			get { return GetBoundsCore(); }
			set
			{
				if (Bounds == value)
					return;

				// Chooses the narrowest flags. Moving (0,0,10,10) to (5,5,10,10) keeps the size,
				// so only Location is passed and ChangeKind.Location is raised. Any change in size
				// passes both flags and raises ChangeKind.Bounds.
				bool locationOnly = Size == value.Size;
				BoundsChanges changes = locationOnly ? BoundsChanges.Location : (BoundsChanges.Location | BoundsChanges.Size);
				if (SetBoundsCore(value, changes))
					NotifyChange(locationOnly ? ChangeKind.Location : ChangeKind.Bounds);
			}
		}

		/// <summary>
		/// Subclass hooks. SetBoundsCore receives the new rectangle and flags naming what changed,
		/// and its result decides whether a notification follows. GetBoundsCore feeds every bounds
		/// getter, and ComputePixelBounds and HitTestCore back rendering and hit testing.
		/// </summary>
		protected abstract bool SetBoundsCore(FRectangle newBounds, BoundsChanges changes);
		protected abstract FRectangle GetBoundsCore();
		protected abstract FRectangle ComputePixelBounds(DrawContext context);
		protected abstract bool HitTestCore(Vector point);

		/// <summary>
		/// Gets or sets style information about an edge drawn by this element.
		/// </summary>
		[
			Category("Appearance"),
			Description("Modifies the appearance of edges drawn by this CustomElement.")
		]
		public Stroke Stroke
		{
			get { return this.GetStroke(); }
			set { this.SetStroke(value); }
		}

		internal bool ShouldSerializeStroke()
		{
			// Only a non-null stroke that differs from its default is written by the designer
			// serializer; Fill and TextAppearance follow the same rule.
			return Stroke != null && !Stroke.IsDefault;
		}
		
		private void ResetStroke()
		{
			ResetProperty(11);
		}

		void IAppearanceSampler.InvalidateStroke()
		{
			this.ResetStroke2();
		}

		public Stroke GetDisplayedStroke(Picture root)
		{
			return this.GetDisplayedStroke2(root);
		}

		FRectangle IAppearanceSampler.RenderSample(Graphics g, FRectangle bounds, Picture root, out ScalingTranslation t)
		{
			// Element.RenderStroke draws the sample; it receives the bounds by reference and
			// supplies the scaling translation through the out parameter.
			return Element.RenderStroke(this, g, ref bounds, root, out t);
		}

		/// <summary>
		/// Gets or sets style information about a face drawn by this element.
		/// </summary>
		[
			Category("Appearance"),
			Description("Modifies the appearance of the filled area drawn by this CustomElement.")
		]
		public Fill Fill
		{
			get { return this.GetFill(); }
			set { this.SetFill(value); }
		}

		internal bool ShouldSerializeFill()
		{
			return Fill != null && !Fill.IsDefault;
		}
		
		private void ResetFill()
		{
			ResetProperty(4);
		}

		void FillHost.InvalidateFill()
		{
			this.ResetFill2();
		}

		public Fill GetDisplayedFill(Picture root)
		{
			return this.GetDisplayedFill2(root);
		}

		FRectangle FillHost.RenderSample(Graphics g, FRectangle bounds, Picture root, out ScalingTranslation t)
		{
			return Element.RenderFill(this, g, ref bounds, root, out t);
		}

		/// <summary>
		/// Gets or sets style information about text.
		/// </summary>
		[
			Category("Appearance"),
			Description("Modifies the appearance of text.")
		]
		public TextAppearance TextAppearance
		{
			get { return this.GetTextAppearance(); }
			set { this.SetTextAppearance(value); }
		}

		internal bool ShouldSerializeTextAppearance()
		{
			return TextAppearance != null && !TextAppearance.IsDefault;
		}
		
		private void ResetTextAppearance()
		{
			ResetProperty(13);
		}

		void ITextAppearanceDisplay.InvalidateTextAppearance()
		{
			this.ResetTextAppearance2();
		}

		public TextAppearance GetDisplayedTextAppearance(Picture root)
		{
			return this.GetDisplayedTextAppearance2(root);
		}

		internal sealed override void RenderBody(DrawContext context)
		{
			// Converts the subclass's device-space rectangle to pixels, then grows it by one pixel
			// in each dimension; for example, a 10×4 pixel result is stored as 11×5.
			this.pixelBounds = CoordMath.RectangleDeviceToPixel(this.ComputePixelBounds(context));
			this.pixelBounds.Width++;
			this.pixelBounds.Height++;
		}

		internal override void OffsetPixelBounds(DrawContext stack)
		{
			// The base offset runs first, and then subclasses that keep device coordinates get a
			// chance to translate them.
			base.OffsetPixelBounds(stack);
			this.TranslateDeviceCoordinates(stack);
		}

		/// <summary>
		/// Generated for elements that need to translate their device coordinates. Most
		/// elements use only pixel coordinates, and do not need to define this event.
		/// </summary>
		protected virtual void TranslateDeviceCoordinates(DrawContext context)
		{
		}

		internal sealed override bool FindHitElement(Vector point, out Element hit)
		{
			// A leaf has no children to search, so the result is this element when HitTestCore
			// accepts the point, and null otherwise.
			if (this.HitTestCore(point))
			{
				hit = this;
				return true;
			}

			hit = null;
			return false;
		}

		/// <summary>
		/// Signals graphical changes in the element.
		/// </summary>
		protected virtual void Invalidate(ChangeType changeType)
		{
			// Each ChangeType maps to the ChangeKind of the same name. Any other value, including
			// an undefined enum cast, throws ArgumentOutOfRangeException.
			switch (changeType)
			{
				case ChangeType.Display:
					this.NotifyChange(ChangeKind.Display);
					break;

				case ChangeType.PixelBounds:
					this.NotifyChange(ChangeKind.PixelBounds);
					break;

				case ChangeType.Location:
					this.NotifyChange(ChangeKind.Location);
					break;

				case ChangeType.Bounds:
					this.NotifyChange(ChangeKind.Bounds);
					break;

				default:
					throw new ArgumentOutOfRangeException("changeType", "Not a valid ChangeType.");
			}
		}
	}
}
