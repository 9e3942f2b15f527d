using System.Collections;
using System.Collections.Generic;
using Belvefen.Drawing;

namespace Belvefen.Serialization
{
	/// <summary>
	/// The name-value pairs stored in the metadata of a VG.Net file.
	/// </summary>
	public class MetadataItemCollection : IEnumerable<MetadataItem>
	{
		readonly List<MetadataItem> items = new List<MetadataItem>();

		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		public int Count
		{
			get { return items.Count; }
		}

		/// <summary>
		/// Adds a name-value pair to the end of the collection. Neither may be null,
		/// because both are written as strings.
		/// </summary>
		public void Add(string name, string value)
		{
			Belvefen.Drawing.Check.ArgumentNotNull(name, "name");
			Belvefen.Drawing.Check.ArgumentNotNull(value, "value");
			items.Add(new MetadataItem(name, value));
		}

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		public IEnumerator<MetadataItem> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}
}
