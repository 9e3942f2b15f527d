namespace Belvefen.Drawing
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using Belvefen.Drawing.Styles;
	using Belvefen.Serialization;

	/// <summary>
	/// The Themes referenced by a Picture, in order of precedence: a name is looked up in the
	/// first Theme first. Each key is held once.
	/// </summary>
	[Editor("Belvefen.Drawing.Design.ThemeReferenceCollectionEditor, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c", typeof(System.Drawing.Design.UITypeEditor))]
	public sealed class ThemeReferenceCollection : ObjectCollection, IEnumerable
	{
		/// <summary>The Picture that owns the collection, or null.</summary>
		private Picture picture;
		/// <summary>The Theme instances of the references, built when first needed.</summary>
		private Theme[] themes;
		/// <summary>Set while a lookup runs, so Themes that refer to each other stop here.</summary>
		private bool searching;

		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public ThemeReferenceCollection()
		{
		}

		/// <summary>
		/// Initializes an empty collection with the specified capacity.
		/// </summary>
		public ThemeReferenceCollection(int capacity)
			: base(capacity)
		{
		}

		#region Save and Restore
		/// <summary>
		/// Writes the count and then the type name of each referenced Theme.
		/// </summary>
		public override void Save(Writer writer)
		{
			writer.WriteCollectionCount((uint)Count);
			for (int i = 0; i < Count; i++)
				writer.Write(this[i].GetTypeName());
		}

		/// <summary>
		/// Reads the references written by <see cref="Save"/> and adds the ones not yet held.
		/// </summary>
		public override void Restore(Reader reader)
		{
			uint count = reader.ReadCollectionCount();
			for (uint i = 0; i < count; i++)
			{
				ThemeReference reference = new ThemeReference(reader.ReadString());
				if (!reference.IsEmpty && !this.Contains(reference.Key))
					base.Add(reference);
			}
			this.OnListChanged();
		}
		#endregion

		#region Add, Insert, Remove
		/// <summary>
		/// Adds a reference at the end, unless a reference with the same key is held.
		/// </summary>
		/// <returns>The index of the reference with that key.</returns>
		public int Add(ThemeReference reference)
		{
			Check.ArgumentNotNull(reference, "reference");
			int index = this.IndexOf(reference.Key);
			if (index >= 0)
				return index;
			index = base.Add(reference);
			this.OnListChanged();
			return index;
		}

		/// <summary>
		/// Adds the references in order, skipping keys already held.
		/// </summary>
		public void AddRange(ThemeReference[] references)
		{
			Check.ArgumentNotNull(references, "references");
			foreach (ThemeReference reference in references)
			{
				if (reference != null && this.IndexOf(reference.Key) < 0)
					base.Add(reference);
			}
			this.OnListChanged();
		}

		/// <summary>
		/// Inserts a reference at the specified index; a reference with the same key is moved
		/// there instead.
		/// </summary>
		public void Insert(int index, ThemeReference reference)
		{
			Check.ArgumentNotNull(reference, "reference");
			int existing = this.IndexOf(reference.Key);
			if (existing >= 0)
				MoveToIndex(GetObjectAt(existing), index);
			else
				base.Insert(index, reference);
			this.OnListChanged();
		}

		/// <summary>
		/// Removes the reference with the specified key, if held.
		/// </summary>
		public void Remove(string key)
		{
			int index = this.IndexOf(key);
			if (index < 0)
				return;
			base.RemoveAt(index);
			this.OnListChanged();
		}

		/// <summary>
		/// Removes every reference.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			this.OnListChanged();
		}

		/// <summary>
		/// Replaces the contents of destination with the references of this collection.
		/// </summary>
		public void CopyTo(ThemeReferenceCollection destination)
		{
			Check.ArgumentNotNull(destination, "destination");
			if (ReferenceEquals(destination, this))
				return;
			destination.Clear();
			for (int i = 0; i < Count; i++)
				destination.Add(this[i]);
		}

		/// <summary>
		/// Tells the owner Picture that the Themes it offers changed.
		/// </summary>
		private void OnListChanged()
		{
			this.themes = null;
			if (this.picture != null)
				this.picture.OnStyleChangedOrAddedConditional();
		}
		#endregion

		#region Lookup
		/// <summary>
		/// Gets the reference at the specified index.
		/// </summary>
		public ThemeReference this[int index]
		{
			get { return (ThemeReference)GetObjectAt(index); }
		}

		/// <summary>
		/// Returns the index of the reference with the specified key, or -1.
		/// </summary>
		public int IndexOf(string key)
		{
			if (key == null)
				return -1;
			for (int i = 0; i < Count; i++)
			{
				if (this[i].Key == key)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Gets whether a reference with the specified key is held.
		/// </summary>
		public bool Contains(string key)
		{
			return this.IndexOf(key) >= 0;
		}

		private Theme[] GetThemes()
		{
			if (this.themes == null)
			{
				ArrayList list = new ArrayList(Count);
				for (int i = 0; i < Count; i++)
				{
					Theme theme = this[i].GetTheme();
					// A Theme never takes its own styles from itself.
					if (theme != null && !ReferenceEquals(theme, this.picture))
						list.Add(theme);
				}
				this.themes = (Theme[])list.ToArray(typeof(Theme));
			}
			return this.themes;
		}

		/// <summary>
		/// Returns the style of that name from the first referenced Theme that has one, or null.
		/// </summary>
		internal Style GetStyle(string name)
		{
			if (this.searching)
				return null;
			this.searching = true;
			try
			{
				foreach (Theme theme in this.GetThemes())
				{
					Style style = theme.FindStyle(name);
					if (style != null)
						return style;
				}
				return null;
			}
			finally
			{
				this.searching = false;
			}
		}

		/// <summary>
		/// Returns the image data of that name from the first referenced Theme that has it, or null.
		/// </summary>
		internal ImageData GetImage(string name)
		{
			if (this.searching)
				return null;
			this.searching = true;
			try
			{
				foreach (Theme theme in this.GetThemes())
				{
					ImageData imageData = theme.FindImageData(name);
					if (imageData != null)
						return imageData;
				}
				return null;
			}
			finally
			{
				this.searching = false;
			}
		}

		/// <summary>
		/// Adds to the list the image data of the referenced Themes whose names the list does not
		/// hold yet.
		/// </summary>
		internal void CheckReferences(ArrayList imageDataObjects)
		{
			if (this.searching)
				return;
			this.searching = true;
			try
			{
				foreach (Theme theme in this.GetThemes())
				{
					foreach (ImageData imageData in theme.ImageDataObjects.GetAvailableImageDataObjects())
					{
						if (!ContainsName(imageDataObjects, imageData.Name))
							imageDataObjects.Add(imageData);
					}
				}
			}
			finally
			{
				this.searching = false;
			}
		}

		/// <summary>
		/// Adds to the list the styles of the referenced Themes whose names the list does not hold
		/// yet.
		/// </summary>
		internal void CheckReferenced(ArrayList styles)
		{
			if (this.searching)
				return;
			this.searching = true;
			try
			{
				foreach (Theme theme in this.GetThemes())
				{
					foreach (Style style in theme.Styles.GetAvailableStyles())
					{
						if (!ContainsName(styles, style.Name))
							styles.Add(style);
					}
				}
			}
			finally
			{
				this.searching = false;
			}
		}

		private static bool ContainsName(ArrayList list, string name)
		{
			foreach (object item in list)
			{
				ImageData imageData = item as ImageData;
				if (imageData != null && imageData.Name == name)
					return true;
				Style style = item as Style;
				if (style != null && style.Name == name)
					return true;
			}
			return false;
		}
		#endregion

		#region Picture and drawing
		/// <summary>
		/// Makes the Picture the owner, which is told when the references change.
		/// </summary>
		internal void BeginPaint(Picture owner)
		{
			this.picture = owner;
			this.themes = null;
		}

		/// <summary>
		/// Creates the referenced Themes before the Picture's children are drawn, so no Theme is
		/// constructed in the middle of a draw.
		/// </summary>
		internal void OnAnchor(DrawContextBase dc)
		{
			this.GetThemes();
		}

		/// <summary>
		/// Ends the draw of the Picture. Nothing was pushed on the context by
		/// <see cref="OnAnchor"/>, so nothing is removed.
		/// </summary>
		internal void OnDraw(DrawContext dc)
		{
		}

		/// <summary>
		/// Styles of the referenced Themes may have changed: their cached bindings are cleared
		/// and the Theme instances are looked up again.
		/// </summary>
		internal void OnStyleChanged()
		{
			if (this.searching)
				return;
			this.searching = true;
			try
			{
				foreach (Theme theme in this.GetThemes())
					theme.RefreshStyles();
			}
			finally
			{
				this.searching = false;
				this.themes = null;
			}
		}

		/// <summary>
		/// The specified Theme changed; if it is referenced here, the owner Picture looks its
		/// styles up again.
		/// </summary>
		internal void OnStyleChanged(Theme theme)
		{
			if (theme == null || !this.Contains(theme.Key))
				return;
			this.themes = null;
			if (this.picture != null)
				this.picture.OnStyleChangedOrAddedConditional();
		}
		#endregion

		#region Enumerator
		/// <summary>
		/// Returns an enumerator of the references.
		/// </summary>
		public ThemeReferenceCollection.Enumerator GetEnumerator()
		{
			return new ThemeReferenceCollection.Enumerator(this);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new ThemeReferenceCollection.Enumerator(this);
		}

		/// <summary>
		/// Strongly typed enumerator of a <see cref="ThemeReferenceCollection"/>.
		/// </summary>
		public struct Enumerator : IEnumerator
		{
			private ObjectCollection.Enumerator enumerator;

			internal Enumerator(ThemeReferenceCollection collection)
			{
				this.enumerator = new ObjectCollection.Enumerator(collection);
			}

			/// <summary>Gets the current reference.</summary>
			public ThemeReference Current
			{
				get { return this.enumerator.Current as ThemeReference; }
			}

			/// <summary>Advances to the next reference.</summary>
			public bool MoveNext()
			{
				return this.enumerator.MoveNext();
			}

			/// <summary>Goes back to before the first reference.</summary>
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
