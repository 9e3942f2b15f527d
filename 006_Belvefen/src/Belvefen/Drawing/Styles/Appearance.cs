namespace Belvefen.Drawing.Styles
{
	using System;

	/// <summary>
	/// Base class of the appearance objects (<see cref="Fill"/>, <see cref="Stroke"/>,
	/// <see cref="TextAppearance"/> and <see cref="RenderAppearance"/>). Each property of an
	/// appearance is either set or unset; unset properties are inherited from the parent
	/// element, the style or the picture.
	/// </summary>
	[Serializable]
	public abstract class Appearance : IDisposable
	{
		internal Appearance()
		{
		}

		/// <summary>
		/// Creates a copy of this appearance that has no parent.
		/// </summary>
		public abstract Appearance Clone();

		/// <summary>
		/// Gets whether no property of this appearance is set.
		/// </summary>
		public abstract bool IsDefault { get; }

		/// <summary>
		/// Unsets every property.
		/// </summary>
		public abstract void Reset();

		/// <summary>
		/// Keeps only the properties that are set to the same value in this appearance and in the
		/// specified one; used for the common value of a multiple selection.
		/// </summary>
		/// <param name="appearance">An appearance of the same type.</param>
		public abstract void Intersect(Appearance appearance);

		/// <summary>
		/// Releases the parent link and any resources held by this appearance.
		/// </summary>
		public abstract void Dispose();

		/// <summary>
		/// Rescales the coordinates and sizes held by this appearance, for example when the page
		/// unit changes. Appearances without coordinates ignore it.
		/// </summary>
		public virtual void ScaleCoordinates(Scaling scaling)
		{
		}

		/// <summary>
		/// Attaches this appearance to a new parent, or detaches it when parent is null. A parent
		/// of the wrong kind detaches it too.
		/// </summary>
		internal abstract void AttachParent(IAppearanceParent parent);

		/// <summary>
		/// Drops cached images so they are looked up again on the next draw.
		/// </summary>
		internal virtual void ReleaseCachedImage()
		{
		}
	}
}
