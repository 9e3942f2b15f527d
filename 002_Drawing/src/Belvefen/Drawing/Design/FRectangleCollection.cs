using System.Collections.ObjectModel;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Rectangles recorded before a drag or resize (element bounds, clip rectangles), read
	/// back by index in the order they were added to restore each value.
	/// </summary>
	internal sealed class FRectangleCollection : Collection<FRectangle>
	{
	}
}
