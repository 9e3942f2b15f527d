/// <summary>
/// Repaint state of the designer view: Idle after a paint, Scrolled when only a scroll happened
/// (adornments are shifted, not rebuilt), Invalidated when the adornments must be rebuilt.
/// </summary>
internal enum ViewState
{
	Idle,
	Scrolled,
	Invalidated
}
