namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// Specifies how an ampersand in text is displayed. The values equal those of
	/// <see cref="System.Drawing.Text.HotkeyPrefix"/>, to which the text appearance casts them.
	/// </summary>
	public enum HotkeyDisplay
	{
		/// <summary>
		/// The ampersand is drawn as an ordinary character; the default.
		/// </summary>
		Ampersand = 0,
		/// <summary>
		/// The ampersand is hidden and the character after it is underlined.
		/// </summary>
		Underline = 1,
		/// <summary>
		/// The ampersand is hidden and the character after it is drawn plainly.
		/// </summary>
		Hide = 2,
	}
}
