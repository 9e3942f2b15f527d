using System;
using System.Drawing;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// Provides the face name for the <see cref="TextAppearance.FindFontFamily"/> event and carries
	/// back the font family a handler supplies for it.
	/// </summary>
	public class FindFontFamilyEventArgs : EventArgs
	{
		private readonly string faceName;
		private FontFamily fontFamily;

		/// <summary>
		/// Initializes a new instance for the specified face name.
		/// </summary>
		/// <param name="faceName">The face name being looked up.</param>
		public FindFontFamilyEventArgs(string faceName)
		{
			this.faceName = faceName;
		}

		/// <summary>
		/// Gets the face name being looked up.
		/// </summary>
		public string FaceName
		{
			get { return faceName; }
		}

		/// <summary>
		/// Gets or sets the font family for the face name. When it stays null, the family is
		/// created from the face name.
		/// </summary>
		public FontFamily FontFamily
		{
			get { return fontFamily; }
			set { fontFamily = value; }
		}
	}
}
