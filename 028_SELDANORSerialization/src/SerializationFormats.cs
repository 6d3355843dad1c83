/*
 * Names the serialization formats. Serializer has no handler for Null or None, so it returns null
 * for them.
 */
namespace SELDANOR.Serialization
{
    public enum SerializationFormats
    {
        Null,
		None,
        Json,
        Xml,
		Binary
    }
}
