using System.Drawing;
using Belvefen.Drawing;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

/// <summary>
/// Frame drawn around one element of a multiple selection, without handles: a wide translucent
/// halo, stronger for the primary selection. Dragging the frame band moves the selection.
/// </summary>
internal class ElementFrameAdornment : Adorner
{
	/// <summary>
	/// Halo of the primary selection (and of the selected point of a point editor).
	/// </summary>
	public static readonly Color SelectedHaloColor = Color.FromArgb(128, 123, 167, 255);

	/// <summary>
	/// Halo of the other selected elements (and of the last selected point of a point editor).
	/// </summary>
	public static readonly Color LastSelectedHaloColor = Color.FromArgb(128, 198, 198, 227);

	private const float HaloWidth = 5f;

	private static readonly Pen primaryPen = new Pen(SelectedHaloColor, HaloWidth);
	private static readonly Pen secondaryPen = new Pen(LastSelectedHaloColor, HaloWidth);

	private readonly bool primary;

	public ElementFrameAdornment(Element element, bool primary)
		: base(element, DesignerView.GetElementBounds(element))
	{
		this.primary = primary;
	}

	public bool IsPrimary()
	{
		return primary;
	}

	/// <summary>
	/// The frame plus half the halo width, and one more pixel right and bottom where DrawRectangle
	/// paints past Width and Height.
	/// </summary>
	public override Rectangle GetBounds()
	{
		Rectangle r = bounds;
		r.Inflate(3, 3);
		r.Width += 1;
		r.Height += 1;
		return r;
	}

	public override void Paint(Graphics graphics)
	{
		graphics.DrawRectangle(primary ? primaryPen : secondaryPen, bounds);
	}

	/// <summary>
	/// A band 3 pixels wide on each side of the frame edge is a hit on the frame.
	/// </summary>
	public override ElementKind HitTest(Point point)
	{
		Rectangle outer = bounds;
		outer.Inflate(3, 3);
		if (!outer.Contains(point))
		{
			return ElementKind.None;
		}
		Rectangle inner = bounds;
		inner.Inflate(-3, -3);
		return inner.Contains(point) ? ElementKind.None : ElementKind.Adorner;
	}
}
