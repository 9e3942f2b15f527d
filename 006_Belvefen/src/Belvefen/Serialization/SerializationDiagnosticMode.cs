namespace Belvefen.Serialization
{
	/// <summary>
	/// Specifies whether a VG.Net stream carries a marker word before each reference, count,
	/// file name and type, so a reader can check that it reads each value as it was written.
	/// </summary>
	public enum SerializationDiagnosticMode
	{
		/// <summary>
		/// No markers are written. The file header stores this as 0.
		/// </summary>
		Off,

		/// <summary>
		/// Markers are written and checked. The file header stores this as 1.
		/// </summary>
		On
	}
}
