namespace Belvefen.Drawing.Styles
{
	using System.Drawing;

	/// <summary>
	/// The owner side of a <see cref="Fill"/>: every <see cref="IFillParent"/> implements it, and
	/// the fill calls it to give itself up, to resolve its displayed value and to draw a sample.
	/// </summary>
	internal interface FillHost
	{
		/// <summary>Drops the owned fill, which is being taken by another owner.</summary>
		void InvalidateFill();

		/// <summary>Returns the fill as displayed under the given root, with inherited values resolved.</summary>
		Fill GetDisplayedFill(Picture root);

		/// <summary>
		/// Draws a sample of the displayed fill into bounds and returns the area drawn, in the
		/// units of the graphics before the picture scaling.
		/// </summary>
		FRectangle RenderSample(Graphics graphics, FRectangle bounds, Picture root, out ScalingTranslation scaling);
	}
}
