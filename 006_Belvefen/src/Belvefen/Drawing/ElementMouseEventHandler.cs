using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// Handles an element mouse event such as MouseDown, MouseMove, MouseUp or MouseWheel.
	/// </summary>
	/// <param name="sender">The element or control that raised the event.</param>
	/// <param name="args">The event data.</param>
	public delegate void ElementMouseEventHandler(object sender, ElementMouseEventArgs args);
}
