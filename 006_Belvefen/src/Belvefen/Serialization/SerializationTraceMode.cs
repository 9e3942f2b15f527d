namespace Belvefen.Serialization
{
	/// <summary>
	/// Specifies whether a <see cref="StreamProcessor"/> writes debug trace output
	/// to the .NET Trace listeners.
	/// </summary>
	public enum SerializationTraceMode
	{
		/// <summary>
		/// No trace output.
		/// </summary>
		Off,

		/// <summary>
		/// Trace output describes each value as it is written or read.
		/// </summary>
		On
	}
}
