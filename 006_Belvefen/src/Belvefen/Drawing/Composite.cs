/*
 * An abstract element that holds other elements in a ChildCollection and passes work down to them.
 * Style refreshes, page-unit conversion, drawing, draw-state clearing, hit tests and enclosure
 * tests all loop over the children. The coordinate helpers build a child-to-page or
 * child-to-device matrix by chaining each level's GetChildToParentMatrix up the parentComposite
 * links, and invert it to go the other way. The composite's own bounds are the union of its
 * children's bounds, and boundsValid records whether any child contributed. An ElementGroup kept
 * in a property node collects child entries and pixel bounds, and each update to it raises an
 * Invalidate change.
 */
using System.ComponentModel;
using Belvefen.Drawing.Styles;

namespace Belvefen.Drawing {

    public abstract class Composite: Element, Belvefen.Drawing.Styles.IStrokeParent, IAppearanceSampler, IFillParent, FillHost, Belvefen.Drawing.Styles.ITextAppearanceParent, ITextAppearanceDisplay
    {
        /// <summary>
        /// Exposed publicly as Elements. The collection's owner is this composite, so Add and
        /// Insert make it the parent of new entries.
        /// </summary>
        internal ChildCollection Children;

        /// <summary>
        /// Set by ResetTextAppearance2 to whether any child reported bounds. UnionBounds leaves
        /// this composite out while it is false.
        /// </summary>
        internal bool boundsValid;

        internal abstract void EnsureBounds();
        public abstract FMatrix GetChildToParentMatrix();

        internal Composite(): base(ElementFlags.SecondaryStyle)
        {
            Children = new ChildCollection(this);
        }
        internal Composite(Composite source) : this(source, true) { }

        /// <summary>
        /// The child list is sized for the source's children before any are cloned.
        /// </summary>
        internal Composite(Composite source, bool copyChildren): base(source, source.elementState.WithSecondary())
        {
            Children = new ChildCollection(this, source.Children.Count);
            if (copyChildren)
                this.OnParentDetached(source);
        }

        /// <summary>
        /// Clones each child of source in order and adds the clones here, which makes this
        /// composite their parent. The source's own list is only read.
        /// </summary>
        internal new void OnParentDetached(Composite source)
        {
            foreach (Element element in source.Children)
            {
                Children.Add(element.Clone());
            }
        }

        public override void Dispose()
        {
            // Children are detached first, so their disposal and the SetClipRegion call reach this
            // composite before its own Dispose runs. Restore on the collection throws afterwards.
            Children.Detach();
            base.Dispose();
        }

        internal override void RefreshStyles()
        {
            base.RefreshStyles();
            foreach (Element element in Elements)
            {
                element.RefreshStyles();
            }
        }

        /// <summary>
        /// Forwards only to the children. Nothing is done for this composite itself.
        /// </summary>
        internal override void OnStylesRefreshed()
        {
            foreach (Element element in Elements)
            {
                element.OnStylesRefreshed();
            }
        }

        public override bool IsComposite
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Each non-default fill, stroke and text appearance is cloned, so the two composites never
        /// share an object. A missing or default one sets the destination's value to null.
        /// RenderAppearance is cloned whenever it is set, whether or not it is default.
        /// </summary>
        public virtual void CopyAppearanceTo(Composite destination)
        {
            Check.ArgumentNotNull(destination, "destination");
            if (ShouldSerializeFill())
                destination.Fill = (Fill)(Fill.Clone());
            else
                destination.Fill = null;

            if (ShouldSerializeStroke())
                destination.Stroke = (Stroke)(Stroke.Clone());
            else
                destination.Stroke = null;

            if (ShouldSerializeTextAppearance())
                destination.TextAppearance = (TextAppearance)(TextAppearance.Clone());
            else
                destination.TextAppearance = null;

            if (RenderAppearance != null)
                destination.RenderAppearance = (RenderAppearance)(RenderAppearance.Clone());
            else
                destination.RenderAppearance = null;
        }

        [Category("Appearance"), Description("Modifies the appearance of edges drawn by Shapes.")]
        public Stroke Stroke
        {
            get
            {
                return this.GetStroke();
            }
            set
            {
                this.SetStroke(value);
            }
        }

        internal virtual bool ShouldSerializeStroke()
        {
            // Null and default strokes are not serialized. The fill and text appearance checks
            // below follow the same rule.
            return (((Stroke != null)) && (Stroke.IsDefault == false));
        }

        internal virtual void ResetStroke()
        {
            ResetProperty(11);
        }

        void IAppearanceSampler.InvalidateStroke()
        {
            this.ResetStroke2();
        }

        public Stroke GetDisplayedStroke(Picture root)
        {
            return base.GetDisplayedStroke2(root);
        }

        /// <summary>
        /// Sample rendering goes through Element's static RenderStroke with this composite as the
        /// source. The fill sample below does the same with RenderFill.
        /// </summary>
        FRectangle IAppearanceSampler.RenderSample(System.Drawing.Graphics graphics, FRectangle bounds, Picture root, out ScalingTranslation scaling)
        {
            return Element.RenderStroke(this, graphics, ref bounds, root, out scaling);
        }

        [Category("Appearance"), Description("Modifies the appearance of the filled areas drawn by Shapes.")]
        public Fill Fill
        {
            get
            {
                return this.GetFill();
            }
            set
            {
                this.SetFill(value);
            }
        }

        internal virtual bool ShouldSerializeFill()
        {
            return (((Fill != null)) && (Fill.IsDefault == false));
        }

        internal virtual void ResetFill()
        {
            ResetProperty(4);
        }

        void FillHost.InvalidateFill()
        {
            this.ResetFill2();
        }

        public Fill GetDisplayedFill(Picture root)
        {
            return base.GetDisplayedFill2(root);
        }

        FRectangle FillHost.RenderSample(System.Drawing.Graphics graphics, FRectangle bounds, Picture root, out ScalingTranslation scaling)
        {
            return Element.RenderFill(this, graphics, ref bounds, root, out scaling);
        }

        [Category("Appearance"), Description("Modifies the appearance of text.")]
        public TextAppearance TextAppearance
        {
            get
            {
                return this.GetTextAppearance();
            }
            set
            {
                this.SetTextAppearance(value);
            }
        }

        internal virtual bool ShouldSerializeTextAppearance()
        {
            return (((TextAppearance != null)) && (TextAppearance.IsDefault == false));
        }

        internal virtual void ResetTextAppearance()
        {
            ResetProperty(13);
        }

        void ITextAppearanceDisplay.InvalidateTextAppearance()
        {
            base.ResetTextAppearance2();
        }

        public TextAppearance GetDisplayedTextAppearance(Picture root)
        {
            return base.GetDisplayedTextAppearance2(root);
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ChildCollection Elements
        {
            get
            {
                return Children;
            }
        }

        [Browsable(false)]
        public bool IsBoundsValid
        {
            get
            {
                EnsureBounds();
                // EnsureBounds runs first so that the flag reflects the current children.
                return boundsValid;
            }
        }

        /// <summary>
        /// Unions the bounds of every child that reports some. The flag passed in tells each child
        /// whether bounds already holds a value, so the first contributing child assigns and later
        /// ones union. With children reporting (0,0,10,10), nothing, and (5,5,10,10), the result is
        /// (0,0,15,15) and boundsValid is true. With no contributions the result is Empty and
        /// boundsValid is false.
        /// </summary>
        internal new FRectangle ResetTextAppearance2()
        {
            bool flag = false;
            int count = Children.Count;
            FRectangle empty = FRectangle.Empty;
            for (int i = 0; i < count; i++)
            {
                flag |= Children[i].UnionBounds(flag, ref empty);
            }
            boundsValid = flag;
            return empty;
        }

        internal override bool UnionBounds(bool hasBounds, ref FRectangle bounds)
        {
            // A nested composite contributes its transformed bounds, but only when its own
            // boundsValid is set. The return value stays true for the caller once any bounds have
            // been seen.
            FRectangle transformedBounds = base.TransformedBounds;
            if (boundsValid)
            {
                if (hasBounds)
                    bounds = FRectangle.Union(bounds, transformedBounds);
                else
                    bounds = transformedBounds;
            }
            return (boundsValid || hasBounds);
        }

        /// <summary>
        /// With register set, the element is added to the group and pinned before the change is
        /// raised.
        /// </summary>
        internal void ApplyChildChange(Element element, ChangeKind change, bool register)
        {
            if (register)
                this.RegisterChildEntry(element);
            NotifyChange(change);
        }

        /// <summary>
        /// The element's bounds go into the group before the optional removal and unpinning. An
        /// Invalidate change follows in both cases.
        /// </summary>
        internal void UpdateChildEntry(Element element, bool remove)
        {
            ElementGroup group = (ElementGroup)this.EnsurePropertyNode(8);
            group.IncludeElementBounds(element);
            if (remove)
            {
                group.Remove(element);
                element.elementState.SetPinned(false);
            }
            NotifyChange(ChangeKind.Invalidate);
        }

        /// <summary>
        /// Replaces the group's contents with a single region. ChildCollection.DisposeAll passes
        /// the union of the disposed children's pixel bounds here. An empty region leaves the group
        /// cleared and raises no change.
        /// </summary>
        internal void SetClipRegion(System.Drawing.Rectangle region)
        {
            ElementGroup group = (ElementGroup)this.EnsurePropertyNode(8);
            group.Clear();
            if (region.IsEmpty == false)
            {
                group.IncludeBounds(region);
                NotifyChange(ChangeKind.Invalidate);
            }
        }

        internal void AddChildEntry(Element element)
        {
            this.RegisterChildEntry(element);
            NotifyChange(ChangeKind.Invalidate);
        }

        /// <summary>
        /// Every registered entry is pinned. RemoveChildEntry, and UpdateChildEntry with remove
        /// set, unpin it again.
        /// </summary>
        private void RegisterChildEntry(Element element)
        {
            ((ElementGroup)(this.EnsurePropertyNode(8))).Add(element);
            element.elementState.SetPinned(true);
        }

        internal void RemoveChildEntry(Element element)
        {
            ((ElementGroup)(base.GetPropertyNode(8))).Remove(element);
            element.elementState.SetPinned(false);
        }

        protected internal override void ConvertPage(System.Drawing.GraphicsUnit unit, float scale, Scaling conversion)
        {
            base.ConvertPage(unit, scale, conversion);
            foreach (Element element in Children)
            {
                element.ConvertPage(unit, scale, conversion);
            }
            // The transform cache is rebuilt only after every child has been converted.
            this.RefreshTransformCache();
        }

        public FMatrix GetChildToPageMatrix()
        {
            // At the root, the child-to-parent matrix alone serves as the child-to-page matrix.
            // Each deeper level multiplies in its parent's full chain.
            if (parentComposite == null)
                return GetChildToParentMatrix();
            return GetChildToParentMatrix() * parentComposite.GetChildToPageMatrix();
        }

        public FMatrix GetChildToDeviceMatrix()
        {
            // At the root, page-to-device scaling is applied after the child-to-parent step.
            // Deeper levels reuse their parent's complete device matrix.
            if (parentComposite == null)
                return GetChildToParentMatrix() * GetPageToDeviceScaling();
            return GetChildToParentMatrix() * parentComposite.GetChildToDeviceMatrix();
        }

        public FMatrix GetChildToAncestorMatrix(Composite ancestor)
        {
            // Walks up one level per call and multiplies in one child-to-parent matrix each time.
            // Reaching the root without meeting ancestor throws ArgumentException.
            if (ancestor == this)
                return FMatrix.Identity;
            if (parentComposite == null)
                throw new System.ArgumentException("Ancestor not found in parent chain");
            if (ancestor == parentComposite)
                return GetChildToParentMatrix();
            return GetChildToParentMatrix() * parentComposite.GetChildToAncestorMatrix(ancestor);
        }

        /// <summary>
        /// Uses only this level's matrix, so the result is in the parent's space, not in page
        /// space.
        /// </summary>
        public FRectangle RectangleChildToParent(FRectangle childRectangle)
        {
            return GetChildToParentMatrix() * childRectangle;
        }

        public Vector PointPageToChild(Belvefen.Drawing.Vector point)
        {
            // Every conversion from page or device rebuilds the whole chain and inverts it on each
            // call.
            FMatrix matrix;
            matrix = GetChildToPageMatrix();
            matrix = matrix.Inverse;
            return matrix.TransformPoint(point);
        }

        public Vector PointDeviceToChild(Belvefen.Drawing.Vector point)
        {
            FMatrix matrix;
            matrix = GetChildToDeviceMatrix();
            matrix = matrix.Inverse;
            return matrix.TransformPoint(point);
        }

        public Vector VectorPageToChild(Vector vector)
        {
            FMatrix matrix;
            matrix = GetChildToPageMatrix();
            matrix = matrix.Inverse;
            return matrix.TransformVector(vector);
        }

        public Vector VectorDeviceToChild(Vector vector)
        {
            FMatrix matrix;
            matrix = GetChildToDeviceMatrix();
            matrix = matrix.Inverse;
            return matrix.TransformVector(vector);
        }

        public FRectangle RectanglePageToChild(FRectangle pageRectangle)
        {
            return (GetChildToPageMatrix().Inverse * pageRectangle);
        }

        public FRectangle RectangleDeviceToChild(FRectangle deviceRectangle)
        {
            return (GetChildToDeviceMatrix().Inverse * deviceRectangle);
        }

        public FRectangle RectangleChildToDevice(FRectangle childRectangle)
        {
            return GetChildToDeviceMatrix() * childRectangle;
        }

        public Vector PointChildToPage(Vector point)
        {
            return GetChildToPageMatrix().TransformPoint(point);
        }

        public Vector VectorChildToPage(Vector vector)
        {
            return GetChildToPageMatrix().TransformVector(vector);
        }

        public Vector PointChildToDevice(Vector point)
        {
            return GetChildToDeviceMatrix().TransformPoint(point);
        }

        public Vector VectorChildToDevice(Vector vector)
        {
            return GetChildToDeviceMatrix().TransformVector(vector);
        }

        public HitTestResult ElementHitTest(System.Drawing.Point point)
        {
            Element element;
            // Children are tested from the last index down, so the child drawn last wins. The
            // result holds the direct child even when the hit came from deeper inside it, or null
            // when nothing was hit.
            if (this.HitTestChildren(point, out element, true))
                return new HitTestResult(element, point);
            return new HitTestResult(null, point);
        }

        private bool HitTestChildren(System.Drawing.Point point, out Element hit, bool returnChild)
        {
            hit = null;
            int count = Children.Count;
            while (--count >= 0)
            {
                Element element = Children[count];
                if (element.HitTest((Vector)point, out hit))
                {
                    if (returnChild)
                        hit = element;
                    return true;
                }
            }
            return false;
        }

        public void EnclosedTest(FRectangle rectangle, ref EnclosedElementCollection result)
        {
            // A result passed in is cleared and retargeted rather than allocated again.
            if (result == null)
            {
                result = new EnclosedElementCollection(this);
            }
            else
            {
                result.Clear();
                result.Composite = this;
            }
            result.Rectangle = rectangle;
            // The rectangle is compared under the child-to-device matrix, so it must be in device
            // coordinates. Only child indexes are stored, in index order.
            FMatrix matrix = GetChildToDeviceMatrix();
            int count = Children.Count;
            for (int i = 0; (i < count); i++)
            {
                if (Children[i].ContainsBounds(rectangle, matrix))
                    result.AddChildIndex(i);
            }
        }

        internal override void ClearDrawState()
        {
            ElementGroup group = (ElementGroup)base.GetPropertyNode(8);
            // The finally block clears transient state and resets the group bounds even when there
            // is no group or a child throws.
            try
            {
                if (group == null)
                    return;
                int count = group.GetCount();
                for (int i = 0; (i < count); i++)
                {
                    group[i].ClearDrawState();
                }
            }
            finally
            {
                elementState.ClearTransient();
                if (group != null)
                    group.ResetBounds();
            }
        }

        internal override void EndPass()
        {
            try
            {
                // Children are visited only while some primary state is pending. Hover state is
                // cleared either way.
                if (elementState.HasAnyPrimaryPending() == false)
                    return;
                int count = Children.Count;
                for (int i = 0; (i < count); i++)
                {
                    Children[i].EndPass();
                }
            }
            finally
            {
                elementState.ClearHover();
            }
        }

        /// <summary>
        /// Each level wraps the chain with itself and passes it up, so the root gets a chain whose
        /// Element is its own child on the path. The root then draws down that path one link per
        /// level, applying each ancestor's properties on the way.
        /// </summary>
        internal bool DrawFrom(DrawContext context, ElementChain chain)
        {
            if (this.parentComposite != null)
                return parentComposite.DrawFrom(context, chain.Extend(this));
            return DrawHit(context, chain);
        }

        internal override bool DrawHit(DrawContext context, ElementChain chain)
        {
            // An invisible composite draws nothing but counts as success, so its siblings keep
            // drawing.
            if (Visible == false)
                return true;
            try
            {
                this.DrawProperties(context);
                try
                {
                    // With no chain, every visible child draws in index order. With a chain, only
                    // the next element on it draws, and it receives the rest of the chain. A false
                    // from any child stops drawing and is passed up.
                    if (chain == null)
                    {
                        int count = Children.Count;
                        for (int num = 0; num < count; num++)
                        {
                            Element element = Children[num];
                            if (element.Visible && element.DrawHit(context, null) == false)
                                return false;
                        }
                    }
                    else
                    {
                        Element element2 = chain.Element;
                        if (element2.Visible && element2.DrawHit(context, chain.Parent) == false)
                            return false;
                    }
                    return true;
                }
                catch
                {
                    // Any exception while drawing children becomes false. FinishProperties still
                    // runs in the outer finally block.
                    return false;
                }
            }
            finally
            {
                this.FinishProperties(context);
            }
        }

        /// <summary>
        /// Searches from the last index down. hit is whatever the child's HitTest reports, and
        /// unlike ElementHitTest it is not replaced by the child itself.
        /// </summary>
        internal override bool FindHitElement(Belvefen.Drawing.Vector point, out Element hit)
        {
            hit = null;
            int num = Children.Count;
            while (--num >= 0)
            {
                if (Children[num].HitTest(point, out hit))
                    return true;
            }
            return false;
        }

        internal override bool CollectHits(Belvefen.Drawing.Vector point, ElementCollection hits)
        {
            // Design mode collects no hits. Otherwise the search stops at the first child, from
            // the last index, whose HitTestStack returns true.
            if (DesignMode)
                return false;
            int num = Children.Count;
            while (--num >= 0)
            {
                if (Children[num].HitTestStack(point, hits))
                    return true;
            }
            return false;
        }
    }
}
