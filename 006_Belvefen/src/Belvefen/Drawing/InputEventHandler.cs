using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// Handles an element input event such as MouseEnter, Click or DoubleClick.
	/// </summary>
	/// <param name="sender">The element or control that raised the event.</param>
	/// <param name="args">The event data.</param>
	public delegate void InputEventHandler(object sender, InputEventArgs args);
}
