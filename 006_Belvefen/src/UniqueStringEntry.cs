/*
 * Table of unique strings: WriteAll emits a count and each name through StringSet.WriteString, and
 * ReadAll reads the count and then each string with ReadUniqueString. Cache starts null on every
 * entry.
 */
using System.Diagnostics;
using Belvefen.Serialization;

internal struct UniqueStringEntry
{
	public readonly string Name;
	public Deserializer.FileCache Cache;

	public UniqueStringEntry(string name)
	{
		this.Name = name;
		this.Cache = null;
	}

	internal static readonly UniqueStringEntry[] Empty = new UniqueStringEntry[0];

	public static void WriteAll(UniqueStringEntry[] entries, Writer writer, SerializationTraceMode trace)
	{
		writer.WriteCollectionCount((uint) entries.Length);
		for (int i = 0; i < entries.Length; ++i)
		{
			StringSet.WriteString(writer, entries[i].Name, i, trace);
		}
	}

	public static UniqueStringEntry[] ReadAll(Reader reader, SerializationTraceMode trace)
	{
		uint count = reader.ReadCollectionCount();
		// A zero count returns the shared Empty array instead of allocating, so every empty table
		// is the same instance.
		if (count == 0)
		{
			return Empty;
		}
		UniqueStringEntry[] entries = new UniqueStringEntry[count];
		for (int i = 0; i < entries.Length; ++i)
		{
			entries[i] = new UniqueStringEntry(reader.ReadUniqueString());
			if (trace == SerializationTraceMode.On)
			{
				Trace.WriteLine("\t" + i + ": " + entries[i].Name);
			}
		}
		return entries;
	}
}
