using System.Collections.Generic;
using System.Xml;
using SELDANOR.CSharp.Attributes;
using SELDANOR.Tasks.Entities;

namespace SELDANOR.Tasks.Calls
{
    /// <summary>
    /// A call to a database: provider, connection, query and the names of the task parameters passed to it.
    /// </summary>
    [Container]
    public class DatabaseCall
    {
        public string Provider { get; set; }

        public ConnectionDataAttrs ConnectionData { get; set; }

        public Query Query { get; set; }

        public List<string> Parameters { get; set; }

        public void WriteXml(XmlWriter writer)
        {
            if (!string.IsNullOrWhiteSpace(Provider))
            {
                writer.WriteAttributeString("Provider", Provider);
            }
            if (ConnectionData != null)
            {
                writer.WriteElementString("ConnectionString", ConnectionData.GenerateConnectionString(true));
            }
            if (Query != null)
            {
                writer.WriteStartElement("Query");
                writer.WriteAttributeString("Type", Query.Type.ToString());
                writer.WriteString(Query.Content);
                writer.WriteEndElement();
            }
            if (Parameters != null && Parameters.Count > 0)
            {
                writer.WriteStartElement("Parameters");
                foreach (var name in Parameters)
                {
                    writer.WriteStartElement("Parameter");
                    writer.WriteAttributeString("Name", name);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
