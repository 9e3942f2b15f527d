using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// A control that throttles mouse input until the application is idle. Display calls it on
	/// its timer so that a pending mouse move is delivered even if Application.Idle does not come.
	/// </summary>
	internal interface IIdleListener
	{
		/// <summary>
		/// Delivers any mouse input that is still pending.
		/// </summary>
		void CheckMouseIdle();
	}
}
