namespace Belvefen.Serialization
{
	/// <summary>
	/// The 4-byte words written before values in <see cref="SerializationDiagnosticMode.On"/>,
	/// so a Reader can check that it reads the kind of value that was written.
	/// Each is four ASCII letters, read as a little-endian UInt32.
	/// </summary>
	internal enum Marker : uint
	{
		/// <summary>"REF1": an object ID.</summary>
		Reference = 0x31464552,

		/// <summary>"FIL1": a file name index.</summary>
		FileReference = 0x314C4946,

		/// <summary>"CNT1": a count.</summary>
		CollectionCount = 0x31544E43,

		/// <summary>"TYP1": a type reference.</summary>
		TypeMetadata = 0x31505954
	}
}
