/*
 * Pairs a string key with a serialization handler; both fields are fixed once constructed.
 */
using Belvefen.Serialization;
internal struct TypeHandlerEntry
{
	public readonly string Key;
	public readonly ISerializationHandler Handler;
	public TypeHandlerEntry(string key,ISerializationHandler handler)
	{
		Key=key;
		Handler=handler;
	}
}
