/*
 * Stores object values in a hash table keyed by precomputed 32-bit hashes: bucket heads index into
 * a pool of entry slots chained by Next, and unused slots form a free list through the same field.
 * Subclasses get a slot with FindOrAdd or FindOrAddFrom, then read or write its value with
 * GetValueAt and SetValueAt, and they walk entries that share a hash with FindFirst and FindNext.
 * When the free list runs out, Grow rebuilds into a subclass table twice the size. Static helpers
 * mix strings, integers, bytes and floats into hashes.
 */
using System;
using Belvefen.Drawing;
using System.Collections;

internal abstract partial class ChainedHashTable : IEnumerable
{
	/// <summary>
	/// Head slot of each bucket's chain, or -1 when the bucket is empty.
	/// </summary>
	private int[] m_buckets;
	/// <summary>
	/// Twice as many slots as buckets; each slot sits either in one chain or on the free list.
	/// </summary>
	private HashEntry[] m_entries;
	/// <summary>
	/// -1 when no slot is free; the default 0 matches CreateEntries, which chains every slot
	/// starting from slot 0.
	/// </summary>
	private int m_freeIndex;
	private int m_sizeBits;
	private uint m_mask;
	private uint m_count;

	protected abstract ChainedHashTable CreateTable(int sizeBits);
	protected abstract bool ValuesMatch(object existing, object value);
	protected abstract bool IsEntryLive(object value);

	protected ChainedHashTable(int sizeBits)
	{
		m_sizeBits = sizeBits;
		m_buckets = CreateBuckets(sizeBits);
		m_entries = CreateEntries(sizeBits);
		m_mask = s_masks[sizeBits];
	}

	/// <summary>
	/// Entry i is 2^i - 1, so s_masks[3] is 7 and masks a hash down to 8 buckets.
	/// </summary>
	private static readonly uint[] s_masks = CreateMaskTable();
	private static readonly float[] s_floatBuffer = new float[1];

	private static uint[] CreateMaskTable()
	{
		uint[] array = new uint[33];
		uint num = 1u;
		for (int i = 1; i < array.Length; i++)
		{
			array[i] = num;
			num = (num << 1 | 1u);
		}
		return array;
	}

	/// <summary>
	/// A capacity of 16 or less gives Log2Ceiling(16) - 1 = 3, which means 8 buckets and 16 slots;
	/// a capacity of 17 gives 5 - 1 = 4, which means 16 buckets and 32 slots.
	/// </summary>
	public static int ComputeSizeBits(int capacity)
	{
		if (capacity <= 16)
		{
			capacity = 16;
		}
		return Log2Ceiling(capacity) - 1;
	}

	private static int Log2Ceiling(int capacity)
	{
		if (capacity < 2)
		{
			return 1;
		}
		int bits = 1;
		for (int i = 2; i < capacity && bits < 32; i *= 2)
		{
			bits++;
		}
		return bits;
	}

	private static HashEntry[] CreateEntries(int sizeBits)
	{
		HashEntry[] array = new HashEntry[(1 << sizeBits) * 2];
		for (int i = 0; i < array.Length - 1; i++)
		{
			array[i].Next = i + 1;
		}
		array[array.Length - 1].Next = -1;
		return array;
	}

	private static int[] CreateBuckets(int sizeBits)
	{
		int[] array = new int[1 << sizeBits];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = -1;
		}
		return array;
	}

	private static void ResetTables(HashEntry[] entries, int[] buckets)
	{
		for (int i = 0; i < entries.Length; i++)
		{
			entries[i].Next = i + 1;
			entries[i].Value = null;
		}
		entries[entries.Length - 1].Next = -1;
		for (int j = 0; j < buckets.Length; j++)
		{
			buckets[j] = -1;
		}
	}

	/// <summary>
	/// Takes two characters per round, plus one tail character when the length is odd; the hash
	/// starts at the length, so an empty string gives 0.
	/// </summary>
	public static uint HashString(string s)
	{
		int length = s.Length;
		uint hash = (uint)length;
		int odd = length & 1;
		length &= -2;
		int i;
		for (i = 0; i < length; i += 2)
		{
			hash += (uint)s[i];
			uint temp = (uint)s[i + 1] << 11 ^ hash;
			hash = (hash << 16 ^ temp);
			hash += hash >> 11;
		}
		if (odd != 0)
		{
			hash += (uint)s[i];
			hash ^= hash << 11;
			hash += hash >> 17;
		}
		return hash;
	}

	public static uint MixHash(uint h1, uint h2)
	{
		h1 += (h2 & 65535u);
		uint temp = (4294901760u & h2) >> 5 ^ h1;
		h1 = (h1 << 16 ^ temp);
		return h1 + (h1 >> 11);
	}

	public static uint MixByte(uint h1, byte h2)
	{
		h1 += (uint)h2;
		h1 ^= h1 << 10;
		return h1 + (h1 >> 1);
	}

	/// <summary>
	/// Reads the float's four stored bytes, byte 0 lowest, through a static buffer that every
	/// caller shares, then mixes them like an integer.
	/// </summary>
	public static uint MixFloat(uint h1, float h2)
	{
		s_floatBuffer[0] = h2;
		uint bits = (uint)Buffer.GetByte(s_floatBuffer, 0);
		bits |= (uint)Buffer.GetByte(s_floatBuffer, 1) << 8;
		bits |= (uint)Buffer.GetByte(s_floatBuffer, 2) << 16;
		bits |= (uint)Buffer.GetByte(s_floatBuffer, 3) << 24;
		return MixHash(h1, bits);
	}

	public static uint FinalizeHash(uint h)
	{
		h ^= h << 3;
		h += h >> 5;
		h ^= h << 4;
		h += h >> 17;
		h ^= h << 25;
		h += h >> 6;
		return h;
	}

	public uint Count()
	{
		return m_count;
	}

	protected object GetValueAt(int index)
	{
		return m_entries[index].Value;
	}

	protected void SetValueAt(int index, object value)
	{
		m_entries[index].Value = value;
	}

	/// <summary>
	/// Removes only the first entry with this key that ValuesMatch agrees on; the freed slot
	/// is pushed onto the free list.
	/// </summary>
	protected void Remove(uint key, object value)
	{
		uint bucket = GetBucket(key);
		int index = m_buckets[(int)bucket];
		int previous = -1;
		while (index != -1)
		{
			HashEntry entry = m_entries[index];
			if (entry.Key == key)
			{
				// If a key match is rejected the search goes on to later entries with the same
				// key.
				if (ValuesMatch(entry.Value, value))
				{
					m_count -= 1u;
					if (previous == -1)
					{
						m_buckets[(int)bucket] = entry.Next;
					}
					else
					{
						m_entries[previous].Next = entry.Next;
					}
					// The slot's Value is cleared so the enumerator skips it.
					m_entries[index].Value = null;
					m_entries[index].Next = m_freeIndex;
					m_freeIndex = index;
					return;
				}
			}
			previous = index;
			index = entry.Next;
		}
	}

	public virtual void Clear()
	{
		ResetTables(m_entries, m_buckets);
		m_freeIndex = 0;
		m_count = 0u;
	}

	protected int Capacity()
	{
		return m_entries.Length;
	}

	protected int FindFirst(uint key)
	{
		return FindNext(key, -1);
	}

	/// <summary>
	/// With index -1 the walk starts at the bucket head, otherwise just after that slot; distinct
	/// keys can share a hash, so callers check their own key at each slot returned.
	/// </summary>
	protected int FindNext(uint key, int index)
	{
		uint bucket = GetBucket(key);
		if (index == -1)
		{
			index = m_buckets[(int)bucket];
		}
		else
		{
			index = m_entries[index].Next;
		}
		while (index != -1)
		{
			HashEntry entry = m_entries[index];
			if (entry.Key == key)
			{
				return index;
			}
			index = entry.Next;
		}
		return -1;
	}

	protected int FindOrAdd(uint key)
	{
		return FindOrAddFrom(key, -1);
	}

	/// <summary>
	/// Returns the next slot with this hash after index, or a new slot at the chain's tail; free
	/// slots hold null, so a new slot reads as null to its caller.
	/// </summary>
	protected int FindOrAddFrom(uint key, int index)
	{
		uint bucket = GetBucket(key);
		int previous;
		if (index == -1)
		{
			index = m_buckets[(int)bucket];
			previous = index;
		}
		else
		{
			previous = index;
			index = m_entries[index].Next;
		}
		while (index != -1)
		{
			HashEntry entry = m_entries[index];
			if (entry.Key == key)
			{
				return index;
			}
			previous = index;
			index = entry.Next;
		}
		// After growth the search restarts at the chain head, so a caller that loops revisits
		// earlier slots with this hash.
		if (m_freeIndex == -1)
		{
			Grow(m_sizeBits);
			return FindOrAdd(key);
		}
		return AllocateEntry(key, bucket, previous);
	}

	/// <summary>
	/// Pops the head of the free list; the caller must already have checked that it is not -1.
	/// </summary>
	private int AllocateEntry(uint key, uint bucket, int previous)
	{
		m_count++;
		int index = m_freeIndex;
		m_freeIndex = m_entries[m_freeIndex].Next;
		m_entries[index].Key = key;
		m_entries[index].Next = -1;
		if (previous == -1)
		{
			m_buckets[(int)bucket] = index;
		}
		else
		{
			m_entries[previous].Next = index;
		}
		return index;
	}

	/// <summary>
	/// Rebuilds into a table with one more size bit, which doubles both buckets and slots; slots
	/// whose value is null are not carried over.
	/// </summary>
	private void Grow(int sizeBits)
	{
		int newSizeBits = sizeBits + 1;
		ChainedHashTable table = CreateTable(newSizeBits);
		bool replace = ReplaceOnDuplicate();
		for (int i = 0; i < m_buckets.Length; i++)
		{
			int index = m_buckets[i];
			while (index != -1)
			{
				HashEntry entry = m_entries[index];
				if (entry.Value != null && IsEntryLive(entry.Value))
				{
					// If the new table fills, growth restarts from the current contents at one
					// more bit, and that inner call installs its own table.
					if (table.Insert(entry.Key, entry.Value, replace) == InsertResult.Full)
					{
						Grow(newSizeBits);
						return;
					}
				}
				index = entry.Next;
			}
		}
		m_sizeBits = newSizeBits;
		m_mask = table.m_mask;
		m_buckets = table.m_buckets;
		m_entries = table.m_entries;
		m_freeIndex = table.m_freeIndex;
		m_count = table.m_count;
		table.m_entries = null;
		table.m_buckets = null;
	}

	protected virtual bool ReplaceOnDuplicate()
	{
		return false;
	}

	protected virtual object CombineValues(object existing, object value)
	{
		return existing;
	}

	/// <summary>
	/// Used by Grow: appends at the chain tail, or, when allowReplace is set, merges into the first
	/// slot with the same key; returns Full when no slot is free.
	/// </summary>
	private InsertResult Insert(uint key, object value, bool allowReplace)
	{
		uint bucket = GetBucket(key);
		int index = m_buckets[(int)bucket];
		int previous = -1;
		while (index != -1)
		{
			HashEntry entry = m_entries[index];
			if (allowReplace && entry.Key == key)
			{
				m_entries[index].Value = CombineValues(entry.Value, value);
				return InsertResult.Replaced;
			}
			previous = index;
			index = entry.Next;
		}
		if (m_freeIndex == -1)
		{
			return InsertResult.Full;
		}
		int slot = AllocateEntry(key, bucket, previous);
		m_entries[slot].Value = value;
		return InsertResult.Added;
	}

	/// <summary>
	/// With sizeBits 3 the mask is 7, so key 0x1234 goes to bucket 4.
	/// </summary>
	private uint GetBucket(uint key)
	{
		return key & m_mask;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return CreateEnumerator();
	}

	protected virtual IEnumerator CreateEnumerator()
	{
		return new ChainedHashTableEnumerator(this);
	}

	/// <summary>
	/// Walks slots in array order, not bucket order, and skips null values; Current is valid only
	/// after MoveNext returns true.
	/// </summary>
	protected struct ChainedHashTableEnumerator : IEnumerator
	{
		private int m_index;
		private bool m_done;
		private ChainedHashTable m_table;

		public ChainedHashTableEnumerator(ChainedHashTable table)
		{
			Belvefen.Drawing.Check.ArgumentNotNull(table, "table");
			m_table = table;
			m_index = -1;
			m_done = false;
		}

		/// <summary>
		/// Skips slots whose value is null, including freed slots.
		/// </summary>
		public bool MoveNext()
		{
			if (!m_done)
			{
				do
				{
					m_index++;
					if (m_index >= m_table.m_entries.Length)
					{
						m_done = true;
						break;
					}
				}
				while (m_table.m_entries[m_index].Value == null);
			}
			return !m_done;
		}

		public void Reset()
		{
			m_index = -1;
			m_done = false;
		}

		public object Current
		{
			get
			{
				return m_table.m_entries[m_index].Value;
			}
		}
	}

	/// <summary>
	/// Key holds the full hash, not the bucket number; Next links either a chain or the free list,
	/// and -1 ends both.
	/// </summary>
	private struct HashEntry
	{
		public uint Key;
		public object Value;
		public int Next;
	}
}
