/*
 * Turns column definitions written as XML into validated Column objects and packs them, together
 * with a file's database call and the import settings, into an ImportDataRequest. GetRequest loads
 * the file's ColumnsXml and hands it to GetColumns. GetColumns walks every Column element, checks
 * names and aliases for uniqueness, maps the type name to a DbType, and reads the optional
 * constraints through ReadIntergerValue and ReadXmlAttributeValue. Any invalid definition aborts
 * the whole list with a HandledException.
 */
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Logger;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Import;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;

namespace SELDANOR.Tasks
{
    public class Configurations
    {
        #region related XML structure methods

        /// <summary>
        /// When ColumnsXml is blank the document stays empty. GetColumns then returns null if there
        /// is no file name and no stream, and otherwise throws for missing Column nodes.
        /// </summary>
        public static ImportDataRequest GetRequest(Import.Import import, Entities.File fileData, string fileName, Stream fileStream)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            var configContent = fileData.ColumnsXml;
            if (!string.IsNullOrWhiteSpace(configContent))
            {
                xmlDocument.LoadXml(configContent);
            }

            // import request
            return new ImportDataRequest
            {
                ConnectionString = fileData.DatabaseCall.ConnectionData.GenerateConnectionString(true, null),
                Query = fileData.DatabaseCall.Query,
                Input = new FileRequestInput { HasHeader = import.Settings.HasHeader, DisplayName = fileData.DisplayName, FileNamePattern = fileData.FilePatternName },
                Columns = Configurations.GetColumns(fileName, xmlDocument, fileStream),
                ColumnDelimiter = import.Settings.ColumnDelimiter
            };
        }

        /// <summary>
        /// filePatternName is used only in the early-return check below.
        /// </summary>
        public static List<Column> GetColumns(string filePatternName, XmlDocument xmlDocument, Stream fileStream, bool isDatabase = false)
        {
            // && binds tighter than ||, so null is returned when the document is null, or when
            // this is not a database source and there is neither a file name nor a stream.
            if (!isDatabase && string.IsNullOrWhiteSpace(filePatternName) && fileStream == null || xmlDocument == null)
            {
                return null;
            }

            List<Column> inputColumns = new List<Column>();
            int currentColumnIndex = 0;

            #region check if configuration for file is defined
            // //Columns//Column collects Column elements at any depth under any Columns element,
            // in document order.
            System.Xml.XmlNodeList xmlNodeList = xmlDocument.SelectNodes("//Columns//Column");
            if (xmlNodeList.Count == 0)
            {
                throw new ArgumentNullException("//Columns//Column");
            }
            #endregion

            #region analyze columns configurations nodes
            foreach (XmlNode columnConfiguration in xmlNodeList)
            {
                Column column = new SELDANOR.Tasks.Entities.Column();

                #region nodeUpdater name
                column.Name = ReadXmlAttributeValue(columnConfiguration, "Name");
                if (string.IsNullOrEmpty(column.Name))
                {
                    // currentColumnIndex is zero-based, so a nameless first column is reported as
                    // index 0.
                    throw new HandledException("Precizati un nume de coloana pentru indexul: " + currentColumnIndex);
                }

                // does column name already exist?
                if (inputColumns.Any(el => el.Name == column.Name))
                {
                    // Names are compared ordinally and case-sensitively, so Id and ID are both
                    // accepted.
                    throw new HandledException("Exista deja o coloana cu numele: " + column.Name);
                }
                #endregion

                #region node alias
                column.Alias = ReadXmlAttributeValue(columnConfiguration, "Alias");
                if (string.IsNullOrEmpty(column.Alias))
                {
                    // Alias falls back to Name before the uniqueness check. For example, a column
                    // named X with no alias followed by Name Y with Alias X is rejected.
                    column.Alias = column.Name;
                }

                // does column alias already exist?
                if (inputColumns.Any(el => el.Alias == column.Alias))
                {
                    throw new HandledException("Exista deja o coloana cu aliasul: " + column.Alias);
                }
                #endregion

                #region set type and validate type name
                // Database sources skip type detection and leave Type unset. For other sources,
                // Type takes precedence over ColumnType and matching ignores case, so Integer and
                // INT both give Int32.
                if (!isDatabase)
                {
                    var columnType = ReadXmlAttributeValue(columnConfiguration, "Type") ?? ReadXmlAttributeValue(columnConfiguration, "ColumnType");
                    switch (columnType?.ToLowerInvariant())
                    {
                        case "int":
                        case "integer":
                            {
                                column.Type = DbType.Int32;
                                break;
                            }
                        case "string":
                            {
                                column.Type = DbType.String;
                                break;
                            }
                        case "numeric":
                        case "decimal":
                            {
                                column.Type = DbType.Decimal;
                                break;
                            }
                        case "datetime":
                            {
                                column.Type = DbType.DateTime;
                                break;
                            }
                        case "bit":
                        case "boolean":
                            {
                                column.Type = DbType.Boolean;
                                break;
                            }
                        case "guid":
                            {
                                column.Type = DbType.Guid;
                                break;
                            }
                        case "time(0)":
                        case "time":
                            {
                                column.Type = DbType.Time;
                                break;
                            }
                        default:
                            // A missing type attribute also reaches this branch, since a null name
                            // matches no case. The accepted names equal
                            // Constants.Enumerations.SqlServerTypesStringForImport.
                            throw new HandledException("Nu s-a putut detecta tipul de data pentru coloana: " + column.Name);
                    }
                }
                #endregion

                #region required
                bool required = false;
                // bool.TryParse accepts only true or false, case-insensitive. Any other text, or
                // no attribute, leaves the column not required.
                bool.TryParse(ReadXmlAttributeValue(columnConfiguration, "Required"), out required);
                if (required)
                {
                    column.IsRequired = true;
                }
                #endregion

                #region allowed values
                var allowedValuesstring = ReadXmlAttributeValue(columnConfiguration, "AllowedValues");
                if (!string.IsNullOrEmpty(allowedValuesstring))
                {
                    // Values are split on | with empty entries dropped and nothing trimmed, so
                    // A||B gives A and B, while A| B keeps the leading space on B.
                    column.AllowedValues = allowedValuesstring.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                }
                #endregion

                #region default value
                column.DefaultValue = ReadXmlAttributeValue(columnConfiguration, "DefaultValue");
                #endregion

                #region xpath
                column.XPath = ReadXmlAttributeValue(columnConfiguration, "XPath");
                #endregion

                #region max length
                // MaxLength, Minimum, Maximum and Precision must be positive when present, while
                // Scale and Index may also be 0. Non-numeric text is ignored and leaves the value
                // null.
                column.MaxLength = ReadIntergerValue(columnConfiguration, "MaxLength", column.Name);
                #endregion

                #region min
                column.Minimum = ReadIntergerValue(columnConfiguration, "Minimum", column.Name);
                #endregion

                #region max
                column.Maximum = ReadIntergerValue(columnConfiguration, "Maximum", column.Name);
                #endregion

                #region precision
                column.Precision = ReadIntergerValue(columnConfiguration, "Precision", column.Name);
                #endregion

                #region scale
                column.Scale = ReadIntergerValue(columnConfiguration, "Scale", column.Name, true);
                #endregion

                #region index
                column.Index = ReadIntergerValue(columnConfiguration, "Index", column.Name, true);
                #endregion

                #region check: Scale have to be defined if Precision is defined
                // Scale without Precision is rejected; Precision on its own is allowed.
                if (column.Scale != null && column.Precision == null)
                {
                    throw new HandledException("Precizati precizia pentru coloana: " + column.Name);
                }
                #endregion

                #region validate cnp
                bool validateCNP = false;
                bool.TryParse(ReadXmlAttributeValue(columnConfiguration, "ValidateCNP"), out validateCNP);
                if (validateCNP)
                {
                    column.ValidateCNP = true;
                }
                #endregion

                // Columns keep the order of the Column elements, and currentColumnIndex only feeds
                // the error message.
                inputColumns.Add(column);
                currentColumnIndex++;
            }
            #endregion

            return inputColumns;
        }

        /// <summary>
        /// Looks for the File whose FilePatternName equals the given value and falls back to the
        /// first File. It returns the StoredProcedure attribute of that File's DatabaseCall Query,
        /// or null when no such node or attribute exists.
        /// </summary>
        private static string GetStoredProcedure(string filePatternName, XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                return null;
            }

            var xmlNode = xmlDocument.SelectSingleNode("//Files/File[@FilePatternName='" + filePatternName + "']/DatabaseCall/Query") ??
            xmlDocument.SelectSingleNode("//Files/File[1]/DatabaseCall/Query");
            if (xmlNode == null)
            {
                return null;
            }

            return ReadXmlAttributeValue(xmlNode, "StoredProcedure");
        }

        /// <summary>
        /// Example: Precision 0 throws because zero is not allowed, Scale 0 yields 0, and Precision
        /// abc yields null without an error.
        /// </summary>
        private static int? ReadIntergerValue(XmlNode xmlNode, string attributeName, string columnName, bool allowZero = false)
        {
            int? value = null;

            #region read
            int tempResult = 0;
            if (Int32.TryParse(ReadXmlAttributeValue(xmlNode, attributeName), out tempResult))
            {
                value = tempResult;
            }
            #endregion

            #region validate
            if (value != null)
            {
                // Because of operator precedence, values of 0 or less are rejected without
                // allowZero, and only negatives are rejected with allowZero.
                if (!allowZero && value.Value <= 0 || allowZero && value.Value < 0)
                {
                    throw new HandledException("Precizati o valoare valida a atributului " + attributeName + " pentru coloana: " + columnName);
                }
            }
            #endregion

            return value;
        }

        /// <summary>
        /// Returns null for a null node or a missing attribute. An empty attribute comes back as an
        /// empty string, which callers using IsNullOrEmpty treat like a missing one.
        /// </summary>
        private static string ReadXmlAttributeValue(XmlNode xmlNode, string attributeName)
        {
            if (xmlNode == null)
            {
                return null;
            }

            XmlAttribute xmlAttribute = xmlNode.Attributes[attributeName];
            if (xmlAttribute == null)
            {
                return null;
            }

            return xmlAttribute.Value;
        }
        #endregion
    }
}
