namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// An object bound to a <see cref="Style"/>; the style tells it when it changes, is renamed or
	/// goes away.
	/// </summary>
	internal interface IStyleListener
	{
		/// <summary>The style changed; returns false when the listener no longer wants notices.</summary>
		bool Changed(ChangeKind change);

		/// <summary>The style is no longer available; the listener must drop its binding.</summary>
		void UnbindStyle(Style style);

		/// <summary>The style was renamed in the given picture.</summary>
		void StyleNameChanged(Style style, Picture root);

		/// <summary>Gets whether the listener still exists.</summary>
		bool IsAlive { get; }
	}
}
