using System;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Win32 calls for the scrolled paint and for releasing the GDI handles held by SafeNativeHandle
/// and SafeDeviceContextHandle.
/// </summary>
[SuppressUnmanagedCodeSecurity]
internal static class Native
{
	[DllImport("gdi32.dll")]
	public static extern SafeNativeHandle CreateRectRgn(int left, int top, int right, int bottom);

	/// <summary>
	/// With a null buffer, returns the size in bytes the RGNDATA needs; otherwise fills the buffer
	/// and returns nonzero on success.
	/// </summary>
	[DllImport("gdi32.dll")]
	public static extern int GetRegionData(SafeNativeHandle hrgn, int count, [Out] int[] data);

	/// <summary>
	/// Returns 0 on failure. The exposed area goes into updateRegion and its bounds into
	/// updateRect.
	/// </summary>
	[DllImport("user32.dll")]
	public static extern int ScrollWindowEx(IntPtr hwnd, int dx, int dy, ref IntRect scrollRect, ref IntRect clipRect,
		SafeNativeHandle updateRegion, out IntRect updateRect, ScrollWindowFlags flags);

	/// <summary>
	/// Returns nonzero when the object (region or bitmap) was deleted.
	/// </summary>
	[DllImport("gdi32.dll")]
	public static extern int DeleteObject(IntPtr hobject);

	[DllImport("gdi32.dll")]
	[return: MarshalAs(UnmanagedType.Bool)]
	public static extern bool DeleteDC(IntPtr hdc);
}
