namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// An object that owns a <see cref="Styles.TextAppearance"/>.
	/// </summary>
	public interface ITextAppearanceParent
	{
		/// <summary>Gets or sets the owned text appearance.</summary>
		TextAppearance TextAppearance { get; set; }
	}
}
