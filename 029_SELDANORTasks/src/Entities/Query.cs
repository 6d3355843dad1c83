using SELDANOR.CSharp.Attributes;
using System;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SELDANOR.Tasks.Entities
{
    /// <summary>
    /// Implements the controller of a SQL query or Stored Procedure to be executed
    /// </summary>
    public class Query
    {
        /// <summary>
        /// Represents the query type: Text or StoreProcedure
        /// </summary>
        [ContainerProperty(DisplayName = "QueryType", AllowedValues = "StoredProcedure=4,Text=1", ResourceType = typeof(Resources.Resources))]
        public CommandType Type { get; set; }
        /// <summary>
        /// Represents the content of the query
        /// </summary>
        [ContainerProperty(DisplayName = "QueryContent", EditorType = EditorTypes.Xml, ResourceType = typeof(Resources.Resources))]
        public string Content { get; set; }

        public Query()
        {

        }


        public Query(CommandType type, string content)
        {
            Type = type;
            Content = content;
        }
    }
}
