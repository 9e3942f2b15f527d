using System;
using System.Collections;

namespace Belvefen.Drawing
{
    /// <summary>
    /// Provides a base class for collections.
    /// </summary>
    [Serializable]
    public abstract class ListBase : ICollection
    {
        /// <summary>
        /// Count may be smaller than the array length; slots past Count are spare capacity.
        /// </summary>
        private int count;

        internal abstract Array GetItemsArray();
        internal abstract void SetItemsArray(Array array);
        internal abstract Array CreateArray(int length);
        internal abstract IEnumerator GetEnumeratorCore();

        /// <summary>
        /// Initializes a new instance of the ListBase class.
        /// </summary>
        protected ListBase()
        {
        }

        /// <summary>
        /// Gets a value indicating whether access to the collection is synchronized (thread-safe).
        /// </summary>
        /// <value>Always returns <b>false</b>, because <b>ListBase</b> methods are not thread-safe.</value>
        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the System.Collections.ICollection.
        /// </summary>
        /// <value>Returns this <b>ListBase</b> instance.</value>
        public object SyncRoot
        {
            get { return this; }
        }

        /// <summary>
        /// Gets the number of elements actually contained in the list.
        /// </summary>
        public int Count
        {
            get { return this.count; }
        }

        /// <summary>
        /// Sets Count without validating it against the array length or clearing any slots.
        /// </summary>
        internal void SetCount(int newCount)
        {
            this.count = newCount;
        }

        /// <summary>
        /// Gets or sets the number of elements that the <see cref="ListBase">ListBase</see> can contain before resizing is
        /// required.
        /// </summary>
        public int Capacity
        {
            get { return this.GetItemsArray().Length; }
            set
            {
                // Setting the current length does nothing and skips the Count check.
                if (this.GetItemsArray().Length == value)
                    return;
                // Shrinking below Count would lose items, so that is rejected.
                Check.Argument(value >= this.count,
                    "value", "Capacity must be greater or equal to Count");
                const int defaultMinimum = 4;
                // A smaller request is raised to 4, so Capacity can end up larger than the value
                // that was set; for example, setting 1 gives 4.
                int newCapacity = value > defaultMinimum ? value : defaultMinimum;
                Array newArray = this.CreateArray(newCapacity);
                if (this.count > 0)
                    System.Array.Copy(this.GetItemsArray(), 0, newArray, 0, this.count);
                this.SetItemsArray(newArray);
            }
        }

        /// <summary>
        /// Copies the elements of the contents of an existing <see cref="ListBase">ListBase</see> into another existing <see cref="ListBase">ListBase</see>.
        /// </summary>
        /// <param name="destination">The ListBase instance that will receive the data.</param>
        internal void CopyStateTo(ListBase destination)
        {
            Check.ArgumentNotNull(destination, "destination");
            // The destination grows only when it is too small; any slots it holds past the new
            // count are left as they were.
            if (destination.GetItemsArray().Length < this.count)
                destination.Capacity = this.count;
            System.Array.Copy(this.GetItemsArray(), destination.GetItemsArray(), count);
            destination.count = this.count;
        }

        /// <summary>
        /// Returns a copy of the used items in ascending key; equal keys keep their order.
        /// </summary>
        internal T[] GetSortedItems<T>(Func<T, float> key)
        {
            T[] sorted = new T[count];
            System.Array.Copy(this.GetItemsArray(), sorted, count);
            for (int i = 1; i < sorted.Length; i++)
            {
                T item = sorted[i];
                int j = i - 1;
                while (j >= 0 && key(sorted[j]) > key(item))
                {
                    sorted[j + 1] = sorted[j];
                    j--;
                }
                sorted[j + 1] = item;
            }
            return sorted;
        }

        /// <summary>
        /// Copies the elements of the contents of an existing <see cref="ListBase">ListBase</see> into another existing <see cref="System.Array">Array</see>.
        /// </summary>
        /// <param name="array">An existing <see cref="System.Array">Array</see> that will receive the data.</param>
        /// <param name="index">The zero-based index within the array where the data will be copied.</param>
        public void CopyTo(System.Array array, int index)
        {
            // Only the first Count slots are copied; spare capacity is never copied out.
            System.Array.Copy(this.GetItemsArray(), 0, array, index, count);
        }

        /// <summary>
        /// Reserves space for a new element to be placed in the array. AppendSlot is usually
        /// called by a type-safe Add method when an element has to be directly inserted.
        /// </summary>
        /// <returns>Returns the index of the position where the new item can be inserted.</returns>
        internal int AppendSlot()
        {
            // Growth happens only when the array is full: 0 becomes 4, and after that 4 becomes 8,
            // 8 becomes 16, and so on.
            if (this.GetItemsArray().Length == this.count)
            {
                if (this.GetItemsArray().Length == 0)
                {
                    this.Capacity = 4;
                }
                else
                {
                    this.Capacity = this.GetItemsArray().Length * 2;
                }
            }
            int result = this.count;
            // The slot is reserved but not written; the caller must fill result itself.
            this.count++;
            return result;
        }

        /// <summary>
        /// Inserts an array of elements in the collection, starting at the end.
        /// </summary>
        /// <param name="array">An array containing the elements to be inserted.</param>
        internal void AppendArray(System.Array array)
        {
            // When the list is empty the passed array is adopted as storage without copying, so
            // the caller and the list then share it, and its length becomes both Count and
            // Capacity.
            if (this.count == 0)
            {
                this.SetItemsArray(array);
                this.count = array.Length;
                return;
            }
            int newCount = this.count + array.Length;
            if (newCount > this.GetItemsArray().Length)
            {
                const int defaultMinimum = 4;
                // Growth here goes to exactly the needed size rather than doubling; for example, 3
                // + 4 items gives capacity 7.
                this.Capacity = newCount > defaultMinimum ? newCount : defaultMinimum;
            }
            System.Array.Copy(array, 0, this.GetItemsArray(), this.count, array.Length);
            this.count += array.Length;
        }

        /// <summary>
        /// Inserts a space for an element at the specified index.
        /// </summary>
        /// <param name="index">The location in the array where you want to insert the element.</param>
        internal void InsertSlot(int index)
        {
            // index may equal Count, which appends at the end.
            Check.Argument(index >= 0 && index <= this.count, "index");
            if (this.GetItemsArray().Length == this.count)
            {
                if (this.GetItemsArray().Length == 0)
                {
                    this.Capacity = 4;
                }
                else
                {
                    this.Capacity = this.GetItemsArray().Length * 2;
                }
            }
            if (index < this.count)
            {
                // The items from index onward move one slot right, leaving the slot at index
                // holding a stale value for the caller to overwrite.
                System.Array.Copy(this.GetItemsArray(), index, this.GetItemsArray(), index + 1, this.count - index);
            }
            this.count++;
        }

        internal void RemoveSlot(int index)
        {
            Check.Argument(index >= 0 && index < this.count, "index");
            // Count is lowered before the shift, so this.count - index equals the number of items
            // after the removed one.
            this.count--;
            if (index < this.count)
            {
                // The last old slot still holds a duplicate reference after the shift; subclasses
                // must clear it.
                System.Array.Copy(this.GetItemsArray(), index + 1, this.GetItemsArray(), index, this.count - index);
            }
        }

        /// <summary>
        /// Removes all contained elements.
        /// </summary>
        public virtual void Clear()
        {
            // Only the used slots are cleared, and Capacity stays as it was.
            System.Array.Clear(this.GetItemsArray(), 0, this.count);
            this.count = 0;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumeratorCore();
        }
    }
}
