namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Designer for a Picture used as a component: placed inside another Picture, or on a form
	/// beside a Canvas. The Picture's own document is designed by RootDesigner.
	/// </summary>
	public class PictureDesigner : ElementDesigner
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public PictureDesigner()
		{
		}
	}
}
