namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// The kinds of appearance that a <see cref="Style"/> holds.
	/// </summary>
	internal enum StyleKind
	{
		Fill,
		Stroke,
		TextAppearance,
		RenderAppearance,
	}
}
