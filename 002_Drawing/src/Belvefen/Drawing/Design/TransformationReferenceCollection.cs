using System.Collections.ObjectModel;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Transformation references of the selected elements recorded before a resize, read back
	/// by index in the order they were added.
	/// </summary>
	internal sealed class TransformationReferenceCollection : Collection<TransformationReference>
	{
	}
}
