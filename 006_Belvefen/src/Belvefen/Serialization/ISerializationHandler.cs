namespace Belvefen.Serialization
{
	/// <summary>
	/// Saves and loads the instances of one type in a VG.Net stream.
	/// </summary>
	/// <remarks>
	/// Mandatory properties are the values that <see cref="Create"/> needs to construct an instance.
	/// Optional properties are saved by name, so a reader can skip the names it does not know.
	/// </remarks>
	public interface ISerializationHandler
	{
		/// <summary>
		/// Writes the values that <see cref="Create"/> reads back, in the same order.
		/// </summary>
		void SaveMandatoryProperties(Writer writer, object value);

		/// <summary>
		/// Writes the named properties whose values differ from their defaults.
		/// </summary>
		void SaveOptionalProperties(OptionalWriter writer, object value);

		/// <summary>
		/// Reads the mandatory properties and creates the instance.
		/// </summary>
		object Create(Reader reader);

		/// <summary>
		/// Reads the value of the named property into the specified instance.
		/// Returns false if the name is not recognized.
		/// </summary>
		bool RestoreOptionalProperty(Reader reader, object value, string name);
	}
}
