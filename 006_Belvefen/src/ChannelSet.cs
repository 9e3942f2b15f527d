/// <summary>
/// Four-byte record whose constructor sets Value, marks Enabled as 1 and zeroes Flags and Reserved.
/// </summary>
internal struct ChannelSet
{
	public byte Flags;
	public byte Reserved;
	public byte Value;
	public byte Enabled;

	public ChannelSet(byte value)
	{
		this.Flags = 0;
		this.Reserved = 0;
		this.Value = value;
		this.Enabled = 1;
	}
}
