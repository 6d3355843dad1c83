using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace SELDANOR.Serialization.Serializers
{
    /// <summary>
    /// BinaryFormatter-based converter: Serialize gives a byte[]; Deserialize takes that byte[]
    /// (or its Base64 text) and returns the object, checked against the requested type.
    /// Only for trusted data, as with every BinaryFormatter use.
    /// </summary>
    public class BinarySerializer : ISerializer
    {
        public SerializationFormats Format
        {
            get { return SerializationFormats.Binary; }
        }

        public object Serialize(object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                return stream.ToArray();
            }
        }

        public object Deserialize(Type type, object serializedValue)
        {
            byte[] bytes = serializedValue as byte[] ?? Convert.FromBase64String((string)serializedValue);
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                object instance = new BinaryFormatter().Deserialize(stream);
                if (instance != null && type != null && !type.IsInstanceOfType(instance))
                {
                    throw new InvalidCastException(string.Format("Deserialized {0}, expected {1}.", instance.GetType(), type));
                }
                return instance;
            }
        }
    }
}
