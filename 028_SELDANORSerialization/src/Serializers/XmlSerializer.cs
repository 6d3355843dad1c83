/*
 * Converts objects to and from UTF-8 XML text. Serialize and Deserialize use
 * DataContractSerializer, while DeserializeFromString uses the XmlSerializer from
 * System.Xml.Serialization instead. Serialize writes to a memory stream and decodes the bytes as
 * UTF-8. Deserialize encodes the text back to UTF-8 bytes before reading it.
 */
using System;
using System.Text;
using System.Xml.Serialization;

namespace SELDANOR.Serialization.Serializers
{
    public class XmlSerializer : ISerializer
    {
        public SerializationFormats Format
        {
            get { return SerializationFormats.Xml; }
        }

        public object Deserialize(Type type, object serializedValue)
        {
            object instance;
            // Calling ToString lets any object be passed in, although the string returned by
            // Serialize is the expected input.
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(serializedValue.ToString())))
            {
                System.Runtime.Serialization.DataContractSerializer conversor = new System.Runtime.Serialization.DataContractSerializer(type);
                instance = conversor.ReadObject(stream);
            }
            return instance;
        }

        public object Serialize(object value)
        {
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                // The contract serializer is built for the runtime type of value, so a null value
                // throws here.
                System.Runtime.Serialization.DataContractSerializer conversor = new System.Runtime.Serialization.DataContractSerializer(value.GetType());
                conversor.WriteObject(stream, value);
                stream.Flush();
                // GetBuffer returns the whole internal array, which can be longer than the data
                // written, so only Length bytes are decoded.
                return Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Length);
            }
        }

        /// <summary>
        /// Follows XmlSerializer mapping rules rather than the data contract rules used in
        /// Serialize, so its input need not match Serialize's output.
        /// </summary>
        public object DeserializeFromString(Type type, string objectData)
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(type);
            object result;
            using (System.IO.TextReader reader = new System.IO.StringReader(objectData))
            {
                result = serializer.Deserialize(reader);
            }
            return result;
        }
    }
}
