namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// Decides which of several styles with the same name is used. The value is written to files
	/// as a byte.
	/// </summary>
	public enum StylePrecedence
	{
		/// <summary>
		/// A style in a Theme referenced by the Picture replaces this one, and a style of an
		/// outer Picture replaces one of an inner Picture.
		/// </summary>
		Normal = 0,
		/// <summary>
		/// This style is used in its own Picture even when a referenced Theme has a style of the
		/// same name.
		/// </summary>
		Primary = 1,
		/// <summary>
		/// This style is used for the elements of its own Picture even when an outer Picture has a
		/// style of the same name.
		/// </summary>
		Inherited = 2,
	}
}
