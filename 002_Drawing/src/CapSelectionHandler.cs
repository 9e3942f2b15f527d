/// <summary>
/// Handles SampleComboBox.SampleDraw: paints the sample of one list item into the area given by
/// the event data.
/// </summary>
internal delegate void CapSelectionHandler(object sender, ItemDrawArgs e);
