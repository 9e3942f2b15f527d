/*
 * Paints an area with a texture brush built from an image. The image is either a System.Drawing
 * image assigned directly or one looked up by name as image data in a draw context, with the fill
 * registered through add and remove reference calls. Property setters raise repaint notifications.
 * Opacity and image changes also drop the cached faded bitmap. For drawing, Bind resolves the
 * named image, SizeImage prepares the faded copy, and Brush stacks page scaling, bounds mapping
 * and the element offset onto a TextureBrush. ResolveFill, Intersect and Equivalent merge or
 * compare fills property by property, treating default values as unset.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using Belvefen.Drawing.Styles.Design;

namespace Belvefen.Drawing.Styles
{
	using Image = System.Drawing.Image;
    [Serializable]
	[TypeConverter(typeof(ImageFillConverter))]
	public sealed class ImageFill : Fill, IImageDataReference
	{
		public const ImageBoundsType DefaultBoundsType = ImageBoundsType.RelativeToImage;

		/// <summary>
		/// The image that is drawn, assigned through SystemImage or copied from bound image data;
		/// when null, GetBaseImage falls back to the embedded default image.
		/// </summary>
		[NonSerialized]
		private Image imageRef;

		/// <summary>
		/// Cached copy of the image with opacity applied to its alpha; DataChanged clears it
		/// whenever the opacity or the image changes, and it is rebuilt on demand.
		/// </summary>
		[NonSerialized]
		private Bitmap sizedImageRef;
		private string _imageDataName;

		/// <summary>
		/// The image data this fill registered with via AddReference; Unbind removes that
		/// registration before dropping the link.
		/// </summary>
		[NonSerialized]
		private ImageData imageDataRef;
		private WrapMode _wrapMode;
		/// <summary>
		/// Separates an explicit WrapMode from the constructor's Tile, so serialization, IsDefault
		/// and merging can treat an unset mode as inherited.
		/// </summary>
		private bool _wrapModeSet;
		private float _opacity;
		private bool _matchElementLocation;
		private ImageBoundsType _boundsType;
		/// <summary>
		/// How this rectangle is read depends on _boundsType; the default unit rectangle (0,0,1,1)
		/// means full size with no offset.
		/// </summary>
		private FRectangle _bounds;

		public ImageFill()
		{
			_wrapMode = WrapMode.Tile;
			_opacity = 1f;
			_matchElementLocation = true;
			_boundsType = ImageBoundsType.RelativeToImage;
			_bounds = DefaultBounds;
			_imageDataName = "";
		}

		public ImageFill(Image systemImage) : this()
		{
			SystemImage = systemImage;
		}

		public ImageFill(string imageDataName):this() 
			{
				_imageDataName = (imageDataName ?? "");
			}

		public ImageFill(string imageDataName,WrapMode wrapMode) : this(imageDataName) 
			{
				WrapMode = wrapMode;
			}

		public ImageFill(string imageDataName,float opacity) :this(imageDataName) 
			{
				Opacity = opacity;
			}

		public ImageFill(string imageDataName,WrapMode wrapMode,float opacity) :this(imageDataName,wrapMode)
		{
			Opacity = opacity;
		}

		/// <summary>
		/// Loaded once for the type; null if the embedded bitmap cannot be read or decoded.
		/// </summary>
		private static readonly Image defaultImage = CreateDefaultImage();
		private static readonly FRectangle defaultBounds = new FRectangle(0f, 0f, 1f, 1f);

		public static FRectangle DefaultBounds
		{
			get { return defaultBounds; }
		}

		private static Image CreateDefaultImage()
		{
			string resourceName = "Belvefen.Drawing.DefaultImage.bmp";
			Stream stream = null;
			try
			{
				// On success the stream stays open, since a GDI+ Bitmap built from a stream needs
				// that stream for the bitmap's lifetime.
				stream = typeof(ImageFill).Assembly.GetManifestResourceStream(resourceName);
				return new Bitmap(stream);
			}
			catch
			{
				if (stream != null)
				{
					stream.Close();
				}
				return null;
			}
		}

		/// <summary>
		/// Deregisters from the image data before base disposal, so that data no longer calls back
		/// into this fill.
		/// </summary>
		public override void Dispose()
		{
			this.imageRef = null;
			this.sizedImageRef = null;
			Unbind();
			base.Dispose();
		}

		private void Unbind()
		{
			if (this.imageDataRef != null)
			{
				this.imageDataRef.RemoveReference(this);
				this.imageDataRef = null;
			}
		}

		public ImageBoundsType BoundsType
		{
			get { return _boundsType; }
			set
			{
				if (value == BoundsType) return;
				
				_boundsType = value;
				Changed();
			}
		}

		internal bool ShouldSerializeBoundsType()
		{
			return (BoundsType != ImageBoundsType.RelativeToImage);
		}

		public FRectangle Bounds
		{
			get { return _bounds; }
			set
			{
				if (value == _bounds) return;
				
				_bounds = value;
				Changed();
			}
		}

		internal bool ShouldSerializeBounds()
		{
			return (_bounds != DefaultBounds);
		}

		[DefaultValue(true)]
		public bool MatchElementLocation
		{
			get	{ return _matchElementLocation; }
			set
			{
				if (_matchElementLocation == value) return;
				
				_matchElementLocation = value;
				Changed();
			}
		}

		public override float Opacity
		{
			get	{ return _opacity; }
			set
			{
				// An equal value returns early with no repaint; DataChanged is used because the
				// cached faded bitmap depends on opacity.
				if (_opacity == value) return;
				
				_opacity = value;
				DataChanged();
			}
		}

		public override bool OpacityIsSet
		{
			// Any value other than 1 counts as set, so explicitly setting 1 cannot be told apart
			// from the default.
			get { return this._opacity != 1f; }
		}

		internal bool ShouldSerializeOpacity()
		{
			return OpacityIsSet;
		}

		public override void ResetOpacity()
		{
			Opacity = 1f;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Image SystemImage
		{
			get { return this.imageRef; }
			set
			{
				// A non-null image clears the name, so the direct image drives the fill; null
				// keeps the name. Either way any image data registration is dropped.
				if( value == this.imageRef) return;
				
				this.imageRef = value;
				if( this.imageRef != null)
				{
					this._imageDataName = "";
				}
				Unbind();
				DataChanged();
			}
		}

		private bool HasSystemImage()
		{
			return this.imageRef != null;
		}

		[DefaultValue("")]
		public string ImageData
		{
			get { return _imageDataName; }
			set
			{
				if (value == null) value = "";
				if (_imageDataName == value) return;

				_imageDataName = value;
				// Clearing SystemImage through its setter already unbinds and repaints, so the
				// else branch repeats those steps only when no direct image was held.
				if (SystemImage != null)
				{
					SystemImage = null; // changes
				}
				else
				{
					Unbind();
					Changed();
				}
			}
		}

		/// <summary>
		/// Binds at once against an explicit array instead of waiting for a draw context. Entries
		/// match by exact Name and the first match wins; if none matches, the name is kept but the
		/// fill stays unbound.
		/// </summary>
		public void SetImageDataName(string imageDataName, ImageData[] images)
		{
			if (_imageDataName == imageDataName) return;

			Check.ArgumentNotNull(imageDataName, "imageDataName");
			Check.ArgumentNotNull(images, "images");

			Unbind();
			this.ImageData = imageDataName;

			foreach (ImageData data in images)
			{
				if (data.Name == imageDataName)
				{
					imageDataRef = data;
					break;
				}
			}
			if (imageDataRef == null) return;

			// Registering makes later image data updates arrive through
			// IImageDataReference.Changed; SizeImage then prebuilds the faded copy if opacity is
			// not 1.
			this.imageRef = imageDataRef.SystemImage;
			imageDataRef.AddReference(this);

			SizeImage();
		}

		public WrapMode WrapMode
		{
			get { return _wrapMode; }
			set
			{
				// The first assignment counts as a change even when it equals the default Tile,
				// because it flips the set flag that serialization and merging read.
				bool changed = false;
				if (value != _wrapMode)
				{
					_wrapMode = value;
					changed = true;
				}
				if (!_wrapModeSet)
				{
					_wrapModeSet = true;
					changed = true;
				}
				if (changed)
					Changed();
			}
		}


		internal bool ShouldSerializeWrapMode()
		{
			return WrapModeIsSet;
		}

		public bool WrapModeIsSet
		{
			get { return _wrapModeSet; }
		}

		public void ResetWrapMode()
		{
			if (_wrapModeSet)
			{
				_wrapModeSet = false;
				Changed();
			}
		}

		public override bool IsDefault
		{
			get
			{
				// True only when every property still has its constructor value and wrap mode was
				// never set; ResolveFill then uses the inherited fill instead.
				return !HasSystemImage() &&
					ImageData.Length == 0 &&
					!WrapModeIsSet &&
					!OpacityIsSet &&
					MatchElementLocation &&
					!ShouldSerializeBoundsType() &&
					!ShouldSerializeBounds();
			}
		}

		internal override PenType GetPenType()
		{
			return PenType.TextureFill;
		}

		private void DataChanged()
		{
			sizedImageRef = null;
			NotifyChildChanged(ChangeKind.Repaint);
		}

		/// <summary>
		/// A named fill drops its registration when attached, so the next Bind looks the name up
		/// again.
		/// </summary>
		internal override void OnParentAttached()
		{
			if (this._imageDataName.Length > 0)
			{
				Unbind();
			}
		}

		private void Changed()
		{
			NotifyChildChanged(ChangeKind.Repaint);
		}

		#region IImageDataReference Members

		bool IImageDataReference.IsAlive
		{
			get { return true; }
		}

		/// <summary>
		/// Refreshes the image from the data, drops the faded cache and requests a repaint.
		/// </summary>
		bool IImageDataReference.Changed()
		{
			// The image data holds a new image.
			if (this.imageDataRef != null)
				this.imageRef = this.imageDataRef.SystemImage;
			DataChanged();
			return true;
		}

		#endregion

		/// <summary>
		/// At opacity 1 the source image is returned directly. Otherwise the source is drawn once
		/// into a 32bpp premultiplied bitmap through a color matrix whose Matrix33 scales alpha;
		/// opacity 0.5, for example, halves every pixel's alpha. The result is cached in
		/// sizedImageRef until DataChanged clears it.
		/// </summary>
		private Image GetBaseImage()
		{
			Image image = this.imageRef;
			if (this.imageRef == null) image = defaultImage;
			if (_opacity == 1f) return image;

			if (this.sizedImageRef == null)
			{
				ColorMatrix matrix = new ColorMatrix();
				matrix.Matrix33 = _opacity;
				using (ImageAttributes attributes = new ImageAttributes())
				{
					attributes.SetColorMatrix(matrix);

					System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(0, 0, image.Width, image.Height);

					this.sizedImageRef = new Bitmap(image.Width, image.Height, 
						PixelFormat.Format32bppPArgb);
					using (Graphics graphics = Graphics.FromImage(this.sizedImageRef))
					{
						graphics.DrawImage(image, rectangle, 
							0, 0, rectangle.Width, rectangle.Height,
							GraphicsUnit.Pixel, attributes);
					}
				}
			}

			return this.sizedImageRef;
		}

		/// <summary>
		/// The image data ends the link from its side, so no RemoveReference call is made; only
		/// local references are cleared and a repaint is requested.
		/// </summary>
		void IImageDataReference.Unbind()
		{
			this.imageDataRef = null;
			this.imageRef = null;
			DataChanged();
		}

		/// <summary>
		/// A named image is cleared because Bind can look it up again; a directly assigned image is
		/// kept, since there is no name to reload it from.
		/// </summary>
		internal override void ReleaseCachedImage()
		{
			Unbind();
			if (!string.IsNullOrEmpty(this._imageDataName))
			{
				this.imageRef = null;
			}
			this.sizedImageRef = null;
		}

		/// <summary>
		/// Fields are copied directly, so no unbind or change notification runs on the new fill.
		/// The image and faded cache objects are shared, not copied, and the clone is not
		/// registered with any image data.
		/// </summary>
		public override Appearance Clone()
		{
			ImageFill clone = new ImageFill();

			clone.BoundsType = BoundsType;
			clone.Bounds = Bounds;

			if (ImageData.Length != 0)
				clone._imageDataName = ImageData;

			if (this.imageRef != null)
				clone.imageRef = this.imageRef;
		
			if (WrapModeIsSet)
				clone.WrapMode = _wrapMode;

			if (OpacityIsSet)
				clone.Opacity = _opacity;

			clone.MatchElementLocation = MatchElementLocation;
			if (sizedImageRef != null)
				clone.sizedImageRef = this.sizedImageRef;

			return clone;
		}

		/// <summary>
		/// The named image is resolved in the context first, so the clone carries the current
		/// image.
		/// </summary>
		internal override Fill CloneForContext(DrawContextBase context)
		{
			Bind(context);
			return (Fill)Clone();
		}

		/// <summary>
		/// Own name, image and wrap mode take precedence over the inherited fill's. Opacities
		/// multiply, so 0.5 over 0.8 gives 0.4, and MatchElementLocation is true if either fill has
		/// it. Bounds come only from this fill. The faded cache is reused only when the result's
		/// opacity equals that of the fill the image came from, because the cache was built for
		/// that opacity.
		/// </summary>
		internal override Fill ResolveFill(Fill original, DrawContextBase context)
		{
			if (IsDefault) return original.CloneForContext(context);
			Bind(context);

			ImageFill inherited = original as ImageFill;
			// An inherited fill that is not an image fill is replaced wholesale by this one.
			if (inherited == null) return CloneForContext(context);

			ImageFill result = new ImageFill();
			result.BoundsType = this.BoundsType;
			result.Bounds = this.Bounds;

			if (ImageData.Length != 0)
				result._imageDataName = ImageData;
			else if (inherited.ImageData.Length != 0)
				result._imageDataName = inherited.ImageData;

			result.Opacity = Opacity * inherited.Opacity;

			if (this.imageRef != null)
			{
				result.imageRef = this.imageRef;
				if (result.Opacity == Opacity)
				{
					result.sizedImageRef = this.sizedImageRef;
				}
			}
			else if (inherited.imageRef != null)
			{
				result.imageRef = inherited.imageRef;
				if (result.Opacity == inherited.Opacity)
					result.sizedImageRef = inherited.sizedImageRef;
			}

			if (WrapModeIsSet)
				result.WrapMode = _wrapMode;
			else if (inherited.WrapModeIsSet)
				result.WrapMode = inherited.WrapMode;

			result.MatchElementLocation = MatchElementLocation || inherited.MatchElementLocation;
			return result;
		}

		/// <summary>
		/// Only a DrawContext registers with the image data and clears the images when the name is
		/// not found; other contexts just borrow the found image. The early exit still prepares the
		/// faded copy.
		/// </summary>
		private void Bind(DrawContextBase context)
		{
			// don't look up if it's bound already or is unnamed
			if (this.imageDataRef != null || this.ImageData.Length == 0 || GetParent() == null || context == null)
			{
				SizeImage();
				return;
			}

			bool binding = context is DrawContext;
			ImageData data = this.imageDataRef;
			if (data == null)
				data = context.FindImage(ImageData);
			if (data == null)
			{
				if (binding)
				{
					this.imageRef = null;
					this.sizedImageRef = null;
				}
				return;
			}

			this.imageRef = data.SystemImage;
			// Registering also needs a parent. When switching data, the old registration is
			// removed first so the old data stops calling back.
			if (GetParent() != null && !object.ReferenceEquals(this.imageDataRef, data) && binding)
			{
				if (this.imageDataRef != null)
					this.imageDataRef.RemoveReference(this);
				this.imageDataRef = data;
				this.imageDataRef.AddReference(this);
			}

			SizeImage();
		}

		/// <summary>
		/// Builds the faded bitmap ahead of drawing; does nothing at opacity 1 or when a copy is
		/// already cached.
		/// </summary>
		private void SizeImage()
		{
			if (_opacity != 1f && this.sizedImageRef == null)
				GetBaseImage();
		}

		/// <summary>
		/// Keeps only the properties both fills share and resets each differing one to its default;
		/// a fill of another type resets everything. Images match only by reference, and a shared
		/// name skips the image comparison.
		/// </summary>
		public override void Intersect(Appearance appearance)
		{
			ImageFill fill = appearance as ImageFill;
			if (fill == null)
			{
				Reset();
				return;
			}

			if (this.ImageData.Length == 0 || fill.ImageData.Length == 0 ||
				this.ImageData != fill.ImageData)
			{
				this._imageDataName = "";
			}
			if (this._imageDataName.Length == 0)
			{
				if (this.imageRef == null ||
					fill.imageRef == null ||
					!object.ReferenceEquals(this.imageRef, fill.imageRef))
				{
					SystemImage = null;
				}
			}
			if (!this.WrapModeIsSet || !fill.WrapModeIsSet || this.WrapMode != fill.WrapMode)
			{
				ResetWrapMode();
			}
			if (this.Opacity != fill.Opacity)
			{
				ResetOpacity();
			}
			if (this.MatchElementLocation != fill.MatchElementLocation)
			{
				// Differing values fall back to the default, true.
				MatchElementLocation = true;
			}
			if (this.BoundsType != fill.BoundsType)
			{
				BoundsType = ImageBoundsType.RelativeToImage;
			}
			if (this.Bounds != fill.Bounds)
			{
				Bounds = DefaultBounds;
			}
		}

		public override void Reset()
		{
			ImageData = "";
			SystemImage = null;
			ResetWrapMode();
			ResetOpacity();
			MatchElementLocation = true;
			BoundsType = ImageBoundsType.RelativeToImage;
			Bounds = DefaultBounds;
		}

		/// <summary>
		/// The direct image is compared by reference, except when this fill has a name but no image
		/// yet; then the name comparison alone decides. Wrap mode values are compared only when
		/// both are set.
		/// </summary>
		public override bool Equivalent(Fill fill)
		{
			ImageFill appearance = fill as ImageFill;
			if (appearance == null) return false;

			if (appearance.ImageData != ImageData) return false;

			if ((this._imageDataName.Length == 0 || this.imageRef != null) &&
				!object.ReferenceEquals(appearance.SystemImage, this.imageRef))
				return false;

			if (appearance.WrapModeIsSet != WrapModeIsSet || 
				WrapModeIsSet && appearance.WrapMode != this._wrapMode) return false;
			
			if (appearance.Opacity != Opacity) return false;

			if (appearance.MatchElementLocation != MatchElementLocation) return false;

			if (appearance.BoundsType != BoundsType) return false;
			if (appearance.Bounds != Bounds) return false;

			return true;
		}

		/// <summary>
		/// True when the brush depends on its element's geometry: it follows the element's position
		/// or its bounds are relative to the element.
		/// </summary>
		internal override bool IsParentOwned()
		{
			return _matchElementLocation ||
				_boundsType == ImageBoundsType.RelativeToElement;
		}

		/// <summary>
		/// Element and parent sources convert Bounds against the stroke bounds, and all others
		/// against the fill bounds. shared is set to false because each call creates a new brush.
		/// </summary>
		internal override Brush CreateBrush(DrawContext context, BoundsSource coordinateSystem, out bool shared)
		{
			shared = false;

			if(!IsParentOwned() || context == null)
				return Brush(Bounds, context);

			switch (coordinateSystem) 
			{
				case BoundsSource.Element:
				case BoundsSource.Parent :
					return Brush(context.RelativeToAbsoluteStrokeBounds(Bounds),context);
				default :
					return Brush(context.RelativeToAbsoluteFillBounds(Bounds),context);
			}
		}
	
		public override Brush ToBrush(FRectangle rectangle)
		{
			// A zero width or height gives nothing to scale relative bounds against, so Bounds is
			// used as is.
			if (this._boundsType == ImageBoundsType.RelativeToElement &&
				rectangle.Width != 0f && rectangle.Height != 0f)
			{
				rectangle = Bounds.RelativeToAbsoluteRectangle(rectangle);
			}
			else
			{
				rectangle = Bounds;
			}

			return Brush(rectangle, null);
		}

		/// <summary>
		/// Transforms are appended in this order: undo page-to-device scaling, scale and translate
		/// the image into the target bounds, then shift to the rectangle's origin. That last shift
		/// is skipped for element-relative bounds, since GetTransform already translated them.
		/// </summary>
		private Brush Brush(FRectangle rectangle, DrawContext context)
		{
			TextureBrush result = new TextureBrush(GetBaseImage());
			if (WrapModeIsSet)
				result.WrapMode = _wrapMode;

			Scaling pageScaling;
			if (context != null)
			{
				pageScaling = context.PageToDeviceScaling.Inverse;
				if (!pageScaling.IsIdentity)
					result.ScaleTransform(pageScaling.X, pageScaling.Y, MatrixOrder.Append);
			}
			else
				pageScaling = Scaling.Identity;

			ScalingTranslation imageTransform = GetTransform(rectangle, pageScaling);
			if (!imageTransform.IsIdentity)
			{
				result.ScaleTransform(imageTransform.ScaleX, 
					imageTransform.ScaleY, MatrixOrder.Append);
				result.TranslateTransform(imageTransform.TranslationX, 
					imageTransform.TranslationY, MatrixOrder.Append);
			}

			if (this._matchElementLocation && this._boundsType != ImageBoundsType.RelativeToElement)
				result.TranslateTransform(rectangle.X, rectangle.Y, MatrixOrder.Append);

			return result;
		}

		/// <summary>
		/// The image size is first converted by page scaling. Element-relative bounds map the whole
		/// image onto the rectangle, with translation dropped if the fill does not follow the
		/// element's location. Image-relative bounds are resolved against the image's own size, and
		/// absolute bounds are used directly.
		/// </summary>
		private ScalingTranslation GetTransform(FRectangle rectangle, Scaling pageScaling)
		{
			ScalingTranslation result = ScalingTranslation.Identity;
			// A degenerate rectangle leaves the brush untransformed.
			if (rectangle.Width == 0f || rectangle.Height == 0f) return result;
			FSize actual = (FSize)this.GetBaseImage().Size * pageScaling;
			FRectangle actualBounds = new FRectangle(0f, 0f, actual.Width, actual.Height);
			switch (_boundsType)
			{
				case ImageBoundsType.RelativeToElement:
					result = new ScalingTranslation(actualBounds, rectangle);
					if (!_matchElementLocation)
						result.Translation = Vector.Empty;
					break;

				case ImageBoundsType.RelativeToImage:
					// The default unit bounds leave the image at its natural size.
					if (!ShouldSerializeBounds()) break;
					result = new ScalingTranslation(actualBounds, 
						Bounds.RelativeToAbsoluteRectangle(actualBounds));
					break;

				case ImageBoundsType.Absolute:
					result = new ScalingTranslation(actualBounds, Bounds);
					break;
			}
			return result;
		}

		/// <summary>
		/// Only absolute bounds are in coordinate units. Relative bounds are measured against the
		/// image or element, so they are left unchanged.
		/// </summary>
		public override void ScaleCoordinates(Scaling scaling)
		{
			if (BoundsType == ImageBoundsType.Absolute)
				Bounds *= scaling;
		}
	}
}
