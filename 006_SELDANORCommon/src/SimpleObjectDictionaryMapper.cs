/*
 * Copies values in either direction between an object's public properties and a dictionary keyed
 * by property name, using reflection. No conversion is done, so each value must already match its
 * property's type.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Common
{
    /// <summary>
    /// http://stackoverflow.com/questions/6183399/using-reflection-in-c-sharp-to-get-properties-of-a-nested-class
    /// </summary>
    /// <typeparam name="TObject"></typeparam>
    public class SimpleObjectDictionaryMapper<TObject>
    {
        public static TObject GetObject(IDictionary<string, object> d)
        {
            var properties = typeof(TObject).GetProperties();

            // Needs a public parameterless constructor. Keys are matched with the passed
            // dictionary's own comparer; a missing key leaves the property at its default, and
            // extra keys are ignored.
            TObject o = Activator.CreateInstance<TObject>();

            for (int i = 0; i < properties.Length; i++)
            {
                if (properties[i].CanWrite && d.ContainsKey(properties[i].Name))
                {
                    // A value of the wrong type makes SetValue throw ArgumentException.
                    properties[i].SetValue(o, d[properties[i].Name], null);
                }
            }

            return o;
        }

        public static IDictionary<string, object> GetDictionary(TObject o)
        {
            IDictionary<string, object> d = new Dictionary<string, object>();
            var properties = typeof(TObject).GetProperties();

            for (int i = 0; i < properties.Length; i++)
            {
                if (properties[i].CanRead)
                {
                    // Keys are property names, and a null o makes GetValue throw.
                    d.Add(properties[i].Name, properties[i].GetValue(o, null));
                }
            }

            return d;
        }

        public static Dictionary<string, string> GetStringDictionary(TObject o)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            var properties = typeof(TObject).GetProperties();

            for (int i = 0; i < properties.Length; i++)
            {
                if (properties[i].CanRead)
                {
                    // Null property values stay null instead of becoming text.
                    d.Add(properties[i].Name, properties[i].GetValue(o, null)?.ToString());
                }
            }

            return d;
        }
    }
}
