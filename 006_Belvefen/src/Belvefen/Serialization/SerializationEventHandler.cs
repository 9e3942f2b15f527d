namespace Belvefen.Serialization
{
	/// <summary>
	/// Represents the method that handles the <see cref="StreamProcessor.FindSerializationHandler"/> event.
	/// </summary>
	public delegate void SerializationEventHandler(object sender, SerializationEventArgs e);
}
