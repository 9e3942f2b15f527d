using System.Drawing;
using System.Drawing.Drawing2D;
using Belvefen.Drawing;
using Rectangle = System.Drawing.Rectangle;

/// <summary>
/// Dashed frame around the active group while its elements are edited; it is not hit tested.
/// </summary>
internal sealed class GroupFrameAdornment : ElementHitTestBase
{
	private static readonly Pen framePen = new Pen(Color.FromArgb(160, SystemColors.Highlight), 1f)
	{
		DashStyle = DashStyle.Dash
	};

	private Rectangle bounds;

	public GroupFrameAdornment(Group group) : base(group)
	{
		bounds = DesignerView.GetElementBounds(group);
		// Two pixels of space between the group's content and the frame.
		bounds.Inflate(2, 2);
	}

	public override Rectangle GetBounds()
	{
		return new Rectangle(bounds.X, bounds.Y, bounds.Width + 1, bounds.Height + 1);
	}

	public override void Resize(int x, int y)
	{
		bounds.Offset(x, y);
	}

	public override void Paint(Graphics graphics)
	{
		graphics.DrawRectangle(framePen, bounds);
	}
}
