/// <summary>
/// Mutable pair of two integers held in public fields.
/// </summary>
internal struct IntPair
{
	public int First;
	public int Second;
	public IntPair(int first,int second)
	{
		First=first;
		Second=second;
	}
}
