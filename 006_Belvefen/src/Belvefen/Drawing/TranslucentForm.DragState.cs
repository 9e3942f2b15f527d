using System;

namespace Belvefen.Drawing
{
	public partial class TranslucentForm
	{
		/// <summary>
		/// Where a left-button drag on a window-operation element stands. Drag and Resize are set
		/// on the press; the first move turns them into DragDrag and DragResize.
		/// </summary>
		private enum DragState
		{
			/// <summary>
			/// No drag.
			/// </summary>
			None = 0,
			/// <summary>
			/// A Move element was pressed.
			/// </summary>
			Drag = 1,
			/// <summary>
			/// A resize element was pressed.
			/// </summary>
			Resize = 2,
			/// <summary>
			/// The form is being moved.
			/// </summary>
			DragDrag = 3,
			/// <summary>
			/// The form is being resized.
			/// </summary>
			DragResize = 4
		}
	}
}
