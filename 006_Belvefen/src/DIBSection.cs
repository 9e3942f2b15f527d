using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using Belvefen.Drawing;
using Rectangle = System.Drawing.Rectangle;

/// <summary>
/// A 32-bit top-down device-independent bitmap selected into its own memory device context. It
/// is the off-screen buffer that a TranslucentForm is painted into and then shown from, with
/// per-pixel alpha, through UpdateLayeredWindow.
/// </summary>
[SecurityCritical]
internal sealed class DIBSection : IDisposable
{
	private const int BI_RGB = 0;
	private const int DIB_RGB_COLORS = 0;
	private const int SRCCOPY = 0x00CC0020;
	private const byte AC_SRC_OVER = 0;
	private const byte AC_SRC_ALPHA = 1;
	private const int ULW_ALPHA = 2;

	private readonly int width;
	private readonly int height;
	private SafeDeviceContextHandle hdc;
	private SafeNativeHandle bitmap;
	private IntPtr bits;
	private IntPtr previousBitmap;

	/// <summary>
	/// Creates the bitmap and its memory device context. Throws if either cannot be created.
	/// </summary>
	public DIBSection(Size size)
	{
		if (size.Width <= 0 || size.Height <= 0)
			throw new ArgumentException("Both sides of a DIB section must be positive.", "size");
		width = size.Width;
		height = size.Height;
		hdc = NativeMethods.CreateCompatibleDC(IntPtr.Zero);
		if (hdc.IsInvalid)
			throw new OutOfMemoryException("Could not create a device context for the DIB section.");
		BITMAPINFOHEADER header = new BITMAPINFOHEADER();
		header.biSize = Marshal.SizeOf(typeof(BITMAPINFOHEADER));
		header.biWidth = width;
		// A negative height makes the bitmap top-down, so row 0 is the top row as in GDI+.
		header.biHeight = -height;
		header.biPlanes = 1;
		header.biBitCount = 32;
		header.biCompression = BI_RGB;
		bitmap = NativeMethods.CreateDIBSection(hdc, ref header, DIB_RGB_COLORS, out bits, IntPtr.Zero, 0);
		if (bitmap.IsInvalid)
		{
			hdc.Dispose();
			throw new OutOfMemoryException("Could not create the DIB section.");
		}
		previousBitmap = NativeMethods.SelectObject(hdc, bitmap);
	}

	/// <summary>
	/// Whether the GDI calls behind a DIB section exist here (not under Mono on X11).
	/// </summary>
	public static bool IsAvailable()
	{
		try
		{
			new DIBSection(new Size(1, 1)).Dispose();
			return true;
		}
		catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
		{
			return false;
		}
	}

	/// <summary>
	/// The memory device context that holds the bitmap; a Graphics made from it draws into the
	/// bitmap.
	/// </summary>
	public SafeDeviceContextHandle GetHdc()
	{
		return hdc;
	}

	public int GetWidth()
	{
		return width;
	}

	public int GetHeight()
	{
		return height;
	}

	/// <summary>
	/// Copies the pixels of this bitmap, from its top-left corner, into the rectangle of the
	/// destination device context.
	/// </summary>
	public void DrawImage(SafeHandle destination, Rectangle rectangle)
	{
		NativeMethods.BitBlt(destination, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, hdc, 0, 0, SRCCOPY);
	}

	/// <summary>
	/// Shows the bitmap as the content of the layered form, with its per-pixel alpha multiplied
	/// by opacity (0 to 1). The area shown is the form's size, limited to the bitmap's size.
	/// </summary>
	public void UpdateTranslucentForm(TranslucentForm form, float opacity)
	{
		if (opacity < 0f)
			opacity = 0f;
		else if (opacity > 1f)
			opacity = 1f;
		POINT destination = new POINT(form.Left, form.Top);
		SIZE size = new SIZE(Math.Min(form.Width, width), Math.Min(form.Height, height));
		POINT source = new POINT(0, 0);
		BLENDFUNCTION blend = new BLENDFUNCTION();
		blend.BlendOp = AC_SRC_OVER;
		blend.BlendFlags = 0;
		blend.SourceConstantAlpha = (byte)Math.Round(opacity * 255f);
		blend.AlphaFormat = AC_SRC_ALPHA;
		IntPtr screen = NativeMethods.GetDC(IntPtr.Zero);
		try
		{
			NativeMethods.UpdateLayeredWindow(form.Handle, screen, ref destination, ref size, hdc, ref source, 0, ref blend, ULW_ALPHA);
		}
		finally
		{
			NativeMethods.ReleaseDC(IntPtr.Zero, screen);
		}
	}

	/// <summary>
	/// Selects the original bitmap back into the device context, then releases the bitmap and the
	/// device context.
	/// </summary>
	public void Dispose()
	{
		if (hdc == null)
			return;
		if (previousBitmap != IntPtr.Zero && !hdc.IsClosed)
			NativeMethods.SelectObject(hdc, previousBitmap);
		previousBitmap = IntPtr.Zero;
		bits = IntPtr.Zero;
		bitmap.Dispose();
		hdc.Dispose();
		bitmap = null;
		hdc = null;
	}

	[StructLayout(LayoutKind.Sequential)]
	private struct BITMAPINFOHEADER
	{
		public int biSize;
		public int biWidth;
		public int biHeight;
		public short biPlanes;
		public short biBitCount;
		public int biCompression;
		public int biSizeImage;
		public int biXPelsPerMeter;
		public int biYPelsPerMeter;
		public int biClrUsed;
		public int biClrImportant;
	}

	[StructLayout(LayoutKind.Sequential)]
	private struct POINT
	{
		public int x;
		public int y;

		public POINT(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	private struct SIZE
	{
		public int cx;
		public int cy;

		public SIZE(int cx, int cy)
		{
			this.cx = cx;
			this.cy = cy;
		}
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	private struct BLENDFUNCTION
	{
		public byte BlendOp;
		public byte BlendFlags;
		public byte SourceConstantAlpha;
		public byte AlphaFormat;
	}

	[SuppressUnmanagedCodeSecurity]
	private static class NativeMethods
	{
		[DllImport("gdi32.dll", SetLastError = true)]
		public static extern SafeDeviceContextHandle CreateCompatibleDC(IntPtr hdc);

		[DllImport("gdi32.dll", SetLastError = true)]
		public static extern SafeNativeHandle CreateDIBSection(SafeDeviceContextHandle hdc, ref BITMAPINFOHEADER pbmi, int usage, out IntPtr ppvBits, IntPtr hSection, int offset);

		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(SafeDeviceContextHandle hdc, SafeNativeHandle hgdiobj);

		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(SafeDeviceContextHandle hdc, IntPtr hgdiobj);

		[DllImport("gdi32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool BitBlt(SafeHandle hdcDest, int xDest, int yDest, int width, int height, SafeDeviceContextHandle hdcSrc, int xSrc, int ySrc, int rop);

		[DllImport("user32.dll")]
		public static extern IntPtr GetDC(IntPtr hwnd);

		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref POINT pptDst, ref SIZE psize, SafeDeviceContextHandle hdcSrc, ref POINT pptSrc, int crKey, ref BLENDFUNCTION pblend, int dwFlags);
	}
}
