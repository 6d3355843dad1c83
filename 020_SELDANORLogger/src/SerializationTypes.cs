/*
 * Selects how Log serializes its Data dictionary into the data property.
 */
namespace SELDANOR.Logger
{
    public enum SerializationTypes
    {
        Json,
        Xml
    }
}
