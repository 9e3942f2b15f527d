/*
 * Orders boxed Color values by their Name using an ordinal, case-sensitive string comparison.
 * Nulls sort first, and any non-null argument that is not a Color throws on the cast.
 */
using System;
using System.Drawing;
using System.Collections;

internal sealed class ColorNameComparer: IComparer {
    public ColorNameComparer()
    {
    }

    public int Compare(object left, object right)
    {
        // Null sorts before any color; two nulls are equal.
        if(ReferenceEquals(left, null)) return ReferenceEquals(right, null) ? 0 : -1;
        if(ReferenceEquals(right, null)) return 1;
        var xcolor = (Color)left;
        var ycolor = (Color)right;
        return string.Compare(xcolor.Name, ycolor.Name, StringComparison.Ordinal);
    }
}
