/*
 * Keeps a PathInterpolator for the attached element when it is a Shape and leaves it null
 * otherwise; it is invalidated when the path, the offset or the store visibility changes.
 */
using Belvefen.Drawing;

internal sealed class PathInterpolatorElement : ElementLinkedNode
{
	private PathInterpolator m_pathInterpolator;

	protected internal override int GetKind()
	{
		return 18;
	}

	public PathInterpolator GetInterpolator()
	{
		return m_pathInterpolator;
	}

	public override LinkedNode Duplicate()
	{
		// The copy has no interpolator until an element is attached.
		return new PathInterpolatorElement();
	}

	protected override void OnElementChanged()
	{
		Shape shape = GetElement() as Shape;
		if (shape !=  null) m_pathInterpolator = new PathInterpolator(shape);
	}

	internal override void OnChange(ChangeKind kind)
	{
		if (kind == ChangeKind.PathAltered 
			|| kind == ChangeKind.InvisibleFromStore 
			|| kind == ChangeKind.OffsetAltered)
		{
			if (m_pathInterpolator != null) m_pathInterpolator.Invalidate();
		}
	}
}
