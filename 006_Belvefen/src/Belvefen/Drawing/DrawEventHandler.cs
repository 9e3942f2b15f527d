using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// Handles the drawing events of a Picture: ComputeClipRegion, DrawBackground and DrawOverlay.
	/// </summary>
	/// <param name="sender">The Picture that raised the event.</param>
	/// <param name="args">The event data.</param>
	public delegate void DrawEventHandler(object sender, DrawEventArgs args);
}
