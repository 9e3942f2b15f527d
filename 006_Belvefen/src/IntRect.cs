/// <summary>
/// Rectangle stored by its edges, with implicit conversions to and from System.Drawing.Rectangle
/// through FromLTRB, and passed by ref to ScrollWindowEx as a native rectangle.
/// </summary>
internal struct IntRect
{
	public int Left;
	public int Top;
	public int Right;
	public int Bottom;

	public IntRect(int left, int top, int right, int bottom)
	{
		this.Left = left;
		this.Top = top;
		this.Right = right;
		this.Bottom = bottom;
	}

	public static implicit operator System.Drawing.Rectangle(IntRect rect)
	{
		return System.Drawing.Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
	}

	public static implicit operator IntRect(System.Drawing.Rectangle rect)
	{
		return new IntRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
	}
}
