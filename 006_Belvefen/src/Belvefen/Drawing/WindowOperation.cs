using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// The window operation an Element triggers when the left mouse button is pressed over it
	/// inside a TranslucentForm. Serialized as a byte.
	/// </summary>
	public enum WindowOperation
	{
		/// <summary>
		/// No window operation.
		/// </summary>
		None = 0,
		/// <summary>
		/// Closes the form.
		/// </summary>
		Close = 1,
		/// <summary>
		/// Minimizes the form.
		/// </summary>
		Minimize = 2,
		/// <summary>
		/// Maximizes the form.
		/// </summary>
		Maximize = 3,
		/// <summary>
		/// Restores the form to its normal size.
		/// </summary>
		Restore = 4,
		/// <summary>
		/// Drags the form.
		/// </summary>
		Move = 5,
		/// <summary>
		/// Resizes the form by its left-top corner.
		/// </summary>
		ResizeLeftTop = 6,
		/// <summary>
		/// Resizes the form by its right-top corner.
		/// </summary>
		ResizeRightTop = 7,
		/// <summary>
		/// Resizes the form by its left-bottom corner.
		/// </summary>
		ResizeLeftBottom = 8,
		/// <summary>
		/// Resizes the form by its right-bottom corner.
		/// </summary>
		ResizeRightBottom = 9
	}
}
