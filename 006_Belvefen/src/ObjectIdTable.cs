/*
 * Gives each distinct key a sequential id in first-seen order. The hash table stores an id in each
 * slot, the values array maps each id back to its key, and KeysMatch compares a candidate against
 * that stored key. Enumeration returns keys in id order, and Clear resets both the table and the
 * id counter.
 */
using System;
using Belvefen.Drawing;
using System.Collections;

internal abstract class ObjectIdTable : ChainedHashTable
{
	private uint m_valueCount;

	protected object[] values;

	protected abstract bool KeysMatch(object existing, object key);
	protected abstract uint ComputeId(object key);
	protected abstract string DescribeKey(object key);

	protected ObjectIdTable(int sizeBits) : base(sizeBits)
	{
		// Starts at half the bucket count: sizeBits 3 gives 4 id slots, and the fifth new key
		// doubles the array to 8.
		values = new object[1 << (sizeBits - 1)];
	}

	public override void Clear()
	{
		base.Clear();
		if (m_valueCount > 0u)
		{
			Array.Clear(values, 0, values.Length);
			m_valueCount = 0u;
		}
	}

	protected sealed override bool ValuesMatch(object existing, object value)
	{
		// Because this is always false, Remove never unlinks an entry, so the ids stay dense.
		return false;
	}

	protected uint GetOrAddId(object key, uint hash)
	{
		int index = -1;
		IdEntry entry;
		do
		{
			index = FindOrAddFrom(hash, index);
			entry = (IdEntry)GetValueAt(index);
		}
		while (entry != null && !KeysMatch(values[(int)entry.Id], key));
		if (entry == null)
		{
			if (m_valueCount >= values.Length)
			{
				object[] array = new object[values.Length * 2];
				Array.Copy(values, array, values.Length);
				values = array;
			}
			entry = new IdEntry(m_valueCount);
			values[(int)(m_valueCount++)] = key;
			SetValueAt(index, entry);
		}
		return entry.Id;
	}

	protected sealed override bool IsEntryLive(object value)
	{
		return true;
	}

	protected override IEnumerator CreateEnumerator()
	{
		return new ObjectIdTableEnumerator(this);
	}

	public struct ObjectIdTableEnumerator : IEnumerator
	{
		private int m_index;
		private ObjectIdTable m_table;

		public ObjectIdTableEnumerator(ObjectIdTable table)
		{
			Belvefen.Drawing.Check.ArgumentNotNull(table, "table");
			m_table = table;
			m_index = -1;
		}

		public bool MoveNext()
		{
			// m_index stops at Count, so further calls past the end keep returning false.
			if (m_index < m_table.Count())
			{
				m_index++;
			}
			return m_index < m_table.Count();
		}

		public void Reset()
		{
			m_index = -1;
		}

		public object Current
		{
			get
			{
				return m_table.values[m_index];
			}
		}
	}

	private sealed class IdEntry
	{
		public readonly uint Id;

		public IdEntry(uint id)
		{
			Id = id;
		}
	}
}
