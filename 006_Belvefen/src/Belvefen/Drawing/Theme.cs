namespace Belvefen.Drawing
{
	using System;
	using System.ComponentModel;

	/// <summary>
	/// A Picture that serves as a style sheet: its Styles and ImageData objects can be used by
	/// name in every Picture that holds a <see cref="ThemeReference"/> to it. Themes are made by
	/// deriving from this class; one instance of each Theme type is shared through the
	/// <see cref="ThemeManager"/>.
	/// </summary>
	[ToolboxItem("Belvefen.Drawing.Design.ThemeToolboxItem, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c")]
	public class Theme : Picture
	{
		/// <summary>
		/// Initializes a new, empty Theme.
		/// </summary>
		public Theme()
		{
		}

		/// <summary>
		/// Gets the key under which the Theme is referenced: the full name of its type.
		/// </summary>
		[Browsable(false)]
		public string Key
		{
			get { return this.GetType().FullName; }
		}
	}
}
