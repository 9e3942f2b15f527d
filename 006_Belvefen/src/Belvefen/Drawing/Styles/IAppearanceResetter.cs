namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// The owner side of a <see cref="RenderAppearance"/>: the render appearance calls it to give
	/// itself up and to resolve its displayed value.
	/// </summary>
	internal interface IAppearanceResetter
	{
		/// <summary>Drops the owned render appearance, which is being taken by another owner.</summary>
		void Changed();

		/// <summary>Returns the render appearance as displayed under the given root.</summary>
		RenderAppearance GetDisplayedRenderAppearance(Picture root);
	}
}
