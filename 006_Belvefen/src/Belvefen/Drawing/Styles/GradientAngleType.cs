using System.ComponentModel;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// Specifies how the Angle of a <see cref="LinearGradientFill"/> is applied. The value takes
	/// two bits: bit 0 scales the angle with the bounds, bit 1 measures it in device space.
	/// </summary>
	/// <remarks>
	/// Some callers use other names for two of the values; those aliases are hidden from the
	/// property grid. Enum names are found by a binary search over the fields sorted by value, so
	/// each main name is declared at the place within its group where that search lands, and
	/// ToString returns the main name.
	/// </remarks>
	public enum GradientAngleType
	{
		/// <summary>
		/// The angle is applied as given, in the coordinate space of the element.
		/// </summary>
		Normal = 0,

		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		ScaledRelativeToElement = 1,
		/// <summary>
		/// The angle is stretched with the aspect ratio of the gradient bounds.
		/// </summary>
		ScaledByBounds = 1,

		/// <summary>
		/// The angle is measured in device space, so the element's transformation does not tilt it.
		/// </summary>
		Global = 2,

		/// <summary>
		/// The angle is measured in device space and stretched with the aspect ratio of the bounds.
		/// </summary>
		GlobalScaledByBounds = 3,
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		ScaledRelativeToBounds = 3,
	}
}
