/*
 * Keeps the ordered child list of a Composite and ties each entry's parent link to its place in
 * that list. Adding, inserting or restoring an element sets the owner as its parent, and removing
 * or clearing sends it a detach notice. Moves only reorder entries and leave parents alone. Detach
 * disposes every child and then drops the owner, after which Restore throws. DisposeAll gathers
 * the pixel area the children covered and passes it to the owner's SetClipRegion.
 */
using System;
using Belvefen.Drawing;
using System.Drawing;
using Belvefen.Serialization;
namespace Belvefen.Drawing {
    public sealed class ChildCollection: ElementCollection
    {
        /// <summary>
        /// Null only after Detach. While it is null, Remove and Clear send no detach notices and
        /// Restore throws.
        /// </summary>
        private Composite owner;

        internal ChildCollection(Composite composite)
        {
            owner = composite;
        }

        internal ChildCollection(Composite composite, int capacity): base(capacity)
        {
            owner = composite;
        }

        internal void Detach()
        {
            DisposeAll();
            owner = null;
        }

        public override void Restore(Reader reader)
        {
            Check.Operation(owner != null, "ChildCollection has been Disposed.");
            base.Restore(reader);
            for (int num = 0; num < this.Count; num++)
            {
                Element element = (GetObjectAt(num) as Element);
                // An element whose type had no handler was read as null; the Deserializer lists it.
                if (element == null && GetObjectAt(num) == null)
                {
                    // Decrementing num makes the next pass look at the entry that slid into this
                    // index, so a run of null entries is removed completely.
                    RemoveAt(num--);
                    continue;
                }
                if (element == null)
                    throw new InvalidOperationException("Object restored is not an Element.");
                if (element.Parent != owner)
                    element.SetParent(owner);
            }
        }

        public override int Add(Element element)
        {
            Check.ArgumentNotNull(element, "element");
            // The parent is set before the base add. Insert does the same two steps in the
            // opposite order.
            element.SetParent(owner);
            return base.Add(element);
        }

        /// <summary>
        /// Composite draws children in index order and hit-tests from the last index, so the tail
        /// is painted over the others and is found first.
        /// </summary>
        public void MoveToTail(Element element)
        {
            this.BringToFront(element);
        }

        public void MoveToHead(Element element)
        {
            this.SendToBack(element);
        }

        public override void AddRange(Element[] elementArray)
        {
            Check.ArgumentNotNull(elementArray, "elementArray");
            // In an empty collection every array entry is new, so the whole array goes in with one
            // base call and parents are set afterwards.
            if (this.Count == 0)
            {
                base.AddRange(elementArray);
                for (int i = 0; (i < elementArray.Length); i++)
                {
                    elementArray[i].SetParent(owner);
                }
                return;
            }
            for (int i = 0; (i < elementArray.Length); i++)
            {
                Element element = elementArray[i];
                Check.Argument((element != null), "Null Elements cannot be added.");
                // A child already owned here is moved to the last index rather than added twice,
                // so the array's entries end up at the tail in array order. For [A,B,C] plus
                // [A,D], A moves to index 2 and D is appended, giving [B,C,A,D].
                if (element.Parent == owner)
                {
                    base.MoveToIndex(element, (this.Count - 1));
                }
                else
                {
                    base.Add(element);
                    element.SetParent(owner);
                }
            }
        }

        public override void Insert(int index, Element element)
        {
            base.Insert(index, element);
            element.SetParent(owner);
        }

        public override bool Remove(Element element)
        {
            if (element == null)
                return false;
            // When detached, the base removal still runs, but false is returned and no detach
            // notice is sent.
            if (base.Remove(element) && owner != null)
            {
                element.DetachFromParent(owner);
                return true;
            }
            return false;
        }

        public void MoveToIndex(Element element, int newIndex)
        {
            base.MoveToIndex(element, newIndex);
        }

        public int MoveBefore(Element toMove, Element before)
        {
            Check.ArgumentNotNull(toMove, "toMove");
            Check.ArgumentNotNull(before, "before");
            if (toMove == before)
                return this.IndexOf(toMove);
            int indexOf = this.IndexOf(before);
            Check.Argument((indexOf >= 0), "before", "Not found in collection.");
            int indexOf2 = this.IndexOf(toMove);
            Check.Argument((indexOf2 >= 0), "toMove", "Not found in collection.");
            // The target index is taken as a position with toMove removed. For [A,B,C,D], moving A
            // before C gives 2 - 1 = 1, so the order becomes [B,A,C,D]. When toMove already comes
            // after before, before's index is used as it is.
            if (indexOf > indexOf2)
                indexOf = (indexOf - 1);
            MoveToIndex(toMove, indexOf);
            return indexOf;
        }

        public int MoveAfter(Element toMove, Element after)
        {
            Check.ArgumentNotNull(toMove, "toMove");
            Check.ArgumentNotNull(after, "after");
            if (toMove == after)
                return this.IndexOf(toMove);
            int indexOf = this.IndexOf(after);
            Check.Argument((indexOf >= 0), "after", "Not found in collection.");
            int indexOf2 = this.IndexOf(toMove);
            Check.Argument((indexOf2 >= 0), "toMove", "Not found in collection.");
            // For [A,B,C,D], moving D after A gives 0 + 1 = 1 and the order [A,D,B,C]. Moving A
            // after C keeps index 2, because C slides to 1 once A is out, giving [B,C,A,D].
            if (indexOf < indexOf2)
                indexOf = (indexOf + 1);
            MoveToIndex(toMove, indexOf);
            return indexOf;
        }

        public override void Clear()
        {
            if (owner != null)
            {
                int i = Count;
                // Detach notices go from the last child to the first. With no owner, the entries
                // are only dropped.
                while (i-- > 0)
                {
                    ((Element)GetObjectAt(i)).DetachFromParent(owner);
                }
            }
            base.Clear();
        }

        public void DisposeAll()
        {
            if (owner != null)
            {
                int i = Count;
                System.Drawing.Rectangle empty = System.Drawing.Rectangle.Empty;
                // The first non-empty child bounds is taken as it is, later ones are unioned in,
                // and empty bounds add nothing. If every child is empty, SetClipRegion only clears
                // the owner's group and raises no change.
                while (i-- > 0)
                {
                    Element element = ((Element)GetObjectAt(i));
                    System.Drawing.Rectangle rectangle = element.PixelBounds;
                    if (rectangle.IsEmpty == false)
                    {
                        if (empty.IsEmpty)
                            empty = rectangle;
                        else
                            empty = System.Drawing.Rectangle.Union(rectangle, empty);
                    }
                    element.OnParentDetached(owner);
                }
                owner.SetClipRegion(empty);
            }
            base.Clear();
        }

        /// <summary>
        /// Raises a Parent change on the element the base collection passes in.
        /// </summary>
        internal override void MarkElementState(object item)
        {
            ((Element)item).NotifyChange(ChangeKind.Parent);
        }
    }
}
