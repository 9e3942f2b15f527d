using System.Collections.ObjectModel;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Transformations of the selected elements recorded when a transform tool starts, read
	/// back by index so each move restarts from the saved value instead of accumulating.
	/// </summary>
	internal sealed class TransformationCollection : Collection<Transformation>
	{
	}
}
