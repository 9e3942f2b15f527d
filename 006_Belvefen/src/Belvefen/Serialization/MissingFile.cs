namespace Belvefen.Serialization
{
	/// <summary>
	/// Describes a file named in a VG.Net stream that could not be found.
	/// Set <see cref="ReplacementName"/> to have <see cref="Serializer.Repair(string, MissingHandlerCollection, MissingFileCollection)"/>
	/// rename the file in the stream.
	/// </summary>
	public class MissingFile
	{
		readonly string name;
		string replacementName;

		/// <summary>
		/// Initializes a new instance of the <see cref="MissingFile"/> class.
		/// </summary>
		/// <param name="name">The file name, as stored in the stream.</param>
		public MissingFile(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// Gets the file name, as stored in the stream.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets or sets the file name to write in place of <see cref="Name"/> on repair.
		/// Null or empty leaves the name unchanged.
		/// </summary>
		public string ReplacementName
		{
			get { return replacementName; }
			set { replacementName = value; }
		}
	}
}
