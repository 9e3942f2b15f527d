using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// An element that holds text of its own, such as a Shape or a PointText.
	/// </summary>
	public interface ITextContainer
	{
		/// <summary>
		/// Gets the text of the element.
		/// </summary>
		string Text { get; }
	}
}
