namespace Belvefen.Serialization
{
	/// <summary>
	/// Base class for serialization handlers of reference types: by default nothing is mandatory
	/// and no optional property is recognized.
	/// </summary>
	public abstract class ObjectSerializationHandler : ISerializationHandler
	{
		/// <summary>
		/// Initializes a new instance of the ObjectSerializationHandler class.
		/// </summary>
		protected ObjectSerializationHandler()
		{
		}

		/// <summary>
		/// Writes the values that <see cref="Create"/> reads back. Writes nothing by default.
		/// </summary>
		public virtual void SaveMandatoryProperties(Writer writer, object value)
		{
		}

		/// <summary>
		/// Writes the named properties whose values differ from their defaults. Writes nothing by default.
		/// </summary>
		public virtual void SaveOptionalProperties(OptionalWriter writer, object value)
		{
		}

		/// <summary>
		/// Reads the mandatory properties and creates the instance.
		/// </summary>
		public abstract object Create(Reader reader);

		/// <summary>
		/// Reads the value of the named property into the specified instance.
		/// Returns false by default: the name is not recognized.
		/// </summary>
		public virtual bool RestoreOptionalProperty(Reader reader, object value, string name)
		{
			return false;
		}
	}
}
