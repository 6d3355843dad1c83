/*
 * Converts objects to and from JSON text with Newtonsoft.Json, writing enums as their names rather
 * than numbers. Deserialize casts the serialized value to string, so it expects the text that
 * Serialize produced.
 */
using System;
using Newtonsoft.Json;

namespace SELDANOR.Serialization.Serializers
{
    public class JsonSerializer : ISerializer
    {
        public SerializationFormats Format
        {
            get { return SerializationFormats.Json; }
        }

        public object Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, GetSettings());
        }

        public object Deserialize(Type type, object serializedValue)
        {
            return JsonConvert.DeserializeObject((string)serializedValue, type, GetSettings());
        }

        /// <summary>
        /// A fresh settings object is built on every call, so no instance is shared between calls.
        /// </summary>
        private static JsonSerializerSettings GetSettings()
        {
            var settings = new JsonSerializerSettings();
            settings.Converters = new JsonConverter[] { new Newtonsoft.Json.Converters.StringEnumConverter() };
            return settings;
        }
    }
}
