/*
 * Process-wide cache of fonts keyed by face name, size and a packed unit/style byte. GetFont
 * hashes that key, walks the hash chain until it finds a matching entry or an empty slot, and on a
 * miss creates the font and stores it there. Clear2 disposes every cached font, including fonts
 * already handed out, and then empties the table.
 */
using System.Drawing;
using Belvefen.Drawing.Styles;

// Caches the fonts created for text appearances.
internal sealed class FontCache : ChainedHashTable
{
	private static readonly FontCache s_Instance = new FontCache(6);

	private FontCache(int sizeBits)
		: base(sizeBits)
	{
	}

	public static Font GetFont(TextAppearance appearance)
	{
		return s_Instance.FindOrCreateFont(appearance);
	}

	public static void Clear2()
	{
		s_Instance.DisposeFonts();
	}

	protected override ChainedHashTable CreateTable(int sizeBits)
	{
		return new FontCache(sizeBits);
	}

	protected override bool ValuesMatch(object a, object b)
	{
		return false;
	}

	protected override bool IsEntryLive(object value)
	{
		return true;
	}

	private Font FindOrCreateFont(TextAppearance appearance)
	{
		string faceName = appearance.GetFaceNameOrDefault();
		float size = appearance.Size;
		// The unit goes in the high nibble and the style in the low one: unit 3 with style 1 gives
		// 3<<4|1 = 49. Keys stay distinct only while both values are below 16.
		byte style = (byte)((int)appearance.SizeUnit << 4 | (int)appearance.FontStyle);

		uint hash = HashString(faceName);
		hash = MixFloat(hash, size);
		hash = MixByte(hash, style);
		hash = FinalizeHash(hash);

		FontEntry entry;
		int index = -1;
		// Each probe resumes from the previous index, so colliding entries with a different key
		// are skipped until a match or an empty slot turns up.
		do
		{
			index = FindOrAddFrom(hash, index);
			entry = (FontEntry)GetValueAt(index);
		}
		while (entry != null && !entry.Matches(faceName, size, style));

		if (entry == null)
		{
			entry = new FontEntry(faceName, size, style, appearance.ToFont());
			SetValueAt(index, entry);
		}

		return entry.Font;
	}

	private void DisposeFonts()
	{
		for (int i = 0; i < Capacity(); i++)
		{
			FontEntry entry = (FontEntry)GetValueAt(i);
			if (entry != null)
				entry.Font.Dispose();
		}

		base.Clear();
	}

	private sealed class FontEntry
	{
		public readonly string FaceName;
		public readonly float Size;
		public readonly byte Style;
		public readonly Font Font;

		public FontEntry(string faceName, float size, byte style, Font font)
		{
			FaceName = faceName;
			Size = size;
			Style = style;
			Font = font;
		}

		public bool Matches(string faceName, float size, byte style)
		{
			return Size == size && Style == style && FaceName == faceName;
		}
	}
}
