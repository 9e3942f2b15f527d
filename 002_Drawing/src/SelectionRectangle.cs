using System.Drawing;
using System.Drawing.Drawing2D;

/// <summary>
/// Represents a translucent selection rectangle with a hatched border.
/// </summary>
internal sealed class SelectionRectangle : ItemRendererBase
{
	private Rectangle m_rect;

	/// <summary>
	/// Initializes a new instance of the <see cref="SelectionRectangle"/> class.
	/// </summary>
	/// <param name="rect">Specifies the rectangle structure that represents the whole outer edge to include in the new instance.</param>
	public SelectionRectangle(Rectangle rect)
	{
		m_rect = rect;
	}

	private static readonly Pen _linePen = new Pen(
		new HatchBrush(HatchStyle.Percent50, Color.FromArgb(0xDf, SystemColors.Highlight), Color.FromArgb(0xDf, Color.White)), 1.0f);
	private static readonly Brush _drawBrush = new SolidBrush(Color.FromArgb(0x0D, SystemColors.Highlight));

	/// <summary>
	/// Gets the bounds of this element including the border pen.
	/// </summary>
	/// <returns>Returns a rectangle structure that represents the location to refresh.</returns>
	public override Rectangle GetBounds()
	{
		// Half the pen width rounded, e.g. a 1.0 pen gives (int)(0.5 + 0.5) = 1 pixel of margin.
		int penWidth = (int)(_linePen.Width / 2.0f + 0.5);
		// The extra 1 covers the right and bottom edge that DrawRectangle paints one pixel past
		// Width and Height.
		return new Rectangle(m_rect.X - penWidth, m_rect.Y - penWidth, m_rect.Width + 1 + penWidth, m_rect.Height + 1 + penWidth);
	}

	public override void Resize(int offsetX, int offsetY)
	{
		m_rect.Offset(offsetX, offsetY);
	}

	public override void Paint(Graphics graphics)
	{
		// The outline is drawn before the fill, so the faint fill (alpha 0x0D) tints the inner
		// part of the border too.
		graphics.DrawRectangle(_linePen, m_rect);
		graphics.FillRectangle(_drawBrush, m_rect);
	}
}
