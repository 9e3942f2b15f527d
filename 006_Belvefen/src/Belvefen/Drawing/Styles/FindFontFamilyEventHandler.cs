namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// Represents the method that handles the <see cref="TextAppearance.FindFontFamily"/> event.
	/// </summary>
	/// <param name="sender">The text appearance looking up the font family.</param>
	/// <param name="e">The face name looked up; the handler sets the font family found.</param>
	public delegate void FindFontFamilyEventHandler(object sender, FindFontFamilyEventArgs e);
}
