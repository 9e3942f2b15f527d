/// <summary>
/// Holds a clip region with two rectangles, stored and returned as one frame by ClipFrameStack;
/// Empty is the all-default value.
/// </summary>
internal struct ClipFrame
{
	public static ClipFrame Empty;
	public System.Drawing.Region ClipRegion;
	public System.Drawing.Rectangle Bounds;
	public System.Drawing.Rectangle Visible;

	public ClipFrame(System.Drawing.Region clip, System.Drawing.Rectangle clipRect, System.Drawing.Rectangle invalRect)
	{
		ClipRegion = clip;
		Bounds = clipRect;
		Visible = invalRect;
	}
}
