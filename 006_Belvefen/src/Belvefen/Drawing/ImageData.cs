namespace Belvefen.Drawing
{
   using System;
   using System.ComponentModel;
   using System.IO;
   using System.Runtime.Serialization;

   using Belvefen.Drawing.Design;

   /// <summary>Represents an image to draw elsewhere on the Drawing plane.</summary>
   /// <remarks>This class cannot be inherited. Consists in a graphic image to be placed on a specified location of the Drawing plane.</remarks>
   [Serializable, TypeConverter(typeof(ImageDataConverter))]
   [System.Diagnostics.DebuggerDisplay("Name={Name}, LoadType={LoadType}, Location={Location}")]
   public sealed class ImageData : IDisposable, ICloneable, IDeserializationCallback
   {
      /// <summary>The image shown when an image cannot be found, loaded on first use.</summary>
      private static System.Drawing.Image ImageNotFoundFutureUseOnly;

      /// <summary>The name of the ImageData.</summary>
      private string name;

      /// <summary>How the image is obtained.</summary>
      private ImageLoadType loadType;

      /// <summary>The path where the system image resides.</summary>
      private string location;

      /// <summary>Defines whether the image was not loaded because of a load failure.</summary>
      [NonSerialized]
      private bool loadFailed;

      /// <summary>A System.Drawing.Image object defined by the LoadType.</summary>
      private System.Drawing.Image image;

      /// <summary>Gets or sets the Parent of an ImageData.</summary>
      [NonSerialized]
      private ImageDataCollection parent;

      /// <summary>Gets the values describing all references to the system image by the ImageData.</summary>
      [NonSerialized]
      private ReferenceList referers;

      /// <summary>Check whether an ImageData will contain references.</summary>
      [NonSerialized]
      private bool storeReferences;

      #region Constructors
      /// <summary>Constructor for a new instance o an ImageData.</summary>
      public ImageData()
         : this("")
      {
      }

      /// <summary>Constructor for a new instance of an ImageData.</summary>
      /// <param name="name">The name of the ImageData object.</param>
      public ImageData(string name)
      {
         this.name = name;

         loadType = ImageLoadType.Dynamic;
         location = "";

         referers = new ReferenceList();
      }

      /// <summary>Constructor for a new instance of an ImageData.</summary>
      /// <param name="name">The name of the ImageData object.</param>
      /// <param name="location">The path where the system image resides.</param>
      public ImageData(string name, string location)
      {
         this.name = name;

         loadType = ImageLoadType.File;

         if (location == null)
         {
            location = "";
         }

         this.location = location;

         referers = new ReferenceList();
      }

      /// <summary>Constructor for a new instance of an ImageData.</summary>
      /// <param name="name">The name of the ImageData object.</param>
      /// <param name="systemImage">A System.Drawing.Image object.</param>
      public ImageData(string name, System.Drawing.Image systemImage)
      {
         this.name = name;

         loadType = ImageLoadType.Embedded;

         location = "";

         image = systemImage;

         referers = new ReferenceList();
      }
      #endregion

      /// <summary>Provides an image to replace an invalid one.</summary>
      /// <returns>The image shown when an image cannot be found.</returns>
      internal static System.Drawing.Image GetNotFoundImage()
      {
         if (ImageNotFoundFutureUseOnly == null)
         {
            // The placeholder is loaded once and shared by all callers. Dispose and serialization
            // both check for it so it is never disposed or saved.
            ImageNotFoundFutureUseOnly = ResourceLoader.LoadBitmap(typeof(ImageData), "ImageNotFound.png");
         }

         return ImageNotFoundFutureUseOnly;
      }

      /// <summary>Deserializes and sets all the controls and their properties.</summary>
      /// <param name="sender">An object that represents the current instance.</param>
      void IDeserializationCallback.OnDeserialization(object sender)
      {
         if (image != null)
         {
            // Each deserialized instance gets its own copy of the bitmap, so disposing it cannot
            // affect another holder of the same image.
            image = (System.Drawing.Image)image.Clone();
         }

         // The reference list is not serialized, so it has to be rebuilt here or it would be null
         // after deserialization.
         referers = new ReferenceList();
      }

      #region Dispose
      /// <summary>Cleanly releases all resources held by the instance.</summary>
      public void Dispose()
      {
         // The instance is taken out of its collection first, so the collection no longer lists a
         // disposed ImageData.
         if (parent != null)
         {
            parent.RemoveSilently(this);
            parent = null;
            storeReferences = false;
         }
         
         // Referers are told to drop the image before it is disposed, so none of them draws a
         // disposed bitmap.
         Unbind();

         // The shared not-found image is never disposed here.
         if (image != null && image != ImageNotFoundFutureUseOnly)
         {
            image.Dispose();
            image = null;
         }
      }
      #endregion

      /// <summary>Removes all references to the system image.</summary>
      private void Unbind()
      {
         // The referers are enumerated while they are notified, so an Unbind callback must not
         // change this list.
         ReferenceList.ReferenceEnumerator enumerator = referers.GetEnumerator();
         while (enumerator.MoveNext())
         {
            enumerator.CurrentReference().Unbind();
         }

         referers.Clear();
      }

      #region Parent
      /// <summary>Gets the name of the parent of an ImageData.</summary>
      /// <returns>A picture parameter.</returns>
      internal ImageDataCollection GetParentCollection()
      {
         return parent;
      }

      #region SetParent
      /// <summary>Sets the parent of an ImageData.</summary>
      /// <param name="value">The collection that holds the ImageData, or null.</param>
      /// <exception cref="PrecondionViolationException" class="clexception" language="cs">
      /// ImageData Parent class can only be set once.
      /// </exception>
      internal void SetParentCollection(ImageDataCollection value)
      {
         if ((object)value == (object)parent)
         {
            return;
         }
         
         if (value != null)
         {
            // An ImageData can belong to only one collection. It must be removed, with its parent
            // set to null, before it is added somewhere else.
            Check.Operation(parent == null, "ImageData Parent can only be set once.");
         }

		 // Moving between collections can change which elements resolve this name, so all current
		 // referers are unbound.
		 Unbind();
		 
         parent = value;
         if (parent == null && loadType == ImageLoadType.File)
         {
            // A file image is dropped on detach and the failure flag is reset, so the file is read
            // again after the next attach. Embedded images are kept.
            image = null;
            loadFailed = false;
         }

         // References are held weakly only for collections owned by a Theme, so elements that use
         // theme images can still be collected.
         storeReferences = parent != null && parent.IsThemeOwned();
      }
      #endregion
      #endregion

      #region Name
      /// <summary>Gets and sets the name of the ImageData.</summary>
      /// <value>The name of the ImageData.</value>
      [Category("Design"), MergableProperty(false), DefaultValue("")]
      public string Name
      {
         get { return name; }
         set
         {
            if (name == value)
            {
               return;
            }

            name = value;
            // Elements bound under the old name are unbound, so they look up their name again.
            Unbind();
         }
      }
      #endregion

      #region LoadType
      /// <summary>Specifies and returns the LoadType of the ImageData.</summary>
      /// <value>The type of load.</value>
      [Category("Load")]
      public ImageLoadType LoadType
      {
         get { return loadType; }
         // Changing the load type sends no notification and leaves any loaded image in place.
         set { loadType = value; }
      }
      #endregion

      #region Location
      /// <summary>Specifies and returns the Location of the ImageData.</summary>
      /// <value>The path of Image.</value>
      [Category("Load")]
      public string Location
      {
         get { return location; }

         set
         {
            if (value == null)
            {
               value = "";
            }

            if (location == value)
            {
               return;
            }

            location = value;
            // A new path clears the cached bitmap and the failure flag, so the next access reads
            // the new file.
            image = null;
            loadFailed = false;

            MaybeSendImageChangingNotifications();
         }
      }

      /// <summary>Returns whether the Location is not blank.</summary>
      /// <returns>True if Location is not blank, false otherwise.</returns>
      internal bool ShouldSerializeLocation()
      {
         return loadType == ImageLoadType.File && location.Length != 0;
      }
      #endregion

      #region SystemImage
      /// <summary>Specifies and returns a Systems.Drawing.Image object.</summary>
      /// <value>The image.</value>
      [Browsable(false), Localizable(true)]
      public System.Drawing.Image SystemImage
      {
         get
         {
            LoadSystemImage();
            if (image == null)
            {
               // A missing or failed image returns the shared placeholder, so callers never get
               // null from this getter.
               return GetNotFoundImage();
            }
            return image;
         }

         set
         {
            image = value;

            MaybeSendImageChangingNotifications();
         }
      }

      /// <summary>Specifies whether SystemImage should be serialized.</summary>
      /// <returns>True if the SystemImage should be serialized, false otherwise.</returns>
      internal bool ShouldSerializeSystemImage()
      {
         return loadType == ImageLoadType.Embedded && image != null && image != ImageNotFoundFutureUseOnly;
      }
      #endregion

      /// <summary>Tests if the image was sucessfully initialized (if it was constructed from SavedData or Location).</summary>
      internal void LoadSystemImage()
      {
         // A failed load is not retried until Location changes or the ImageData is detached, which
         // stops the file from being read again on every draw.
         if (image != null || loadFailed)
         {
            return;
         }

         try
         {
            switch (loadType)
            {
               case ImageLoadType.File:
                  // Only File images are read from disk. Embedded and Dynamic images come only
                  // through the SystemImage setter.
                  image = new System.Drawing.Bitmap(location);
                  break;
               case ImageLoadType.Embedded:
                  break;
               case ImageLoadType.Dynamic:
                  break;
            }
         }
         catch (Exception)
         {
            // Any failure to load the file is caught, so a bad path or file shows the placeholder
            // instead of throwing.
            loadFailed = true;
            image = null;
         }
      }

      #region Bind/Unbind
      /// <summary>Binds an image passed in parameters to the system image.</summary>
      /// <param name="referer">An object used to reference the system image.</param>
      internal void AddReference(IImageDataReference referer)
      {
         if (storeReferences)
         {
            // In theme-owned collections the referer is wrapped in a weak reference. Each add also
            // sweeps out referers that have already been collected, so the list does not grow
            // without limit.
            referer = new WeakImageReference(referer);
            ForceGarbageCollection();
         }

         referers.AddReference(referer);
      }

      /// <summary>Unbinds an image passed in parameters from the system image.</summary>
      /// <param name="referer">An object used to reference the system image.</param>
      internal void RemoveReference(IImageDataReference referer)
      {
         if (storeReferences)
         {
            // The list holds wrappers, so a match is found by comparing each wrapper's target with
            // the referer.
            ReferenceList.ReferenceEnumerator enumerator = referers.GetEnumerator();
            while (enumerator.MoveNext())
            {
               WeakImageReference weaklyHeldReferer = enumerator.CurrentReference() as WeakImageReference;
               if (weaklyHeldReferer != null && weaklyHeldReferer.Target == (object)referer)
               {
				   referers.RemoveReference(weaklyHeldReferer);
				   return;
			   }
            }
            return;
         }

         referers.RemoveReference(referer);
      }
      #endregion

      /// <summary>Sends the notification for a change in the image to all the referers.</summary>
      private void MaybeSendImageChangingNotifications()
      {
         bool sendBaseElementIsClean = true;

         ReferenceList.ReferenceEnumerator enumerator = referers.GetEnumerator();
         while (enumerator.MoveNext())
         {
            IImageDataReference currentReferer = enumerator.CurrentReference();
            // Changed returns false only for a collected weak referer. Any false triggers a sweep
            // after all referers have been notified.
            sendBaseElementIsClean &= currentReferer.Changed();
         }

         if (sendBaseElementIsClean == false)
         {
            ForceGarbageCollection();
         }
      }
      
      /// <summary>Removes the references from the system image.</summary>
      private void ForceGarbageCollection()
      {
         // Dead referers are gathered first and removed afterwards, because removing them during
         // the enumeration would change the list being enumerated.
         ReferenceList deadReferers = null;
         ReferenceList.ReferenceEnumerator enumerator = referers.GetEnumerator();
         while (enumerator.MoveNext())
         {
            IImageDataReference currentReferer = enumerator.CurrentReference();
            if (currentReferer.IsAlive == false)
            {
               if (deadReferers == null)
               {
                  deadReferers = new ReferenceList();
               }

               deadReferers.AddReference(currentReferer);
            }
         }

         if (deadReferers == null)
         {
            return;
         }

         enumerator = deadReferers.GetEnumerator();
         while (enumerator.MoveNext())
         {
            IImageDataReference referer = enumerator.CurrentReference();
            referers.RemoveReference(referer);
         }

         deadReferers.Clear();
      }

      #region ICloneable Members
      /// <summary>Creates a new ImageData that is a copy of the current instance.</summary>
      /// <returns>A new object that is a copy of this instance.</returns>
      object ICloneable.Clone()
      {
         return Clone();
      }

      /// <summary>Creates a new ImageData that is a copy of the current instance.</summary>
      /// <returns>A new object that is a copy of this instance.</returns>
      public ImageData Clone()
      {
         switch (loadType)
         {
            case ImageLoadType.Embedded:
               if (image == null)
               {
                  // An embedded ImageData with no image is cloned without one. The cast picks the
                  // image constructor rather than the path constructor.
                  return new ImageData(Name, (System.Drawing.Image)null);
               }

               // The bitmap is cloned, so the copy can be disposed on its own. The copy has no
               // parent and no referers.
               return new ImageData(Name, (System.Drawing.Image)image.Clone());
            case ImageLoadType.Dynamic:
               return new ImageData(Name);
            case ImageLoadType.File:
               return new ImageData(Name, Location);
         }

         // This line is reached only for a load type that none of the cases handle.
         return null;
      }
      #endregion

      /// <summary>Represents the state of the instance that derives these class in string form.</summary>
      /// <returns>A string representation of the current Object.</returns>
      public override string ToString()
      {
         return Name;
      }

      #region SubClass: ReferenceList
      /// <summary>The list of references bound to an ImageData.</summary>
      /// <remarks>This class provides the derived class ReferenceEnumerator, which is the strongly
      /// typed enumerator for the ReferenceList class. Unlike the ObjectCollection class, this one
      /// returns the reference themselves.</remarks>
      private sealed class ReferenceList : ObjectCollection
      {
         /// <summary>Construtor for ReferenceList.</summary>
         public ReferenceList()
         {
         }

         /// <summary>Adds the specified object to the collection.</summary>
         /// <param name="reference">The references that uses the image.</param>
         /// <returns>The position into which the new element was inserted.</returns>
         public int AddReference(IImageDataReference reference)
         {
            return Add(reference);
         }

         /// <summary>Removes the specified object from the collection</summary>
         /// <param name="reference">The references that uses the image.</param>
         /// <returns>True if item is successfully removed, it will return false if item is not found in the collection.</returns>
         public bool RemoveReference(IImageDataReference reference)
         {
            return Remove(reference);
         }

         /// <summary>Gets a strongly typed enumerator over the references.</summary>
         /// <returns>The ReferenceList.ReferenceEnumerator.</returns>
         public ReferenceEnumerator GetEnumerator()
         {
            return new ReferenceEnumerator(this);
         }

         /// <summary>Strongly typed enumerator for the the class ReferenceList.</summary>
         public struct ReferenceEnumerator : System.Collections.IEnumerator
         {
            /// <summary>The underlying enumerator.</summary>
            ObjectCollection.Enumerator enumerator;

            /// <summary>Create a strongly typed enumerator for the IEnumerator in the class ObjectCollection.</summary>
            /// <param name="references">The references that uses the image.</param>
            internal ReferenceEnumerator(ReferenceList references)
            {
               enumerator = new ObjectCollection.Enumerator(references);
            }

            /// <summary>Gets the current element in the collection.</summary>
            /// <returns>The current element in the collection.</returns>
            public IImageDataReference CurrentReference()
            {
               return enumerator.Current as IImageDataReference;
            }

            /// <summary>Advances the enumerator to the next element in the collection.</summary>
            /// <returns>True if the enumerator advanced, false otherwise.</returns>
            public bool MoveNext()
            {
               return enumerator.MoveNext();
            }

            /// <summary>Sets the enumerator to the first element in the collection.</summary>
            public void Reset()
            {
               enumerator.Reset();
            }

            object System.Collections.IEnumerator.Current
            {
               get { return CurrentReference(); }
            }
         }
      }
      #endregion

      #region SubClass: WeakImageReference
      /// <summary>A weak reference to an IImageDataReference.</summary>
      /// <remarks>Lets a referer be collected while it is still bound to the ImageData.</remarks>
      private sealed class WeakImageReference : WeakReference, IImageDataReference
      {
         /// <summary>Creates a new weak reference.</summary>
         /// <param name="target">The object to track or null.</param>
         public WeakImageReference(IImageDataReference target)
            : base(target)
         {
         }

         /// <summary>Provides a cast from a IImageDataReference to a Object.</summary>
         /// <returns>A reference, or null if it is garbage collected.</returns>
         private IImageDataReference GetThis()
         {
            // A null result means the referer has been garbage collected.
            return Target as IImageDataReference;
         }

         /// <summary>Notify that a change to the image has been made.</summary>
         /// <returns>True if change occurred, false otherwise.</returns>
         public bool Changed()
         {
            IImageDataReference referer = this.GetThis();
            if (referer == null)
            {
               return false;
            }

            // The inner result is ignored: a referer that is still alive counts as changed.
            referer.Changed();
            return true;
         }

         /// <summary>Unbinds a references from an image.</summary>
         public void Unbind()
         {
            IImageDataReference referer = this.GetThis();
            if (referer != null)
            {
               referer.Unbind();
            }
         }
      }
      #endregion
   }
}
