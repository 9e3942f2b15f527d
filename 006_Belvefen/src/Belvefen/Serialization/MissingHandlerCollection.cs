using System.Collections;
using System.Collections.Generic;

namespace Belvefen.Serialization
{
	/// <summary>
	/// Lists the types without an ISerializationHandler found while reading a VG.Net stream.
	/// </summary>
	public class MissingHandlerCollection : IEnumerable<MissingHandler>
	{
		/// <summary>
		/// An empty collection, used where none was given. Do not add to it.
		/// </summary>
		internal static readonly MissingHandlerCollection Empty = new MissingHandlerCollection();

		readonly List<MissingHandler> items = new List<MissingHandler>();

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
		public void Add(MissingHandler item)
		{
			items.Add(item);
		}

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		public IEnumerator<MissingHandler> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}
}
