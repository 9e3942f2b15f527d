namespace Belvefen.Drawing.Styles
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using Belvefen.Drawing.Design;
	using Belvefen.Drawing.Styles.Design;

	/// <summary>
	/// A named set of appearances. Elements refer to a style by name through
	/// <see cref="Element.Style"/>; the style is looked up in the Styles of the enclosing Pictures
	/// and their Themes, and its appearances are applied under the element's own ones. A style may
	/// derive from another style through <see cref="BaseStyle"/>.
	/// </summary>
	/// <remarks>
	/// Elements that use a style listen to it, so changing the style repaints them.
	/// </remarks>
	[Serializable]
	[TypeConverter(typeof(StyleConverter))]
	public class Style : IFillParent, IStrokeParent, ITextAppearanceParent, IRenderAppearanceParent,
		FillHost, IAppearanceSampler, ITextAppearanceDisplay, IAppearanceResetter, IAppearanceParent, IStyleListener
	{
		private string name;
		private string baseStyle;
		private StylePrecedence precedence;
		private Fill fill;
		private Stroke stroke;
		private TextAppearance textAppearance;
		private RenderAppearance renderAppearance;

		/// <summary>The collection that holds this style, or null.</summary>
		[NonSerialized]
		private StyleCollection collection;
		/// <summary>The elements and derived styles bound to this style.</summary>
		[NonSerialized]
		private StyleListenerCollection listeners;
		/// <summary>The base style listened to, found at the last draw.</summary>
		[NonSerialized]
		private Style boundBase;
		/// <summary>Set while this style is being applied, so a circular base chain stops here.</summary>
		[NonSerialized]
		private bool applying;

		/// <summary>
		/// Initializes a new style with no name.
		/// </summary>
		public Style()
			: this("")
		{
		}

		/// <summary>
		/// Initializes a new style with the specified name and no appearances.
		/// </summary>
		public Style(string name)
		{
			this.name = name == null ? "" : name;
			this.baseStyle = "";
		}

		/// <summary>
		/// Initializes a new style with the specified name and appearances; any appearance may be
		/// null.
		/// </summary>
		public Style(string name, Stroke stroke, Fill fill, TextAppearance textAppearance, RenderAppearance renderAppearance)
			: this(name)
		{
			this.Stroke = stroke;
			this.Fill = fill;
			this.TextAppearance = textAppearance;
			this.RenderAppearance = renderAppearance;
		}

		/// <summary>
		/// Initializes a new style with the specified name, appearances, base style and precedence.
		/// </summary>
		public Style(string name, Stroke stroke, Fill fill, TextAppearance textAppearance, RenderAppearance renderAppearance, string baseStyle, StylePrecedence precedence)
			: this(name, stroke, fill, textAppearance, renderAppearance)
		{
			this.baseStyle = baseStyle == null ? "" : baseStyle;
			this.precedence = precedence;
		}

		#region Properties
		/// <summary>
		/// Gets or sets the name by which elements refer to this style.
		/// </summary>
		[Category("Design")]
		[Description("The name by which Elements refer to this Style.")]
		[ParenthesizePropertyName(true)]
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				if (value == null)
					value = "";
				if (this.name == value)
					return;
				this.name = value;
				// Listeners in the same Picture follow the new name; the others unbind.
				Picture picture = this.Picture;
				foreach (IStyleListener listener in this.GetListenerSnapshot())
					listener.StyleNameChanged(this, picture);
				this.OnLookupChanged();
			}
		}

		/// <summary>
		/// Gets or sets the name of the style whose appearances lie under the ones of this style.
		/// </summary>
		[Category("Appearance")]
		[Description("The name of a Style whose settings are used where this Style sets none.")]
		[DefaultValue("")]
		[TypeConverter(typeof(StyleReferenceConverter))]
		public string BaseStyle
		{
			get
			{
				return this.baseStyle;
			}
			set
			{
				// A null value and the designer's default string both mean no base style.
				if (value == null || value == Strings.DefaultString)
					value = "";
				if (this.baseStyle == value)
					return;
				this.baseStyle = value;
				this.ClearBinding();
				this.NotifyListeners(ChangeKind.FillAppearance);
			}
		}

		/// <summary>
		/// Gets or sets which style wins when several styles have the same name.
		/// </summary>
		[Category("Behavior")]
		[Description("Decides which Style is used when Pictures or Themes hold Styles of the same name.")]
		[DefaultValue(StylePrecedence.Normal)]
		public StylePrecedence Precedence
		{
			get
			{
				return this.precedence;
			}
			set
			{
				if (this.precedence == value)
					return;
				this.precedence = value;
				this.OnLookupChanged();
			}
		}

		/// <summary>
		/// Gets or sets the fill applied by this style, or null.
		/// </summary>
		[Category("Appearance")]
		[Description("Modifies the appearance of the filled areas of the Elements that use this Style.")]
		public Fill Fill
		{
			get
			{
				return this.fill;
			}
			set
			{
				if (ReferenceEquals(this.fill, value))
					return;
				Appearance old = this.fill;
				this.fill = value;
				this.ReplaceAppearance(old, value);
			}
		}

		internal bool ShouldSerializeFill()
		{
			return this.fill != null && !this.fill.IsDefault;
		}

		private void ResetFill()
		{
			this.Fill = null;
		}

		/// <summary>
		/// Gets or sets the stroke applied by this style, or null.
		/// </summary>
		[Category("Appearance")]
		[Description("Modifies the appearance of the edges of the Elements that use this Style.")]
		public Stroke Stroke
		{
			get
			{
				return this.stroke;
			}
			set
			{
				// Stroke.Empty is stored as null, as it is for elements.
				if (ReferenceEquals(value, Stroke.Empty))
					value = null;
				if (ReferenceEquals(this.stroke, value))
					return;
				Appearance old = this.stroke;
				this.stroke = value;
				this.ReplaceAppearance(old, value);
			}
		}

		internal bool ShouldSerializeStroke()
		{
			return this.stroke != null && !this.stroke.IsDefault;
		}

		private void ResetStroke()
		{
			this.Stroke = null;
		}

		/// <summary>
		/// Gets or sets the text appearance applied by this style, or null.
		/// </summary>
		[Category("Appearance")]
		[Description("Modifies the appearance of the text of the Elements that use this Style.")]
		public TextAppearance TextAppearance
		{
			get
			{
				return this.textAppearance;
			}
			set
			{
				if (ReferenceEquals(value, TextAppearance.Empty))
					value = null;
				if (ReferenceEquals(this.textAppearance, value))
					return;
				Appearance old = this.textAppearance;
				this.textAppearance = value;
				this.ReplaceAppearance(old, value);
			}
		}

		internal bool ShouldSerializeTextAppearance()
		{
			return this.textAppearance != null && !this.textAppearance.IsDefault;
		}

		private void ResetTextAppearance()
		{
			this.TextAppearance = null;
		}

		/// <summary>
		/// Gets or sets the render appearance applied by this style, or null.
		/// </summary>
		[Category("Appearance")]
		[Description("Controls rendering algorithms for the Elements that use this Style.")]
		public RenderAppearance RenderAppearance
		{
			get
			{
				return this.renderAppearance;
			}
			set
			{
				if (ReferenceEquals(value, RenderAppearance.Empty))
					value = null;
				if (ReferenceEquals(this.renderAppearance, value))
					return;
				Appearance old = this.renderAppearance;
				this.renderAppearance = value;
				this.ReplaceAppearance(old, value);
			}
		}

		internal bool ShouldSerializeRenderAppearance()
		{
			return this.renderAppearance != null && !this.renderAppearance.IsDefault;
		}

		private void ResetRenderAppearance()
		{
			this.RenderAppearance = null;
		}

		/// <summary>
		/// Gets whether this style sets nothing: no base style, Normal precedence and only default
		/// or missing appearances.
		/// </summary>
		[Browsable(false)]
		public bool IsDefault
		{
			get
			{
				return string.IsNullOrEmpty(this.baseStyle)
					&& this.precedence == StylePrecedence.Normal
					&& !this.ShouldSerializeFill()
					&& !this.ShouldSerializeStroke()
					&& !this.ShouldSerializeTextAppearance()
					&& !this.ShouldSerializeRenderAppearance();
			}
		}

		/// <summary>The Picture whose Styles hold this style, or null.</summary>
		internal Picture Picture
		{
			get { return this.collection == null ? null : this.collection.GetPicture(); }
		}

		internal StyleCollection GetCollection()
		{
			return this.collection;
		}

		internal void SetCollection(StyleCollection value)
		{
			this.collection = value;
		}
		#endregion

		/// <summary>
		/// Creates a copy with the same name, base style, precedence and copies of the
		/// appearances. The copy belongs to no collection and has no listeners.
		/// </summary>
		public Style Clone()
		{
			return new Style(this.name,
				this.stroke == null ? null : (Stroke)this.stroke.Clone(),
				this.fill == null ? null : (Fill)this.fill.Clone(),
				this.textAppearance == null ? null : (TextAppearance)this.textAppearance.Clone(),
				this.renderAppearance == null ? null : (RenderAppearance)this.renderAppearance.Clone(),
				this.baseStyle,
				this.precedence);
		}

		#region Applying to a draw context
		/// <summary>
		/// Applies the base style and then the appearances of this style to the context. Each call
		/// must be matched by <see cref="End"/> when the context is a <see cref="DrawContext"/>.
		/// </summary>
		internal void Start(DrawContextBase dc)
		{
			if (this.applying)
				return;
			this.applying = true;
			try
			{
				Style baseStyleObject = this.FindBaseStyle(dc);
				if (baseStyleObject != null)
				{
					this.ListenTo(baseStyleObject);
					baseStyleObject.Start(dc);
				}
				if (this.fill != null)
					dc.ValidateAppearance(this.fill);
				if (this.stroke != null)
					dc.ValidateAppearance(this.stroke);
				if (this.textAppearance != null)
					dc.ValidateAppearance(this.textAppearance);
				if (this.renderAppearance != null)
					dc.ValidateAppearance(this.renderAppearance);
			}
			finally
			{
				this.applying = false;
			}
		}

		/// <summary>
		/// Removes what <see cref="Start"/> applied, in the reverse order.
		/// </summary>
		internal void End(DrawContext dc)
		{
			if (this.applying)
				return;
			this.applying = true;
			try
			{
				if (this.renderAppearance != null)
					dc.PopRenderAppearance();
				if (this.textAppearance != null)
					dc.PopTextAppearance();
				if (this.stroke != null)
					dc.PopStroke();
				if (this.fill != null)
					dc.PopFill();
				// The pictures of the context are the same as at Start, so the same base is found.
				Style baseStyleObject = this.FindBaseStyle(dc);
				if (baseStyleObject != null)
					baseStyleObject.End(dc);
			}
			finally
			{
				this.applying = false;
			}
		}

		/// <summary>
		/// Applies this style to the context; see <see cref="Start"/>.
		/// </summary>
		internal void ValidateAppearances(DrawContextBase dc)
		{
			this.Start(dc);
		}

		/// <summary>
		/// Removes this style from the context; see <see cref="End"/>.
		/// </summary>
		internal void InvalidateAppearances(DrawContext dc)
		{
			this.End(dc);
		}

		/// <summary>
		/// Finds the base style through the pictures of the context, or in the collection of
		/// this style; null when there is none or the name refers to this style.
		/// </summary>
		private Style FindBaseStyle(DrawContextBase dc)
		{
			if (string.IsNullOrEmpty(this.baseStyle))
				return null;
			Style found = dc.FindStyle(this.baseStyle);
			if (found == null && this.collection != null)
				found = this.collection[this.baseStyle];
			if (found == null || ReferenceEquals(found, this))
				return null;
			return found;
		}

		/// <summary>
		/// Listens to the base style, so its changes reach the users of this style.
		/// </summary>
		private void ListenTo(Style baseStyleObject)
		{
			if (ReferenceEquals(this.boundBase, baseStyleObject))
				return;
			if (this.boundBase != null)
				this.boundBase.RemoveListener(this);
			this.boundBase = baseStyleObject;
			baseStyleObject.AddListener(this);
		}
		#endregion

		#region Bindings and listeners
		/// <summary>
		/// Registers an element or a derived style to be told about changes of this style.
		/// </summary>
		internal void AddListener(IStyleListener listener)
		{
			if (this.listeners == null)
				this.listeners = new StyleListenerCollection();
			// A listener is held once, however often it binds.
			for (int i = 0; i < this.listeners.Count; i++)
			{
				if (ReferenceEquals(this.listeners[i], listener))
					return;
			}
			this.listeners.AddListener(listener);
		}

		/// <summary>
		/// Stops telling the listener about changes of this style.
		/// </summary>
		internal void RemoveListener(IStyleListener listener)
		{
			if (this.listeners != null)
				this.listeners.RemoveListener(listener);
		}

		/// <summary>
		/// Stops listening to the base style; it is listened to again when next found.
		/// </summary>
		internal void ClearBinding()
		{
			if (this.boundBase != null)
			{
				this.boundBase.RemoveListener(this);
				this.boundBase = null;
			}
		}

		/// <summary>
		/// Unbinds every listener, so each element looks its style up again on the next draw.
		/// </summary>
		internal void ClearReference()
		{
			IStyleListener[] snapshot = this.GetListenerSnapshot();
			if (this.listeners != null)
				this.listeners.Clear();
			foreach (IStyleListener listener in snapshot)
				listener.UnbindStyle(this);
		}

		/// <summary>
		/// Rescales the sizes held by the appearances, when the page unit of the Picture changes.
		/// </summary>
		internal void Validate(Scaling conversion)
		{
			if (this.stroke != null && this.stroke.WidthIsSet)
				this.stroke.Width *= conversion.X;
			if (this.textAppearance != null)
				this.textAppearance.ScaleCoordinates(conversion);
		}

		private IStyleListener[] GetListenerSnapshot()
		{
			if (this.listeners == null || this.listeners.Count == 0)
				return new IStyleListener[0];
			IStyleListener[] snapshot = new IStyleListener[this.listeners.Count];
			for (int i = 0; i < snapshot.Length; i++)
				snapshot[i] = this.listeners[i];
			return snapshot;
		}

		/// <summary>
		/// Tells every listener about a change; listeners that are gone or refuse are dropped.
		/// </summary>
		private void NotifyListeners(ChangeKind change)
		{
			foreach (IStyleListener listener in this.GetListenerSnapshot())
			{
				if (!listener.IsAlive || !listener.Changed(change))
					this.listeners.RemoveListener(listener);
			}
		}

		/// <summary>
		/// The name or precedence changed, so which style a name finds may have changed.
		/// </summary>
		private void OnLookupChanged()
		{
			Picture picture = this.Picture;
			if (picture != null)
				picture.OnStyleChangedOrAddedConditional();
			else
				this.NotifyListeners(ChangeKind.FillAppearance);
		}

		private void ReplaceAppearance(Appearance old, Appearance value)
		{
			// The replaced appearance no longer reports to this style.
			if (old != null)
				old.AttachParent(null);
			if (value != null)
				value.AttachParent(this);
			this.NotifyListeners(ChangeKind.Appearance);
		}

		void IAppearanceParent.ChildChanged(ChangeKind change)
		{
			this.NotifyListeners(change);
		}

		bool IStyleListener.Changed(ChangeKind change)
		{
			// A change of the base style reaches the users of this style.
			this.NotifyListeners(change);
			return true;
		}

		void IStyleListener.UnbindStyle(Style style)
		{
			if (!ReferenceEquals(style, this.boundBase))
				return;
			this.boundBase = null;
			this.NotifyListeners(ChangeKind.FillAppearance);
		}

		void IStyleListener.StyleNameChanged(Style style, Picture root)
		{
			if (!ReferenceEquals(style, this.boundBase))
				return;
			// A base in the same Picture is followed to its new name.
			if (root != null && ReferenceEquals(root, this.Picture))
			{
				this.baseStyle = style.Name;
				return;
			}
			this.ClearBinding();
			this.NotifyListeners(ChangeKind.FillAppearance);
		}

		bool IStyleListener.IsAlive
		{
			get { return true; }
		}
		#endregion

		#region Displayed values
		/// <summary>
		/// Applies the root picture and this style to the thread context, for reading a displayed
		/// value. The caller resets the context.
		/// </summary>
		private ThreadDrawContext GetDisplayContext(Picture root)
		{
			ThreadDrawContext context = ThreadDrawContext.Current();
			if (root == null)
				root = this.Picture;
			if (root != null)
				root.DrawContextFor(null, context);
			this.Start(context);
			return context;
		}

		/// <summary>
		/// Returns the fill displayed by elements that use this style under the given root.
		/// </summary>
		public Fill GetDisplayedFill(Picture root)
		{
			ThreadDrawContext context = this.GetDisplayContext(root);
			try
			{
				return (Fill)context.GetFill().Clone();
			}
			finally
			{
				context.ResetState();
			}
		}

		/// <summary>
		/// Returns the stroke displayed by elements that use this style under the given root.
		/// </summary>
		public Stroke GetDisplayedStroke(Picture root)
		{
			ThreadDrawContext context = this.GetDisplayContext(root);
			try
			{
				return context.GetStroke().ClonePlain();
			}
			finally
			{
				context.ResetState();
			}
		}

		/// <summary>
		/// Returns the text appearance displayed by elements that use this style under the given root.
		/// </summary>
		public TextAppearance GetDisplayedTextAppearance(Picture root)
		{
			ThreadDrawContext context = this.GetDisplayContext(root);
			try
			{
				return context.GetTextAppearance().CloneWithParent();
			}
			finally
			{
				context.ResetState();
			}
		}

		/// <summary>
		/// Returns the render appearance displayed by elements that use this style under the given root.
		/// </summary>
		public RenderAppearance GetDisplayedRenderAppearance(Picture root)
		{
			ThreadDrawContext context = this.GetDisplayContext(root);
			try
			{
				return (RenderAppearance)context.GetRenderAppearance().Clone();
			}
			finally
			{
				context.ResetState();
			}
		}

		void FillHost.InvalidateFill()
		{
			// The fill has moved to another owner.
			this.fill = null;
			this.NotifyListeners(ChangeKind.Appearance);
		}

		FRectangle FillHost.RenderSample(Graphics graphics, FRectangle bounds, Picture root, out ScalingTranslation scaling)
		{
			return Element.RenderFill(this, graphics, ref bounds, root, out scaling);
		}

		void IAppearanceSampler.InvalidateStroke()
		{
			this.stroke = null;
			this.NotifyListeners(ChangeKind.Appearance);
		}

		FRectangle IAppearanceSampler.RenderSample(Graphics graphics, FRectangle bounds, Picture root, out ScalingTranslation scaling)
		{
			return Element.RenderStroke(this, graphics, ref bounds, root, out scaling);
		}

		void ITextAppearanceDisplay.InvalidateTextAppearance()
		{
			this.textAppearance = null;
			this.NotifyListeners(ChangeKind.Appearance);
		}

		void IAppearanceResetter.Changed()
		{
			this.renderAppearance = null;
			this.NotifyListeners(ChangeKind.Appearance);
		}
		#endregion
	}
}
