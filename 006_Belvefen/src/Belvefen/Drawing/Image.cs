namespace Belvefen.Drawing
{
   using System;
   using System.ComponentModel;
   using System.Runtime.InteropServices;
   
   using Belvefen.Drawing.Design;
   using Belvefen.Serialization;

   /// <summary>Represents a picture image element.</summary>
   /// <remarks>Drawing plane represents a universal 2D coordinate system in which the surface of an Image lies.
   /// Size is represented with a pair of real numbers that specify, respectively, width and height of the image.
   /// Location is represented with a pair of real numbers (x, y), where x increases to the right; y increases downward.
   /// Images are a subclass of LeafElements.</remarks>
   public sealed class Image : LeafElement, IImageDataReference
   {
      /// <summary>Constructor for a new instance of an Image element.</summary>
      public Image()
         : base()
      {
         // Opacity starts fully opaque, which lets DrawCore take the plain DrawImage path with no
         // color matrix until a caller lowers it.
         this.opacity = 1.0F;
         this.bounds = BoundedShape.DefaultBounds;
         this.imageDataName = "";
         // RenderBody writes four corners into this array and hit testing reads them, so it must
         // hold exactly four entries in that order: top-left, top-right, bottom-right,
         // bottom-left.
         this.deviceBounds = new Vector[4];
      }

      /// <summary>Constructor to create an image elements using an ImageData element.</summary>
      /// <param name="imageDataName">The name of the image.</param>
      public Image(string imageDataName)
         : this()
      {
         if (imageDataName == null)
         {
            // A null name is stored as empty so that later calls can read imageDataName.Length
            // without a null check.
            imageDataName = "";
         }

         this.imageDataName = imageDataName;
      }

      #region Fields
      /// <summary>The SystemImage that this element actually references.</summary>
      private System.Drawing.Image systemImage;

      /// <summary>The name of the ImageData this elemnt references.</summary>
      private string imageDataName;

      /// <summary>The ImageData that this element actually references.</summary>
      private ImageData imageData;

      /// <summary>The level of transparency of the image. 0 is completely transparent, and 1 is completely opaque.</summary>
      private float opacity;

      /// <summary>Defines where in Drawing plane the image will be placed at.</summary>
      private FRectangle bounds;

      /// <summary>Gets the device bounds of content, the same element as the deviceBounds variable.</summary>
      /// <value>An array of transformed vectors that indicate the location of the image on device bounds.</value>
      private Vector[] deviceBounds;

      /// <summary>The running animation of the image, or null when it is not animating.</summary>
      private ImageAnimation imageAnimationObject;

      /// <summary>Whether the system image is a private copy made for animation.</summary>
      private bool isSystemImageCloned;

      /// <summary>Shared buffer with the three corner points used to draw a translucent image.</summary>
      private static System.Drawing.PointF[] drawingRectPoints = new System.Drawing.PointF[3];

      /// <summary>Shared buffer with the four device corners used for hit testing.</summary>
      private static System.Drawing.PointF[] deviceBoundsPoints = new System.Drawing.PointF[4];

      /// <summary>Shared path used for hit testing.</summary>
      private static System.Drawing.Drawing2D.GraphicsPath tempGraphicsPath = new System.Drawing.Drawing2D.GraphicsPath();

      /// <summary>Drives the frame animation of an image on the display update thread.</summary>
      private sealed class ImageAnimation : IDisposable
      {
         /// <summary>The number of running animations.</summary>
         private static int count;

         /// <summary>The animated image.</summary>
         private System.Drawing.Image image;

         /// <summary>The Image element that shows the animated image.</summary>
         private Image imageOwner;

         /// <summary>Constructor for ImageAnimation variable.</summary>
         /// <param name="image">The animated image.</param>
         /// <param name="imageOwner">The Image element that shows the animated image.</param>
         public ImageAnimation(System.Drawing.Image image, Image imageOwner)
         {
            this.image = image;
            this.imageOwner = imageOwner;

            // The first live animation subscribes to Display.Updating and Dispose unsubscribes
            // when the count falls back to zero. Each Start must therefore be matched by exactly
            // one Dispose, or the handler stays attached or is removed too early.
            ++count;
            if (count == 1)
            {
               Display.Updating += OnDisplayUpdating;
            }
         }

         /// <summary>The animations waiting for a frame update.</summary>
         private static System.Collections.ArrayList framesChanged = new System.Collections.ArrayList();

         /// <summary>Updates the frames of all animations waiting for it.</summary>
         /// <param name="sender">The sender of the event.</param>
         /// <param name="e">The event data.</param>
         private static void OnDisplayUpdating(object sender, EventArgs e)
         {
            // ImageAnimator raises OnNextFrame on its own thread, so the queue is shared across
            // threads and every access to it takes this lock.
            lock (framesChanged)
            {
               while (framesChanged.Count > 0)
               {
                  // Entries are taken from the end, so removing one never shifts the entries still
                  // waiting.
                  ImageAnimation frame = (ImageAnimation)framesChanged[framesChanged.Count - 1];

                  if (frame == null)
                  {
                     framesChanged.RemoveAt(framesChanged.Count - 1);
                  }
                  else
                  {
                     // We must explicitly do this here.
                     // All other animation functions happen naturally, but .NET requires this to be called in viewport UI thread
                     System.Drawing.ImageAnimator.UpdateFrames(frame.image);
                     // UpdateFrame raises a change notification while the lock is held. Code run
                     // by that notification must not wait on another thread that is itself trying
                     // to queue a frame.
                     frame.imageOwner.UpdateFrame();

                     // The loop only ends once the entry it read has been removed, so this Remove
                     // is what stops it from spinning forever.
                     framesChanged.Remove(frame);
                  }
               }
            }
         }

         /// <summary>This method causes the System.Drawing.ImageAnimator object to begin animating the image frames for an image.</summary>
         public void Start()
         {
            System.Drawing.ImageAnimator.Animate(image, OnNextFrame);
         }

         /// <summary>Stops animating the image.</summary>
         public void Dispose()
         {
            lock (framesChanged)
            {
               // A null image marks an animation that has already been disposed, which lets
               // Dispose run twice without lowering the count twice.
               if (image == null)
               {
                  return;
               }

               System.Drawing.ImageAnimator.StopAnimate(image, OnNextFrame);

               image = null;
               imageOwner = null;

               // A frame already queued for this animation is dropped, so the update pass never
               // reaches an owner that has been cleared.
               if (framesChanged.Contains(this))
               {
                  framesChanged.Remove(this);
               }

               --count;
               if (count == 0)
               {
                  Display.Updating -= OnDisplayUpdating;
               }
            }
         }

         /// <summary>Queues this animation for a frame update.</summary>
         /// <param name="sender">The sender of the event.</param>
         /// <param name="e">The event data.</param>
         private void OnNextFrame(object sender, EventArgs e)
         {
            lock (framesChanged)
            {
               // A late tick can arrive after Dispose has cleared the image; it is ignored here so
               // a dead animation is never queued.
               if (image == null)
               {
                  return;
               }

               // The queue holds each animation at most once, so several ticks before the next
               // display update collapse into one frame refresh.
               if (framesChanged.Contains(this) == false)
               {
                  framesChanged.Add(this);
               }
            }
         }
      }
      #endregion

      /// <summary>Returns the placement of objects in Drawing plane.</summary>
      /// <value>The image location.</value>
      public override Vector Location
      {
         get { return this.bounds.Location; }

         set
         {
            // Setting the same location again raises no notification.
            if (Location == value)
            {
               return;
            }

            this.bounds.Location = value;
            this.NotifyChange(ChangeKind.Bounds);
         }
      }

      #region Size
      /// <summary>Specifies and returns the size of the object.</summary>
      /// <value>The image size.</value>
      /// <exception cref="PrecondionViolationException" class="clexception" language="cs">
      /// Image width could not be negative.
      /// Image height could not be negative.
      /// </exception>
      public override FSize Size
      {
         get { return this.bounds.Size; }

         set
         {
            if (Size == value)
            {
               return;
            }

            // Zero is allowed and only negative sizes are rejected, after the equality check, so
            // assigning the current size never throws.
            Check.Argument(value.Height >= 0 && value.Width >= 0, "value", "Neither Height nor Width may be less than 0.");

            this.bounds.Size = value;
            this.NotifyChange(ChangeKind.Size);
         }
      }

      /// <summary>Resets the current scale of the Image and sets its width and height to the dimensions of the System.Drawing.Image.</summary>
      private void ResetSize()
      {
         System.Drawing.Image systemImage = this.GetSystemImage();
         if (systemImage != null)
         {
            // The pixel size is divided by the page-to-device scaling to get page units. For
            // example, a 200x100 pixel image at scaling 2 gets a size of 100x50.
            Size = (FSize)systemImage.Size / GetPageToDeviceScaling();
         }
      }
      #endregion

      /// <summary>Get or sets the bounds the image.</summary>
      /// <value>The bounds of the image.</value>
      public override FRectangle Bounds
      {
         get { return this.bounds; }

         set
         {
            if (this.bounds == value)
            {
               return;
            }

            Check.Argument(value.Height >= 0 && value.Width >= 0, "value", "Neither Height nor Width may be less than 0.");

            // sizeChanged is true when the size is the same, so a pure move reports Bounds and any
            // resize reports Size. The name is the reverse of what it holds.
            bool sizeChanged = this.bounds.Size == value.Size;
            this.bounds = value;
            this.NotifyChange(sizeChanged ? ChangeKind.Bounds : ChangeKind.Size);
         }
      }

      /// <summary>Converts the Paged Image by the such units.</summary>
      /// <param name="unit">The GraphicsUnit to which coordinates and distances will be converted.</param>
      /// <param name="scale">The scale passed on to the base conversion.</param>
      /// <param name="conversion">The ratio of the device scaling before and after the conversion factor.</param>
      protected internal override void ConvertPage(System.Drawing.GraphicsUnit unit, float scale, Scaling conversion)
      {
         base.ConvertPage(unit, scale, conversion);

         // Both location and size scale by the conversion ratio. The setter's checks and
         // notification run as usual.
         Bounds = Bounds * conversion;
      }

      #region Image
      /// <summary>The name of the ImageData associated with the image.</summary>
      /// <value>The name of the ImageData.</value>
      [
         Category("Appearance"), DefaultValue(""),
         Editor("Belvefen.Drawing.Design.ImageDataEditor, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c", typeof(System.Drawing.Design.UITypeEditor)),
         Description("The name of an ImageData in the Picture's ImageDataObjects."),
         TypeConverter(typeof(Belvefen.Drawing.Design.ImageNameConverter))
      ]
      public string ImageData
      {
         get { return this.imageDataName; }

         set
         {
            if (value == null)
            {
               value = "";
            }

            // Changing the name drops the current system image through the SystemImage setter,
            // which also releases the bound ImageData. The next CacheImage then looks the new name
            // up.
            if (this.imageDataName == value)
            {
               return;
            }

            this.imageDataName = value;
            SystemImage = null;
            // With no image held the setter above does nothing, so the old binding is dropped and
            // the element redrawn here.
            DisposeImageData();
            NotifyChange(ChangeKind.Appearance);
         }
      }

      /// <summary>Specifies and returns the image used within the Image element.</summary>
      /// <value>The image.</value>
      [
         Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
      ]
      public System.Drawing.Image SystemImage
      {
         get { return systemImage; }

         set
         {
            // The comparison is by reference, because assigning the same image object must not
            // dispose or rebind anything.
            if ((object)value != (object)systemImage)
            {
               // Any private copy made for animation is disposed here, before the field is
               // overwritten and loses the only reference to it.
               ClearImage();

               systemImage = value;

               if (systemImage != null)
               {
                  // A directly assigned image takes precedence over the name. Clearing the name
                  // keeps CacheImage from replacing this image with the named one.
                  imageDataName = "";
               }

               DisposeImageData();

               NotifyChange(ChangeKind.Appearance);
            }
         }
      }
      #endregion

      #region Opacity
      /// <summary>Gets or sets the opacity (transparency) of a linked or embedded object. The range is 0 (completely transparent) to 1 (completely opaque); the default is 1.</summary>
      /// <value>The level of transparency:  0 is completely transparent,and 1 is completely opaque.</value>
      [
         Category("Appearance"), Description("The level of transparency:  0 is completely transparent,and 1 is completely opaque."),
         DefaultValue(1.0f)
      ]
      public float Opacity
      {
         get { return opacity; }

         set
         {
            if (opacity == value)
            {
               return;
            }

            opacity = value;
            NotifyChange(ChangeKind.Appearance);
         }
      }
      #endregion

      /// <summary>Specifies and returns the image used within the Image element.</summary>
      /// <returns>The image to draw, or the not-found image.</returns>
      private System.Drawing.Image GetSystemImage()
      {
         if (systemImage != null)
         {
            return systemImage;
         }

         // When no image is set, a shared placeholder image is drawn. It belongs to ImageData and
         // must never be disposed through this element.
         return Belvefen.Drawing.ImageData.GetNotFoundImage();
      }

      #region Attach/Detach
      /// <summary>Attach the Image in Composite given.</summary>
      /// <param name="composite">Specifies the reference composite.</param>
      internal override void SetParent(Composite composite)
      {
         base.SetParent(composite);

         // A new parent can resolve the name to a different ImageData, so the cached binding is
         // dropped and looked up again on the next use.
         MaybeCacheImageData();
      }

      /// <summary>Detachs the image cache</summary>
      internal override void RefreshStyles()
      {
         base.RefreshStyles();

         MaybeCacheImageData();
      }

      /// <summary>Drops the cached image so that it is looked up again.</summary>
      private void MaybeCacheImageData()
      {
         // The system image, and any copy made for animation, is cleared only for named images. A
         // directly assigned image has no name and cannot be looked up again, so it is kept.
         if (!string.IsNullOrEmpty(imageDataName))
         {
            ClearImage();
            systemImage = null;
         }

         DisposeImageData();
      }
      #endregion

      #region Animation
      /// <summary>Indicates whether the Image contains time-based frames and can be animated.</summary>
      /// <value>True if the Image contains time-based frames and can be animated; otherwise, false.</value>
      [
         Category("Appearance"),
         Description("Indicates whether the Image contains time-based frames and can be animated.")
      ]
      public bool CanAnimate
      {
         get
         {
            // CacheImage is passed null, so the lookup walks the picture parents rather than the
            // draw context.
            this.CacheImage(null);
            return systemImage != null && System.Drawing.ImageAnimator.CanAnimate(systemImage);
         }
      }

      /// <summary>Specifies and returns wheter an element is animating.</summary>
      [
         Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
      ]
      public bool Animating
      {
         get { return imageAnimationObject != null; }

         set
         {
            if (Animating == value)
            {
               return;
            }

            if (value)
            {
               StartAnimation();
            }
            else
            {
               StopAnimation();
            }
         }
      }

      /// <summary>Starts the animation of the image.</summary>
      public void StartAnimation()
      {
         this.CacheImage(null);

         // CanAnimate runs CacheImage again. It returns false when no image is bound, so a missing
         // image never starts an animation.
         if (this.imageAnimationObject != null || CanAnimate == false)
         {
            return;
         }

         // The animation must run on a private copy: ClearImage disposes only cloned images, and
         // shared ImageData bitmaps must not be animated or disposed by one element.
         if (this.isSystemImageCloned == false)
         {
            this.CloneSystemImage();
         }

         this.imageAnimationObject = new ImageAnimation(this.systemImage, this);
         this.imageAnimationObject.Start();
      }

      /// <summary>Clones the image used by the image element.</summary>
      private void CloneSystemImage()
      {
         // Animating system images causes memory leaks and other problems. Do what Windows Forms does and clone.
         using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
         {
            System.Drawing.Imaging.ImageFormat rawFormat = this.systemImage.RawFormat;

            //GDI+ doesn't understand lossy formats, making for blank images...
            if (rawFormat == System.Drawing.Imaging.ImageFormat.Jpeg)
            {
               // JPEG sources are saved as PNG for the copy.
               rawFormat = System.Drawing.Imaging.ImageFormat.Png;
            }

            this.systemImage.Save(stream, rawFormat);
           
            // FromStream needs the stream to stay open for the life of the image. That is why the
            // copy gets its own stream outside the using block, which disposes only the first
            // stream.
            System.IO.MemoryStream stream2 = new System.IO.MemoryStream(stream.ToArray());

            this.systemImage = System.Drawing.Image.FromStream(stream2);
         }

         this.isSystemImageCloned = true;
      }

      /// <summary>Stops the animation of the image.</summary>
      public void StopAnimation()
      {
         if (this.imageAnimationObject == null)
         {
            return;
         }

         this.imageAnimationObject.Dispose();
         this.imageAnimationObject = null;
      }

      /// <summary>Invalitades the Image state.</summary>
      private void UpdateFrame()
      {
         // Frame ticks are ignored after animation stops or the copy is released, so a stale tick
         // raises no notification.
         if (this.imageAnimationObject == null || this.systemImage == null || this.isSystemImageCloned == false)
         {
            return;
         }

         NotifyChange(ChangeKind.Appearance);
      }
      #endregion

      /// <summary>Creates a new Image element that is a copy of the current instance.</summary>
      /// <returns>A new object.</returns>
      protected override Element CloneCore()
      {
         Image clone = new Image();

         // Only the name, opacity and bounds are copied. A directly assigned SystemImage and any
         // running animation are not carried over.
         if (this.imageDataName != null && this.imageDataName.Length != 0)
         {
            clone.ImageData = this.imageDataName;
         }

         if (this.opacity != 1)
         {
            clone.opacity = this.opacity;
         }

         // Bounds is set through the property, so the clone runs the same validation and raises
         // its change notification.
         clone.Bounds = this.bounds;

         return clone;
      }

      /// <summary>Updates the device bounds of the image, being element the same as the deviceBounds variable.</summary>
      /// <param name="context">The DrawContext object used by the picture.</param>
      internal override void RenderBody(DrawContext context)
      {
         this.CacheImage(context);

         FRectangle localBounds = this.bounds;
         context.SnapRectangle(ref localBounds);

         // The corner order is clockwise from the top-left, which FindHitElement relies on to
         // build a polygon.
         this.deviceBounds[0] = localBounds.Location;
         this.deviceBounds[1] = localBounds.RightTop;
         this.deviceBounds[2] = localBounds.RightBottom;
         this.deviceBounds[3] = localBounds.LeftBottom;

         // Transform world coordinates to device coordinates
         context.WorldToDeviceMatrix.TransformPoints(this.deviceBounds, 4);

         // Measure bounds
         pixelBounds = CoordMath.RectangleDeviceToPixel(Vector.GetBounds(this.deviceBounds));

         // In Drawing plane, picture sizes derive from image sizes.
         // This implies that picture coordinates define the lower-right corner of the image.
         // Both GDI and GDI+ define such pixels in bitmaps explicitly as being part of the image (i.e., as being "in scope"),
         // while coordinates of geometry operations, such as lines, indicates the corner to the right and to the lower-right of the specified pixel.
         // That is, an image has specified coordinates from (0,0) to (width-1, height-1),
         // while geometry has a spanning space of (0,0) all the way to (width,height).
         pixelBounds.Width += 1;
         // Both the width and height grow by one pixel so the last row and column of the bitmap
         // fall inside the invalidated area. For example, a 10x10 device rectangle becomes 11x11
         // pixels.
         pixelBounds.Height += 1;
      }

      /// <summary>Updates the device bounds of the image, being element the same as the deviceBounds variable.</summary>
      /// <param name="context">The DrawContext object used by the picture.</param>
      internal override void OffsetPixelBounds(DrawContext context)
      {
         base.OffsetPixelBounds(context);

         // Shift the device corners by the device translation
         Vector translatedOffset = new Vector(context.DeviceTranslationX, context.DeviceTranslationY);

         // The pixel bounds are shifted in the base call and the device corners here, by the same
         // translation, so hit testing stays in line with what was drawn.
         this.deviceBounds[0] += translatedOffset;
         this.deviceBounds[1] += translatedOffset;
         this.deviceBounds[2] += translatedOffset;
         this.deviceBounds[3] += translatedOffset;
      }

      /// <summary>Tests whether a point lies within the device bounds of the image.</summary>
      /// <param name="point">The point to test.</param>
      /// <param name="picture">The element hit, or null.</param>
      /// <returns>True if the specified point lies within the image; otherwise, false.</returns>
      internal override bool FindHitElement(Vector point, out Element picture)
      {
         // The static buffers and the path are shared by all instances, so hit testing is not
         // reentrant and must run on one thread at a time.
         deviceBoundsPoints[0] = (System.Drawing.PointF)this.deviceBounds[0];
         deviceBoundsPoints[1] = (System.Drawing.PointF)this.deviceBounds[1];
         deviceBoundsPoints[2] = (System.Drawing.PointF)this.deviceBounds[2];
         deviceBoundsPoints[3] = (System.Drawing.PointF)this.deviceBounds[3];

         tempGraphicsPath.Reset();
         tempGraphicsPath.AddPolygon(deviceBoundsPoints);
         if (tempGraphicsPath.IsVisible((System.Drawing.PointF)point))
         {
            picture = this;
            return true;
         }

         picture = null;
         return false;
      }

      /// <summary>Draws an Image to the Drawing plane.</summary>
      /// <param name="context"> Any parameter passed to the image.</param>
      protected override void DrawCore(DrawContext context)
      {
         this.CacheImage(context);

         System.Drawing.Image systemImage = this.GetSystemImage();
         if (systemImage == null)
         {
            return;
         }

         FRectangle localBounds = this.bounds;
         context.SnapRectangle(ref localBounds);

         // At full opacity the color matrix is skipped, which saves allocating the attributes
         // object on each draw.
         if (this.opacity == 1)
         {
            context.Graphics.DrawImage(systemImage, (System.Drawing.RectangleF)localBounds);
            return;
         }

         // Matrix33 scales the alpha channel, so for example an opacity of 0.5 halves the alpha of
         // every pixel. The other diagonal entries keep the identity value of 1.
         System.Drawing.Imaging.ColorMatrix colorMatrix = new System.Drawing.Imaging.ColorMatrix { Matrix33 = opacity };
         using (System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes())
         {
            attributes.SetColorMatrix(colorMatrix);

            // This DrawImage overload takes three points: top-left, top-right and bottom-left.
            // GDI+ derives the fourth corner from them.
            drawingRectPoints[0] = (System.Drawing.PointF)localBounds.Location;
            drawingRectPoints[1] = (System.Drawing.PointF)localBounds.RightTop;
            drawingRectPoints[2] = (System.Drawing.PointF)localBounds.LeftBottom;

            System.Drawing.RectangleF imageRect = new System.Drawing.RectangleF(0, 0, systemImage.Width, systemImage.Height);
            context.Graphics.DrawImage(systemImage, drawingRectPoints, imageRect, System.Drawing.GraphicsUnit.Pixel, attributes);
         }
      }

      /// <summary>Looks up the named ImageData and binds the image to it.</summary>
      /// <param name="context">The DrawContext of the content.</param>
      private void CacheImage(DrawContext context)
      {
         // The lookup runs only while no ImageData is bound and a name is set. After a successful
         // bind, later calls return at once until the binding is dropped.
         if (this.imageData != null || imageDataName.Length == 0)
         {
            return;
         }

         ImageData localImageData = this.imageData;
         if (localImageData == null)
         {
            localImageData = GetAvailableObject(context);
         }

         // A clone made for animation is released before the field points at the shared ImageData
         // image.
         this.ClearImage();

         if (localImageData == null)
         {
            // A name that cannot be resolved leaves systemImage null, and GetSystemImage then
            // falls back to the not-found image.
            systemImage = null;
            return;
         }

         systemImage = localImageData.SystemImage;

         // The element registers once per ImageData, so Changed and Unbind callbacks can reach it.
         // The old registration is removed first so no callback goes to a stale binding.
         if (this.imageData != localImageData)
         {
            if (this.imageData != null)
            {
               this.imageData.RemoveReference(this);
            }

            this.imageData = localImageData;
            this.imageData.AddReference(this);
         }
      }

      /// <summary>Returns an available ImageData.</summary>
      /// <param name="context">The DrawContext of the content.</param>
      /// <returns>An ImageData.</returns>
      private ImageData GetAvailableObject(DrawContext context)
      {
         if (context != null)
         {
            // With a context, the name is looked up by the context. Without one, the Picture
            // parents are searched from nearest to outermost.
            return context.FindImage(imageDataName);
         }

         return FindImageData(PictureParent);
      }

      /// <summary>Returns an image element defined by the name of the ImageData</summary>
      /// <param name="picture">The picture in which the Image element lies.</param>
      /// <returns>An image element.</returns>
      private ImageData FindImageData(Picture picture)
      {
         // The nearest picture that defines the name wins over its ancestors.
         while (picture != null)
         {
            ImageData imageDataStr = picture.FindImageData(imageDataName);
            if (imageDataStr != null)
            {
               return imageDataStr;
            }

            picture = picture.PictureParent;
         }

         return null;
      }

      /// <summary>Clears the cached image if they have been cloned.</summary>
      private void ClearImage()
      {
         if (this.isSystemImageCloned)
         {
            if (systemImage != null)
            {
               // Animation is stopped before the copy it animates is disposed, so ImageAnimator
               // does not keep working on a disposed image.
               StopAnimation();
               systemImage.Dispose();
            }

            this.isSystemImageCloned = false;
         }
      }

      /// <summary>Sets the size of an image accordingly to the original one.</summary>
      /// <param name="picture">The picture in which the Image element lies.</param>
      public void MatchImageSize(Picture picture)
      {
         System.Drawing.Image image = systemImage;

         if (image == null)
         {
            // The element's own parents are searched first. The picture passed in is searched only
            // if they find nothing.
            ImageData imageData = FindImageData(PictureParent);
            if (imageData == null && picture != null)
            {
               imageData = FindImageData(picture);
            }

            if (imageData != null)
            {
               image = imageData.SystemImage;
            }
         }

         if (image == null)
         {
            image = GetSystemImage();
         }

         if (image == null)
         {
            return;
         }

         // The scaling of the passed picture is used whenever one is given, even when the image
         // itself came from the element's own parents.
         Size = (FSize)image.Size / ((picture == null) ? GetPageToDeviceScaling() : picture.GetPageToDeviceScaling());
      }

      bool IImageDataReference.IsAlive
      {
         // This element is held strongly in reference lists, so it always reports itself alive and
         // is never removed as dead.
         get { return true; }
      }

      bool IImageDataReference.Changed()
      {
         ClearImage();

         // The old image is dropped even when the ImageData is gone, so the element never keeps
         // drawing a bitmap that has been replaced.
         systemImage = null;

         if (imageData != null)
         {
            systemImage = imageData.SystemImage;
         }

         NotifyChange(ChangeKind.ImageData);

         // Returning true tells ImageData that this referer is still live, so no dead-reference
         // sweep is triggered on its account.
         return true;
      }

      void IImageDataReference.Unbind()
      {
         ClearImage();

         systemImage = null;
         imageData = null;

         NotifyChange(ChangeKind.ImageData);
      }

      #region IDisposable Members
      /// <summary>Removes any graphics object (of the System.Drawing namespace) from the object that is being disposed.</summary>
      public override void Dispose()
      {
         // Clearing the name and releasing the ImageData means a later draw cannot bind it again.
         ClearImage();
         systemImage = null;
         imageDataName = "";
         DisposeImageData();

         base.Dispose();
      }

      /// <summary>Releases the reference to the bound ImageData.</summary>
      private void DisposeImageData()
      {
         if (imageData != null)
         {
            // Each binding is removed exactly once, because the field is set to null right after.
            imageData.RemoveReference(this);
            imageData = null;
         }
      }
      #endregion
   }
}
