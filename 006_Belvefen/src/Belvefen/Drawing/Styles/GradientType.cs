using System.ComponentModel;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// Specifies how the colours of a gradient fill are blended along the gradient line.
	/// The value is stored in one byte when a fill is serialized.
	/// </summary>
	/// <remarks>
	/// Some callers use other names for the four values; those aliases are hidden from the
	/// property grid. Enum names are found by a binary search over the fields sorted by value, so
	/// each main name is declared at the place within its group where that search lands, and
	/// ToString returns the main name.
	/// </remarks>
	public enum GradientType
	{
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Linear = 0,
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Angle = 0,
		/// <summary>
		/// Blends StartColor into EndColor, shaped by the BlendFactors when there are any.
		/// </summary>
		TwoColor = 0,
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Bounds = 0,

		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		SigmaBell = 1,
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Normal = 1,
		/// <summary>
		/// Blends StartColor and EndColor along a bell curve placed by BlendFocus and BlendFocusScale.
		/// </summary>
		TwoColorBell = 1,
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Ellipse = 1,

		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Triangular = 2,
		/// <summary>
		/// Blends StartColor and EndColor along a triangle placed by BlendFocus and BlendFocusScale.
		/// </summary>
		TwoColorTriangular = 2,
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Center = 2,

		/// <summary>
		/// Blends the colours of the GradientColors collection.
		/// </summary>
		MultipleColor = 3,
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Path = 3,
	}
}
