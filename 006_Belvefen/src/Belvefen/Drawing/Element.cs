using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Belvefen.Drawing.Styles;
using Belvefen.Drawing.Design;

namespace Belvefen.Drawing
{
	/// <summary>
	/// The Element that the Picture and Composite classes derive from, representing a single object in the Picture's Elements
	/// collection.
	/// </summary>
	[Serializable]
	[DesignerCategory("Component")]
	[ToolboxItem("Belvefen.Drawing.Design.ElementToolboxItem, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c")]
	[ToolboxItemFilter("Belvefen.Drawing.Picture", ToolboxItemFilterType.Require)]
	[DefaultEvent("MouseDown")]
	[Designer("Belvefen.Drawing.Design.ElementDesigner, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c")]
	[TypeConverter(typeof(ElementConverter))]
	public abstract class Element :
		IComponent,
		IDisposable,
		ICloneable,
		IRenderAppearanceParent,
		IAppearanceResetter,
		IAppearanceParent,
		IStyleListener
	{
		/// <summary>
		/// Kind keys that identify each node in the extendedProperties list. Lookups, creation and
		/// removal all go by these numbers, so each must match the kind that LinkedNode.CreateCopy
		/// produces for it.
		/// </summary>
		private const int NodeContainer = 2;
		private const int NodeDelegates = 3;
		private const int NodeFill = 4;
		private const int NodeTagged = 7;
		private const int NodeRenderAppearance = 10;
		private const int NodeStroke = 11;
		private const int NodeStyleReference = 12;
		private const int NodeTextAppearance = 13;
		private const int NodeTransformation = 16;
		private const int NodeWindowOperation = 20;

		/// <summary>
		/// The parent link, the state flags and the property list are not serialized. A
		/// deserialized Element starts with no parent, default flags and no property nodes.
		/// </summary>
		[NonSerialized]
		internal Composite parentComposite;
		[NonSerialized]
		internal ElementFlags elementState;
		[NonSerialized]
		private LinkedNode extendedProperties;
		/// <summary>
		/// Device-pixel bounds. This class only reads this field, in PixelBounds and
		/// PixelBoundsHitTest. An empty rectangle makes PixelBoundsHitTest accept every point.
		/// </summary>
		internal System.Drawing.Rectangle pixelBounds;

		/// <summary>
		/// Base constructor for Element.
		/// </summary>
		/// <param name="state">The initial state of the new Element.</param>
		internal Element(ElementFlags state)
		{
			// All mode, visibility and enabling state lives in these flags. The copying
			// constructor receives its flags from the caller rather than from the source.
			this.elementState = state;
		}

		/// <summary>
		/// Copying constructor for Element.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="state">The initial state of the new Element.</param>
		internal Element(Element value, ElementFlags state) : this(state)
		{
			// With no property nodes on the source, the copy starts with an empty list and
			// allocates nothing.
			if (value.extendedProperties == null)
				return;
			// The source's nodes are copied onto this Element's list, not shared, so later changes
			// to the copy do not reach the source.
			LinkedNode.AppendCopies(ref extendedProperties, this, value.extendedProperties);
		}

		/// <summary>
		/// Makes a copy of this Element using the copying constructor.
		/// </summary>
		/// <returns>An Element having the same property values as this one.</returns>
		protected abstract Element CloneCore();

		/// <summary>
		/// Makes a copy of this Element using the copying constructor. If this Element is shared, the copy is not made
		/// and the original Element is returned.
		/// </summary>
		/// <returns>An Element with the same property values as this one.</returns>
		public Element Clone()
		{
			// In primary (shareable) mode the same instance is handed back, so callers of Clone
			// cannot assume they get a distinct object.
			if (elementState.IsPrimaryMode())
				return this;
			else
				return CloneCore();
		}

		/// <summary>
		/// Explicit ICloneable implementation. It routes through Clone so the shared-instance rule
		/// applies here too.
		/// </summary>
		object ICloneable.Clone()
		{
			return Clone();
		}

		#region Abstract Members

		/// <summary>
		/// The upper-left corner of this Element.
		/// </summary>
		[Localizable(true)]
		[Category("Location and Size")]
		[Description("The upper-left corner of this Element.")]
		public abstract Vector Location { get; set; }

		/// <summary>
		/// The height and width of this Element.
		/// </summary>
		[Category("Location and Size")]
		[Localizable(true)]
		[Description("The height and width of this Element.")]
		public abstract FSize Size { get; set; }

		/// <summary>
		/// The bounds of this Element.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public abstract FRectangle Bounds { get; set; }

		internal abstract void Draw(DrawContext context);

		internal abstract void ClearDrawState();

		internal abstract bool CanDraw(DrawContext context);

		internal abstract bool DrawHit(DrawContext context, ElementChain chain);

		internal abstract void EndPass();

		internal abstract bool FindHitElement(Vector point, out Element hitElement);

		internal abstract bool CollectHits(Vector point, ElementCollection stack);
		#endregion

		#region Common Property Events

		/// <summary>
		/// Per-event keys into the delegate node. They are allocated once per type load, so every
		/// Element uses the same key for the same event.
		/// </summary>
		private static readonly int _MouseEnterInitialized = DelegateList.AllocateId();
		private static readonly int _MouseLeaveInitialized = DelegateList.AllocateId();
		private static readonly int _MouseDownInitialized = DelegateList.AllocateId();
		private static readonly int _MouseMoveInitialized = DelegateList.AllocateId();
		private static readonly int _MouseUpInitialized = DelegateList.AllocateId();
		private static readonly int _MouseWheelInitialized = DelegateList.AllocateId();
		private static readonly int _ClickInitialized = DelegateList.AllocateId();
		private static readonly int _DoubleClickInitialized = DelegateList.AllocateId();
		private static readonly int _MouseHoverInitialized = DelegateList.AllocateId();
		private static readonly int _PropertyChangedInitialized = DelegateList.AllocateId();

		/// <summary>
		/// Occurs when the mouse pointer enters this Element.
		/// </summary>
		[Category("Mouse")]
		[Description("Occurs when the mouse pointer enters this Element.")]
		public event InputEventHandler MouseEnter
		{
			// Subscribing creates the delegate node on first use. An Element that no one listens
			// to carries no delegate storage.
			add { AddHandler(_MouseEnterInitialized, value); }
			// Unsubscribing never creates the node. When nothing was ever added, RemoveHandler
			// returns immediately.
			remove { RemoveHandler(_MouseEnterInitialized, value); }
		}

		/// <summary>
		/// Occurs when the mouse pointer leaves this Element.
		/// </summary>
		[Category("Mouse")]
		[Description("Occurs when the mouse pointer leaves this Element.")]
		public event InputEventHandler MouseLeave
		{
			add { AddHandler(_MouseLeaveInitialized, value); }
			remove { RemoveHandler(_MouseLeaveInitialized, value); }
		}

		/// <summary>
		/// Occurs when the mouse pointer is over this Element and a mouse button is pressed.
		/// </summary>
		[Category("Mouse")]
		[Description("Occurs when the mouse pointer is over this Element and a mouse button is pressed.")]
		public event ElementMouseEventHandler MouseDown
		{
			add { AddHandler(_MouseDownInitialized, value); }
			remove { RemoveHandler(_MouseDownInitialized, value); }
		}

		/// <summary>
		/// Occurs when the mouse pointer is over this Element and a mouse button is released.
		/// </summary>
		[Category("Mouse")]
		[Description("Occurs when the mouse pointer is over this Element and a mouse button is released.")]
		public event ElementMouseEventHandler MouseUp
		{
			add { AddHandler(_MouseUpInitialized, value); }
			remove { RemoveHandler(_MouseUpInitialized, value); }
		}

		/// <summary>
		/// Occurs when the mouse pointer is over this Element and the mouse wheel moves.
		/// </summary>
		[Category("Mouse")]
		[Description("Occurs when the mouse pointer is over this Element and the mouse wheel moves.")]
		public event ElementMouseEventHandler MouseWheel
		{
			add { AddHandler(_MouseWheelInitialized, value); }
			remove { RemoveHandler(_MouseWheelInitialized, value); }
		}

		/// <summary>
		/// Occurs when the mouse pointer is moved over this Element.
		/// </summary>
		[Category("Mouse")]
		[Description("Occurs when the mouse pointer is moved over this Element.")]
		public event ElementMouseEventHandler MouseMove
		{
			add { AddHandler(_MouseMoveInitialized, value); }
			remove { RemoveHandler(_MouseMoveInitialized, value); }
		}

		/// <summary>
		/// Occurs when the mouse pointer hovers over this Element.
		/// </summary>
		[Category("Mouse")]
		[Description("Occurs when the mouse pointer hovers over this Element.")]
		public event InputEventHandler MouseHover
		{
			add { AddHandler(_MouseHoverInitialized, value); }
			remove { RemoveHandler(_MouseHoverInitialized, value); }
		}

		/// <summary>
		/// Occurs when Element is clicked.
		/// </summary>
		[Category("Action")]
		[Description("Occurs when Element is clicked.")]
		public event InputEventHandler Click
		{
			add { AddHandler(_ClickInitialized, value); }
			remove { RemoveHandler(_ClickInitialized, value); }
		}

		/// <summary>
		/// Occurs when Element is double clicked.
		/// </summary>
		[Category("Action")]
		[Description("Occurs when Element is double clicked.")]
		public event InputEventHandler DoubleClick
		{
			add { AddHandler(_DoubleClickInitialized, value); }
			remove { RemoveHandler(_DoubleClickInitialized, value); }
		}

		/// <summary>
		/// Occurs when a property is changed. Not all property changes raise this event.
		/// </summary>
		[Category("Property")]
		[Description("Occurs when a property is changed. Not all property changes raise this event.")]
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { AddHandler(_PropertyChangedInitialized, value); }
			remove { RemoveHandler(_PropertyChangedInitialized, value); }
		}

		/// <summary>
		/// Raises the MouseEnter event.
		/// </summary>
		/// <param name="args">Arguements to event.</param>
		public virtual void OnMouseEnter(InputEventArgs args)
		{
			// GetHandler returns null when there is no delegate node or no entry for the key. In
			// that case the event is skipped silently.
			InputEventHandler handler = GetHandler(_MouseEnterInitialized) as InputEventHandler;
			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Raises the MouseLeave event.
		/// </summary>
		/// <param name="args">Arguements to event.</param>
		public virtual void OnMouseLeave(InputEventArgs args)
		{
			InputEventHandler handler = GetHandler(_MouseLeaveInitialized) as InputEventHandler;
			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Raises the MouseDown event.
		/// </summary>
		/// <param name="args">Arguements to event.</param>
		public virtual void OnMouseDown(ElementMouseEventArgs args)
		{
			ElementMouseEventHandler handler = GetHandler(_MouseDownInitialized) as ElementMouseEventHandler;
			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Raises the MouseMove event.
		/// </summary>
		/// <param name="args">Arguements to event.</param>
		public virtual void OnMouseMove(ElementMouseEventArgs args)
		{
			ElementMouseEventHandler handler = GetHandler(_MouseMoveInitialized) as ElementMouseEventHandler;
			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Raises the MouseUp event.
		/// </summary>
		/// <param name="args">Arguements to event.</param>
		public virtual void OnMouseUp(ElementMouseEventArgs args)
		{
			ElementMouseEventHandler handler = GetHandler(_MouseUpInitialized) as ElementMouseEventHandler;
			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Raises the MouseWheel event.
		/// </summary>
		/// <param name="args">Arguements to event.</param>
		public virtual void OnMouseWheel(ElementMouseEventArgs args)
		{
			ElementMouseEventHandler handler = GetHandler(_MouseWheelInitialized) as ElementMouseEventHandler;
			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Raises the MouseHover event.
		/// </summary>
		/// <param name="args">Arguements to event.</param>
		public virtual void OnMouseHover(InputEventArgs args)
		{
			InputEventHandler handler = GetHandler(_MouseHoverInitialized) as InputEventHandler;
			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Raises the Click event.
		/// </summary>
		/// <param name="args">Arguements to event.</param>
		public virtual void OnClick(InputEventArgs args)
		{
			InputEventHandler handler = GetHandler(_ClickInitialized) as InputEventHandler;
			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Raises the DoubleClick event.
		/// </summary>
		/// <param name="args">Arguements to event.</param>
		public virtual void OnDoubleClick(InputEventArgs args)
		{
			InputEventHandler handler = GetHandler(_DoubleClickInitialized) as InputEventHandler;
			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Raises the PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">Name of changed property.</param>
		protected void OnPropertyChanged(string propertyName)
		{
			// A new PropertyChangedEventArgs is allocated only when a handler exists.
			PropertyChangedEventHandler handler = GetHandler(_PropertyChangedInitialized) as PropertyChangedEventHandler;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#region Disposable

		/// <summary>
		/// Event that is received when the Element is disposed.
		/// </summary>
		public event EventHandler Disposed
		{
			// The Disposed handlers are kept in the container node, which also holds the Site.
			// Subscribing therefore creates that node.
			add
			{
				GetOrCreateDisposedExtendedProperty().AddRemovedHandler(value);
			}
			remove
			{
				// Removing a handler never creates the container node.
				ElementContainer disposedObject = GetDisposedExtendedProperty();
				if (disposedObject != null)
					disposedObject.RemoveRemovedHandler(value);
			}
		}

		/// <summary>
		/// Destructs this Element, releasing external resources.
		/// </summary>
		public virtual void Dispose()
		{
			// The Element leaves its parent's collection before its own nodes are released, so the
			// parent never holds an Element whose nodes are gone.
			if (parentComposite != null)
			{
				parentComposite.Elements.Remove(this);
			}

			// With no property nodes there is nothing to release and no Disposed handler to raise.
			if (this.extendedProperties != null)
			{
				// The container node is set aside instead of being disposed with the others,
				// because it carries the Disposed handlers and must outlive the loop.
				ElementContainer disposed = null;
				LinkedNode.NodeEnumerator keys = extendedProperties.GetEnumerator();
				while (keys.MoveNext())
				{
					LinkedNode property = keys.Current();
					// Every other node kind is disposed in list order.
					if (property.GetKind() == NodeContainer)
					{
						disposed = (ElementContainer)property;
					}
					else
					{
						property.Dispose();
					}
				}
				// The list is cut down to the container node alone while Disposed is raised.
				// Handlers that query this Element then see no other properties. After that the
				// whole list is dropped.
				if (disposed != null)
				{
					extendedProperties = disposed;
					disposed.RaiseRemoved(this);
				}
				extendedProperties = null;
			}
		}

		/// <summary>
		/// Called when a parent detaches its children. It acts only if this Element still belongs
		/// to that parent. It clears the link first so Dispose does not try to remove the Element
		/// from the collection again.
		/// </summary>
		internal void OnParentDetached(Composite parent)
		{
			if (parentComposite == parent)
			{
				parentComposite = null;
				Dispose();
			}
		}

		/// <summary>
		/// Returns null when no Site was set and no Disposed handler was added.
		/// </summary>
		private ElementContainer GetDisposedExtendedProperty()
		{
			return (ElementContainer)GetPropertyNode(NodeContainer);
		}

		private ElementContainer GetOrCreateDisposedExtendedProperty()
		{
			return (ElementContainer)EnsurePropertyNode(NodeContainer);
		}

		/// <summary>
		/// The ISite associated with the Element, if any, used for integration with Windows Forms, which uses ISite to enable access
		/// to common services.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public ISite Site
		{
			// Without the container node there is no Site. Reading this property never allocates.
			get
			{
				ElementContainer disposedObject = GetDisposedExtendedProperty();
				if (disposedObject == null)
					return null;
				else
					return disposedObject.GetSite();
			}
			set
			{
				// Setting a Site creates the container node, even when the value is null.
				GetOrCreateDisposedExtendedProperty().SetSite(value);
			}
		}


		/// <summary>
		/// Gets the Element's parent.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public Composite Parent
		{
			get
			{
				return parentComposite;
			}
		}

		/// <summary>
		/// Attaches this Element to a new parent. A null parent throws. A shareable Element that
		/// already has a parent is left as it is, without an error.
		/// </summary>
		internal virtual void SetParent(Composite parent)
		{
			Check.ArgumentNotNull(parent, "newParent");
			if (elementState.IsPrimaryMode() && parentComposite != null)
				return;
			// Self-parenting is rejected only after the shareable early return, so a shareable
			// Element that already has a parent never reaches this check.
			Check.Argument(parent != this, "newParent", "An Element's Parent cannot be set to that same Element.");
			// Detaches from any previous parent before the new link is set. Otherwise the old
			// parent would still list this Element.
			RemoveFromParent();
			parentComposite = parent;
			parentComposite.AddChildEntry(this);

			// The parent is told of the change before PropertyChanged listeners run, so listeners
			// see a consistent hierarchy.
			NotifyChange(ChangeKind.ParentChanged);
			OnPropertyChanged("Parent");
		}

		/// <summary>
		/// Does nothing unless the caller is the current parent. A stale parent cannot detach an
		/// Element that has since moved elsewhere.
		/// </summary>
		internal void DetachFromParent(Composite parent)
		{
			if (parent != parentComposite || parentComposite == null)
				return;
			// The pinned flag is passed so the parent can treat pinned children differently on
			// removal.
			parentComposite.UpdateChildEntry(this, elementState.IsPinned());
			parentComposite = null;
			// Styles can come from ancestors, so they are refreshed once the Element has no
			// parent.
			RefreshStyles();
			OnPropertyChanged("Parent");
		}
		
		/// <summary>
		/// Indicates whether this element is a parent element or a leaf element.
		/// </summary>
		[Browsable(false)]
		public abstract bool IsComposite { get; }

		/// <summary>
		/// Removes this Element from its Parent, if it has one.
		/// </summary>
		public void RemoveFromParent()
		{
			// Removal goes through the parent's Elements collection, which is expected to call
			// back and clear parentComposite.
			if (this.parentComposite == null)
				return;
			this.parentComposite.Elements.Remove(this);
		}
		#endregion

		#region Convenience Methods And Properties

		/// <summary>
		/// The Picture that this Element belongs to, or null if the Element doesn't belong to a Picture.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public Picture PictureParent
		{
			get
			{
				// Walks up from the direct parent and returns the nearest Picture. The Element
				// itself is never returned, even if it is a Picture.
				for (Composite parent = this.parentComposite; parent != null; parent = parent.Parent)
				{
					Picture ancestor = parent as Picture;
					if (ancestor != null)
						return ancestor;
				}
				return null;
			}
		}

		/// <summary>
		/// Returns the ancestor Picture furthest from this Element, which could be the Element itself, if the Element is a Picture without a parent.
		/// Returns null if there is no parent Picture.
		/// </summary>
		/// <returns>The farthest parent Picture or this Element, or null if the Element doesn't belong to a Picture.</returns>
		public Picture GetTopPicture()
		{
			// A Picture with no parent is its own top. In every other case the walk starts at the
			// nearest Picture ancestor.
			Picture result = this as Picture;
			if (result != null && result.Parent == null)
				return result;
			result = PictureParent;
			Picture check = result;
			// Keeps climbing through Picture ancestors. The last non-null one is the outermost
			// Picture. The result is null when there are none.
			while (check != null)
			{
				result = check;
				check = result.PictureParent;
			}
			return result;
		}
		
		/// <summary>
		/// The Canvas (displayable control) that contains, or will contain, this Element with its hierarchy.
		/// </summary>
		/// <returns>The Canvas that will display this Element, or null if that Canvas doesn't exist.</returns>
		public Canvas GetCanvas()
		{
			// A top Picture with no Control, or one whose Control is not a Canvas, gives null.
			Picture topPicture = GetTopPicture();
			if (topPicture == null)
				return null;
			else
				return topPicture.Control as Canvas;
		}
		#endregion

		#region Naming, Data, And Behavior Properties
		/// <summary>
		/// Gets or sets a string identifying this Element.
		/// </summary>
		[Category("Design")]
		[Description("A string identifying this Element. Set SerializeNames to true on the containing Picture to use this property at run-time.")]
		public string Name
		{
			get
			{
				// A Site name, when present, takes precedence over the stored label. At design
				// time the Site owns the name.
				ISite site = Site;
				if (site != null && site.Name != null)
					return site.Name;
				TaggedValue nameableProperty = (TaggedValue)GetPropertyNode(NodeTagged);
				// Reading Name never creates the tagged node. An unnamed Element reports "" rather
				// than null.
				if (nameableProperty == null)
					return "";
				return nameableProperty.GetLabel();
			}
			set
			{
				((TaggedValue)EnsurePropertyNode(NodeTagged)).SetLabel(value);
				// The label is always stored. The Site is written only when its name differs,
				// which avoids redundant renames through the Site.
				ISite site = Site;
				if (site != null && site.Name != value)
					site.Name = value;
			}
		}

		/// <summary>
		/// User defined data associated with this Element.
		/// </summary>
		[Category("Data")]
		[DefaultValue(null)]
		[TypeConverter(typeof(StringConverter))]
		[Description("User defined data associated with this Element.")]
		public object Tag
		{
			get
			{
				// Name and Tag share one tagged node. Setting either one creates it.
				TaggedValue nameableProperty = (TaggedValue)GetPropertyNode(NodeTagged);
				if (nameableProperty == null)
					return null;
				return nameableProperty.GetTag();
			}
			set
			{
				((TaggedValue)EnsurePropertyNode(NodeTagged)).SetTag(value);
			}
		}


		/// <summary>
		/// Indicates whether the control (the Picture, for Picture parents) is running in design mode.
		/// </summary>
		[Browsable(false)]
		public bool DesignMode
		{
			get
			{
				ISite site = Site;
				return site != null && site.DesignMode;
			}
		}


		/// <summary>
		/// Indicates whether the element can be shared among different Pictures. Making an Element shareable removes it from
		/// its current parent.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public bool Shareable
		{
			get
			{
				return elementState.IsPrimaryMode();
			}
			set
			{
				// Setting the current value is a no-op, so no change notification fires.
				if (elementState.IsPrimaryMode() == value)
					return;
				if (value)
				{
					// When the pinned flag is set, the Element is taken out of its parent before
					// it becomes shared. The flag change itself is carried out by NotifyChange
					// through AdvanceState.
					if (elementState.IsPinned())	// remove this Element from its current parent
						this.parentComposite.RemoveChildEntry(this);
					NotifyChange(ChangeKind.Shared);
				}
				else
				{
					NotifyChange(ChangeKind.NotShared);
				}
			}
		}


		/// <summary>
		/// Indicates whether this Element can respond to user interaction.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Indicates whether this Element can respond to user interaction. See also the DisabledAreaPickable property on the root Picture.")]
		public bool Enabled
		{
			get
			{
				// Enabled is read from the IsSelected flag. The setter only requests Enable or
				// Disable through NotifyChange, and AdvanceState decides the new flags.
				return elementState.IsSelected();
			}
			set
			{
				if (elementState.IsSelected() == value)
					return;

				NotifyChange(value ? ChangeKind.Enable : ChangeKind.Disable);
			}
		}

		/// <summary>
		/// Indicates whether the Element is displayed.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Indicates whether this Element is displayed. See also the InvisibleAreDisplayed property on the root Picture.")]
		public bool Visible
		{
			get
			{
				// Visible is read from the IsEnabled flag and changed only through Show or Hide
				// notifications.
				return elementState.IsEnabled();
			}
			set
			{
				if (elementState.IsEnabled() == value)
					return;

				NotifyChange(value ? ChangeKind.Show : ChangeKind.Hide);
			}
		}
		
		#endregion

		#region Location And Size Properties
		/// <summary>
		/// The top-left point (in the parent's coordinate system) of the element. This doesn't depend on the element's size.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public Vector LeftTop
		{
			get
			{
				return Location;
			}
			set
			{
				Location = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the top-right point (in the parent's coordinate system) of the element. The element's width doesn't change and its left
		/// does, if necessary.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public Vector RightTop
		{
			get
			{
				return Bounds.RightTop;
			}
			set
			{
				// Keeps Width and moves Location. Example: width 30 and value (100, 5) give
				// Location (70, 5).
				Location = new Vector(value.X - Width, value.Y);
			}
		}

		
		/// <summary>
		/// Gets or sets the bottom-left point (in the parent's coordinate system) of the element. The element's height doesn't change and its
		/// top does, if necessary.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public Vector LeftBottom
		{
			get
			{
				return Bounds.LeftBottom;
			}
			set
			{
				// Example: height 20 and value (10, 50) give Location (10, 30).
				Location = new Vector(value.X, value.Y - Height);
			}
		}

		/// <summary>
		/// Gets or sets the bottom-right point (in the parent's coordinate system) of the element. The element's size doesn't change and its
		/// left and top do, if necessary.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public Vector RightBottom
		{
			get
			{
				return Bounds.RightBottom;
			}
			set
			{
				// Example: size 30×20 and value (100, 50) give Location (70, 30).
				Location = new Vector(value.X - Width, value.Y - Height);
			}
		}
		
		/// <summary>
		/// Gets or sets the left (X) coordinate (in the parent's coordinate system) of the element. The size doesn't change.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public float Left
		{
			get
			{
				return Location.X;
			}
			set
			{
				Location = new Vector(value, Location.Y);
			}
		}


		/// <summary>
		/// Gets or sets the right (X) border (in the parent's coordinate system) of the element. The width doesn't change and its left
		/// does, if necessary.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public float Right
		{
			get
			{
				return Bounds.Right;
			}
			set
			{
				// Example: width 30 and Right set to 100 give Left 70.
				Location = new Vector(value - Width, Location.Y);
			}
		}



		/// <summary>
		/// Gets or sets the top (Y) coordinate of the element.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public float Top
		{
			get
			{
				return Location.Y;
			}
			set
			{
				Location = new Vector(Location.X, value);
			}
		}
		
		/// <summary>
		/// Gets or sets the bottom (Y) border (in the parent's coordinate system) of the element. The height doesn't change and its top
		/// does, if necessary.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public float Bottom
		{
			get
			{
				return Bounds.Bottom;
			}
			set
			{
				// Example: height 20 and Bottom set to 50 give Top 30.
				Location = new Vector(Location.X, value - Height);
			}
		}

		/// <summary>
		/// Gets or sets the width of the element.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public float Width
		{
			get
			{
				return Size.Width;
			}
			set
			{
				// Height is kept. Each setter reads Size once and writes the whole FSize back.
				Size = new FSize(value, Size.Height);
			}
		}

		/// <summary>
		/// Gets or sets height of the element's bounds.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public float Height
		{
			get
			{
				return Size.Height;
			}
			set
			{
				Size = new FSize(Size.Width, value);
			}
		}
		#endregion

		#region Matrix Property

		/// <summary>
		/// Only touches an existing transformation node. An untransformed Element has nothing to
		/// refresh.
		/// </summary>
		internal void RefreshTransformCache()
		{
			ElementTransform transform = GetTransformationHolder();
			if (transform != null)
				transform.GetElement();
		}

		/// <summary>
		/// Gets the Bounds transformed by the Element Transformation, in the parent's coordinate system.
		/// </summary>
		[Category("Location and Size")]
		[Description("The Bounds transformed by the Element Transformation.")]
		public FRectangle TransformedBounds
		{
			get
			{
				// With no transformation node, Matrix is the identity and this equals Bounds.
				return RectangleElementToParent(Bounds);
			}
		}

		/// <summary>
		/// With init false, bounds is replaced by this Element's transformed bounds. With init
		/// true, they are merged into the running union. The locked flag is cleared in both cases.
		/// </summary>
		internal virtual bool UnionBounds(bool init, ref FRectangle bounds)
		{
			FRectangle r = TransformedBounds;
			elementState.SetLocked(false);
			if (init)
				bounds = FRectangle.Union(bounds, r);
			else
				bounds = r;
			return true;
		}
		#endregion

		#region Page And Device Property, Rectangle Conversions
		/// <summary>
		/// The bounds in Page coordinates.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public FRectangle PageBounds
		{
			get
			{
				return RectangleElementToPage(Bounds);
			}
		}

		/// <summary>
		/// The bounds in Device (pixel) coordinates.
		/// </summary>
		[Browsable(false)]
		public System.Drawing.Rectangle PixelBounds
		{
			get
			{
				return pixelBounds;
			}
		}
		
		/// <summary>
		/// The bounds in Device (pixel) coordinates.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public FRectangle DeviceBounds
		{
			get
			{
				// Requires a parent, because GetElementToDeviceMatrix calls
				// GetParentToDeviceMatrix, which throws when there is no parent.
				return RectangleElementToDevice(Bounds);
			}
			set
			{
				// Simple cases are handled by writing Bounds directly. Only when that is not
				// possible is a scaling transformation added.
				if (HandleBoundsMatrixChange(GetElementToDeviceMatrix(), value))
					return;
				// Maps the current device rectangle onto the requested one. Equal rectangles give
				// the identity, and then nothing is changed.
				ScalingTranslation scaler = new ScalingTranslation(DeviceBounds, value);
				if (scaler.IsIdentity) 
					return;
				TransformByDeviceMatrix((FMatrix)scaler);
			}
		}
		#endregion
		
		#region Parent Relative Bounds, Location, And Transformation Property
		/// <summary>
		/// The bounds in coordinates relative to the given <code>ancestor</code> (i.e., as if the ancestor were the top-level object containing
		/// this element).
		/// </summary>
		/// <param name="ancestor">The relative base of the returned bounds.</param>
		/// <returns>The bounds relative to the ancestor.</returns>
		public FRectangle GetRelativeBounds(Composite ancestor)
		{
			// The ancestor matrix is built from this Element's own Matrix and each parent up to
			// the ancestor. A null or unrelated ancestor falls through to the parent's own lookup.
			return GetElementToAncestorMatrix(ancestor) * Bounds;
		}
		
		/// <summary>
		/// Adjusts a transformation of the Element to set the Element's bounds to the <code>bounds</code> parameter (where the bounds
		/// coordinates are relative to the given ancestor).
		/// </summary>
		/// <param name="bounds">The new bounds, relative to the ancestor, to give this Element.</param>
		/// <param name="ancestor">The relative system in which the bounds are expressed.</param>
		public void SetRelativeBounds(FRectangle bounds, Composite ancestor)
		{
			// Same strategy as DeviceBounds, expressed in the ancestor's coordinate system instead
			// of device pixels.
			if (HandleBoundsMatrixChange(GetElementToAncestorMatrix(ancestor), bounds))
				return;
			FRectangle currentRelativeBounds = GetRelativeBounds(ancestor);
			ScalingTranslation scaler = new ScalingTranslation(currentRelativeBounds, bounds);
			if (scaler.IsIdentity)
				return;
			MoveByRelativeMatrix((FMatrix)scaler, ancestor);
		}
		
		/// <summary>
		/// Applies the matrix, measures how far Translation moved, then restores Translation and
		/// moves Location by that amount instead. The result is the same placement, held in
		/// Location rather than in Translation.
		/// </summary>
		internal void MoveByRelativeMatrix(FMatrix matrix, Composite ancestor)
		{
			Vector translation = Translation;
			TransformByRelativeMatrix(matrix, ancestor);
			// The delta is measured before Translation is restored. Swapping these two steps would
			// always give a zero delta.
			Vector delta = Translation - translation;
			Translation = translation;
			ChangeRelativeLocation(delta, Parent);
		}

		/// <summary>
		/// Returns true when the bounds could be set by writing Bounds directly. An identity matrix
		/// takes the bounds as they are. A scale-translate matrix takes the inverse-mapped bounds,
		/// but only when the Element itself has no scale, shear or rotation. Returns false
		/// otherwise, and the caller falls back to adding a scaling transformation.
		/// </summary>
		private bool HandleBoundsMatrixChange(FMatrix matrix, FRectangle bounds)
		{
			if (matrix.IsIdentity)
			{
				Bounds = bounds;
				return true;
			}
			else if (matrix.IsScaleTranslateOnly)
			{
				Transformation xfr = Transformation;
				if (xfr.IsIdentity || (!xfr.IsScaled && !xfr.IsSheared && !xfr.IsRotated))
				{
					// Example: a matrix that scales by 2 and then shifts x by 10 maps a target of
					// (30, 0, 20, 20) back to Bounds (10, 0, 10, 10).
					Bounds = matrix.Inverse * bounds;
					return true;
				}
			}
			return false;
		}
		
		
		/// <summary>
		/// Moves the location this element's <code>Location</code> is relative to while leaving the bounds in place (assuming
		/// <code>TransformationReference.Location</code> is <code>TransformationReferenceLocation.Absolute</code>).
		/// This changes the Location (relative to <code>ancestor</code>) by the <code>delta</code> value.
		/// </summary>
		/// <param name="delta">The change in Location from the current value, in the <code>ancestor</code> coordinate system.</param>
		/// <param name="ancestor">The relative system for the current Location value.</param>
		public void ChangeRelativeLocation(Vector delta, Composite ancestor)
		{
			// A zero delta returns before any matrix is built.
			if (delta.IsEmpty) 
				return;
			FMatrix matrix;
			// With an Absolute reference, the delta is undone through the Element's own
			// transformation. Otherwise only the parent chain is undone. This matches how the
			// reference point follows Location.
			if (TransformationReference.Type == TransformationReferenceType.Absolute)
				matrix = GetElementToAncestorMatrix(ancestor);
			else
				matrix = GetParentToAncestorMatrix(ancestor);
			// TransformVector maps a displacement, so any translation in the matrix does not shift
			// the delta.
			Location += matrix.Inverse.TransformVector(delta);
		}
		#endregion

		#region Center Property
		/// <summary>
		/// Gets or sets the center position (in parent coordinates).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public Vector Center
		{
			get
			{
				FRectangle bounds = Bounds;
				// Example: Bounds (10, 20, 100, 50) give Center (60, 45).
				return bounds.Location + new Vector(bounds.Width, bounds.Height) / 2;
			}
			set
			{
				FRectangle bounds = Bounds;
				// Size is kept, and Location is set so the midpoint lands on value.
				Location = value - new Vector(bounds.Width, bounds.Height) / 2;
			}
		}
		
		/// <summary>
		/// Gets or sets the X coordinate for the center of the element.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public float CenterX
		{
			get
			{
				return Center.X;
			}
			set
			{
				// Reads the other axis first and writes both, so Bounds is read twice per
				// assignment.
				Center = new Vector(value, CenterY);
			}
		}

		/// <summary>
		/// Gets or sets the Y coordinate for the center of the element.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public float CenterY
		{
			get
			{
				return Center.Y;
			}
			set
			{
				Center = new Vector(CenterX, value);
			}
		}
		
		
		/// <summary>
		/// Gets the center of the TransformedBounds.
		/// </summary>
		[Browsable(false)]
		public Vector TransformedCenter
		{
			get
			{
				FRectangle bounds = TransformedBounds;
				// The midpoint of the transformed bounds, in parent coordinates. It can differ
				// from Center once the Element is rotated, scaled or sheared.
				return bounds.Location + new Vector(bounds.Width, bounds.Height) / 2;
			}
		}
		#endregion

		#region Element Transformation Properties And Methods

		/// <summary>
		/// Virtual so that derived types can supply their own transformation holder. The base
		/// version returns null when there is no node.
		/// </summary>
		internal virtual ElementTransform GetTransformationHolder()
		{
			return (ElementTransform)GetPropertyNode(NodeTransformation);
		}
		internal virtual ElementTransform EnsureTransformationHolder()
		{
			return (ElementTransform)EnsurePropertyNode(NodeTransformation);
		}
		
		/// <summary>
		/// Gets the transformation matrix for the element.
		/// </summary>
		[Browsable(false)]
		public FMatrix Matrix
		{
			get
			{
				ElementTransform transformationExtendedProperty = GetTransformationHolder();
				// An Element with no transformation node maps through the identity.
				if (transformationExtendedProperty == null)
					return FMatrix.Identity;
				return transformationExtendedProperty.GetMatrix();
			}
		}

		/// <summary>
		/// Returns the transformation matrix that will map this element's coordinates to Page coordinates, if it were placed at this
		/// time in its current parent.
		/// </summary>
		/// <returns>The transformation to Page coordinates.</returns>
		public FMatrix GetElementToPageMatrix()
		{
			// Matrix is applied before the parent-to-page matrix. Reversing the order would apply
			// the parent's mapping before the Element's own.
			return Matrix * GetParentToPageMatrix();
		}

		/// <summary>
		/// Returns the transformation matrix that will map this element's coordinates to Device (pixel) coordinates, if it were placed
		/// at this time in its current parent.
		/// </summary>
		/// <returns>The transformation to Device coordinates.</returns>
		public FMatrix GetElementToDeviceMatrix()
		{
			return Matrix * GetParentToDeviceMatrix();
		}
		
		/// <summary>
		/// Returns the transformation matrix that will map this element's coordinates to the coordinates of its ancestor.
		/// </summary>
		/// <param name="ancestor">The ancestor to which this element will be compared (usually the Picture that contains the element directly or indirectly).</param>
		/// <returns>The transformation to the ancestor's coordinates.</returns>
		public FMatrix GetElementToAncestorMatrix(Composite ancestor)
		{
			return Matrix * GetParentToAncestorMatrix(ancestor);
		}
		
		/// <summary>
		/// Returns the transformation matrix that will map this element's parent's coordinates to the coordinates of its ancestor.
		/// </summary>
		/// <param name="ancestor">The ancestor to which this element will be compared (usually the Picture that contains the element directly or indirectly).</param>
		/// <returns>The transformation to the ancestor's coordinates.</returns>
		public FMatrix GetParentToAncestorMatrix(Composite ancestor)
		{
			// Identity when there is no parent or when the ancestor is the direct parent.
			// Otherwise the parent composes the rest of the chain.
			if (this.parentComposite == null || ancestor == this.parentComposite)
				return FMatrix.Identity;
			return parentComposite.GetChildToAncestorMatrix(ancestor);
		}

		/// <summary>
		/// Returns the transformation matrix that will map this element's parent's coordinates to Page coordinates, if it were placed at this
		/// time in its current parent.
		/// </summary>
		/// <returns>The transformation to Page coordinates.</returns>
		public FMatrix GetParentToPageMatrix()
		{
			// A parentless Element treats page coordinates as its parent space.
			if (this.parentComposite == null)
				return FMatrix.Identity;
			return parentComposite.GetChildToPageMatrix();
		}

		/// <summary>
		/// Returns the transformation matrix that will map this element's parent's coordinates to Device (i.e., pixel) coordinates,
		/// assuming it were to be placed at this time in its current parent.
		/// </summary>
		/// <returns>The transformation to Device coordinates.</returns>
		public virtual FMatrix GetParentToDeviceMatrix()
		{
			// Unlike the page and ancestor variants, device mapping has no fallback. A parentless
			// Element throws here, and so do all the device conversions built on it.
			Check.Operation(parentComposite != null, "Element has no Parent.");
			return parentComposite.GetChildToDeviceMatrix();
		}

		/// <summary>
		/// Returns the scaling transformation that will map Page coordinates to Device (i.e., pixel) coordinates, if the
		/// element were placed at this time in its current parent.
		/// </summary>
		/// <returns>The transformation from Page to Device coordinates.</returns>
		public virtual Scaling GetPageToDeviceScaling()
		{
			// A parentless Element converts page to device one-to-one.
			if (parentComposite == null)
				return Scaling.Identity;
			return parentComposite.GetPageToDeviceScaling();
		}



		/// <summary>
		/// Gets or sets the element's transformation.
		/// </summary>
		/// <returns>The transformation.</returns>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public Transformation Transformation
		{
			get
			{
				ElementTransform transformationExtendedProperty = GetTransformationHolder();
				if (transformationExtendedProperty == null)
					return Transformation.Identity;
				return transformationExtendedProperty.GetTransformation();
			}
			set
			{
				// Assigning creates the transformation node, even for Transformation.Identity.
				// ResetTransformation therefore allocates one when none exists.
				EnsureTransformationHolder().SetTransformation(value);
			}
		}
		
		/// <summary>
		/// Resets the Transformation to the default value (Transformation.Identity, no change at all).
		/// </summary>
		public void ResetTransformation()
		{
			Transformation = Transformation.Identity;
		}

		/// <summary>
		/// Indicates whether any transformation has been applied to this Element (i.e., Transformation != Transformation.Identity).
		/// </summary>
		[Browsable(false)]
		public bool IsTransformed
		{
			get
			{
				return !Transformation.IsIdentity;
			}
		}

		/// <summary>
		/// Gets or sets the location and type of reference point used by the element's transformation.
		/// </summary>
		[Category("Transformation")]
		[Description("The type and location of the reference point used for transformations.")]
		public TransformationReference TransformationReference
		{
			get
			{
				ElementTransform transformationExtendedProperty = GetTransformationHolder();
				if (transformationExtendedProperty == null)
					return new TransformationReference(default(TransformationReferenceType), Center);
				return transformationExtendedProperty.GetReference();
			}
			set
			{
				EnsureTransformationHolder().SetReference(value);
			}
		}
		
		internal bool ShouldSerializeTransformationReference()
		{
			// Only a non-default reference type is serialized. The location alone does not make
			// the value serialized.
			return TransformationReference.Type != default(TransformationReferenceType);
		}
		
		private void ResetTransformationReference()
		{
			TransformationReference = Belvefen.Drawing.TransformationReference.Center;
		}		
		

		/// <summary>
		/// (Read-only) Gets the reference point, in coordinates relative to this element's parent, used when transformations are applied to the element.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public Vector TransformationReferencePoint
		{
			get
			{
				ElementTransform transformationExtendedProperty = GetTransformationHolder();
				// Without a transformation node, transformations pivot on the Center.
				if (transformationExtendedProperty == null)
					return Center;
				return transformationExtendedProperty.GetReferencePoint();
			}
		}
		
		/// <summary>
		/// Allows conversion between different TransformationReferenceLocation types such that the element (in parent
		/// coordinates) should not move as a result.
		/// </summary>
		/// <param name="type">Type of reference to return.</param>
		/// <returns>A new TransformationReference with the given Type and Location such that the Element will have
		/// roughly the same visual rendering and hit-testing response with this value applied (assuming this were, in fact,
		/// the element's TransformationReference) as it would with the element's current TransformationReference.</returns>
		public TransformationReference GetEquivalentTransformationReference(TransformationReferenceType type)
		{
			TransformationReference result = TransformationReference;
			result.Type = type;
			
			TransformationReference xfrref = this.TransformationReference;
			FRectangle bounds = Bounds;
			
			Vector relativeLocation;
			// Converting to Relative expresses the point as a fraction of Width and Height.
			// Example: Bounds (10, 20, 100, 50) and point (60, 45) give (0.5, 0.5).
			if (type == TransformationReferenceType.Relative && xfrref.Type != TransformationReferenceType.Relative)
			{
				relativeLocation = xfrref.Location - bounds.Location;
				result.Location = relativeLocation / new Scaling(bounds.Width, bounds.Height);
			}
			else if (type == TransformationReferenceType.Absolute && xfrref.Type == TransformationReferenceType.Relative)
			{
				// The reverse conversion. Example: (0.5, 0.5) on Bounds (10, 20, 100, 50) gives
				// (60, 45).
				result.Location = bounds.Location + new Vector(bounds.Width * xfrref.Location.X, bounds.Height * xfrref.Location.Y);
			}
			// If the type is unchanged, or both types are non-relative, the location is returned
			// as it is.
			return result;
		}
		
		
		/// <summary>
		/// Changes the TransformationReference of the element while keeping it's transformed rendering and transformed
		/// hit response in place.
		/// </summary>
		/// <param name="newValue">The new value, which will represent the same rendering and response as the old one.</param>
		public void ChangeTransformationReferenceAndLocation(TransformationReference newValue)
		{
			Transformation element = Transformation;
			// Translation alone does not depend on the reference point, so the reference can be
			// swapped without any compensation.
			if (element.IsIdentity || (!element.IsRotated && !element.IsScaled && !element.IsSheared)) // no change in transformation
			{
				TransformationReference = newValue;
				return;
			}
			
			// Records where Location lands under the old reference, swaps the reference, then
			// moves Location back by the shift. This keeps the rendered result in place.
			Vector locationInAbsolute = Matrix.TransformPoint(Location);
			TransformationReference = newValue;
			
			// Recomputed after the assignment because Matrix depends on the reference point.
			Vector delta = Matrix.TransformPoint(Location) - locationInAbsolute;
			if (!delta.IsEmpty)
				ChangeRelativeLocation(-delta, Parent);
		}
		#endregion

		#region Translation Property

		/// <summary>
		/// Gets or sets the element's translation.
		/// </summary>
		[Category("Transformation")]
		[Description("The offset from the Location.")]
		public Vector Translation
		{
			get
			{
				ElementTransform transformationExtendedProperty = GetTransformationHolder();
				// With no node, the translation is zero.
				if (transformationExtendedProperty == null)
					return new Vector(0, 0);
				return transformationExtendedProperty.GetTranslation();
			}
			set
			{
				EnsureTransformationHolder().SetTranslation(value);
			}
		}
		
		internal bool ShouldSerializeTranslation()
		{
			// The zero translation is not serialized.
			return !Translation.IsEmpty;
		}

		private void ResetTranslation()
		{
			Translation = new Vector(0, 0);
		}
		

		/// <summary>
		/// Gets or sets the X offset of the element, beyond its Location.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public float TranslationX
		{
			get
			{
				return Translation.X;
			}
			set
			{
				Translation = new Vector(value, Translation.Y);
			}
		}
		
		/// <summary>
		/// Gets or sets the Y offset of the element, beyond its Location.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 	// hide for serialization too
		public float TranslationY
		{
			get
			{
				return Translation.Y;
			}
			set
			{
				Translation = new Vector(Translation.X, value);
			}
		}
		#endregion
		
		#region Scaling Property

		/// <summary>
		/// Gets or sets the scaling parameters of the transformation. Positive values make the image larger than the bounds, negative values
		/// flip the image in the relevant direction.
		/// </summary>
		[Category("Transformation")]
		[Description("Scale factors.")]
		public Scaling Scaling
		{
			get
			{
				ElementTransform transformationExtendedProperty = GetTransformationHolder();
				// With no node, the scaling is the identity.
				if (transformationExtendedProperty == null)
					return Scaling.Identity;
				return transformationExtendedProperty.GetScaling();
			}
			set
			{
				EnsureTransformationHolder().SetScaling(value);
			}
		}
		
		internal bool ShouldSerializeScaling()
		{
			return Scaling != Scaling.Identity;
		}
		
		private void ResetScaling()
		{
			Scaling = Scaling.Identity;
		}
		#endregion

		#region Rotation And Shearing Properties
		/// <summary>
		/// Gets or sets angle of clockwise rotation, in degrees.
		/// </summary>
		[Category("Transformation")]
		[DefaultValue(0.0f)]
		[Description("Angle of clockwise rotation, in degrees.")]
		public float Rotation
		{
			get
			{
				ElementTransform t = GetTransformationHolder();
				if (t == null)
					return 0;
				return t.GetRotation();
			}
			set
			{
				EnsureTransformationHolder().SetRotation(value);
			}
		}

		/// <summary>
		/// Gets or sets horizontal shear factor. Values greater than 0 move the bottom edge to the right, in proportion to the height.
		/// </summary>
		[Category("Transformation")]
		[DefaultValue(0.0f)]
		[Description("Horizontal shear factor. Values greater than 0 move the bottom edge to the right, in proportion to the height.")]
		public float Shearing
		{
			get
			{
				ElementTransform t = GetTransformationHolder();
				if (t == null)
					return 0;
				return t.GetShearing();
			}
			set
			{
				EnsureTransformationHolder().SetShearing(value);
			}
		}
		#endregion

		#region Transformation Methods
		/// <summary>
		/// Transforms (including rotating, scaling, and shearing) this element by the specified matrix.
		/// </summary>
		/// <param name="matrix">The transformation to be applied.</param>
		public void TransformBy(FMatrix matrix)
		{
			// Combines the matrix with the existing transformation in the holder, creating the
			// holder on first use.
			EnsureTransformationHolder().ApplyMatrix(matrix);
		}

		/// <summary>
		/// Transforms the element by the specified matrix, where the coordinates are expected to be in Device space.
		/// </summary>
		/// <param name="matrix">The matrix to use.</param>
		public void TransformByDeviceMatrix(FMatrix matrix)
		{
			// The identity returns early, so it never creates a transformation node.
			if (matrix.IsIdentity) return;
			FMatrix xfm = GetParentToDeviceMatrix();
			// Conjugates the device-space matrix by the parent-to-device mapping, so the change is
			// expressed in the parent space the transformation works in. This needs a parent.
			TransformBy(xfm * matrix * xfm.Inverse);
		}


		/// <summary>
		/// Transforms (including rotating, scaling, and shearing) this element by the specified matrix, expressed in the
		/// coordinates of the given ancestor.
		/// </summary>
		/// <param name="matrix">The transformation to be applied.</param>
		/// <param name="ancestor">The relative system in which the transform is expressed.</param>
		public void TransformByRelativeMatrix(FMatrix matrix, Composite ancestor)
		{
			if (matrix.IsIdentity)
				return;
			FMatrix xfm = GetParentToAncestorMatrix(ancestor);
			// Same conjugation as the device version, with the ancestor's space in place of device
			// space.
			TransformBy(xfm * matrix * xfm.Inverse);
		}
		

		/// <summary>
		/// Rotates the element by the specified angle around the specified reference point.
		/// </summary>
		/// <param name="angle">The rotation angle, in degrees (0 to 360), clockwise.</param>
		/// <param name="reference">Reference point to be applied.</param>
		public void Rotate(float angle, Vector reference)
		{
			EnsureTransformationHolder().RotateAround(angle, reference);
		}

		/// <summary>
		/// Scales the element by the specified factors around the specified reference point.
		/// </summary>
		/// <param name="scaling">The amount of scaling.</param>
		/// <param name="reference">The fixed point.</param>
		public void Scale(Scaling scaling, Vector reference)
		{
			EnsureTransformationHolder().ScaleAround(scaling, reference);
		}
		#endregion
		
		#region Paths Properties And Methods

		/// <summary>
		/// Moves the element along the given shape's path until it has moved length units along the path. If rotateToTangent is true,
		/// rotates the element so that it is pointed in the path's direction.
		/// </summary>
		/// <param name="shape">The Shape whose path will be used.</param>
		/// <param name="length">The distance to travel along the shape's path.</param>
		/// <param name="rotateToTangent">Indicates whether to rotate the shape.</param>
		public void PathMove(Shape shape, float length, bool rotateToTangent)
		{
			// A null shape and a negative length both throw.
			Check.ArgumentNotNull(shape, "shape");
			Check.Argument(length >= 0, "length", "Cannot be negative.");
			PathInterpolator interpolator = shape.PathInterpolator;
			// Lengths beyond the path end are clamped, so the Element stops at the last point.
			if (length > interpolator.Length)
				length = interpolator.Length;
			PathPosition position = interpolator.PositionAtLength(length);
			// The path point is taken to page space, then back into this Element's parent space.
			// This is what allows the shape and the Element to sit under different parents.
			FMatrix elementToPage = shape.GetElementToPageMatrix();
			Vector pagePoint = elementToPage.TransformPoint(position.Point);
			Vector pageTangent = elementToPage.TransformVector(position.Tangent);
			FMatrix toParent = GetParentToPageMatrix().Inverse;
			Vector parentPoint = toParent.TransformPoint(pagePoint);
			// The old translation is cleared first, so the new one is set from scratch and does
			// not add to a previous PathMove.
			ResetTranslation();
			// Translation is the offset that carries the reference point onto the path point.
			Translation = parentPoint - TransformationReferencePoint;
			if (rotateToTangent)
			{
				Vector tangent = toParent.TransformVector(pageTangent);
				// Rotation is set absolutely from the tangent direction in parent space.
				Rotation = (float)tangent.DegreeAngle;
			}
		}

		/// <summary>
		/// Moves the element along the given shape's path until it has moved for relativeLength in the range 0 to 1 times along the path.
		/// If rotateToTangent is true, rotates the element so that it is pointed in the path's direction.
		/// </summary>
		/// <param name="shape">The Shape whose path will be used.</param>
		/// <param name="relativeLength">The distance to travel along the shape's path, in the range 0 to 1.</param>
		/// <param name="rotateToTangent">Indicates whether to rotate the shape.</param>
		public void PathRelativeMove(Shape shape, float relativeLength, bool rotateToTangent)
		{
			Check.ArgumentNotNull(shape, "shape");
			Check.Argument(relativeLength >= 0 && relativeLength <= 1, "relativeLength", "Must be greater or equal to 0 and less than or equal to 1.");
			PathInterpolator interpolator = shape.PathInterpolator;
			// Example: a path of length 200 and relativeLength 0.25 move the Element 50 units
			// along it.
			PathMove(shape, interpolator.Length * relativeLength, rotateToTangent);
		}
		#endregion
		
		#region Conversion

		/// <summary>
		/// Rescales the properties of this Element when the page unit changes.
		/// </summary>
		/// <param name="unit">Unit to convert to.</param>
		/// <param name="scale">Dots per inch per unit. Ignored if <code>unit</code> is not <code>GraphicsUnit.Pixel</code>.</param>
		/// <param name="conversion">Scaling transformation applied to the Element as the conversion takes place.</param>
		protected internal virtual void ConvertPage(GraphicsUnit unit, float scale, Scaling conversion)
		{
			// An identity conversion, or an Element with no nodes, leaves everything untouched.
			if (conversion.IsIdentity || extendedProperties == null) 
				return;
			LinkedNode.NodeEnumerator nodes = extendedProperties.GetEnumerator();
			// Every property node rescales itself by the same conversion.
			while (nodes.MoveNext())
				nodes.Current().Rescale(conversion);
		}
		#endregion

		#region Resource Convenience Functions
		internal Fill GetFill()
		{
			FillElement property = (FillElement)GetPropertyNode(NodeFill);
			if (property == null)
				return null;
			return property.GetFill();
		}

		internal void SetFill(Fill value)
		{
			// Setters use the kind-ordered insert, not the prepend used by EnsurePropertyNode.
			// They return without changes if no node could be made.
			FillElement property = (FillElement)GetOrCreatePropertyNode(NodeFill);
			if (property == null)
				return;
			property.SetFill(value);
		}
		
		internal void ResetFill2()
		{
			FillElement property = (FillElement)GetPropertyNode(NodeFill);
			if (property == null)
				return;
			((StyledDrawable)property).GetFill();
		}

		internal Fill GetDisplayedFill2(Picture root)
		{
			// The draw context is per thread and shared. The finally block resets it even when a
			// lookup throws, so the next caller starts clean.
			ThreadDrawContext context = ThreadDrawContext.Current();
			try
			{
				// Loads the appearance state of the ancestors and this Element into the context.
				DrawContextFor(root, (DrawContextBase)context);
				// The result is cloned before the finally block resets the context, because the
				// context's own instance is not kept.
				return (Fill)context.GetFill().Clone();
			}
			finally
			{
				context.ResetState();
			}
		}
		


		internal Stroke GetStroke()
		{
			StrokeAppearanceHolder property = (StrokeAppearanceHolder)GetPropertyNode(NodeStroke);
			if (property == null)
				return null;
			return property.GetFill();
		}

		internal void SetStroke(Stroke value)
		{
			// Stroke.Empty is stored as null, so an empty stroke and an absent one look the same.
			if (value == Stroke.Empty)
				value = null;
			StrokeAppearanceHolder property = (StrokeAppearanceHolder)GetOrCreatePropertyNode(NodeStroke);
			if (property == null)
				return;
			property.SetStroke(value);
		}
		
		internal void ResetStroke2()
		{
			StrokeAppearanceHolder property = (StrokeAppearanceHolder)GetPropertyNode(NodeStroke);
			if (property == null)
				return;
			((StyledDrawable)property).GetFill();
		}

		internal Stroke GetDisplayedStroke2(Picture root)
		{
			ThreadDrawContext context = ThreadDrawContext.Current();
			try
			{
				DrawContextFor(root, (DrawContextBase)context);
				return context.GetStroke().ClonePlain();
			}
			finally
			{
				context.ResetState();
			}
		}

		internal TextAppearance GetTextAppearance()
		{
			TextAppearanceNode property = (TextAppearanceNode)GetPropertyNode(NodeTextAppearance);
			if (property == null)
				return null;
			return property.GetFill();
		}

		internal void SetTextAppearance(TextAppearance value)
		{
			TextAppearanceNode property = (TextAppearanceNode)GetOrCreatePropertyNode(NodeTextAppearance);
			if (property == null)
				return;
			property.SetTextStyle(value);
		}
		
		internal void ResetTextAppearance2()
		{
			TextAppearanceNode property = (TextAppearanceNode)GetPropertyNode(NodeTextAppearance);
			if (property == null)
				return;
			((StyledDrawable)property).GetFill();
		}

		internal TextAppearance GetDisplayedTextAppearance2(Picture root)
		{
			ThreadDrawContext context = ThreadDrawContext.Current();
			try
			{
				DrawContextFor(root, (DrawContextBase)context);
				return context.GetTextAppearance().CloneWithParent();
			}
			finally
			{
				context.ResetState();
			}
		}

		/// <summary>
		/// Controls rendering algorithms, allowing the user to select higer quality or higher speed.
		/// </summary>
		[Category("Appearance")]
		[Description("Controls rendering algorithms, allowing the user to select higer quality or higher speed.")]
		public RenderAppearance RenderAppearance
		{
			get
			{
				RenderAppearanceHolder property = (RenderAppearanceHolder)GetPropertyNode(NodeRenderAppearance);
				if (property == null)
					return null;
				RenderAppearance value = property.GetFill();
				return value;
			}
			set
			{
				// RenderAppearance.Empty is stored as null, like Stroke.Empty.
				if (value == RenderAppearance.Empty)
					value = null;
				RenderAppearanceHolder property = (RenderAppearanceHolder)GetOrCreatePropertyNode(NodeRenderAppearance);
				if (property == null)
					return;
				property.SetAppearance(value);
			}
		}

		internal virtual bool ShouldSerializeRenderAppearance()
		{
			// Serialized only when a value exists and is not the default.
			return RenderAppearance != null && !RenderAppearance.IsDefault;
		}
		
		internal virtual void ResetRenderAppearance()
		{
			ResetProperty(NodeRenderAppearance);
		}

		void IAppearanceResetter.Changed()
		{
			RenderAppearanceHolder property = (RenderAppearanceHolder)GetPropertyNode(NodeRenderAppearance);
			if (property == null)
				return;
			((StyledDrawable)property).GetFill();
		}

		/// <summary>
		/// Gets the effective RenderAppearance value of this Element as displayed under the given root.
		/// </summary>
		public RenderAppearance GetDisplayedRenderAppearance(Picture root)
		{
			ThreadDrawContext context = ThreadDrawContext.Current();
			try
			{
				DrawContextFor(root, (DrawContextBase)context);
				return (RenderAppearance)context.GetRenderAppearance().Clone();
			}
			finally
			{
				context.ResetState();
			}
		}
		#endregion

		#region Setting Central DrawContext State Code
		/// <summary>
		/// Initializes the context with the display state of the element and its ancestors.
		/// </summary>
		/// <param name="context">The context to initialize.</param>
		/// <param name="root">If the Element has no parent, the root Picture whose state is applied first.</param>
		internal void DrawContextFor(Picture root, DrawContextBase context)
		{
			// A parentless Element gets the root Picture's state applied first, as if the Element
			// were inside that Picture.
			if (this.Parent == null)
				InitOnlyAppearanceStateTo((Element)root, context);
			InitOnlyAppearanceStateTo(this, context);
		}
		
		private static void InitOnlyAppearanceStateTo(Element element, DrawContextBase context)
		{
			if (element == null) 
				return;
			// The recursion reaches the outermost ancestor before anything is applied, so state is
			// layered from the outermost ancestor inward, with this Element last.
			if (element.Parent != null)
				InitOnlyAppearanceStateTo((Element)element.Parent, context);
			Picture root = element as Picture;
			// Pictures push their own context before their nodes are applied.
			if (root != null)
				context.PushPicture(root);
			element.RenderPropertyNodes(context);
		}

		internal void DrawWithAncestors(DrawContext context)
		{
			// Ancestors are handled first, outermost first, as in InitOnlyAppearanceStateTo.
			if (this.Parent != null)
				this.Parent.DrawWithAncestors(context);
			Picture root = this as Picture;
			if (root != null)
			{
				((DrawContextBase)context).PushPicture(root);
				// A Picture with no parent is pushed a second time, through the DrawContext
				// overload.
				if (this.Parent == null)
					context.PushPicture(root);
			}
			DrawProperties(context);
		}

		internal void RenderPropertyNodes(DrawContextBase context)
		{
			LinkedNode.DrawBaseNodes(extendedProperties, context);
		}

		internal void EndPropertyNodes(DrawContext context)
		{
			LinkedNode.FinishNodes(extendedProperties, context);
		}

		internal void RenderProperties(DrawContext context)
		{
			LinkedNode.DrawNodes(extendedProperties, context);
		}

		internal void PrepareProperties(DrawContext context)
		{
			LinkedNode.RenderNodes(extendedProperties, context);
		}
		
		internal void DrawProperties(DrawContext context)
		{
			LinkedNode.LayoutNodes(extendedProperties, context);
		}

		internal void FinishProperties(DrawContext context)
		{
			LinkedNode.ArrangeNodes(extendedProperties, context);
		}
		#endregion

		#region Style Properties
		/// <summary>
		/// Gets or sets the name of a Style that will affect the appearance of this Element. The Style can be contained in the
		/// Styles of any ancestor.
		/// </summary>
		[Category("Appearance")]
		[Description("The name of a Style that will affect the appearance of this Element. The Style can be contained in the Styles of any ancestor.")]
		[DefaultValue("")]
		[TypeConverter(typeof(StyleReferenceConverter))]
		public string Style
		{
			get
			{
				StyleReference styleReferenceProperty = GetPropertyNode(NodeStyleReference) as StyleReference;
				if (styleReferenceProperty == null)
					return "";
				return styleReferenceProperty.GetElement();
			}
			set
			{
				// A null value and the designer's default string both mean no style.
				if (value == null || value == Design.Strings.DefaultString)
					value = "";
				StyleReference property;
				// Clearing a style never creates a node. If none exists, the setter returns
				// immediately.
				if (value.Length == 0)
				{
					property = GetPropertyNode(NodeStyleReference) as StyleReference;
				}
				else
				{
					property = GetOrCreatePropertyNode(NodeStyleReference) as StyleReference;
				}
				if (property == null)
					return;
				property.SetStyleName(value);
			}
		}
		
		void IStyleListener.UnbindStyle(Style style)
		{
			StyleReference property = GetPropertyNode(NodeStyleReference) as StyleReference;
			if (property == null)
				return;
			property.OnStyleRemoved(style);
		}

		internal virtual void RefreshStyles()
		{
			// Each node refreshes itself. An Element with no nodes does nothing.
			if (extendedProperties != null)
			{
				LinkedNode.NodeEnumerator nodes = extendedProperties.GetEnumerator();
				while (nodes.MoveNext())
					nodes.Current().Refresh();
			}
		}

		/// <summary>
		/// An empty hook for derived types.
		/// </summary>
		internal virtual void OnStylesRefreshed()
		{
		}

		void IStyleListener.StyleNameChanged(Style style, Picture root)
		{
			StyleReference property = GetPropertyNode(NodeStyleReference) as StyleReference;
			if (property == null)
				return;
			property.OnStyleRenamed(style, root);
		}
		#endregion
		
		#region Import And Export
		bool IStyleListener.IsAlive { get { return true; } }


		/// <summary>
		/// Transforms a rectangle from element to parent coordinates.
		/// </summary>
		/// <param name="elementRectangle">Rectangle in element coordinates.</param>
		/// <returns>Rectangle in parent coordinates.</returns>
		public FRectangle RectangleElementToParent(FRectangle elementRectangle)
		{
			return Matrix * elementRectangle;
		}

		/// <summary>
		/// Transforms a rectangle from element to page coordinates.
		/// </summary>
		/// <param name="elementRectangle">Rectangle in element coordinates.</param>
		/// <returns>Rectangle in page coordinates.</returns>
		public FRectangle RectangleElementToPage(FRectangle elementRectangle)
		{
			return GetElementToPageMatrix() * elementRectangle;
		}

		/// <summary>
		/// Transforms a rectangle from element to device coordinates.
		/// </summary>
		/// <param name="elementRectangle">Rectangle in element coordinates.</param>
		/// <returns>Rectangle in device coordinates.</returns>
		public FRectangle RectangleElementToDevice(FRectangle elementRectangle)
		{
			return GetElementToDeviceMatrix() * elementRectangle;
		}

		/// <summary>
		/// Transforms a rectangle from page to element coordinates.
		/// </summary>
		/// <param name="pageRectangle">Rectangle in page coordinates.</param>
		/// <returns>Rectangle in element coordinates.</returns>
		public FRectangle RectanglePageToElement(FRectangle pageRectangle)
		{
			return GetElementToPageMatrix().Inverse * pageRectangle;
		}

		/// <summary>
		/// Transforms a rectangle from device to element coordinates.
		/// </summary>
		/// <param name="deviceRectangle">Rectangle in device coordinates.</param>
		/// <returns>Rectangle in element coordinates.</returns>
		public FRectangle RectangleDeviceToElement(FRectangle deviceRectangle)
		{
			return GetElementToDeviceMatrix().Inverse * deviceRectangle;
		}

		/// <summary>
		/// Transforms a rectangle from device to page coordinates.
		/// </summary>
		/// <param name="deviceRectangle">Rectangle in device coordinates.</param>
		/// <returns>Rectangle in page coordinates.</returns>
		public FRectangle RectangleDeviceToPage(FRectangle deviceRectangle)
		{
			// Page and device coordinates differ only by scaling, so division converts back. No
			// rotation or translation is involved.
			return deviceRectangle / GetPageToDeviceScaling();
		}

		/// <summary>
		/// Transforms a rectangle from page to device coordinates.
		/// </summary>
		/// <param name="pageRectangle">Rectangle in page coordinates.</param>
		/// <returns>Rectangle in device coordinates.</returns>
		public FRectangle RectanglePageToDevice(FRectangle pageRectangle)
		{
			return pageRectangle * GetPageToDeviceScaling();
		}
		
		/// <summary>
		/// Transforms a point from page to element coordinates.
		/// </summary>
		/// <param name="point">Point in page coordinates.</param>
		/// <returns>Point in element coordinates.</returns>
		public Vector PointPageToElement(Vector point)
		{
			return GetElementToPageMatrix().Inverse.TransformPoint(point);
		}

		/// <summary>
		/// Transforms a point from device to element coordinates.
		/// </summary>
		/// <param name="point">Point in device coordinates.</param>
		/// <returns>Point in element coordinates.</returns>
		public Vector PointDeviceToElement(Vector point)
		{
			return GetElementToDeviceMatrix().Inverse.TransformPoint(point);
		}

		/// <summary>
		/// Transforms a point from page to parent coordinates.
		/// </summary>
		/// <param name="point">Point in page coordinates.</param>
		/// <returns>Point in parent coordinates.</returns>
		public Vector PointPageToParent(Vector point)
		{
			return GetParentToPageMatrix().Inverse.TransformPoint(point);
		}

		/// <summary>
		/// Transforms a point from device to parent coordinates.
		/// </summary>
		/// <param name="point">Point in device coordinates.</param>
		/// <returns>Point in parent coordinates.</returns>
		public Vector PointDeviceToParent(Vector point)
		{
			return GetParentToDeviceMatrix().Inverse.TransformPoint(point);
		}

		/// <summary>
		/// Transforms a point from parent to device coordinates.
		/// </summary>
		/// <param name="point">Point in parent coordinates.</param>
		/// <returns>Point in device coordinates.</returns>
		public Vector PointParentToDevice(Vector point)
		{
			return GetParentToDeviceMatrix().TransformPoint(point);
		}

		/// <summary>
		/// Transforms a point from element to page coordinates.
		/// </summary>
		/// <param name="point">Point in element coordinates.</param>
		/// <returns>Point in page coordinates.</returns>
		public Vector PointElementToPage(Vector point)
		{
			return GetElementToPageMatrix().TransformPoint(point);
		}

		/// <summary>
		/// Transforms a point from element to device coordinates.
		/// </summary>
		/// <param name="point">Point in element coordinates.</param>
		/// <returns>Point in device coordinates.</returns>
		public Vector PointElementToDevice(Vector point)
		{
			return GetElementToDeviceMatrix().TransformPoint(point);
		}

		/// <summary>
		/// Transforms a point from page to device coordinates.
		/// </summary>
		/// <param name="point">Point in page coordinates.</param>
		/// <returns>Point in device coordinates.</returns>
		public Vector PointPageToDevice(Vector point)
		{
			return GetPageToDeviceScaling() * point;
		}

		/// <summary>
		/// Transforms a point from device to page coordinates.
		/// </summary>
		/// <param name="point">Point in device coordinates.</param>
		/// <returns>Point in page coordinates.</returns>
		public Vector PointDeviceToPage(Vector point)
		{
			return point / GetPageToDeviceScaling();
		}
		
		/// <summary>
		/// Transforms a vector from page to element coordinates.
		/// </summary>
		/// <param name="vector">Vector in page coordinates.</param>
		/// <returns>Vector in element coordinates.</returns>
		public Vector VectorPageToElement(Vector vector)
		{
			return GetElementToPageMatrix().Inverse.TransformVector(vector);
		}

		/// <summary>
		/// Transforms a vector from device to element coordinates.
		/// </summary>
		/// <param name="vector">Vector in device coordinates.</param>
		/// <returns>Vector in element coordinates.</returns>
		public Vector VectorDeviceToElement(Vector vector)
		{
			return GetElementToDeviceMatrix().Inverse.TransformVector(vector);
		}

		/// <summary>
		/// Transforms a vector from device to parent coordinates.
		/// </summary>
		/// <param name="vector">Vector in device coordinates.</param>
		/// <returns>Vector in parent coordinates.</returns>
		public Vector VectorDeviceToParent(Vector vector)
		{
			return GetParentToDeviceMatrix().Inverse.TransformVector(vector);
		}

		/// <summary>
		/// Transforms a vector from page to device coordinates.
		/// </summary>
		/// <param name="vector">Vector in page coordinates.</param>
		/// <returns>Vector in device coordinates.</returns>
		public Vector VectorPageToDevice(Vector vector)
		{
			return GetPageToDeviceScaling() * vector;
		}

		/// <summary>
		/// Transforms a vector from device to page coordinates.
		/// </summary>
		/// <param name="vector">Vector in device coordinates.</param>
		/// <returns>Vector in page coordinates.</returns>
		public Vector VectorDeviceToPage(Vector vector)
		{
			return vector / GetPageToDeviceScaling();
		}

		/// <summary>
		/// Transforms a size from device to element coordinates.
		/// </summary>
		/// <param name="size">Size in device coordinates.</param>
		/// <returns>Size in element coordinates.</returns>
		public FSize SizeDeviceToElement(FSize size)
		{
			return GetElementToDeviceMatrix().Inverse.TransformSize(size);
		}
		#endregion

		#region Events, Dispatching

		internal void SetPropertyNode(LinkedNode value)
		{
			// New nodes go to the front of the list.
			LinkedNode.PrependNode(ref extendedProperties, value, this);
		}

		internal LinkedNode GetPropertyNode(int propertyKey)
		{
			return LinkedNode.FindKind(extendedProperties, propertyKey);
		}

		internal LinkedNode EnsurePropertyNode(int propertyKey)
		{
			// Returns the existing node of this kind when there is one, so at most one node of
			// each kind is created.
			LinkedNode value = GetPropertyNode(propertyKey);
			if (value == null)
			{
				value = LinkedNode.CreateCopy(propertyKey);
				SetPropertyNode(value);
			}
			return value;
		}
		
		internal LinkedNode GetOrCreatePropertyNode(int propertyKey)
		{
			LinkedNode value = GetPropertyNode(propertyKey);
			if (value == null)
			{
				value = LinkedNode.CreateCopy(propertyKey);
				// Unlike SetPropertyNode, this places the new node according to its kind.
				LinkedNode.InsertAroundKinds(ref extendedProperties, value, this);
			}
			return value;
		}

		internal void ResetProperty(int propertyKey)
		{
			LinkedNode property = GetPropertyNode(propertyKey);
			// Resetting an absent property does nothing and creates no node.
			if (property != null)
				property.Reset();
		}

		internal void BroadcastChange(ChangeKind change)
		{
			if (extendedProperties != null)
			{
				LinkedNode.NodeEnumerator nodes = extendedProperties.GetEnumerator();
				while (nodes.MoveNext())
					nodes.Current().OnChange(change);
			}
		}

		internal void ClearProperty(int propertyKey)
		{
			LinkedNode.RemoveKind(ref extendedProperties, propertyKey);
		}

		/// <summary>
		/// Adding a handler creates the delegate node on first use.
		/// </summary>
		internal void AddHandler(int key, Delegate handler)
		{
			((DelegateList)EnsurePropertyNode(NodeDelegates)).AddDelegate(key, handler);
		}

		internal void RemoveHandler(int key, Delegate handler)
		{
			DelegateList delegates = (DelegateList)GetPropertyNode(NodeDelegates);
			if (delegates == null)
				return;
			delegates.RemoveDelegate(key, handler);
		}

		internal Delegate GetHandler(int key)
		{
			// No delegate node means no handlers.
			DelegateList delegates = (DelegateList)GetPropertyNode(NodeDelegates);
			if (delegates == null)
				return null;
			return delegates[key];
		}

		void IAppearanceParent.ChildChanged(ChangeKind change)
		{
			NotifyChange(change);
		}

		bool IStyleListener.Changed(ChangeKind change)
		{
			NotifyChange(change);
			return true;
		}
		
		internal virtual void NotifyChange(ChangeKind change)
		{
			// Every change is rejected during a display pass, even changes that would not affect
			// what is drawn.
			ThrowIfInDisplayPass();
			ChangeKind parentChange;
			bool ancestorRegionChange;
			// The parent is notified only when AdvanceState says the change matters to it, and
			// with the kind AdvanceState chooses.
			if (elementState.AdvanceState(change, out parentChange, out ancestorRegionChange))
			{
				if (parentComposite != null)
					parentComposite.ApplyChildChange(this, parentChange, ancestorRegionChange);
			}
			// Only Location and Size changes refresh the transformation cache.
			if (change == ChangeKind.Location || change == ChangeKind.Size)
				RefreshTransformCache();
		}
		
		/// <summary>
		/// Throws an exception if the Element is being displayed by a Control at the time.
		/// </summary>
		internal void ThrowIfInDisplayPass()
		{
			// Throws InvalidOperationException while the detached-mode flag is set.
			if (elementState.IsDetachedMode())
				throw new InvalidOperationException("Elements cannot be modified during the display pass if the top-level Picture is attached to a Control.");
		}

		/// <summary>
		/// Hit-tests this Element to see if the point (in device coordinates) is in the pixel bounds.
		/// </summary>
		/// <param name="point">The point to test, in device coordinates.</param>
		/// <returns>Indicates whether the point passes the pixel-based element bounds test.</returns>
		protected bool PixelBoundsHitTest(Vector point)
		{
			// Elements not flagged IsEnabled, and elements in primary (shared) mode, never pass
			// this test.
			if (!elementState.IsEnabled() || elementState.IsPrimaryMode())
				return false;
			// The cast truncates toward zero, so -0.5 becomes 0 and a point just left of the
			// bounds can count as inside.
			return pixelBounds.IsEmpty || pixelBounds.Contains((int)point.X, (int)point.Y);
		}
		#endregion

		#region Rendering

		internal static FRectangle RenderFill(FillHost host, Graphics graphics, ref FRectangle bounds, Picture picture, out ScalingTranslation scaling)
		{
			try
			{
				// The Graphics scaling is reset in the finally block even if painting throws, so
				// the caller's Graphics is left unscaled.
				scaling = (ScalingTranslation)Picture.ApplyPictureScaling(graphics, picture, ref bounds);
				using (Fill fill = host.GetDisplayedFill(picture))
				{
					fill.PaintRectangle(graphics, bounds);
				}
				// The bounds are returned in the scale in effect before the picture scaling was
				// applied.
				return bounds * scaling;
			}
			finally
			{
				Picture.ResetTransformPageUnitScale(graphics);
			}
		}

		internal static FRectangle RenderStroke(IAppearanceSampler host, Graphics graphics, ref FRectangle bounds, Picture picture, out ScalingTranslation scaling)
		{
			try
			{
				scaling = (ScalingTranslation)Picture.ApplyPictureScaling(graphics, picture, ref bounds);
				using (Stroke stroke = host.GetDisplayedStroke(picture))
				{
					stroke.DrawPreview(graphics, bounds);
				}
				return bounds * scaling;
			}
			finally
			{
				Picture.ResetTransformPageUnitScale(graphics);
			}
		}

		/// <summary>
		/// Draws this Element onto the designated Graphics device.
		/// </summary>
		/// <param name="graphics">The GDI+ device to draw onto.</param>
		public bool RenderTo(Graphics graphics)
		{
			return RenderTo(graphics, FMatrix.Identity);
		}

		/// <summary>
		/// Draws this Element onto the designated Graphics device, using the specified transformation matrix.
		/// </summary>
		/// <param name="graphics">The GDI+ device to draw onto.</param>
		/// <param name="matrix">Transformation to use when drawing.</param>
		public bool RenderTo(Graphics graphics, FMatrix matrix)
		{
			throw new NotImplementedException("RenderTo is not implemented in the Lite version.");
		}
		#endregion

		#region Capturing

		/// <summary>
		/// Captures mouse activity to allow the element to receive all events.
		/// </summary>
		/// <returns>True if this Element holds the capture.</returns>
		public bool CaptureMouse()
		{
			// Returns true immediately if this Element already holds the capture.
			if (Picture.IsCapturedBy(this))
				return true;
			Picture root = this as Picture;
			if (root == null)
				root = this.PictureParent;
			if (root == null)
				return false;
			// Climbs to the outermost Picture, whose Control receives the capture.
			Picture rootParent = root;
			while (root != null)
			{
				rootParent = root;
				root = rootParent.PictureParent;
			}
			// Capture is begun only while that Picture reports IsInitializingInternal. Otherwise
			// the call returns false.
			if (!rootParent.IsInitializingInternal())
				return false;
			Picture.BeginCapture(this, rootParent.Control);
			return true;
		}
		
		/// <summary>
		/// Releases the mouse capture held by this Element.
		/// </summary>
		public void ReleaseMouseCapture()
		{
			Picture.EndCapture(this);
		}
		#endregion

		#region Hit Testing

		/// <summary>
		/// The main hit-test routine to determine which element, or recursive subelements of this element, was hit, if any
		/// and relative to the Picture and Canvas that (may) contain it.
		/// </summary>
		/// <param name="point">The point, in device/pixel coordinates, to test.</param>
		/// <param name="hitElement">Set to the topmost Element that was hit.</param>
		/// <returns>True if this element (or its subelements) was successfully hit; false otherwise.</returns>
		public bool HitTest(Vector point, out Element hitElement)
		{
			// hitElement is null whenever the result is false.
			hitElement = null;
			// The cheap pixel test runs first. The detailed search runs only if both earlier tests
			// pass.
			return Enabled && PixelBoundsHitTest(point) && FindHitElement(point, out hitElement);
		}
		
		/// <summary>
		/// The main hit-test routine to determine which element, or recursive subelements of this element, was hit, if any
		/// and relative to the Picture and Canvas that (may) contain it; supports queries of more than one element at the same point.
		/// </summary>
		/// <param name="point">The point, in device/pixel coordinates, to test.</param>
		/// <param name="stack">The collection used to return the results.</param>
		/// <returns>True of there is at least one Element in the stack, false otherwise.</returns>
		public bool HitTest(Vector point, ElementCollection stack)
		{
			Check.ArgumentNotNull(stack, "stack");
			// Results from any earlier query are discarded.
			stack.Clear();
			return HitTestStack(point, stack);
		}

		internal bool HitTestStack(Vector point, ElementCollection stack)
		{
			// This Element is added after CollectHits has filled in its sub-elements.
			bool hit = Enabled && PixelBoundsHitTest(point) && CollectHits(point, stack);
			if (hit)
				stack.Add(this);
			return hit;
		}
		
		internal bool ContainsBounds(FRectangle innerBounds, FMatrix elementToDeviceMatrix)
		{
			// Both rectangles must be in the same space. The caller supplies the matrix that
			// carries the transformed bounds into innerBounds' space.
			return innerBounds.Contains(elementToDeviceMatrix * TransformedBounds);
		}


		#endregion

		#region Window Operation
		/// <summary>
		/// The window operation triggered when the user presses the left mouse button over this Element, within a TranslucentForm.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(WindowOperation.None)]
		[Description("The window operation triggered when the user presses the left mouse button over this Element, within a TranslucentForm.")]
		public WindowOperation WindowOperation
		{
			get
			{
				WindowOperationState extendedProperty = (WindowOperationState)GetPropertyNode(NodeWindowOperation);
				if (extendedProperty == null)
					return WindowOperation.None;
				return extendedProperty.operation;
			}
			set
			{
				// Setting the property creates the node, even when the value is None.
				WindowOperationState extendedProperty = (WindowOperationState)EnsurePropertyNode(NodeWindowOperation);
				if (extendedProperty == null)
					return;
				// PropertyChanged is raised only when the operation actually changes.
				if (extendedProperty.operation == value)
					return;
				extendedProperty.operation = value;
				OnPropertyChanged("WindowOperation");
			}
		}
		#endregion
	}
}
