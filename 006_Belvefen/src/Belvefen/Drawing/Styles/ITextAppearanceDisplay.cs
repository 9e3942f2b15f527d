namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// The owner side of a <see cref="TextAppearance"/>: the text appearance calls it to give
	/// itself up and to resolve its displayed value.
	/// </summary>
	internal interface ITextAppearanceDisplay
	{
		/// <summary>Drops the owned text appearance, which is being taken by another owner.</summary>
		void InvalidateTextAppearance();

		/// <summary>Returns the text appearance as displayed under the given root.</summary>
		TextAppearance GetDisplayedTextAppearance(Picture root);
	}
}
