/*
 * Holds up to four texture brush entries for an element, one per slot (stroke, fill, text stroke,
 * text fill), and hands them out or drops them. Layout registers this node as the draw context's
 * cache property and Arrange clears it, so drawing between those calls can reach the entries.
 * SetEntry adds a reference to each entry it stores, ReleaseEntry releases an entry's bitmap, and
 * TakeBitmap removes the entry from its slot before calling Release on it.
 */
using System.Drawing;
using Belvefen.Drawing;

/// <summary>
/// A property node that keeps the texture brush entries of an element by slot.
/// </summary>
internal sealed class BitmapCache : LinkedNode
{
	TextureBrushEntry strokeEntry;
	TextureBrushEntry fillEntry;
	TextureBrushEntry textStrokeEntry;
	TextureBrushEntry textFillEntry;

	public BitmapCache()
	{
	}

	/// <summary>
	/// Clears the caller's field through ref after releasing, so a second call on the same slot
	/// finds null and does nothing.
	/// </summary>
	static void ReleaseEntry(ref TextureBrushEntry entry)
	{
		if (entry == null)
			return;
		entry.ReleaseBitmap();
		entry = null;
	}

	public override void Dispose()
	{
		ReleaseAll();
	}

	void ReleaseAll()
	{
		ReleaseEntry(ref strokeEntry);
		ReleaseEntry(ref fillEntry);
		ReleaseEntry(ref textStrokeEntry);
		ReleaseEntry(ref textFillEntry);
	}

	/// <summary>
	/// The slot is emptied before Release, so this node no longer holds the entry. Any slot not
	/// matched below falls to the stroke slot, as in GetEntry and SetEntry.
	/// </summary>
	internal Bitmap TakeBitmap(BitmapSlot slot)
	{
		TextureBrushEntry entry;
		switch (slot)
		{
			case BitmapSlot.Fill:
				entry = fillEntry;
				fillEntry = null;
				break;
			case BitmapSlot.TextFill:
				entry = textFillEntry;
				textFillEntry = null;
				break;
			case BitmapSlot.TextStroke:
				entry = textStrokeEntry;
				textStrokeEntry = null;
				break;
			default:
				entry = strokeEntry;
				strokeEntry = null;
				break;
		}
		if (entry == null)
			return null;
		return entry.Release();
	}

	protected internal override int GetKind()
	{
		return 17;
	}

	internal GradientCacheEntry GetCacheEntry(BitmapSlot slot)
	{
		TextureBrushEntry entry = GetEntry(slot);
		if (entry == null)
			return null;
		return entry.GetOwner();
	}

	TextureBrushEntry GetEntry(BitmapSlot slot)
	{
		switch (slot)
		{
			case BitmapSlot.Fill:
				return fillEntry;
			case BitmapSlot.TextFill:
				return textFillEntry;
			case BitmapSlot.TextStroke:
				return textStrokeEntry;
			default:
				return strokeEntry;
		}
	}

	internal void SetEntry(BitmapSlot slot, TextureBrushEntry entry)
	{
		switch (slot)
		{
			case BitmapSlot.Fill:
				fillEntry = entry;
				break;
			case BitmapSlot.TextFill:
				textFillEntry = entry;
				break;
			case BitmapSlot.TextStroke:
				textStrokeEntry = entry;
				break;
			default:
				strokeEntry = entry;
				break;
		}
		entry.AddRef();
	}

	/// <summary>
	/// The copy starts with every slot empty and shares no entries with this node.
	/// </summary>
	public override LinkedNode Duplicate()
	{
		return new BitmapCache();
	}

	internal override void Refresh()
	{
		ReleaseAll();
	}

	protected override void Layout(DrawContext context)
	{
		context.SetCacheProperty(this);
	}

	protected override void Arrange(DrawContext context)
	{
		context.SetCacheProperty(null);
	}
}
