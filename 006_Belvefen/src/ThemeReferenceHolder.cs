/*
 * Node that owns a ThemeReferenceCollection and forwards drawing passes to it: Layout and DrawBase
 * call OnAnchor, while Arrange and Finish call OnDraw. When its element changes it requires that
 * element to be a Picture and calls BeginPaint with it. Duplicate copies the references into a
 * collection presized to the original's count.
 */
using Belvefen.Drawing;

/// <exclude/>
internal sealed class ThemeReferenceHolder : ElementLinkedNode
{
	private readonly ThemeReferenceCollection m_theme;

	public ThemeReferenceHolder() : base()
	{
		m_theme = new ThemeReferenceCollection();
	}

	private ThemeReferenceHolder(ThemeReferenceHolder original)
	{
		m_theme = new ThemeReferenceCollection(original.GetThemeReferences().Count);
		original.m_theme.CopyTo(m_theme);
	}

	public override void Dispose()
	{
		// Only the collection is cleared; the holder itself stays usable.
		m_theme.Clear();
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected internal override int GetKind()
	{
		return 21;
	}

	public ThemeReferenceCollection GetThemeReferences()
	{
		return m_theme;
	}

	protected override void OnElementChanged()
	{
		Picture picture = GetElement() as Picture;
		Check.Operation(picture != null, "Parent not a Picture.");
		m_theme.BeginPaint(picture);
	}

	public override LinkedNode Duplicate() { return new ThemeReferenceHolder(this); }

	protected override void Layout(DrawContext dc)
	{
		DrawBase((DrawContextBase) dc);
	}

	protected override void Arrange(DrawContext dc)
	{
		Finish(dc);
	}

	protected override void DrawBase(DrawContextBase dc)
	{
		m_theme.OnAnchor(dc);
	}

	protected override void Finish(DrawContext dc)
	{
		m_theme.OnDraw(dc);
	}
}
