/*
 * Static helpers that turn a Source configuration element into a Source object. ReadSource accepts
 * only the Database and View types. A Database source gets a DatabaseCall from ReadDatabaseCall. A
 * View source gets a PmAPICall filled with a company id, a view id and the view parameters from
 * ReadApiViewParameters. Missing required elements or attributes make the helpers throw.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SELDANOR.Common;
using SELDANOR.Tasks.Calls;
using SELDANOR.Tasks.Export;

namespace SELDANOR.Tasks.Operations
{
    public class SourceHelper
    {
        public static Source ReadSource(XmlNode sourceNode, Task Task)
        {
            if (sourceNode == null)
                throw new ArgumentNullException("//Source");

            var Source = new Source();

            // The Type attribute is required, and any value that parses to neither Database nor
            // View, including the None fallback, is rejected.
            var nodeAttribute = sourceNode.Attributes["Type"];
            if (nodeAttribute == null)
                throw new ArgumentNullException("//Source[Type]");

            Source.Type = EnumUtil.ParseEnum<ExportTypes>(nodeAttribute.Value, ExportTypes.None);

            if (Source.Type != ExportTypes.Database && Source.Type != ExportTypes.View)
                throw new ArgumentException("Invalid export source type detected.");

            if (Source.Type == ExportTypes.Database)
            {
                Source.DatabaseCall = ReadDatabaseCall(sourceNode);
            }
            else
            {
                Source.PmAPICall = new PmAPICall();
                XmlNode pmAPICallNode = sourceNode.SelectSingleNode("PmAPICall");
                if (pmAPICallNode == null)
                    throw new ArgumentException("//Source/PmAPICall/");

                // A company id set on the task takes precedence; the CompanyId element is read
                // only when the task has none.
                if (Task.CompanyId.HasValue)
                    Source.PmAPICall.CompanyId = Task.CompanyId.Value;
                else
                {
                    XmlNode companyIdNode = pmAPICallNode.SelectSingleNode("CompanyId");
                    if (companyIdNode != null)
                        Source.PmAPICall.CompanyId = DataConverter.ToGuid(companyIdNode.InnerText);
                }

                XmlNode viewIdNode = pmAPICallNode.SelectSingleNode("ViewId");
                if (viewIdNode != null)
                    Source.PmAPICall.ViewId = DataConverter.ToGuid(viewIdNode.InnerText);

                Source.PmAPICall.ViewParameters = ReadApiViewParameters(sourceNode);
            }

            return Source;
        }

        public static DatabaseCall ReadDatabaseCall(XmlNode sourceNode)
        {
            var call = new DatabaseCall();


            XmlNode databaseCallNode = sourceNode.SelectSingleNode("DatabaseCall");
            if (databaseCallNode == null)
                throw new ArgumentException("//Source/DatabaseCall/");

            // Provider is optional and stays unset on the call when the attribute is absent.
            XmlAttribute provider = databaseCallNode.Attributes["Provider"];
            if (provider != null)
                call.Provider = provider.Value;

            // A missing or blank connection string leaves ConnectionData unset instead of
            // throwing.
            var connectionStringNode = sourceNode.SelectSingleNode("DatabaseCall/ConnectionString");
            if (connectionStringNode != null && !String.IsNullOrWhiteSpace(connectionStringNode.InnerText))
                call.ConnectionData = new ConnectionDataAttrs(connectionStringNode.InnerText);

            var queryNode = sourceNode.SelectSingleNode("DatabaseCall/Query");
            if (queryNode == null)
                throw new ArgumentException("//Source/DatabaseCall/Query");

            call.Query = new Entities.Query();
            var queryNodeTypeAttribute = queryNode.Attributes["Type"];
            if (queryNodeTypeAttribute != null)
            {
                string val = queryNodeTypeAttribute.Value;
                // The configuration word Query is mapped to CommandType.Text, and other values are
                // parsed directly with StoredProcedure as the fallback. A missing Type attribute
                // leaves the Query's own default in place.
                if (queryNodeTypeAttribute.Value == "Query")
                    val = "Text";

                call.Query.Type = EnumUtil.ParseEnum<System.Data.CommandType>(val, System.Data.CommandType.StoredProcedure);
            }

            if (String.IsNullOrWhiteSpace(queryNode.InnerText))
                throw new ArgumentNullException("Source/DatabaseCall/Query");
            call.Query.Content = queryNode.InnerText;
            return call;
        }

        static List<Entities.PmApiViewParameter> ReadApiViewParameters(XmlNode sourceNode)
        {
            var result = new List<Entities.PmApiViewParameter>();

            var parametersNode = sourceNode.SelectSingleNode("PmAPICall/Parameters");
            if (parametersNode != null)
                foreach (XmlNode parameterNode in parametersNode.ChildNodes)
                {
                    if (parameterNode.NodeType != XmlNodeType.Element)
                        continue;
                    var p = new Entities.PmApiViewParameter();
                    // Every parameter element needs Key and DataType attributes, and Key must
                    // parse as a Guid; Name is optional.
                    p.Key = Guid.Parse(parameterNode.Attributes["Key"].Value);
                    p.DataType = parameterNode.Attributes["DataType"].Value;
                    if (parameterNode.Attributes["Name"] != null)
                        p.Name = parameterNode.Attributes["Name"].Value;

                    if (!String.IsNullOrEmpty(parameterNode.InnerText))
                        switch (parameterNode.Attributes["DataType"].Value)
                        {
                            case "text":
                                p.Value = parameterNode.InnerText;
                                break;
                            case "numeric":
                                p.Value = DataConverter.ToDouble(parameterNode.InnerText, 0);
                                break;
                            case "guid":
                                p.Value = DataConverter.ToGuid(parameterNode.InnerText);
                                break;
                            case "boolean":
                                p.Value = DataConverter.ToBoolean(parameterNode.InnerText);
                                break;
                            case "bit":
                                p.Value = DataConverter.ToBoolean(parameterNode.InnerText);
                                break;
                            case "datetime":
                                p.Value = DateTime.Parse(parameterNode.InnerText);
                                break;
                        }

                    // A parameter whose Key is already in the list is dropped, so with two
                    // elements sharing a Key only the earlier one and its value are kept.
                    var exists = false;
                    foreach (var el in result)
                    {
                        if (el.Key == p.Key)
                            exists = true;
                    }
                    if(!exists)
                        result.Add(p);
                }
            return result;
        }
    }
}
