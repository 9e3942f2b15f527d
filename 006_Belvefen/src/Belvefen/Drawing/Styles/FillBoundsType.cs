using System.ComponentModel;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// Former name of <see cref="FillCoordinateType"/>; the values are the same and convert by cast.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum FillBoundsType
	{
		/// <summary>
		/// Same as <see cref="FillCoordinateType.Relative"/>.
		/// </summary>
		Relative = FillCoordinateType.Relative,
		/// <summary>
		/// Same as <see cref="FillCoordinateType.Absolute"/>.
		/// </summary>
		Absolute = FillCoordinateType.Absolute,
	}
}
