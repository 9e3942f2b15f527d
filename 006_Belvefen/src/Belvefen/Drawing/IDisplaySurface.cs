using System;
using System.Windows.Forms;

namespace Belvefen.Drawing
{
	/// <summary>
	/// A control that displays a Picture, such as a Canvas or a TranslucentForm. The Picture
	/// routes mouse events that no element handled to it.
	/// </summary>
	public interface IDisplaySurface
	{
		/// <summary>
		/// Gets or sets the Picture displayed by the control.
		/// </summary>
		Picture Picture { get; set; }

		/// <summary>
		/// Raised for mouse moves, delivered when the application is idle.
		/// </summary>
		event MouseEventHandler IdleMouseMove;

		/// <summary>
		/// Called when the mouse enters the Picture.
		/// </summary>
		void OnPictureMouseEnter(InputEventArgs args);

		/// <summary>
		/// Called when the mouse leaves the Picture.
		/// </summary>
		void OnPictureMouseLeave(InputEventArgs args);

		/// <summary>
		/// Called when a mouse button is pressed over the Picture.
		/// </summary>
		void OnPictureMouseDown(ElementMouseEventArgs args);

		/// <summary>
		/// Called when the mouse moves over the Picture.
		/// </summary>
		void OnPictureMouseMove(ElementMouseEventArgs args);

		/// <summary>
		/// Called when a mouse button is released over the Picture.
		/// </summary>
		void OnPictureMouseUp(ElementMouseEventArgs args);

		/// <summary>
		/// Called when the mouse wheel turns over the Picture.
		/// </summary>
		void OnPictureMouseWheel(ElementMouseEventArgs args);

		/// <summary>
		/// Called when the mouse rests over the Picture.
		/// </summary>
		void OnPictureMouseHover(InputEventArgs args);

		/// <summary>
		/// Called when the Picture is clicked.
		/// </summary>
		void OnPictureClick(InputEventArgs args);

		/// <summary>
		/// Called when the Picture is double-clicked.
		/// </summary>
		void OnPictureDoubleClick(InputEventArgs args);
	}
}
