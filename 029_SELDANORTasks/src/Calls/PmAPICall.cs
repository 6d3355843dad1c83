/*
 * Describes one PM API view call: the company and view identifiers, the view parameters, and the
 * endpoint URLs and keys. WriteXml writes only CompanyId, ViewId and the parameters as XML. The
 * URLs, ApiKey and SecretKey are never written, so XML produced here carries no keys.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace SELDANOR.Tasks.Calls
{
    /// <summary>
    /// A call of a PM API view: the view, its parameters and the API addresses and keys (filled from the admin database).
    /// </summary>
    public class PmAPICall
    {
        public Guid CompanyId { get; set; }

        public Guid ViewId { get; set; }

        public List<Entities.PmApiViewParameter> ViewParameters { get; set; }

        public string WebServiceSecurityURL { get; set; }

        public string RunViewURL { get; set; }

        public string ApiKey { get; set; }

        public string SecretKey { get; set; }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("PmAPICall");
            writer.WriteElementString("CompanyId", CompanyId.ToString());
            writer.WriteElementString("ViewId", ViewId.ToString());
            // The Parameters element is written only when the list holds at least one item, so a
            // null or empty list leaves no empty Parameters element.
            if (ViewParameters != null && ViewParameters.Count > 0)
            {
                writer.WriteStartElement("Parameters");
                foreach (var p in ViewParameters)
                {
                    writer.WriteStartElement("Parameter");
                    writer.WriteAttributeString("Key", p.Key.ToString());
                    writer.WriteAttributeString("DataType", p.DataType);
                    // Key and DataType attributes are always written, while Name is skipped when
                    // null.
                    if (p.Name != null)
                    {
                        writer.WriteAttributeString("Name", p.Name);
                    }
                    // The value becomes the element's text, so a null value gives a Parameter
                    // element with attributes only.
                    if (p.Value != null)
                    {
                        writer.WriteString(p.Value.ToString());
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            // Closes PmAPICall, balancing the start element written at the top of the method.
            writer.WriteEndElement();
        }
    }
}
