/*
 * Describes one cached path gradient texture by its shape, offset and fill, and holds its texture
 * brush entry only weakly. SortKey orders entries through IComparable, and GetProbe supplies a
 * per-thread entry that carries only a sort key for searching that order. Hash mixes the fill's
 * hash with the shape kind, and Matches compares shape, offset and fill. Dispose and Detach both
 * call GradientCache.Release and dispose the fill, but only Dispose also disposes a live brush
 * entry.
 */
using System;
using System.Drawing;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

/// <summary>
/// A cached path gradient texture, identified by its shape, offset and fill.
/// </summary>
internal sealed class GradientCacheEntry : IDisposable, IComparable
{
	[ThreadStatic]
	static GradientCacheEntry probe;

	readonly ShapeGeometry shape;
	readonly Vector offset;
	PathGradientFill fill;
	WeakReference brushEntry;

	public readonly uint Hash;
	public float SortKey;

	public GradientCacheEntry(ShapeGeometry shape, Vector offset, PathGradientFill fill)
	{
		shape.EnsureUnshared();
		this.shape = shape;
		this.offset = offset;
		this.fill = fill;
		// Starts with no target, so IsCollected reports true until CreateBrushEntry sets one.
		brushEntry = new WeakReference(null);
		this.SortKey = ComputeSortKey(shape, offset);
		this.Hash = ComputeHash(shape, fill);
	}

	GradientCacheEntry()
	{
	}

	/// <summary>
	/// Example: offset (3, 4) and bounds 10 by 20 give 3 + 4 + 10 + 20 = 37. Different shapes can
	/// share a key, so Matches is still needed to tell them apart.
	/// </summary>
	public static float ComputeSortKey(ShapeGeometry shape, Vector offset)
	{
		FSize size = shape.GetBounds().Size;
		return offset.X + offset.Y + size.Width + size.Height;
	}

	public static uint ComputeHash(ShapeGeometry shape, PathGradientFill fill)
	{
		// seeded with the FNV-1a offset basis
		return ChainedHashTable.FinalizeHash(ChainedHashTable.MixHash(fill.ComputeHash(2166136261u), shape.Kind));
	}

	/// <summary>
	/// Gets a per-thread entry used only to search by sort key.
	/// </summary>
	public static GradientCacheEntry GetProbe(float sortKey)
	{
		// Each thread gets its own probe, created here on first use. It is built with the private
		// constructor, so only SortKey is set.
		if (probe == null)
			probe = new GradientCacheEntry();
		probe.SortKey = sortKey;
		return probe;
	}

	public void Dispose()
	{
		GradientCache.Release(this);
		TextureBrushEntry entry = brushEntry.Target as TextureBrushEntry;
		if (entry != null)
		{
			brushEntry.Target = null;
			entry.Dispose();
		}
		if (fill != null)
		{
			fill.Dispose();
			fill = null;
		}
	}

	public TextureBrushEntry GetBrushEntry()
	{
		return brushEntry.Target as TextureBrushEntry;
	}

	public TextureBrushEntry CreateBrushEntry(Bitmap bitmap)
	{
		TextureBrushEntry entry = new TextureBrushEntry(this, bitmap);
		brushEntry.Target = entry;
		return entry;
	}

	public FSize GetSize()
	{
		return shape.GetBounds().Size;
	}

	public FRectangle GetBounds()
	{
		return shape.GetBounds();
	}

	/// <summary>
	/// True when no entry was ever set, when the entry was collected, or after Dispose or Detach
	/// cleared the target.
	/// </summary>
	public bool IsCollected()
	{
		return !brushEntry.IsAlive;
	}

	public bool Matches(ShapeGeometry otherShape, Vector otherOffset, PathGradientFill otherFill)
	{
		if (!shape.MatchesShape(otherShape) || !ShapeGeometry.AreClose(offset, otherOffset))
			return false;
		return fill.Equivalent(otherFill);
	}

	public void Detach()
	{
		GradientCache.Release(this);
		brushEntry.Target = null;
		if (fill != null)
		{
			fill.Dispose();
			fill = null;
		}
	}

	/// <summary>
	/// Compares SortKey only, so two different entries with equal keys return 0.
	/// </summary>
	int IComparable.CompareTo(object obj)
	{
		GradientCacheEntry other = obj as GradientCacheEntry;
		if (this.SortKey > other.SortKey)
			return 1;
		if (this.SortKey < other.SortKey)
			return -1;
		return 0;
	}
}
