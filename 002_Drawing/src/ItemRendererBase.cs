/*
 * Defines the bounds, paint and resize contract for item renderers and a helper that grows
 * rectangles to at least 12 by 12.
 */
using System.Drawing;

internal abstract class ItemRendererBase {
    public abstract Rectangle GetBounds();

    public abstract void Paint(Graphics graphics);

    public abstract void Resize(int width, int height);

    protected ItemRendererBase() {}

    protected static Rectangle EnsureMinimumSize(Rectangle bounds) {
        if (bounds.Width < 12) {
            // Width 5 moves X left by 3, half of 7 rounded down, and then becomes 12.
            bounds.X -= (12 - bounds.Width) / 2;
            bounds.Width = 12;
        }
        if (bounds.Height < 12) {
            bounds.Y -= (12 - bounds.Height) / 2;
            bounds.Height = 12;
        }
        return bounds;
    }
}
