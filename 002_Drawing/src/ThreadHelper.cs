using System;
using System.Runtime.CompilerServices;

/// <summary>
/// Visual Studio's UI-thread check, where Visual Studio's shell runs. The shell's ThreadHelper learns
/// the UI thread from the WPF Application; a host without one (a DesignSurface in a Windows Forms
/// program, or Mono, which has no WPF) has no such thread to check against, and the check is skipped.
/// In this assembly the name stands for Microsoft.VisualStudio.Shell.ThreadHelper, which the callers
/// import: a type in the global namespace is found before the imported one.
/// </summary>
internal static class ThreadHelper
{
	private static readonly bool shellRuns = Type.GetType("System.Windows.Application, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", false)?.GetProperty("Current")?.GetValue(null) != null;

	public static void ThrowIfNotOnUIThread([CallerMemberName] string callerMemberName = "")
	{
		if (shellRuns)
		{
			ThrowIfNotOnShellUIThread(callerMemberName);
		}
	}

	// Kept out of line: compiling the shell's check needs WPF.
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void ThrowIfNotOnShellUIThread(string callerMemberName)
	{
		Microsoft.VisualStudio.Shell.ThreadHelper.ThrowIfNotOnUIThread(callerMemberName);
	}
}
