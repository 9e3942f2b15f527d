/*
 * Owns a device-context handle, treats 0 and -1 as invalid, and releases the handle by passing it
 * to Native.DeleteDC, whose result becomes the release result.
 */
using System.Security;
using Microsoft.Win32.SafeHandles;
[SecurityCritical]
internal sealed class SafeDeviceContextHandle:SafeHandleZeroOrMinusOneIsInvalid
{
	[SecurityCritical]
	public SafeDeviceContextHandle()
		:base(true)
	{
	}
	[SecurityCritical]
	protected override bool ReleaseHandle()=>Native.DeleteDC(handle);
}
