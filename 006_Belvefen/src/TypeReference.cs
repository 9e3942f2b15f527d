/*
 * Pair of 16-bit indices naming an assembly and a type within it; Write and the Reader constructor
 * use the same order, assembly index then type index, both 7-bit encoded.
 */
using Belvefen.Serialization;

internal struct TypeReference
{
	public ushort AssemblyIndex;
	public ushort TypeIndex;
	public TypeReference(ushort assemblyIndex, ushort typeIndex)
	{
		this.AssemblyIndex = assemblyIndex;
		this.TypeIndex = typeIndex;
	}

	public TypeReference(Reader reader)
	{
		AssemblyIndex = reader.Read7BitEncodedUInt16();
		this.TypeIndex = reader.Read7BitEncodedUInt16();
	}

	public void Write(Writer writer)
	{
		writer.Write7BitEncodedUInt16(AssemblyIndex);
		writer.Write7BitEncodedUInt16(this.TypeIndex);
	}
}
