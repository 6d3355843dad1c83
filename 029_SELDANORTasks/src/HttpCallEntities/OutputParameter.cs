using System.Collections.Generic;

namespace SELDANOR.Tasks.HttpCallEntities
{
    /// <summary>
    /// A value taken from the response of an HTTP call.
    /// </summary>
    public class OutputParameter
    {
        public OutputParameter(string name, string type, string value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; set; }

        public string Type { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// An output value read from the response by an XPath, then changed by the modifiers.
    /// </summary>
    public class XPathOutputParameter : OutputParameter
    {
        public XPathOutputParameter(string name, string type, string xpath) : base(name, type, xpath)
        {
        }

        public List<Modifier> Modifiers { get; set; }
    }

    public class Modifier
    {
        public string Type { get; set; }

        public string Value { get; set; }
    }
}
