namespace Belvefen.Drawing
{
   using System;
   using System.ComponentModel.Design.Serialization;
   using System.ComponentModel;
   using Belvefen.Drawing.Design;
   using Belvefen.Serialization;
   using System.Collections;

   /// <summary>Provides strongly typed manipulation of a collection of ImageData.</summary>
   /// <remarks>This class provides methods to access and manipulate elements of an element collection.</remarks>
   [Editor("Belvefen.Drawing.Design.ImageDataCollectionEditor, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c", typeof(System.Drawing.Design.UITypeEditor))]
   [TypeConverter(typeof(Belvefen.Drawing.Design.ImageDataCollectionConverter))]
   public sealed class ImageDataCollection : ObjectCollection, IEnumerable, IList, ICollection
   {
      /// <summary>Constructor for a new instance of an ImageDataCollection.</summary>
      public ImageDataCollection()
      {
      }

      /// <summary>Construtor for an ImageDataCollection with a specified capacity.</summary>
      /// <param name="capacity">The capacity defined.</param>
      internal ImageDataCollection(int capacity)
         : base(capacity)
      {
      }

      #region Restore
      /// <summary>Restores a serialized IObjectRestore object from the supplied reader storage.</summary>
      /// <param name="reader">The unit used to provide read access to storage.</param>
      public override void Restore(Reader reader)
      {
         base.Restore(reader);

         // Loaded after its parent to ensure that it may safely refer to.
         for (int i = 0; i < Count; i++)
         {
            // Every restored entry is given its parent here. Any entry that is not an ImageData
            // aborts the restore.
            ImageData imageData = GetObjectAt(i) as ImageData;
            if (imageData == null)
            {
               throw new InvalidOperationException("Object restored is not an ImageData.");
            }

            // A parent is set only after restore has finished, because SetParentCollection throws
            // if the instance already has a different parent.
            imageData.SetParentCollection(this);
         }
      }
      #endregion

      /// <summary>The Picture that owns the collection.</summary>
      private Picture parent;

      /// <summary>Sets the parent of an ImageDataCollection.</summary>
      /// <param name="value">The parent of the ImageDataCollection.</param>
      internal void SetParentPicture(Picture value)
      {
         parent = value;
      }

      /// <summary>Determines whether the Picture is a Theme.</summary>
      /// <returns>True if the parent is a Theme, false otherwise.</returns>
      internal bool IsThemeOwned()
      {
         return parent is Theme;
      }

      /// <summary>Copies the entire ImageDataCollection to a compatible one.</summary>
      /// <param name="destination">The ImageDataCollection that is the destination of the copied elements.</param>
      public void CopyTo(ImageDataCollection destination)
      {
         Check.ArgumentNotNull(destination, "destination");

         destination.Clear();
         foreach (ImageData imageData in this)
         {
            // The destination gets clones, because an ImageData may belong to only one collection.
            destination.Add(imageData.Clone());
         }

         destination.InvokeListChanged();
      }

      /// <summary>Copies the ImageDataCollection to a one dimensional array, beginning at the specified index of the target array.</summary>
      /// <param name="destination">The one-dimensional ImageData array that is the destination of the copied elements.</param>
      /// <param name="index">The zero-based index in array at which copying begins.</param>
      public void CopyTo(ImageData[] destination, int index)
      {
         base.CopyTo(destination, index);
      }

      /// <summary>Gets a list of ImageData objects in the Picture and its parents.</summary>
      /// <returns>An array of ImageData objects.</returns>
      public ImageData[] GetAvailableImageDataObjects()
      {
         ArrayList namedImageDataStrings = new ArrayList();

         namedImageDataStrings.AddRange(this);

         if (parent != null)
         {
            // Theme images come after the picture's own images, so a name in this collection comes
            // first in the list.
            parent.AddThemeReferences(namedImageDataStrings);
         }

         ImageData[] names = new ImageData[namedImageDataStrings.Count];
         namedImageDataStrings.CopyTo(names);
         return names;
      }

      #region Add
      /// <summary>Adds an image elements to the end of the ImageDataCollection if it exists.</summary>
      /// <param name="imageData">An image element.</param>
      /// <returns>The position into which the new element was inserted.</returns>
      /// <exception cref="PrecondionViolationException" class="clexception" language="cs">
      /// Cannot put null values in ImageDataCollection.
      /// </exception>
      public int Add(ImageData imageData)
      {
         Check.ArgumentNotNull(imageData, "imageData", "Cannot put null values in ImageDataCollection");

         // The parent is set before the item is added, so an ImageData that already has another
         // parent throws without changing this collection.
         imageData.SetParentCollection(this);

         int result = base.Add(imageData);

         InvokeListChanged();

         return result;
      }
      #endregion

      #region Insert
      /// <summary>Inserts an image element into the ImageDataCollection at the specified index if it exists.</summary>
      /// <param name="index">The zero-based index at which to insert imageData.</param>
      /// <param name="imageData">An image element.</param>
      /// <exception cref="PrecondionViolationException" class="clexception" language="cs">
      /// Cannot put null values in ImageDataCollection.
      /// </exception>
      public void Insert(int index, ImageData imageData)
      {
         Check.ArgumentNotNull(imageData, "imageData", "Cannot put null values in ImageDataCollection");

         // An item already in this collection is moved instead of inserted, so it is never listed
         // twice.
         if (imageData.GetParentCollection() == this)
         {
            MoveToIndex(imageData, index);
         }
         else
         {
            // As in Add, the parent is set first, so an ImageData of another collection throws
            // without changing this one.
            imageData.SetParentCollection(this);
            base.Insert(index, imageData);
         }

         InvokeListChanged();
      }
      #endregion

      #region Remove
      /// <summary>Removes an image element from the ImageDataCollection if it exists.</summary>
      /// <param name="imageData">An image element.</param>
      public void Remove(ImageData imageData)
      {
         Check.ArgumentNotNull(imageData, "imageData");

         // The parent link is cleared only when this collection owns the item, whether or not the
         // base Remove found it.
         bool result = base.Remove(imageData);

         if (imageData.GetParentCollection() == this)
         {
            imageData.SetParentCollection(null);
         }

         if (result)
         {
            InvokeListChanged();
         }
      }
      #endregion

      /// <summary>Removes all images elements from the ImageDataCollection</summary>
      public override void Clear()
      {
         int count = Count;
         // Each item is detached first, which unbinds its referers, before the storage is cleared.
         while (count-- > 0)
         {
            ((ImageData)GetObjectAt(count)).SetParentCollection(null);
         }

         base.Clear();
      }

      /// <summary>Removes all images elements from the ImageDataCollection.
      ///	Called when the Picture is being disposed, which will break the usual
      /// link with the data.</summary> 
      internal void ClearAndDispose()
      {
         int count = Count;
         while (count-- > 0)
         {
            ImageData imageData = (ImageData)GetObjectAt(count);
            imageData.SetParentCollection(null);
            // Unlike Clear, this disposes each ImageData after detaching it, so the items cannot
            // be used again.
            imageData.Dispose();
         }

         base.Clear();
      }

      #region Gets
      /// <summary>Retrieves the element in the collection based on the ImageData name.</summary>
      public ImageData this[string name]
      {
         get
         {
            foreach (ImageData imageData in this)
            {
               // Names are compared case-sensitively and the first match wins, so any later
               // duplicates are hidden.
               if (imageData.Name == name)
               {
                  return imageData;
               }
            }

            return null;
         }
      }

      /// <summary>Retrieves the element in the collection based on the ImageData index.</summary>
      public ImageData this[int index]
      {
         get { return (ImageData)GetObjectAt(index); }
      }

      /// <summary>Retrieves the index of an element in the collection based on the passed ImageData index.</summary>
      /// <param name="imageData">An ImageData.</param>
      /// <returns>The index of the ImageData in the collection if found; otherwise, -1.</returns>
      public int IndexOf(ImageData imageData)
      {
         return base.IndexOf(imageData);
      }
      #endregion

      /// <summary>Determines whether a given ImageData is present in an ImageDataCollection.</summary>
      /// <param name="imageData">An image object</param>
      /// <returns>True if the ImageData exists in the collection, false otherwise.</returns>
      public bool Contains(ImageData imageData)
      {
         if (imageData == null)
         {
            return false;
         }

         return !(IndexOf(imageData) == -1);
      }

      /// <summary>Removes the specified image from the collection.</summary>
      /// <param name="imageData">An image object.</param>
      internal void RemoveSilently(ImageData imageData)
      {
         Remove(imageData);
      }

      /// <summary>Tells the parent Picture that the list changed.</summary>
      private void InvokeListChanged()
      {
         if (parent != null)
         {
            parent.NotifyChange(ChangeKind.Appearance);
         }
      }

      #region Enumerators
      /// <summary>Returns an enumerator that can iterate through a ElementCollection.</summary>
      /// <returns>An ElementCollection.Enumerator.</returns>
      public ImageDataCollection.Enumerator GetEnumerator()
      {
         return new ImageDataCollection.Enumerator(this);
      }

      /// <summary>Returns an enumerator that can iterate through a collection.</summary>
      /// <returns> An System.Collections.IEnumerator object that can be used to iterate through the collection.</returns>
      IEnumerator IEnumerable.GetEnumerator()
      {
         return new ImageDataCollection.Enumerator(this);
      }

      /// <summary>Represents a strongly typed list of ImageData objects that can be accessed by index. Provides type checking.</summary>
      /// <value>A false always.</value>
      bool IList.IsReadOnly
      {
         get { return false; }
      }

      /// <summary>Values returned of a list.</summary>
      /// <value>True if the collection has a fixed size, false otherwise.</value>
      bool IList.IsFixedSize
      {
         get { return false; }
      }

      /// <summary>Gets or sets the element at the specified index.</summary>
      /// <value>The element at the specified index.</value>
      object IList.this[int index]
      {
         get { return this[index]; }
         set { throw new NotSupportedException("Indexer set is not implemented."); }
      }

      /// <summary>Adds an object to the end of the Collections.IList.</summary>
      /// <param name="value">The Object to add to the Collections.IList.</param>
      /// <returns>The position into which the new element was inserted.</returns>
      int IList.Add(object value)
      {
         // The untyped IList methods call the base class directly. They skip the null check, the
         // parent link and the change notification done by the typed methods.
         return base.Add(value);
      }

      /// <summary>Inserts an element into the Collections.IList at the specified index.</summary>
      /// <param name="index">The zero-based index at which value should be inserted.</param>
      /// <param name="value">The Object to insert into the Collections.IList.</param>
      void IList.Insert(int index, object value)
      {
         base.Insert(index, value);
      }

      /// <summary>Removes the first occurrence of a specific object from the Collections.IList.</summary>
      /// <param name="value">The Object to remove from the Collections.IList.</param>
      void IList.Remove(object value)
      {
         base.Remove(value);
      }

      /// <summary>Removes the Collections.IList item at the specified index.</summary>
      /// <param name="index">The zero-based index of the item to remove.</param>
      void IList.RemoveAt(int index)
      {
         RemoveAt(index);
      }

      /// <summary>Determines the index of a specific value in the Collections.IList.</summary>
      /// <param name="value">The ImageData to locate in the Collections.IList.</param>
      /// <returns>The index of value if found in the list; otherwise, -1.</returns>
      int IList.IndexOf(object value)
      {
         return base.IndexOf(value);
      }

      /// <summary>Determines whether the Collections.IList contains a specific value.</summary>
      /// <param name="value">The ImageData to locate in the Collections.IList.</param>
      /// <returns>True if the ImageData is found in the Collections.IList; otherwise, false.</returns>
      bool IList.Contains(object value)
      {
         return base.Contains(value);
      }
      #endregion

      #region SubClass: Enumerator
      /// <summary>Strongly typed enumerator for the class ImageDataCollection.</summary>
      public struct Enumerator : IEnumerator
      {
         /// <summary>The underlying enumerator.</summary>
         private ObjectCollection.Enumerator enumerator;

         /// <summary>Constructor for the Enumerator class for a ImageDataCollection.</summary>
         /// <param name="imageDataCollection">The ImageDataCollection that the enumerator will run on.</param>
         internal Enumerator(ImageDataCollection imageDataCollection)
         {
            enumerator = new ObjectCollection.Enumerator(imageDataCollection);
         }

         /// <summary>Gets the current element in the collection.</summary>
         /// <value>The current element in the collection.</value>
         public ImageData Current
         {
            get { return enumerator.Current as ImageData; }
         }

         /// <summary>Advances the enumerator to the next element in the collection.</summary>
         /// <returns>True if the enumerator was successfully advanced to the next element, false if the enumerator has passed the end of the collection.</returns>
         public bool MoveNext()
         {
            return enumerator.MoveNext();
         }

         /// <summary>Sets the enumerator to the first element in the collection.</summary>
         public void Reset()
         {
            enumerator.Reset();
         }

         object IEnumerator.Current
         {
            get { return Current; }
         }
      }
      #endregion
   }
}
