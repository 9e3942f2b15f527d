namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// An object that owns a <see cref="Styles.Fill"/>: a Shape, Composite, CustomElement, Style,
	/// Stroke or TextAppearance.
	/// </summary>
	public interface IFillParent
	{
		/// <summary>Gets or sets the owned fill.</summary>
		Fill Fill { get; set; }
	}
}
