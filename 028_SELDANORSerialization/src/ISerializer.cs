/*
 * Defines the contract each format handler meets: report its format, and convert objects to and
 * from a serialized form.
 */
using System;

namespace SELDANOR.Serialization
{
    public interface ISerializer
    {
       SerializationFormats Format { get; }
       object Deserialize(Type type, object serializedValue);
       object Serialize(object value); 
    }
}
