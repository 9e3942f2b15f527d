using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout keeps the fields in declared order, as marshalling to native code needs.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal sealed class GridCell
{
	/// <summary>
	/// Initializes a new instance of the <see cref="GridCell"/> class.
	/// </summary>
	public GridCell()
	{
		Sheet = null;
		Row = 0;
		Column = 0;
		Span = 0;
	}

	public NativePoint Sheet;
	public int Row;
	public int Column;
	public int Span;
}
