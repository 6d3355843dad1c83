/*
 * Loads an XML file and turns each node matched by the selector into a DataRow whose Values and
 * Types arrays line up index by index with request.Columns. The header row holds the column names
 * in the same order. Column XPaths are evaluated relative to the matched node.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using SELDANOR.Tasks.Entities;

namespace SELDANOR.Tasks.FileReaders
{
    /// <summary>
    /// Reads rows from an XML file: one row per node the selector finds, one value per column XPath
    /// (evaluated from that node, e.g. "parent::asigurat/@cnpAsig").
    /// </summary>
    public class XmlDataReader
    {
        private readonly string path;

        public XmlDataReader(string path)
        {
            this.path = path;
        }

        public List<DataRow> ReadFile(ImportDataRequest request, out DataRow header, XmlNamespaceManager namespaceManager, string nodeSelector)
        {
            // With no resolver, DTDs and external entities referenced by the file are not fetched.
            var document = new XmlDocument { XmlResolver = null };
            document.Load(path);

            var columns = request.Columns ?? new List<Column>();
            header = new DataRow { Values = columns.Select(c => c.Name).ToArray() };

            var rows = new List<DataRow>();
            // A null manager is replaced by an empty one, so the selector can't use namespace
            // prefixes.
            foreach (XmlNode node in document.SelectNodes(nodeSelector, namespaceManager ?? new XmlNamespaceManager(document.NameTable)))
            {
                var navigator = node.CreateNavigator();
                var row = new DataRow { Values = new string[columns.Count], Types = new string[columns.Count] };
                for (int i = 0; i < columns.Count; i++)
                {
                    row.Types[i] = columns[i].Type.ToString();
                    if (string.IsNullOrWhiteSpace(columns[i].XPath))
                    {
                        row.Values[i] = columns[i].DefaultValue;
                        continue;
                    }

                    var value = namespaceManager == null ? navigator.Evaluate(columns[i].XPath) : navigator.Evaluate(columns[i].XPath, namespaceManager);
                    var iterator = value as XPathNodeIterator;
                    if (iterator != null)
                    {
                        // Only the first matched node is used; an empty node set gives the
                        // column's DefaultValue.
                        row.Values[i] = iterator.MoveNext() ? iterator.Current.Value : columns[i].DefaultValue;
                    }
                    else
                    {
                        // Non-node results such as count() or boolean() are formatted invariantly:
                        // 3 gives "3" and true gives "True".
                        row.Values[i] = System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                rows.Add(row);
            }
            return rows;
        }
    }
}
