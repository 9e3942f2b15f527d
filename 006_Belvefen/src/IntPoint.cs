/*
 * Mutable integer point that converts implicitly to and from System.Drawing.Point by copying X and
 * Y.
 */
using System.Drawing;

internal struct IntPoint
{
	public int X;
	public int Y;

	public IntPoint(int x, int y)
	{
		X = x;
		Y = y;
	}

	public static implicit operator Point(IntPoint point)
	{
		return new Point(point.X, point.Y);
	}

	public static implicit operator IntPoint(Point point)
	{
		return new IntPoint(point.X, point.Y);
	}
}
