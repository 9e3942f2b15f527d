using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

/// <summary>
/// Scene node that pushes a fill for its subtree while it is drawn and pops it when finished.
/// </summary>
internal sealed class FillElement : StyledDrawable
{
	public FillElement()
	{
	}

	private FillElement(FillElement pattern) : base(pattern)
	{
	}

	protected internal override int GetKind()
	{
		return 4;
	}

	public new Fill GetFill()
	{
		return (Fill)appearance;
	}

	public void SetFill(Fill fill)
	{
		base.SetAppearance(fill);
	}

	public override LinkedNode Duplicate()
	{
		return new FillElement(this);
	}

	protected override void Draw(DrawContext context)
	{
	}

	protected override void Render(DrawContext context)
	{
	}

	/// <summary>
	/// Push and pop both test appearance, so the pair stays balanced as long as the fill does
	/// not change between them.
	/// </summary>
	protected override void DrawBase(DrawContextBase context)
	{
		if (appearance != null)
			context.ValidateAppearance(GetFill());
	}

	protected override void Finish(DrawContext context)
	{
		if (appearance != null) 
			context.PopFill();
	}
}
