/// <summary>
/// Names the New buttons of a ListEditorForm. new0, new1 and new2 are the buttons top to bottom;
/// the other names are the roles editors give them, so each equals the button it labels.
/// </summary>
internal enum ActionKind
{
	new0 = 0,
	new1 = 1,
	new2 = 2,

	/// <summary>The single New button of a list that adds one kind of item.</summary>
	Add = new0,

	/// <summary>Adds an ImageData embedded in the resx file.</summary>
	Embedded = new0,
	/// <summary>Adds an ImageData loaded from an external file at run-time.</summary>
	External = new1,
	/// <summary>Adds an ImageData loaded by custom code at run-time.</summary>
	Dynamic = new2,
}
