/*
 * Property node that owns an Appearance for its element. The copy constructor clones the source's
 * appearance, Dispose disposes it, and Refresh releases its cached image. SetAppearance detaches
 * the old appearance, attaches the new one to the element and reports an Appearance change;
 * OnElementChanged reattaches the appearance to the new element. Layout and Arrange are sealed and
 * forward to DrawBase and Finish.
 */
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

/// <summary>
/// A property node that holds an appearance attached to the node's element.
/// </summary>
internal abstract class StyledDrawable : ElementLinkedNode
{
	protected Appearance appearance;

	protected StyledDrawable()
	{
	}

	protected StyledDrawable(StyledDrawable source)
	{
		if (source.appearance != null)
			appearance = source.appearance.Clone();
	}

	public override void Dispose()
	{
		if (appearance != null)
		{
			appearance.Dispose();
			appearance = null;
		}
	}

	internal override void Refresh()
	{
		if (appearance != null)
			appearance.ReleaseCachedImage();
	}

	protected void SetAppearance(Appearance value)
	{
		// Assigning the same instance skips the detach, attach and change notification.
		if (object.ReferenceEquals(value, appearance))
			return;

		if (appearance != null)
			appearance.AttachParent((IAppearanceParent)null);

		appearance = value;

		if (appearance != null)
			appearance.AttachParent((IAppearanceParent)GetElement());

		NotifyChange(ChangeKind.Appearance);
	}

	public void GetFill()
	{
		appearance = null;
		NotifyChange(ChangeKind.Appearance);
	}

	protected override void OnElementChanged()
	{
		if (appearance != null)
			appearance.AttachParent((IAppearanceParent)GetElement());
	}

	public override void Reset()
	{
		if (appearance != null)
			appearance.Reset();
	}

	protected sealed override void Layout(DrawContext context)
	{
		DrawBase(context);
	}

	protected sealed override void Arrange(DrawContext context)
	{
		Finish(context);
	}
}
