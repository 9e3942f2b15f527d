using System;
using System.ComponentModel;
using System.Drawing;
using Belvefen.Drawing.Styles;

namespace Belvefen.Drawing
{
	/// <summary>
	/// Text anchored at a point. The TextAppearance alignment tells which side of the text the
	/// Location lies on; the element has no size of its own, its extent follows its text.
	/// </summary>
	public sealed class PointText : LeafElement, ITextAppearanceParent, ITextAppearanceDisplay, ITextContainer, ElementSource
	{
		/// <summary>
		/// Kind keys of the text appearance and text nodes, the same keys Shape uses.
		/// </summary>
		private const int NodeTextAppearance = 13;
		private const int NodeText = 14;

		/// <summary>
		/// Shared across all instances and created on first use; it only gives a Graphics to
		/// measure against in GetDisplayedBounds.
		/// </summary>
		private static Bitmap measureBitmap;

		private Vector location;

		/// <summary>
		/// Initializes a new PointText at (0, 0) with no text.
		/// </summary>
		public PointText()
		{
		}

		private PointText(PointText original)
			: base(original)
		{
			// The text and text appearance nodes are copied by the Element copying constructor.
			this.location = original.location;
		}

		protected override Element CloneCore()
		{
			return new PointText(this);
		}

		#region Geometry

		/// <summary>
		/// Gets or sets the point the text is anchored at.
		/// </summary>
		public override Vector Location
		{
			get
			{
				return this.location;
			}
			set
			{
				if (this.location == value)
					return;
				this.location = value;
				NotifyChange(ChangeKind.Location);
			}
		}

		/// <summary>
		/// Always empty: a point text has no size of its own. Setting it changes nothing.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override FSize Size
		{
			get
			{
				return FSize.Empty;
			}
			set
			{
			}
		}

		/// <summary>
		/// Gets an empty rectangle at Location. Setting it moves the text to the rectangle's
		/// location; the size is ignored.
		/// </summary>
		public override FRectangle Bounds
		{
			get
			{
				return new FRectangle(this.location, FSize.Empty);
			}
			set
			{
				Location = value.Location;
			}
		}

		protected internal override void ConvertPage(GraphicsUnit unit, float scale, Scaling conversion)
		{
			base.ConvertPage(unit, scale, conversion);
			Location = this.location * conversion;
		}

		/// <summary>
		/// Returns the bounds of the text as it is displayed, including its outline, in this
		/// element's coordinates. With no text, an empty rectangle at Location is returned.
		/// </summary>
		public FRectangle GetDisplayedBounds()
		{
			string text = Text;
			if (text.Length == 0)
				return Bounds;
			// The check and assignment are not locked, so two threads arriving together may each
			// create a bitmap; only the last one is kept.
			if (measureBitmap == null)
				measureBitmap = new Bitmap(2, 2, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			using (Graphics g = Graphics.FromImage(measureBitmap))
			{
				DrawContext context = DrawContext.SecondaryContext;
				try
				{
					// The ancestors' appearance and transformations are applied first, so the
					// font is the one this text is displayed with.
					context.PushGraphics(g);
					context.SetCurrentLeaf(this);
					DrawWithAncestors(context);
					FRectangle fillBounds, outlineBounds;
					context.GetTextPixelBounds(text, this.location, out fillBounds, out outlineBounds);
					return outlineBounds;
				}
				finally
				{
					context.ResetState();
				}
			}
		}

		#endregion

		#region Text and TextAppearance

		/// <summary>
		/// Gets or sets the text displayed by this PointText.
		/// </summary>
		[Category("Text"),
		Localizable(true),
		Editor("Belvefen.Drawing.Design.MultilineTextEditor, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c", typeof(System.Drawing.Design.UITypeEditor)),
		Description("The text displayed by this PointText."),
		DefaultValue("")]
		public string Text
		{
			get
			{
				TextContentNode text = (TextContentNode)GetPropertyNode(NodeText);
				if (text == null)
					return "";
				return text.GetText();
			}
			set
			{
				((TextContentNode)EnsurePropertyNode(NodeText)).SetText(value);
			}
		}

		private void ResetText()
		{
			ResetProperty(NodeText);
		}

		/// <summary>
		/// Gets or sets the appearance of the text.
		/// </summary>
		[Category("Appearance"),
		Description("Modifies the appearance of the text drawn by this PointText.")]
		public TextAppearance TextAppearance
		{
			get
			{
				return this.GetTextAppearance();
			}
			set
			{
				this.SetTextAppearance(value);
			}
		}

		/// <summary>
		/// The default TextAppearance is not serialized, so one supplied by a Theme on a parent
		/// Picture still takes effect when restored from a file.
		/// </summary>
		internal bool ShouldSerializeTextAppearance()
		{
			return TextAppearance != null && !TextAppearance.IsDefault;
		}

		private void ResetTextAppearance()
		{
			ResetProperty(NodeTextAppearance);
		}

		void ITextAppearanceDisplay.InvalidateTextAppearance()
		{
			this.ResetTextAppearance2();
		}

		/// <summary>
		/// Returns the text appearance used by this element, taking the Picture's theme into account.
		/// </summary>
		public TextAppearance GetDisplayedTextAppearance(Picture root)
		{
			return this.GetDisplayedTextAppearance2(root);
		}

		#endregion

		#region ElementSource

		FRectangle ElementSource.GetShapeMeasuredBounds(TextFlags boundsMethod, Graphics g, FRectangle bounds, Picture docRoot, bool includeTransformations, out ScalingTranslation transform)
		{
			return LeafElement.FitTextToBounds((ElementSource)this, boundsMethod, g, bounds, docRoot, includeTransformations, out transform);
		}

		/// <summary>
		/// The text is the whole content, so the element's own stroke and fill mean the text's.
		/// </summary>
		FRectangle ElementSource.GetShapeMeasuredTextBounds(DrawContext ctx, TextFlags boundsMethod, string text)
		{
			if ((boundsMethod & TextFlags.OutlineText) != 0)
				return ctx.MeasureStrokeBoundsAt(text, this.location);
			return ctx.MeasureFillBoundsAt(text, this.location);
		}

		void ElementSource.ShapeClipAndPaint(DrawContext context, TextFlags boundsMethod, string text, FRectangle renderBounds)
		{
			context.ApplyTextFlags(boundsMethod);
			context.DrawText(text, this.location, context.MeasureFillBoundsAt(text, this.location));
		}

		#endregion

		#region LeafElement

		internal override void RenderBody(DrawContext context)
		{
			TextContentNode layout = context.GetTextLayoutProperty();
			if (layout == null)
			{
				// Without text a single device pixel at the location is kept, so the element can
				// still be invalidated and hit.
				this.pixelBounds = new System.Drawing.Rectangle(
					CoordMath.PointDeviceToPixel(context.WorldToDeviceMatrix.TransformPoint(this.location)),
					new Size(1, 1));
				return;
			}
			FRectangle fillBounds, outlineBounds;
			this.pixelBounds = context.GetTextPixelBounds(layout.GetText(), this.location, out fillBounds, out outlineBounds);
			layout.SetBounds(this.pixelBounds);
			layout.SetFloatBounds(fillBounds);
		}

		internal override System.Drawing.Rectangle ComputePixelBounds(DrawContext context)
		{
			FRectangle fillBounds, outlineBounds;
			return context.GetTextPixelBounds(Text, this.location, out fillBounds, out outlineBounds);
		}

		protected override void DrawCore(DrawContext context)
		{
			TextContentNode layout = context.GetTextLayoutProperty();
			if (layout == null)
				return;
			context.DrawText(layout.GetText(), this.location, layout.GetFloatBounds());
		}

		/// <summary>
		/// A hit is any device point inside the text's pixel bounds from the last draw.
		/// </summary>
		internal override bool FindHitElement(Vector deviceLocation, out Element hitElement)
		{
			if (this.pixelBounds.Contains((int)deviceLocation.X, (int)deviceLocation.Y))
			{
				hitElement = this;
				return true;
			}
			hitElement = null;
			return false;
		}

		#endregion
	}
}
