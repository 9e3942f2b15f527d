/*
 * Maps object keys to values by reference identity on top of ChainedHashTable. Each key's
 * GetHashCode is mixed into a table hash, every slot holds a key-value node, and a lookup walks
 * all slots with that hash until it finds a node whose key is the same object.
 */
using Belvefen.Drawing;
internal sealed class ObjectDictionary : ChainedHashTable
{
	public ObjectDictionary(int sizeBits) : base(sizeBits)
	{
	}

	private static uint ComputeKeyHash(object key)
	{
		return FinalizeHash(MixHash(2166136261u, (uint)key.GetHashCode()));
	}

	protected override ChainedHashTable CreateTable(int sizeBits)
	{
		return new ObjectDictionary(sizeBits);
	}

	protected override bool ValuesMatch(object existing, object value)
	{
		return true;
	}

	protected override bool IsEntryLive(object value)
	{
		return ((KeyValueNode)value).Value != null;
	}

	public object this[object key]
	{
		get
		{
			Belvefen.Drawing.Check.ArgumentNotNull(key, "key");
			uint hash = ComputeKeyHash(key);
			int i = FindFirst(hash);
			while (i != -1)
			{
				// == on object compares references, so two equal but distinct keys make separate
				// entries.
				KeyValueNode node = (KeyValueNode)GetValueAt(i);
				if (node.Key == key)
				{
					return node.Value;
				}
				i = FindNext(hash, i);
			}
			return null;
		}
		set
		{
			Belvefen.Drawing.Check.ArgumentNotNull(key, "key");
			Belvefen.Drawing.Check.ArgumentNotNull(value, "value");
			uint hash = ComputeKeyHash(key);
			int i = -1;
			KeyValueNode node;
			// Loops until it reaches this key's node or a fresh slot, whose value is null.
			do
			{
				i = FindOrAddFrom(hash, i);
				node = (KeyValueNode)GetValueAt(i);
			}
			while (node != null && node.Key != key);
			if (node == null)
			{
				node = new KeyValueNode(key, value);
				SetValueAt(i, node);
			}
			else
			{
				node.Value = value;
			}
		}
	}

	private sealed class KeyValueNode
	{
		public readonly object Key;
		public object Value;

		public KeyValueNode(object key, object value)
		{
			Key = key;
			Value = value;
		}
	}
}
