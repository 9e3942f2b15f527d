using System;
using System.Collections;
using System.Collections.Generic;

namespace Belvefen.Drawing
{
	/// <summary>
	/// The children of a Composite that lie wholly inside a rectangle, as filled by
	/// <see cref="Composite.EnclosedTest"/>. It keeps the indices of the children, in ascending
	/// order, and yields the children themselves.
	/// </summary>
	public sealed class EnclosedElementCollection : ListBase, IEnumerable<Element>
	{
		private int[] indices = new int[0];
		private Composite composite;
		private FRectangle rectangle;

		/// <summary>
		/// Initializes a new, empty instance that is not bound to a Composite.
		/// </summary>
		public EnclosedElementCollection()
		{
		}

		/// <summary>
		/// Initializes a new, empty instance bound to the specified Composite.
		/// </summary>
		/// <param name="composite">The Composite whose children are collected.</param>
		public EnclosedElementCollection(Composite composite)
		{
			this.composite = composite;
		}

		/// <summary>
		/// Gets or sets the Composite whose children are collected.
		/// </summary>
		public Composite Composite
		{
			get { return composite; }
			set { composite = value; }
		}

		/// <summary>
		/// Gets or sets the rectangle, in device coordinates, that the children were tested against.
		/// </summary>
		public FRectangle Rectangle
		{
			get { return rectangle; }
			set { rectangle = value; }
		}

		/// <summary>
		/// Gets the enclosed child at the specified position of this collection.
		/// </summary>
		public Element this[int index]
		{
			get
			{
				Check.Argument(index >= 0 && index < Count, "index", "The index must be between zero and Count.");
				return composite.Elements[indices[index]];
			}
		}

		/// <summary>
		/// Appends the index of an enclosed child.
		/// </summary>
		internal void AddChildIndex(int childIndex)
		{
			// The slot is taken first: AppendSlot can replace the array.
			int slot = AppendSlot();
			indices[slot] = childIndex;
		}

		internal override Array GetItemsArray()
		{
			return indices;
		}

		internal override void SetItemsArray(Array array)
		{
			indices = (int[])array;
		}

		internal override Array CreateArray(int length)
		{
			return new int[length];
		}

		/// <summary>
		/// Returns an enumerator over the enclosed children.
		/// </summary>
		public IEnumerator<Element> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}

		internal override IEnumerator GetEnumeratorCore()
		{
			return GetEnumerator();
		}
	}
}
