namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// An owner of an appearance: the appearance reports its own changes to it.
	/// </summary>
	internal interface IAppearanceParent
	{
		/// <summary>Called when an owned appearance has changed.</summary>
		void ChildChanged(ChangeKind change);
	}
}
