namespace Belvefen.Drawing.Design.States
{
	/// <summary>
	/// The layout toolbar commands that the root designer passes to the current design state.
	/// </summary>
	internal enum LayoutCommand
	{
		AlignLeft,
		AlignRight,
		AlignTop,
		AlignBottom,
		AlignHorizontalCenters,
		AlignVerticalCenters,
		SameWidth,
		SameHeight,
		SameSize,
		EqualHorizontalSpace,
		IncreaseHorizontalSpace,
		DecreaseHorizontalSpace,
		RemoveHorizontalSpace,
		EqualVerticalSpace,
		IncreaseVerticalSpace,
		DecreaseVerticalSpace,
		RemoveVerticalSpace,
		CenterHorizontally,
		CenterVertically
	}
}
