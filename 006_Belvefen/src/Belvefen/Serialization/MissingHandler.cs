namespace Belvefen.Serialization
{
	/// <summary>
	/// Describes a type in a VG.Net stream for which no <see cref="ISerializationHandler"/> was found.
	/// Set <see cref="ReplacementType"/> to have <see cref="Serializer.Repair(string, MissingHandlerCollection, MissingFileCollection)"/>
	/// rename the type in the stream.
	/// </summary>
	public class MissingHandler
	{
		readonly string assembly;
		readonly string type;
		string replacementType;

		/// <summary>
		/// Initializes a new instance of the <see cref="MissingHandler"/> class.
		/// </summary>
		/// <param name="assembly">The simple name of the assembly, as stored in the stream.</param>
		/// <param name="type">The "Namespace.ClassName" of the type, as stored in the stream.</param>
		public MissingHandler(string assembly, string type)
		{
			this.assembly = assembly;
			this.type = type;
		}

		/// <summary>
		/// Gets the simple name of the assembly, as stored in the stream.
		/// </summary>
		public string Assembly
		{
			get { return assembly; }
		}

		/// <summary>
		/// Gets the "Namespace.ClassName" of the type, as stored in the stream.
		/// </summary>
		public string Type
		{
			get { return type; }
		}

		/// <summary>
		/// Gets or sets the type name to write in place of <see cref="Type"/> on repair.
		/// Null or empty leaves the type unchanged.
		/// </summary>
		public string ReplacementType
		{
			get { return replacementType; }
			set { replacementType = value; }
		}
	}
}
