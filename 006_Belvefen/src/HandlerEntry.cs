/// <summary>
/// Pairs a payload object with its TypeReference and a hash; Empty has a null payload, reference
/// (0,0) and hash 0.
/// </summary>
internal struct HandlerEntry
{
	public readonly object Payload;
	public readonly TypeReference Reference;
	public readonly uint Hash;
	public HandlerEntry(object payload, TypeReference key, uint hash)
	{
		Payload = payload;
		Reference = key;
		this.Hash = hash;
	}

	internal static readonly HandlerEntry Empty = new HandlerEntry(null, new TypeReference(0, 0), 0u);
}
