using System;
using System.Windows.Forms;

namespace Belvefen.Drawing
{
	/// <summary>
	/// Provides data for the MouseDown, MouseMove, MouseUp and MouseWheel events of elements and
	/// of the controls that display a Picture.
	/// </summary>
	public class ElementMouseEventArgs : InputEventArgs
	{
		private MouseButtons button;
		private int delta;
		private Vector devicePoint;
		private Vector location;
		private Element element;

		/// <summary>
		/// Initializes a new instance of the ElementMouseEventArgs class.
		/// </summary>
		public ElementMouseEventArgs()
		{
		}

		/// <summary>
		/// Takes the button, wheel delta and device point from the control's mouse event, and the
		/// point in page units from the caller.
		/// </summary>
		internal void SetDataArguments(MouseEventArgs e, Vector pagePoint)
		{
			button = e.Button;
			delta = e.Delta;
			devicePoint = new Vector(e.X, e.Y);
			location = pagePoint;
			element = null;
		}

		/// <summary>
		/// Called with each element the event is delivered to, innermost first; only the first is
		/// kept, so the element under the mouse is still known when the event reaches the control.
		/// </summary>
		internal void SetAffectedElement(Element value)
		{
			if (element == null)
				element = value;
		}

		/// <summary>
		/// Gets which mouse buttons were pressed.
		/// </summary>
		public MouseButtons Button
		{
			get { return button; }
		}

		/// <summary>
		/// Gets a signed count of the detents the mouse wheel has rotated.
		/// </summary>
		public int Delta
		{
			get { return delta; }
		}

		/// <summary>
		/// Gets the mouse position in device coordinates (client pixels of the control).
		/// </summary>
		public Vector DevicePoint
		{
			get { return devicePoint; }
		}

		/// <summary>
		/// Gets the mouse position in the page units of the Picture.
		/// </summary>
		public Vector Location
		{
			get { return location; }
		}

		/// <summary>
		/// Gets the innermost element under the mouse (or holding the capture), or null when none
		/// was hit.
		/// </summary>
		public Element Element
		{
			get { return element; }
		}
	}
}
