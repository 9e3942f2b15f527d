/*
 * Drawable node that holds a TextAppearance as its appearance: DrawBase passes it to the context's
 * ValidateAppearance and Finish pops the text appearance, each only when an appearance is set.
 * Rescale scales its coordinates, and Duplicate copies through the base copy constructor.
 */
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

/// <exclude/>
internal sealed class TextAppearanceNode : StyledDrawable
{
	public TextAppearanceNode() : base()
	{
	}

	private TextAppearanceNode(TextAppearanceNode original) : base(original)
	{
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected internal override int GetKind()
	{
		return 13;
	}

	public new TextAppearance GetFill()
	{
		// The cast requires the appearance to be a TextAppearance, as set through SetTextStyle.
		return (TextAppearance) appearance;
	}

	public void SetTextStyle(TextAppearance value)
	{
		base.SetAppearance(value);
	}

	public override LinkedNode Duplicate() { return new TextAppearanceNode(this); }

	protected internal override void Rescale(Scaling sc)
	{
		if (appearance == null)
		{
			return;
		}
		GetFill().ScaleCoordinates(sc);
	}

	protected override void DrawBase(DrawContextBase dc)
	{
		if (appearance != null)
		{
			dc.ValidateAppearance(GetFill());
		}
	}

	protected override void Finish(DrawContext dc)
	{
		if (appearance != null)
		{
			dc.PopTextAppearance();
		}
	}
}
