using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// An element whose outline can be open or closed, such as an Arc or a MultiPointShape.
	/// </summary>
	public interface ICloseable
	{
		/// <summary>
		/// Gets or sets whether the end points of the outline are connected.
		/// </summary>
		bool Closed { get; set; }
	}
}
