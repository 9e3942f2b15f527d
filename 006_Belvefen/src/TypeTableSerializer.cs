/*
 * Assigns each serialized Type a TypeReference. The hash table maps an Assembly to a slot, and
 * each slot keeps an ObjectHashSet of that assembly's types whose slot number is the type index.
 * BuildTable turns the table into AssemblyEntry records in slot order, with names and versions but
 * null handlers, ready for AssemblyEntry.WriteAll.
 */
using System;
using System.Reflection;
using Belvefen.Serialization;

/// <exclude/>
internal sealed class TypeTableSerializer : ObjectIdTable
{
	public TypeTableSerializer() : this(3)
	{
	}

	/// <summary>
	/// Reusable lookup key; it is replaced only when the table stores it as a new entry.
	/// </summary>
	private AssemblyTypeIndex m_lookupKey = new AssemblyTypeIndex();

	private TypeTableSerializer(int p) : base(p)
	{
	}

	protected override ChainedHashTable CreateTable(int size)
	{
		return new TypeTableSerializer(size);
	}

	public TypeReference GetTypeReference(Type type)
	{
		Assembly assembly = type.Assembly;
		m_lookupKey.TargetAssembly = assembly;
		uint oldCount = Count();
		uint slot = GetOrAddId(m_lookupKey, ComputeId(m_lookupKey));
		if (Count() > oldCount) // assembly added new entry, so update changed key.
		{
			m_lookupKey = new AssemblyTypeIndex();
		}
		else
		{
			// On a hit the key is kept for reuse, with its assembly cleared so it holds no
			// reference between lookups.
			m_lookupKey.TargetAssembly = null;
		}
		// Both indices must fit in a ushort because TypeReference stores 16-bit values.
		if (slot > ushort.MaxValue)
		{
			throw new System.InvalidOperationException("Cannot serialize more than " + ushort.MaxValue + " assemblies.");
		}
		// GetSlot on the assembly's type set yields the type index.
		uint index = ((AssemblyTypeIndex) values[(int) slot]).TypeIndex.GetSlot(type);
		if (index > ushort.MaxValue)
		{
			throw new System.InvalidOperationException("Cannot serialize more than " + ushort.MaxValue + " Types per assembly.");
		}
		return new TypeReference((ushort) slot, (ushort) index);
	}

	public AssemblyEntry[] BuildTable()
	{
		AssemblyEntry[] types = new AssemblyEntry[Count()];
		// Slot numbers match the assembly indices handed out by GetTypeReference, so readers
		// resolve references against the same order.
		for (int assembly = 0; assembly < Count(); ++assembly)
		{
			AssemblyTypeIndex entry = (AssemblyTypeIndex) values[assembly];
			string name = SerializationManager.GetAssemblyName(entry.TargetAssembly);
			uint verCheck = SerializationManager.GetFileVersionByName(name);
			ObjectHashSet typeIndex = entry.TypeIndex;
			uint tCount = typeIndex.Count();
			TypeHandlerEntry[] namesAndHandlers = new TypeHandlerEntry[tCount];
			for (int type = 0; type < tCount; ++type)
			{
				string typeName = SerializationManager.GetTypeName((Type) typeIndex[type]);
				namesAndHandlers[type] = new TypeHandlerEntry(typeName, null);
			}
			types[assembly] = new AssemblyEntry(name, verCheck, namesAndHandlers);
		}
		return types;
	}

	protected override bool KeysMatch(object a, object b)
	{
		// Assemblies match by reference identity, not by name.
		return (object) ((AssemblyTypeIndex) a).TargetAssembly == (object) ((AssemblyTypeIndex) b).TargetAssembly;
	}

	protected override uint ComputeId(object a)
	{
		// The hash is built from the assembly's GetHashCode, consistent with the identity match in
		// KeysMatch.
		return FinalizeHash(MixHash(2166136261u, (uint) ((AssemblyTypeIndex) a).TargetAssembly.GetHashCode()));
	}

	protected override string DescribeKey(object a)
	{
		return ((AssemblyTypeIndex) a).TargetAssembly.FullName;
	}

	private sealed class AssemblyTypeIndex
	{
		public Assembly TargetAssembly;
		public readonly ObjectHashSet TypeIndex;
		public AssemblyTypeIndex()
		{
			TypeIndex = new ObjectHashSet(4);
		}
	}
}
