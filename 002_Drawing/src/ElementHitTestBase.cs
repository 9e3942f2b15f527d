using Belvefen.Drawing;
using Point = System.Drawing.Point;

/// <summary>
/// Base for renderer items that point at one Element; the element can be set only by this class and
/// its subclasses.
/// </summary>
internal abstract class ElementHitTestBase : ItemRendererBase
{
    private Element element;

    protected ElementHitTestBase(Element element)
    {
        SetElement(element);
    }

    public Element GetElement()
    {
        return element;
    }

    protected void SetElement(Element value)
    {
        element = value;
    }

    /// <summary>
    /// By default every point gives None; subclasses override this to report which part was
    /// hit.
    /// </summary>
    public virtual ElementKind HitTest(Point point)
    {
        return ElementKind.None;
    }
}
