using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// The owner of a <see cref="PathPointCollection"/>, told about every change of its points.
	/// </summary>
	internal interface IPathOwner
	{
		/// <summary>
		/// Called after the points of the owned collection have changed.
		/// </summary>
		/// <param name="change">What the change affects.</param>
		void ProcessPathPointChange(ChangeKind change);
	}
}
