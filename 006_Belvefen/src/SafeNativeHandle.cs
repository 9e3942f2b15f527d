/*
 * Safe handle for a native object that treats 0 and -1 as invalid. It frees the handle with
 * DeleteObject and reports success on a positive result.
 */
using System;
using System.Security;
using Microsoft.Win32.SafeHandles;

[SecurityCritical]
internal sealed class SafeNativeHandle : SafeHandleZeroOrMinusOneIsInvalid
{
	[SecurityCritical]
	public SafeNativeHandle(IntPtr handle, bool ownsHandle)
		: base(ownsHandle)
	{
		SetHandle(handle);
	}

	[SecurityCritical]
	public SafeNativeHandle()
		: base(true)
	{
	}

	[SecurityCritical]
	protected override bool ReleaseHandle()
	{
		return Native.DeleteObject(handle) > 0;
	}
}
