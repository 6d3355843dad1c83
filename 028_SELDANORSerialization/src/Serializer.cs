/*
 * Hands out one shared serializer per format, creating it on first request and caching it in a
 * locked list. GetCurrent searches the cache by Format; if nothing matches, it builds the handler
 * for that format and stores it, so later calls reuse the same instance. The Json, Xml and Binary
 * properties only call GetCurrent.
 */
using System.Collections.Generic;
using SELDANOR.Serialization.Serializers;

namespace SELDANOR.Serialization
{
    public static class Serializer
    {
        private static List<ISerializer> serializers = new List<ISerializer>();

        public static ISerializer GetCurrent(SerializationFormats format)
        {
            ISerializer serializer = null;
            // The lock covers both the lookup and the insertion, so two threads asking for an
            // uncached format cannot both add a handler for it.
            lock (serializers)
            {
            foreach (ISerializer item in serializers)
            {
                if (item.Format == format)
                {
                    serializer = item;
                    break;
                }
            }
            if (serializer == null)
            {
                switch (format)
                {
                    case SerializationFormats.Binary:
                        serializer = new BinarySerializer();
                        break;
                    case SerializationFormats.Json:
                        serializer = new JsonSerializer();
                        break;
                    case SerializationFormats.Xml:
                        serializer = new XmlSerializer();
                        break;
                }
                // Null and None leave serializer null, so they are never cached and each request
                // for them searches the list again and returns null.
                if (serializer != null)
                    serializers.Add(serializer);
            }
            }
            return serializer;
        }
        public static ISerializer Json
        {
            get
            {
                return GetCurrent(SerializationFormats.Json);
            }
        }
        public static ISerializer Xml
        {
            get
            {
                return GetCurrent(SerializationFormats.Xml);
            }
        }
        public static ISerializer Binary
        {
            get
            {
                return GetCurrent(SerializationFormats.Binary);
            }
        }
    }
}
