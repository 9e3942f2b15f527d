using System;
using Belvefen.Drawing;

namespace Belvefen.Collections
{
	/// <summary>
	/// Maps a point to a new point; applied to every point of a collection by
	/// <see cref="IAnchorPointCollection.Apply"/>.
	/// </summary>
	/// <param name="point">The current point.</param>
	/// <returns>The new point.</returns>
	public delegate Vector VectorOperation(Vector point);
}
