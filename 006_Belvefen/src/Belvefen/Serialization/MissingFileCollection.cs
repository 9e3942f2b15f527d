using System.Collections;
using System.Collections.Generic;

namespace Belvefen.Serialization
{
	/// <summary>
	/// Lists the files named in a VG.Net stream that could not be found.
	/// </summary>
	public class MissingFileCollection : IEnumerable<MissingFile>
	{
		/// <summary>
		/// An empty collection, used where none was given. Do not add to it.
		/// </summary>
		internal static readonly MissingFileCollection Empty = new MissingFileCollection();

		readonly List<MissingFile> items = new List<MissingFile>();

		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		public int Count
		{
			get { return items.Count; }
		}

		/// <summary>
		/// Adds an item to the end of the collection.
		/// </summary>
		public void Add(MissingFile item)
		{
			items.Add(item);
		}

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		public IEnumerator<MissingFile> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}
}
