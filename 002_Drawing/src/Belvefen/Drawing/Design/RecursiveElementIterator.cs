using System.Collections;
using System.Collections.Generic;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Walks a collection of elements and all of their descendants, depth first, each element
	/// before its children. The elements of a nested Picture are walked only when enterPictures is
	/// true.
	/// </summary>
	internal sealed class RecursiveElementIterator : IEnumerable<Element>
	{
		private readonly ElementCollection elements;
		private readonly bool enterPictures;

		public RecursiveElementIterator(ElementCollection elements)
			: this(elements, true)
		{
		}

		public RecursiveElementIterator(ElementCollection elements, bool enterPictures)
		{
			Check.ArgumentNotNull(elements, "elements");
			this.elements = elements;
			this.enterPictures = enterPictures;
		}

		public IEnumerator<Element> GetEnumerator()
		{
			Stack<IEnumerator> pending = new Stack<IEnumerator>();
			pending.Push(((IEnumerable)elements).GetEnumerator());
			while (pending.Count > 0)
			{
				IEnumerator current = pending.Peek();
				if (!current.MoveNext())
				{
					pending.Pop();
					continue;
				}
				Element element = (Element)current.Current;
				yield return element;
				Composite composite = element as Composite;
				if (composite != null && (enterPictures || !(composite is Picture)))
				{
					pending.Push(((IEnumerable)composite.Elements).GetEnumerator());
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
