/*
 * Integer X/Y pair with sequential field layout for native interop.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal sealed class NativePoint
{
    public int X;
    public int Y;
    public NativePoint() {
        this.X = 0;
        this.Y = 0;
    }
}
