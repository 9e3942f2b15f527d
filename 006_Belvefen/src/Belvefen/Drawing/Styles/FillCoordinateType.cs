using System.ComponentModel;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// Specifies the coordinate space of a fill's bounds and points.
	/// The value is stored in one byte when a fill is serialized.
	/// </summary>
	/// <remarks>
	/// Some callers use other names for the two values; those aliases are hidden from the
	/// property grid. Enum names are found by a binary search over the fields sorted by value, so
	/// each main name is declared at the place within its group where that search lands, and
	/// ToString returns the main name.
	/// </remarks>
	public enum FillCoordinateType
	{
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Normal = 0,
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		RelativePercent = 0,
		/// <summary>
		/// Coordinates are fractions of the bounds being filled: (0, 0, 1, 1) covers the whole area.
		/// </summary>
		Relative = 0,

		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Bounds = 1,
		/// <summary>
		/// Coordinates are in the coordinate space of the element.
		/// </summary>
		Absolute = 1,
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		AbsoluteCoordinates = 1,
	}
}
