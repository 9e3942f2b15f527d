/// <summary>
/// Each span runs from its offset to the next one, and the last runs to TotalLength: offsets 0 and
/// 10 with a total of 25 give lengths 10 and 15.
/// </summary>
sealed class SpanTable {

	public readonly LabelSlot[] Spans;
	public readonly int TotalLength;

	public SpanTable(int totalLength, params LabelSlot[] spans) {
		Spans = spans;
		TotalLength = totalLength;
	}

	public int GetSpanLength(int index) {

		var slot = Spans[index];

		if (index != Spans.Length - 1) {
			return Spans[index + 1].Offset - slot.Offset;
		}

		return TotalLength - slot.Offset;
	}
}
