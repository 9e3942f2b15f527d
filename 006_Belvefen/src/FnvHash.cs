/// <summary>
/// Hashes a string by XOR-then-multiply per character; null hashes to 0.
/// </summary>
internal sealed class FnvHash
{
	internal static uint ComputeHash(string key)
	{
		uint hash = 0;
		if (key != null)
		{
			hash = 2166136261U;
			for (int i = 0; i < key.Length; ++i)
			    hash = (key[i] ^ hash) * 16777619;
		}
		return hash;
	}
}
