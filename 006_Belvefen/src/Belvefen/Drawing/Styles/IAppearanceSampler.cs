namespace Belvefen.Drawing.Styles
{
	using System.Drawing;

	/// <summary>
	/// The owner side of a <see cref="Stroke"/>: the stroke calls it to give itself up, to resolve
	/// its displayed value and to draw a sample.
	/// </summary>
	internal interface IAppearanceSampler
	{
		/// <summary>Drops the owned stroke, which is being taken by another owner.</summary>
		void InvalidateStroke();

		/// <summary>Returns the stroke as displayed under the given root, with inherited values resolved.</summary>
		Stroke GetDisplayedStroke(Picture root);

		/// <summary>
		/// Draws a sample of the displayed stroke into bounds and returns the area drawn, in the
		/// units of the graphics before the picture scaling.
		/// </summary>
		FRectangle RenderSample(Graphics graphics, FRectangle bounds, Picture root, out ScalingTranslation scaling);
	}
}
