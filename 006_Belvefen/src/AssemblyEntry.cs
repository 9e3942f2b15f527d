/*
 * Reads and writes the assembly/type table of a serialized stream: an assembly count, then for
 * each assembly its name, a 7-bit encoded version and a counted list of type names. ReadAll
 * resolves each type name to an ISerializationHandler, first through SerializationManager and then
 * through the StreamProcessor, and records names it cannot resolve in missingHandlers instead of
 * failing. WriteAll emits the same layout through the private Write helpers, so the field order on
 * both sides must stay in step.
 */
using System.Diagnostics;
using Belvefen.Serialization;

/// <exclude/>
internal struct AssemblyEntry
{
	public readonly string AssemblyName; // assembly full name
	public readonly uint Version;     // assembly version
	public readonly TypeHandlerEntry[] Types;
	public AssemblyEntry(string fullName, uint verCheck, TypeHandlerEntry[] types)
	{
		this.AssemblyName = fullName;
		this.Version = verCheck;
		this.Types = types;
	}

	public static AssemblyEntry[] ReadAll(Reader reader, StreamProcessor streamProcessor, SerializationTraceMode trace,
		ref MissingHandlerCollection missingHandlers)
	{
		if (trace == SerializationTraceMode.On)
		{
			Trace.WriteLine("* Assembly/Types:");
		}
		// The count read from the stream sizes the array directly, and each slot index becomes the
		// assembly index used by TypeReference.
		AssemblyEntry[] assemblies = new AssemblyEntry[reader.ReadCollectionCount()];
		for (int assembly = 0; assembly < assemblies.Length; ++assembly)
		{
			string fullName = reader.ReadUniqueString();
			uint verCheck = reader.Read7BitEncodedUInt32();
			if (trace == SerializationTraceMode.On)
			{
				Trace.WriteLine("\tAssembly " + assembly + ": " + fullName + " version: " + verCheck);
			}
			TypeHandlerEntry[] types = new TypeHandlerEntry[reader.ReadCollectionCount()];
			for (int type = 0; type < types.Length; ++type)
			{
				string typeName = reader.ReadUniqueString();
				if (trace == SerializationTraceMode.On)
				{
					Trace.WriteLine("\t\tType " + type + ": " + typeName);
				}
				// SerializationManager handlers take precedence; the stream processor is asked
				// only when that lookup returns null.
				ISerializationHandler handler = SerializationManager.FindHandlerByName(fullName, typeName);
				if (handler == null)
				{
					handler = streamProcessor.FindHandlerByName(fullName, typeName);
				}
				if (trace == SerializationTraceMode.On && handler == null)
				{
					Trace.WriteLine("Failed to find ISerializationHandler for " + typeName);
				}
				if (handler == null)
				{
					// Created lazily, so the collection stays null when every type resolves; an
					// existing collection passed by the caller is appended to.
					if (missingHandlers == null)
					{
						missingHandlers = new MissingHandlerCollection();
					}
					missingHandlers.Add(new MissingHandler(fullName, typeName));
				}
				// The entry is stored even with a null handler so type indices keep matching the
				// indices the writer assigned.
				types[type] = new TypeHandlerEntry(typeName, handler);
			}
			assemblies[assembly] = new AssemblyEntry(fullName, verCheck, types);
		}
		return assemblies;
	}

	public static void WriteAll(AssemblyEntry[] assemblies, Writer writer, SerializationTraceMode trace)
	{
		#region Header
		WriteHeader(writer, (uint) assemblies.Length, trace);
		#endregion // Header
		for (int assembly = 0; assembly < assemblies.Length; ++assembly)
		{
			AssemblyEntry data = assemblies[assembly];
			TypeHandlerEntry[] types = data.Types;
			#region Assembly
			WriteAssembly(writer, data.AssemblyName, data.Version, (uint) types.Length, assembly, trace);
			#endregion // Assembly
			for (int i = 0; i < types.Length; ++i)
			{
				#region Type
				// Only the type name (Key) is written; handlers are resolved again on read.
				WriteType(writer, types[i].Key, i, trace);
				#endregion // Type
			}
		}
	}

	#region Write
	private static void WriteHeader(Writer writer, uint assemblyCount, SerializationTraceMode trace)
	{
		if (trace == SerializationTraceMode.On)
		{
			Trace.WriteLine("* Assembly/Types:");
		}
		writer.WriteCollectionCount(assemblyCount);
	}

	private static void WriteAssembly(Writer writer, string fullName, uint verCheck, uint typeCount, int assembly,
		SerializationTraceMode trace)
	{
		// Order matches ReadAll: name, version, then the type count that precedes the type names.
		writer.WriteUniqueString(fullName);
		writer.Write7BitEncodedUInt32(verCheck);
		writer.WriteCollectionCount(typeCount);
		if (trace == SerializationTraceMode.On)
		{
			Trace.WriteLine("\tAssembly " + assembly + ": " + fullName + " version: " + verCheck);
		}
	}

	private static void WriteType(Writer writer, string type, int i, SerializationTraceMode trace)
	{
		writer.WriteUniqueString(type);
		if (trace == SerializationTraceMode.On)
		{
			Trace.WriteLine("\t\tType " + i + ": " + type);
		}
	}
	#endregion // Write
}
