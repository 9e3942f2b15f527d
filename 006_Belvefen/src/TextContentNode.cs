/*
 * Node carrying a text string with integer and float bounds. Layout registers it as the context's
 * text layout property and Arrange resets that property, both only for non-empty text. SetText
 * turns null into an empty string and raises a Metrics change only when the text differs.
 */
using Belvefen.Drawing;

/// <exclude/>
internal sealed class TextContentNode : ElementLinkedNode
{
	private string m_text;
	private System.Drawing.Rectangle	m_textRectangle;
	private FRectangle	m_fTextRectangle;

	public TextContentNode() : base()
	{
		m_text = "";
	}

	private TextContentNode(TextContentNode original)
	{
		// The copy takes only the text; both bounds start at their defaults.
		m_text = original.m_text;
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected internal override int GetKind()
	{
		return 14;
	}

	public string GetText()
	{
		return m_text;
	}

	public void SetText(string value)
	{
		if (value == null)
		{
			value = "";
		}
		if (m_text == value)
		{
			return;
		}
		m_text = value;
		base.NotifyChange(ChangeKind.Metrics);
	}

	public new System.Drawing.Rectangle GetElement()
	{
		return m_textRectangle;
	}

	public void SetBounds(System.Drawing.Rectangle value)
	{
		m_textRectangle = value;
	}

	public FRectangle GetFloatBounds()
	{
		return m_fTextRectangle;
	}

	public void SetFloatBounds(FRectangle value)
	{
		m_fTextRectangle = value;
	}

	public override LinkedNode Duplicate() { return new TextContentNode(this); }

	/// <summary>
	/// Reset clears only the text, leaving both bounds as they were.
	/// </summary>
	public override void Reset()
	{
		m_text = "";
	}

	protected override void Layout(DrawContext dc)
	{
		if (m_text.Length != 0)
		{
			dc.SetTextLayoutProperty(this);
		}
	}

	protected override void Arrange(DrawContext dc)
	{
		if (m_text.Length != 0)
		{
			dc.ResetTextProperty();
		}
	}
}
