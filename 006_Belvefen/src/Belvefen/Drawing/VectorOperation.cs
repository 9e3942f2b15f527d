namespace Belvefen.Drawing
{
	/// <summary>
	/// Maps a point to a new point; used to change every point of a collection in one call.
	/// </summary>
	public delegate Vector VectorOperation(Vector point);
}
