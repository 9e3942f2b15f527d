namespace Belvefen.Serialization
{
	/// <summary>
	/// A name-value pair stored in the metadata of a VG.Net file.
	/// </summary>
	public class MetadataItem
	{
		readonly string name;
		readonly string value;

		/// <summary>
		/// Initializes a new instance of the <see cref="MetadataItem"/> class.
		/// </summary>
		public MetadataItem(string name, string value)
		{
			this.name = name;
			this.value = value;
		}

		/// <summary>
		/// Gets the name of the item.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets the value of the item.
		/// </summary>
		public string Value
		{
			get { return value; }
		}
	}
}
