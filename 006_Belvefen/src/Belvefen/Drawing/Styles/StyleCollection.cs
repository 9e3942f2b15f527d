namespace Belvefen.Drawing.Styles
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using Belvefen.Serialization;

	/// <summary>
	/// The named styles of a <see cref="Picture"/>. A style belongs to one collection at a time.
	/// Adding, removing or renaming a style makes the elements of the Picture look their styles up
	/// again.
	/// </summary>
	[Editor("Belvefen.Drawing.Styles.Design.StyleCollectionEditor, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c", typeof(System.Drawing.Design.UITypeEditor))]
	public sealed class StyleCollection : ObjectCollection, IEnumerable, IList, ICollection
	{
		/// <summary>The Picture that owns the collection.</summary>
		private Picture picture;

		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public StyleCollection()
		{
		}

		internal void SetPicture(Picture value)
		{
			this.picture = value;
		}

		internal Picture GetPicture()
		{
			return this.picture;
		}

		#region Restore
		/// <summary>
		/// Restores the styles and makes this collection their owner.
		/// </summary>
		public override void Restore(Reader reader)
		{
			base.Restore(reader);
			for (int i = 0; i < Count; i++)
			{
				Style style = GetObjectAt(i) as Style;
				if (style == null)
					throw new InvalidOperationException("Object restored is not a Style.");
				style.SetCollection(this);
			}
			this.OnListChanged();
		}
		#endregion

		#region Add, Insert, Remove, Clear
		/// <summary>
		/// Adds a style at the end. A style held by another collection is removed from it first.
		/// </summary>
		/// <returns>The index of the style.</returns>
		public int Add(Style style)
		{
			Check.ArgumentNotNull(style, "style");
			if (ReferenceEquals(style.GetCollection(), this))
				return base.IndexOf(style);
			this.Take(style);
			int index = base.Add(style);
			this.OnListChanged();
			return index;
		}

		/// <summary>
		/// Inserts a style at the specified index; a style already in this collection is moved.
		/// </summary>
		public void Insert(int index, Style style)
		{
			Check.ArgumentNotNull(style, "style");
			if (ReferenceEquals(style.GetCollection(), this))
			{
				MoveToIndex(style, index);
			}
			else
			{
				this.Take(style);
				base.Insert(index, style);
			}
			this.OnListChanged();
		}

		/// <summary>
		/// Removes a style; the elements bound to it look their style up again.
		/// </summary>
		public void Remove(Style style)
		{
			if (style == null || !ReferenceEquals(style.GetCollection(), this))
				return;
			base.Remove(style);
			Release(style);
			this.OnListChanged();
		}

		/// <summary>
		/// Removes the style at the specified index.
		/// </summary>
		public new void RemoveAt(int index)
		{
			Style style = this[index];
			base.RemoveAt(index);
			Release(style);
			this.OnListChanged();
		}

		/// <summary>
		/// Removes every style.
		/// </summary>
		public override void Clear()
		{
			int count = Count;
			while (count-- > 0)
				Release((Style)GetObjectAt(count));
			base.Clear();
			this.OnListChanged();
		}

		/// <summary>
		/// Removes every style without telling the Picture, which is being disposed.
		/// </summary>
		internal void Release()
		{
			int count = Count;
			while (count-- > 0)
				Release((Style)GetObjectAt(count));
			base.Clear();
			this.picture = null;
		}

		private void Take(Style style)
		{
			StyleCollection other = style.GetCollection();
			if (other != null)
				other.Remove(style);
			style.SetCollection(this);
		}

		private static void Release(Style style)
		{
			style.ClearReference();
			style.ClearBinding();
			style.SetCollection(null);
		}

		/// <summary>Tells the Picture that the styles it offers changed.</summary>
		private void OnListChanged()
		{
			if (this.picture != null)
				this.picture.OnStyleChangedOrAddedConditional();
		}
		#endregion

		#region Lookup
		/// <summary>
		/// Gets the first style with the specified name (compared case-sensitively), or null.
		/// </summary>
		public Style this[string name]
		{
			get
			{
				if (name == null)
					return null;
				for (int i = 0; i < Count; i++)
				{
					Style style = (Style)GetObjectAt(i);
					if (style.Name == name)
						return style;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the style at the specified index.
		/// </summary>
		public Style this[int index]
		{
			get { return (Style)GetObjectAt(index); }
		}

		/// <summary>
		/// Returns the index of the style, or -1.
		/// </summary>
		public int IndexOf(Style style)
		{
			return base.IndexOf(style);
		}

		/// <summary>
		/// Gets whether the style is in this collection.
		/// </summary>
		public bool Contains(Style style)
		{
			return style != null && base.IndexOf(style) != -1;
		}

		/// <summary>
		/// Returns the styles of this collection followed by the styles of the Themes referenced
		/// by the Picture whose names are not used yet.
		/// </summary>
		public Style[] GetAvailableStyles()
		{
			ArrayList styles = new ArrayList(this);
			if (this.picture != null)
				this.picture.RemoveThemeReferences(styles);
			Style[] result = new Style[styles.Count];
			styles.CopyTo(result);
			return result;
		}

		/// <summary>
		/// Copies the styles to an array, beginning at the specified index.
		/// </summary>
		public void CopyTo(Style[] destination, int index)
		{
			base.CopyTo(destination, index);
		}
		#endregion

		#region Enumerator and IList
		/// <summary>
		/// Returns an enumerator of the styles.
		/// </summary>
		public StyleCollection.Enumerator GetEnumerator()
		{
			return new StyleCollection.Enumerator(this);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new StyleCollection.Enumerator(this);
		}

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
			set { throw new NotSupportedException("Indexer set is not supported."); }
		}

		// The untyped members go through the typed ones, so the owner link and the Picture
		// notice are kept; the collection editor uses them.
		int IList.Add(object value)
		{
			return this.Add((Style)value);
		}

		void IList.Insert(int index, object value)
		{
			this.Insert(index, (Style)value);
		}

		void IList.Remove(object value)
		{
			this.Remove(value as Style);
		}

		void IList.RemoveAt(int index)
		{
			this.RemoveAt(index);
		}

		int IList.IndexOf(object value)
		{
			return base.IndexOf(value);
		}

		bool IList.Contains(object value)
		{
			return this.Contains(value as Style);
		}

		/// <summary>
		/// Strongly typed enumerator of a <see cref="StyleCollection"/>.
		/// </summary>
		public struct Enumerator : IEnumerator
		{
			private ObjectCollection.Enumerator enumerator;

			internal Enumerator(StyleCollection collection)
			{
				this.enumerator = new ObjectCollection.Enumerator(collection);
			}

			/// <summary>Gets the current style.</summary>
			public Style Current
			{
				get { return this.enumerator.Current as Style; }
			}

			/// <summary>Advances to the next style.</summary>
			public bool MoveNext()
			{
				return this.enumerator.MoveNext();
			}

			/// <summary>Goes back to before the first style.</summary>
			public void Reset()
			{
				this.enumerator.Reset();
			}

			object IEnumerator.Current
			{
				get { return this.Current; }
			}
		}
		#endregion
	}
}
