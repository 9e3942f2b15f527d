using System;
using System.Runtime.InteropServices;

/// <summary>
/// Reads Win32 clipboard data by numeric format, for importers whose formats Windows Forms does
/// not know. Where user32 is not available (Mono off Windows) no format is ever available.
/// </summary>
static class ClipboardFormats
{
	[DllImport("user32.dll", EntryPoint = "IsClipboardFormatAvailable")]
	[return: MarshalAs(UnmanagedType.Bool)]
	static extern bool IsClipboardFormatAvailableNative(uint format);

	[DllImport("user32.dll", SetLastError = true)]
	[return: MarshalAs(UnmanagedType.Bool)]
	static extern bool OpenClipboard(IntPtr newOwner);

	[DllImport("user32.dll", SetLastError = true)]
	[return: MarshalAs(UnmanagedType.Bool)]
	static extern bool CloseClipboard();

	[DllImport("user32.dll", SetLastError = true)]
	static extern IntPtr GetClipboardData(uint format);

	public static bool IsClipboardFormatAvailable(int format)
	{
		try
		{
			return IsClipboardFormatAvailableNative((uint)format);
		}
		catch(DllNotFoundException) { return false; }
		catch(EntryPointNotFoundException) { return false; }
	}

	/// <summary>
	/// Returns the clipboard's handle for the format, or IntPtr.Zero when the clipboard cannot be
	/// opened or holds no data in that format. The clipboard keeps ownership of the handle.
	/// </summary>
	public static IntPtr GetClipboardFormat(int format)
	{
		try
		{
			if(!OpenClipboard(IntPtr.Zero))
				return IntPtr.Zero;
			try
			{
				return GetClipboardData((uint)format);
			}
			finally
			{
				CloseClipboard();
			}
		}
		catch(DllNotFoundException) { return IntPtr.Zero; }
		catch(EntryPointNotFoundException) { return IntPtr.Zero; }
	}
}
