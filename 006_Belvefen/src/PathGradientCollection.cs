/*
 * Sorted list of gradient cache entries for one hash slot, ordered by a key taken from shape and
 * centre. Acquire binary-searches that key, checks entries with the same key and then neighbours
 * whose key differs by at most 2, and inserts a new entry at the sorted position if none matches.
 * Collected entries met along the way trigger a sweep before it returns.
 */
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

// A sorted list of gradient cache entries sharing the same hash.
internal sealed class PathGradientCollection : ObjectCollection
{
	/// <summary>
	/// Shared by every collection. A scan sets it when it meets a collected entry, and the sweep in
	/// Acquire clears it.
	/// </summary>
	private static bool s_HasDeadEntries;

	public PathGradientCollection()
	{
	}

	public void MergeFrom(PathGradientCollection other)
	{
		bool added = false;
		foreach (GradientCacheEntry entry in other)
		{
			if (entry.GetBrushEntry() != null)
			{
				Add(entry);
				added = true;
			}
		}
		if (added)
			Sort();
	}

	public bool RemoveEntry(GradientCacheEntry entry)
	{
		return Remove(entry);
	}

	public GradientCacheEntry Acquire(ShapeGeometry shape, Vector center, PathGradientFill fill)
	{
		GradientCacheEntry created = null;
		float key = GradientCacheEntry.ComputeSortKey(shape, center);
		int index = BinarySearchItem(GradientCacheEntry.GetProbe(key));
		int lower = -1;
		int upper = Count + 1;

		try
		{
			if (index >= 0)
			{
				for (int i = index; i >= 0; i--)
				{
					GradientCacheEntry entry = this[i];
					if (key != entry.SortKey)
						break;
					lower = i;
					if (entry.IsCollected())
						s_HasDeadEntries = true;
					else if (entry.Matches(shape, center, fill))
						return entry;
				}

				for (int i = index + 1; i < Count; i++)
				{
					GradientCacheEntry entry = this[i];
					if (key != entry.SortKey)
						break;
					upper = i;
					if (entry.IsCollected())
						s_HasDeadEntries = true;
					else if (entry.Matches(shape, center, fill))
						return entry;
				}
			}

			if (index < 0)
			{
				// No exact key: with keys 1, 4, 6 and key 5 the search gives ~2. So index is 2,
				// the neighbour scans start at 1 and 2, and a new entry goes in at 2.
				index = ~index;
				lower = index - 1;
				upper = index;
			}

			for (int i = lower; i >= 0; i--)
			{
				GradientCacheEntry entry = this[i];
				float delta = key - entry.SortKey;
				if (delta > 2f)
					break;
				if (entry.IsCollected())
					s_HasDeadEntries = true;
				else if (delta != 0f && entry.Matches(shape, center, fill))
					return entry;
			}

			for (int i = upper; i < Count; i++)
			{
				GradientCacheEntry entry = this[i];
				float delta = entry.SortKey - key;
				if (delta > 2f)
					break;
				if (entry.IsCollected())
					s_HasDeadEntries = true;
				else if (delta != 0f && entry.Matches(shape, center, fill))
					return entry;
			}

			// The entry keeps a clone of the fill, not the caller's instance.
			created = new GradientCacheEntry(shape, center, (PathGradientFill)fill.Clone());
			Insert(index, created);
			return created;
		}
		finally
		{
			if (s_HasDeadEntries)
			{
				// Walking backwards lets RemoveAt run without skipping entries, and the entry just
				// created is never removed.
				for (int i = Count - 1; i >= 0; i--)
				{
					GradientCacheEntry entry = this[i];
					if (!object.ReferenceEquals(entry, created) && entry.IsCollected())
						RemoveAt(i);
				}
				s_HasDeadEntries = false;
			}
		}
	}

	private GradientCacheEntry this[int index]
	{
		get { return (GradientCacheEntry)GetObjectAt(index); }
	}
}
