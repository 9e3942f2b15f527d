namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// An object that owns a <see cref="Styles.RenderAppearance"/>.
	/// </summary>
	public interface IRenderAppearanceParent
	{
		/// <summary>Gets or sets the owned render appearance.</summary>
		RenderAppearance RenderAppearance { get; set; }
	}
}
