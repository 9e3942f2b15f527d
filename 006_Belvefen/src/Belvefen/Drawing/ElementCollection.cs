using System;
using System.Collections;
using System.Collections.Generic;

namespace Belvefen.Drawing
{
	/// <summary>
	/// Provides strongly typed manipulation of a collection of Elements.
	/// </summary>
	/// <remarks>
	/// A plain ElementCollection only lists elements, for example the hit stack of a mouse event.
	/// The derived <see cref="ChildCollection"/> also keeps each member's parent.
	/// </remarks>
	[Serializable]
	public class ElementCollection : ObjectCollection, IList
	{
		/// <summary>
		/// Initializes a new instance of the ElementCollection class with the default capacity.
		/// </summary>
		public ElementCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ElementCollection class with the specified capacity.
		/// </summary>
		/// <param name="capacity">The number of elements the collection can hold before growing.</param>
		public ElementCollection(int capacity)
			: base(capacity)
		{
		}

		/// <summary>
		/// Gets the element at the specified index.
		/// </summary>
		public Element this[int index]
		{
			get { return (Element)GetObjectAt(index); }
		}

		/// <summary>
		/// Adds an element to the end of the collection.
		/// </summary>
		/// <param name="element">The element to add.</param>
		/// <returns>The index at which the element was added.</returns>
		public virtual int Add(Element element)
		{
			return base.Add(element);
		}

		/// <summary>
		/// Adds an array of elements to the end of the collection.
		/// </summary>
		/// <param name="elementArray">The elements to add.</param>
		public virtual void AddRange(Element[] elementArray)
		{
			Check.ArgumentNotNull(elementArray, "elementArray");
			// Copied into a new object array, because an empty collection adopts the array it is
			// given as its storage.
			object[] items = new object[elementArray.Length];
			Array.Copy(elementArray, items, elementArray.Length);
			base.AddRange(items);
		}

		/// <summary>
		/// Adds the elements of another collection to the end of this collection, in their order.
		/// </summary>
		/// <param name="elements">The elements to add.</param>
		public void AddRange(ElementCollection elements)
		{
			Check.ArgumentNotNull(elements, "elements");
			Element[] elementArray = new Element[elements.Count];
			elements.CopyTo(elementArray, 0);
			AddRange(elementArray);
		}

		/// <summary>
		/// Inserts an element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which the element is inserted.</param>
		/// <param name="element">The element to insert.</param>
		public virtual void Insert(int index, Element element)
		{
			base.Insert(index, element);
		}

		/// <summary>
		/// Removes the first occurrence of the element.
		/// </summary>
		/// <param name="element">The element to remove.</param>
		/// <returns>True if the element was found and removed.</returns>
		public virtual bool Remove(Element element)
		{
			return base.Remove(element);
		}

		/// <summary>
		/// Returns the index of the element, or -1 if it is not in the collection.
		/// </summary>
		public int IndexOf(Element element)
		{
			return base.IndexOf(element);
		}

		/// <summary>
		/// Copies the elements to an array, starting at the specified index of the array.
		/// </summary>
		public void CopyTo(Element[] array, int index)
		{
			base.CopyTo(array, index);
		}

		/// <summary>
		/// Moves the element to the end of the collection, where it is drawn last (on top).
		/// </summary>
		internal void BringToFront(Element element)
		{
			MoveToEnd(element);
		}

		/// <summary>
		/// Moves the element to the start of the collection, where it is drawn first (at the back).
		/// </summary>
		internal void SendToBack(Element element)
		{
			MoveToStart(element);
		}

		/// <summary>
		/// A moved element changes its drawing order, so its state is marked.
		/// </summary>
		internal sealed override void OnItemMoved(object item)
		{
			MarkElementState(item);
		}

		/// <summary>
		/// Called for an element whose position in the collection changed. A plain collection does
		/// nothing.
		/// </summary>
		internal virtual void MarkElementState(object item)
		{
		}

		#region Enumerator

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		public ElementCollection.Enumerator GetEnumerator()
		{
			return new ElementCollection.Enumerator(this);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new ElementCollection.Enumerator(this);
		}

		/// <summary>
		/// Strongly typed enumerator for an ElementCollection.
		/// </summary>
		public struct Enumerator : IEnumerator<Element>
		{
			private ObjectCollection.Enumerator enumerator;

			internal Enumerator(ElementCollection collection)
			{
				enumerator = new ObjectCollection.Enumerator(collection);
			}

			/// <summary>
			/// Gets the current element.
			/// </summary>
			public Element Current
			{
				get { return (Element)enumerator.Current; }
			}

			object IEnumerator.Current
			{
				get { return enumerator.Current; }
			}

			/// <summary>
			/// Advances to the next element.
			/// </summary>
			public bool MoveNext()
			{
				return enumerator.MoveNext();
			}

			/// <summary>
			/// Rewinds to before the first element.
			/// </summary>
			public void Reset()
			{
				enumerator.Reset();
			}

			void IDisposable.Dispose()
			{
			}
		}

		#endregion

		#region IList

		// The untyped IList members go through the typed virtual members, so a derived collection
		// keeps its parent links when the designer edits it through IList.

		bool IList.IsReadOnly
		{
			get { return false; }
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		object IList.this[int index]
		{
			get { return this[index]; }
			set { throw new NotSupportedException("Elements cannot be replaced by index."); }
		}

		int IList.Add(object value)
		{
			return Add((Element)value);
		}

		void IList.Insert(int index, object value)
		{
			Insert(index, (Element)value);
		}

		void IList.Remove(object value)
		{
			Remove(value as Element);
		}

		void IList.RemoveAt(int index)
		{
			Remove(this[index]);
		}

		int IList.IndexOf(object value)
		{
			return base.IndexOf(value);
		}

		bool IList.Contains(object value)
		{
			return base.Contains(value);
		}

		#endregion
	}
}
