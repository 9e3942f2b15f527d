/// <summary>
/// How the transformation adorner of a multiple selection is placed, and so which point rotation
/// and shear turn around. Several names share a value: the tools and the root designer name the
/// same mode by what they do with it.
/// </summary>
internal enum EditMode
{
	/// <summary>
	/// The default: the adorner sits at the center of the selection's bounds.
	/// </summary>
	Normal = 0,
	None = Normal,
	Bounds = Normal,
	/// <summary>
	/// Set when a click on a selected element makes it the primary selection: the adorner follows
	/// the primary element's transformation reference.
	/// </summary>
	Layout = 1,
	Individual = Layout,
	/// <summary>
	/// The adorner stays at a stored point (the designer's drag offset), which moving or
	/// transforming an element gives up.
	/// </summary>
	Transform = 2,
	ConvexHull = Transform
}
