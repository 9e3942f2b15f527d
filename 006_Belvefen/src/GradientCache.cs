/*
 * Process-wide cache of path gradient entries. The shape and fill choose a hash slot, each slot
 * holds a PathGradientCollection, and that collection picks or creates the entry by centre. A slot
 * whose collection is empty counts as dead, and duplicate slots are merged rather than kept
 * separate.
 */
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

// Caches path gradients by shape and fill.
internal sealed class GradientCache : ChainedHashTable
{
	private static readonly GradientCache s_Instance = new GradientCache(6);

	private GradientCache(int sizeBits)
		: base(sizeBits)
	{
	}

	public static void Release(GradientCacheEntry entry)
	{
		s_Instance.Remove(entry.Hash, entry);
	}

	public static GradientCacheEntry Acquire(ShapeGeometry shape, Vector center, PathGradientFill fill)
	{
		return s_Instance.Lookup(shape, center, fill);
	}

	protected override ChainedHashTable CreateTable(int sizeBits)
	{
		return new GradientCache(sizeBits);
	}

	protected override bool ValuesMatch(object a, object b)
	{
		// Removes entry b from collection a and reports a match only once the collection is empty,
		// so a match means the slot has no entries left.
		PathGradientCollection list = a as PathGradientCollection;
		GradientCacheEntry entry = b as GradientCacheEntry;
		list.RemoveEntry(entry);
		return list.Count == 0;
	}

	private GradientCacheEntry Lookup(ShapeGeometry shape, Vector center, PathGradientFill fill)
	{
		uint hash = GradientCacheEntry.ComputeHash(shape, fill);
		int index = FindOrAdd(hash);
		PathGradientCollection list = GetValueAt(index) as PathGradientCollection;
		if (list == null)
		{
			list = new PathGradientCollection();
			SetValueAt(index, list);
		}
		return list.Acquire(shape, center, fill);
	}

	protected override bool IsEntryLive(object value)
	{
		return ((PathGradientCollection)value).Count > 0;
	}

	protected override bool ReplaceOnDuplicate()
	{
		return true;
	}

	protected override object CombineValues(object a, object b)
	{
		// A missing or empty second collection leaves the first as it is. Otherwise, the entries
		// of the second that still hold a brush are merged into the first.
		PathGradientCollection first = a as PathGradientCollection;
		PathGradientCollection second = b as PathGradientCollection;
		if (second == null || second.Count == 0)
			return first;
		if (first == null)
			return second;
		first.MergeFrom(second);
		return first;
	}
}
