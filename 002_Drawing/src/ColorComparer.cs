/*
 * Orders boxed System.Drawing.Color values for non-generic sorting by alpha, then hue, then
 * saturation, then brightness, each ascending. Equal colors, and colors that tie on all four keys,
 * compare as 0.
 */
using System.Collections;
using System.Drawing;

internal sealed class ColorComparer : IComparer
{
    public ColorComparer()
    { }

    public int Compare(object x, object y)
    {

        // Two nulls return 0; a single null sorts first.
        if (x == null) return y == null ? 0 : -1;
        if (y == null) return 1;
        // Passing a non-null argument that is not a boxed Color throws InvalidCastException at
        // this unboxing cast.
        var first = (System.Drawing.Color)x;
        var second = (System.Drawing.Color)y;
        if (first == second) return 0;
        if (first.A < second.A) return -1;
        if (first.A > second.A) return 1;
        if (first.GetHue() < second.GetHue()) return -1;
        if (first.GetHue() > second.GetHue()) return 1;
        if (first.GetSaturation() < second.GetSaturation()) return -1;
        if (first.GetSaturation() > second.GetSaturation()) return 1;
        if (first.GetBrightness() < second.GetBrightness()) return -1;
        if (first.GetBrightness() > second.GetBrightness()) return 1;
        return 0;
    }
}
