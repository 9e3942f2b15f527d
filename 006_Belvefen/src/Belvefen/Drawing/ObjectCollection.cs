using System;
using System.Collections;
using System.Collections.Generic;
using Belvefen.Serialization;

namespace Belvefen.Drawing
{
    /// <summary>
    /// Represents a collection of objects.
    /// </summary>
    /// <remarks>
    /// Arrays created by this class are initialized to null.
    /// </remarks>
    [Serializable]
    public abstract class ObjectCollection : ListBase
    {
        private object[] items;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectCollection">ObjectCollection</see> class with a
        /// default initial capacity.
        /// </summary>
        protected ObjectCollection()
            : this(4)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ObjectCollection class with the specified initial capacity.
        /// </summary>
        /// <param name="capacity">The number of elements that the new array can initially store.</param>
        protected ObjectCollection(int capacity)
        {
            // Smaller or negative capacities are raised to the minimum of 4.
            if (capacity < 4)
                capacity = 4;
            items = new object[capacity];
        }

        #region Serialization

        /// <summary>
        /// Serializes the collection.
        /// </summary>
        /// <param name="writer">The writer for the serialization process.</param>
        /// <seealso cref="Restore">Restore Method</seealso>
        public virtual void Save(Writer writer)
        {
            // The count is written first so Restore can size its array before reading objects.
            writer.WriteCollectionCount((uint)Count);
            for (int i = 0; i < Count; i++)
                writer.WriteObject(items[i]);
        }

        /// <summary>
        /// Restores a collection from a previously saved instance.
        /// </summary>
        /// <param name="reader">The reader for the deserialization process.</param>
        /// <seealso cref="Save">Save Method</seealso>
        public virtual void Restore(Reader reader)
        {
            uint newCount = reader.ReadCollectionCount();
            // Restore appends to the items already present, and an empty saved list leaves the
            // collection unchanged.
            if (newCount == 0)
                return;
            object[] newObjects = new object[newCount];
            for (int i = 0; i < newCount; i++)
                newObjects[i] = reader.ReadObject();
            // AddRange may adopt newObjects as the storage itself when the collection is empty.
            AddRange(newObjects);
        }

        #endregion

        internal sealed override Array GetItemsArray()
        {
            return items;
        }

        internal sealed override void SetItemsArray(Array array)
        {
            this.items = (object[])array;
        }

        internal sealed override Array CreateArray(int length)
        {
            return new object[length];
        }

        #region Implementation

        /// <summary>
        /// Adds an object to the end of the collection.
        /// </summary>
        /// <param name="item">The object to be added to the end of the collection. The value can be a null reference (Nothing
        /// in Visual Basic).</param>
        /// <returns>The index at which the value has been added.</returns>
        protected int Add(object item)
        {
            // AppendSlot increases count and supplies the slot index.
            int entry = base.AppendSlot();
            // Write to the supplied slot.
            items[entry] = item;
            // Returns the index of the slot that AppendSlot reserved.
            return entry;
        }

        protected int AddUnique(object item)
        {
            // Contains compares by reference, so AddUnique returns -1 only when this same object
            // is already present.
            if (Contains(item))
                return -1;
            else
                return Add(item);
        }

        /// <summary>
        /// Adds an array of objects to the collection.
        /// </summary>
        /// <param name="array">The array of objects to be inserted.</param>
        protected void AddRange(object[] array)
        {
            AppendArray(array);
        }

        /// <summary>
        /// Inserts a new object in the collection at the specified position.
        /// </summary>
        /// <param name="index">The zero-based position where the new value should be placed.</param>
        /// <param name="value">The element to be inserted.</param>
        protected void Insert(int index, object value)
        {
            InsertSlot(index);
            items[index] = value;
        }

        /// <summary>
        /// Removes the first occurrence of the specified object.
        /// </summary>
        /// <param name="item">The element to be removed.</param>
        /// <returns>An indicator of whether the item was removed.</returns>
        protected bool Remove(object item)
        {
            for (int i = 0; i < Count; i++)
            {
                // == on object compares references, so an equal but distinct object is not found.
                if (items[i] == item)
                {
                    RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes an element at the specified index. Does not destroy the element.
        /// </summary>
        /// <param name="index">The index of the element to be removed.</param>
        protected void RemoveAt(int index)
        {
            base.RemoveSlot(index);
            // After RemoveSlot, Count indexes the duplicated last slot; nulling it releases the
            // extra reference.
            items[Count] = null;
        }

        /// <summary>
        /// Moves the specified object to the specified location in the collection.
        /// </summary>
        /// <param name="item">The object to be moved.</param>
        /// <param name="newIndex">The new location of the item.</param>
        protected void MoveToIndex(object item, int newIndex)
        {
            int oldIndex = IndexOf(item);
            // An item that is not present is rejected before any slot moves.
            Check.Argument(oldIndex != -1, "item", "Object not found in collection.");
            MoveToIndex(item, oldIndex, newIndex);
        }

        internal int BinarySearchItem(object value)
        {
            // This only gives a correct result after the used range has been sorted, for example
            // by the Sort method in this class.
            return Array.BinarySearch<object>(items, 0, Count, value);
        }

        /// <summary>
        /// Sorts the contained objects.
        /// </summary>
        internal void Sort()
        {
            // The sort throws InvalidOperationException when an item does not implement
            // IComparable.
            Array.Sort<object>(items, 0, Count);
        }

        void MoveToIndex(object value, int oldIndex, int newIndex)
        {
            if (newIndex == oldIndex)
                return;
            int offset = newIndex - oldIndex;
            // For adjacent indices the neighbour simply moves into the old slot; for example,
            // moving from 2 to 3 copies items[3] into slot 2.
            if (offset == 1 || offset == -1)
                items[oldIndex] = items[newIndex];
            else
            {
                int sourceIndex;
                int targetIndex;
                int copyCount;
                if (offset > 0)
                {
                    // For a forward move, the items between the two positions shift left by one;
                    // for example, moving 1 to 4 copies slots 2 to 4 into 1 to 3.
                    sourceIndex = oldIndex + 1;
                    targetIndex = oldIndex;
                    copyCount = offset;
                }
                else
                {
                    // For a backward move, the items shift right by one; for example, moving 4 to
                    // 1 copies slots 1 to 3 into 2 to 4.
                    sourceIndex = newIndex;
                    targetIndex = newIndex + 1;
                    copyCount = -offset;
                }
                Array.Copy(this.items, sourceIndex, this.items, targetIndex, copyCount);
            }
            items[newIndex] = value;
            OnItemMoved(value);
        }

        internal void MoveToEnd(object item)
        {
            // On an empty collection this fails, because IndexOf returns -1 before the target
            // index is used.
            MoveToIndex(item, Count - 1);
        }

        internal void MoveToStart(object item)
        {
            MoveToIndex(item, 0);
        }

        internal virtual void OnItemMoved(object item)
        {
        }

        /// <summary>
        /// Determines the index of a specific item in the collection.
        /// </summary>
        /// <param name="item">The object to locate in the collection.</param>
        /// <returns>The index of value if found in the collection; otherwise -1.</returns>
        protected int IndexOf(object item)
        {
            for (int i = 0; i < Count; i++)
            {
                if (items[i] == item)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets the index of the last occurrence of an item in the collection.
        /// </summary>
        /// <param name="item">The object to locate in the collection.</param>
        /// <returns>The index of the last occurrence of item in the entire list, if found; otherwise, -1.</returns>
        protected int LastIndexOf(object item)
        {
            // Without this check, Count - 1 would be -1 and fail the startIndex check.
            if (Count == 0)
                return -1;
            return LastIndexOf(item, Count - 1);
        }

        /// <summary>
        /// Gets the index of the last occurrence of an item in the collection, starting at the specified
        /// index.
        /// </summary>
        /// <param name="item">The object to locate in the collection.</param>
        /// <param name="startIndex">The zero-based starting index of the search.</param>
        /// <returns>The index of the last occurrence of item in the range of elements in CollectionBase that
        /// extends from the first element to startIndex, if found; otherwise, -1.</returns>
        protected int LastIndexOf(object item, int startIndex)
        {
            Check.Argument(startIndex < Count && startIndex >= 0, "startIndex",
                "Must be less than Count and greater than or equal to zero.");
            for (int i = startIndex; i >= 0; i--)
            {
                if (items[i] == item)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Determines whether the collection contains a specific element.
        /// </summary>
        /// <param name="item">The object to locate in the collection.</param>
        /// <returns>True if the collection contains the specified object.</returns>
        protected bool Contains(object item)
        {
            return (IndexOf(item) != -1);
        }

        /// <summary>
        /// Gets the object at a specified position.
        /// </summary>
        /// <param name="index">The index of the object to get.</param>
        /// <returns>The object at a specified position.</returns>
        /// <remarks>The purpose of this method is to combine the unsafe cast operation in a single place to
        /// allow for simple validation without having to code in every single type-safe
        /// accessor.</remarks>
        protected object GetObjectAt(int index)
        {
            // Negative indices are not checked here; the array access throws for them.
            Check.Argument(index < this.Count, "index", "The index must be less than Count.");
            return items[index];
        }

        /// <summary>
        /// Sets the object at the specified position.
        /// </summary>
        /// <param name="index">The index of the object to set.</param>
        /// <param name="value">The new object to place at the specified position.</param>
        /// <remarks>The purpose of this method is to combine the unsafe cast operation in a single place to
        /// allow for simple validation without having to code in every single type-safe
        /// accessor.</remarks>
        protected void SetObjectAt(int index, object value)
        {
            Check.Argument(index < this.Count, "index", "The index must be less than Count.");
            items[index] = value;
        }

        internal override IEnumerator GetEnumeratorCore()
        {
            return new Enumerator(this);
        }

        /// <summary>
        /// Enumerates the elements of a <see cref="ListBase">ListBase</see>.
        /// </summary>
        /// <remarks>
        /// This structure is copyable and non-writable.
        /// </remarks>
        public struct Enumerator : IEnumerator<object>
        {
            private readonly object[] enumArray;
            private readonly int count;
            private int index;

            /// <summary>
            /// Initializes a new instance of the <see cref="Enumerator">Enumerator</see> class.
            /// </summary>
            /// <param name="collection">The collection whose elements are to be enumerated.</param>
            public Enumerator(ObjectCollection collection)
            {
                Check.ArgumentNotNull(collection, "collection");
                // The enumerator holds the array reference taken at creation, so growth or other
                // changes made afterwards may not be seen.
                this.enumArray = collection.items;
                index = -1;
                if (enumArray == null)
                {
                    // With no array, count is -1, so MoveNext returns false at once.
                    this.count = -1;
                    return;
                }
                // count holds the last valid index, so MoveNext stops after reaching it.
                this.count = collection.Count - 1;
            }

            /// <summary>
            /// Proceeds to the next element of the list.
            /// </summary>
            /// <returns>True if the end of the list has not been reached, otherwise false.</returns>
            public bool MoveNext()
            {
                if (index < count)
                {
                    index++;
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Rewinds the enumeration to the beginning, so that MoveNext() will retrieve the first element of
            /// the collection.
            /// </summary>
            public void Reset()
            {
                index = -1;
            }


            /// <summary>
            /// Gets the current element.
            /// </summary>
            /// <value>The object at the current position of the enumerator.</value>
            public object Current
            {
                // Current is not checked, so reading it before MoveNext throws
                // IndexOutOfRangeException.
                get { return enumArray[index]; }
            }

            void IDisposable.Dispose()
            {
            }
        }

        #endregion
    }
}
