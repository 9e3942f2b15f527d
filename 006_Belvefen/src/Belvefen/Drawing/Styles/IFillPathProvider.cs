namespace Belvefen.Drawing.Styles
{
	using System.Drawing.Drawing2D;

	/// <summary>
	/// Supplies the outline that a fill is drawn in, used by path gradients that follow the
	/// element's own path.
	/// </summary>
	public interface IFillPathProvider
	{
		/// <summary>Returns the outline, or null when there is none. The caller owns the path.</summary>
		GraphicsPath GetGraphicsPath();
	}
}
