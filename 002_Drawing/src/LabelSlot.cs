/*
 * An immutable label placed at an offset along a span, with its text and alignment.
 */
using System.Drawing;


readonly struct LabelSlot {
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public readonly int Offset;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public readonly string Text;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public readonly ContentAlignment Alignment;

	/// <summary>
	/// Without an alignment, the label is left-aligned and vertically centred.
	/// </summary>
	public LabelSlot(int offset, string text)
		: this(offset, text, ContentAlignment.MiddleLeft) {
	}

	public LabelSlot(int offset, string text, ContentAlignment alignment) {
		Offset = offset;
		Text = text;
		Alignment = alignment;
	}
}
