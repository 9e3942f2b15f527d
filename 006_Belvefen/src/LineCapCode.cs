/// <summary>
/// Compact code of a line cap, stored in four bits of a Stroke's packed data. Flat is 0, so a
/// stroke whose cap bits are clear reads as Flat. <see cref="LineCapConverter"/> maps the codes to
/// and from <see cref="System.Drawing.Drawing2D.LineCap"/>.
/// </summary>
internal enum LineCapCode
{
	Flat = 0,
	Square = 1,
	Round = 2,
	Triangle = 3,
	NoAnchor = 4,
	SquareAnchor = 5,
	RoundAnchor = 6,
	DiamondAnchor = 7,
	ArrowAnchor = 8,
	Custom = 9,
}
