/*
 * Updates an EDMX model from a database by configuring and running EdmxUpdateEngine.
 * ReadConfiguration reads paths, connection string, namespaces and option strings from the XML and
 * substitutes task parameters into two of them. Execute checks the required values again, maps
 * them onto EdmxOptions and starts the engine, sending its output to the log.
 */
using SELDANOR.CSharp.Attributes;
using SELDANOR.Data.EdmxUpdater;
using SELDANOR.Logger;
using SELDANOR.Tasks.Calls;
using SELDANOR.Tasks.Operations.Results;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using SELDANOR.Common.Extensions;

namespace SELDANOR.Tasks.Operations
{
    public class UpdateEdmxOperation : Operation
    {
        private string ProjectPath;
        private string ConnectionString;
        private string RelativePath;
        private string EntitiesNamespace;
        private string NamespacePrefix;
        private string NamesToReplace;
        private string MandatoryFunctions;
        /// <summary>
        /// Field initializers run before any base constructor, so this true default is already in
        /// place if configuration is read during base construction; only a non-blank AddAllTables
        /// element overrides it.
        /// </summary>
        private bool AddAllTables = true;

        public UpdateEdmxOperation(XmlNode configuration, Task task)
            : base(configuration, task)
        {
        }

        public override BaseOperationResult Execute(Dictionary<string, Stream> fileStreams = null)
        {
            if (string.IsNullOrWhiteSpace(ProjectPath))
            {
                throw new ArgumentNullException("ProjectPath");
            }

            if (string.IsNullOrWhiteSpace(ConnectionString))
            {
                throw new ArgumentNullException("ConnectionString");
            }

            if (string.IsNullOrWhiteSpace(EntitiesNamespace))
            {
                throw new ArgumentNullException("EntitiesNamespace");
            }

            var options = EdmxOptions.Default;
            // NamesToReplace is converted with the ToDictionary string extension only when
            // present; otherwise the option is set to null.
            options.NamesToReplace = NamesToReplace != null ? NamesToReplace.ToDictionary() : null;
            options.NamespacePrefix = NamespacePrefix;
            options.AddAllTables = AddAllTables;
            // MandatoryFunctions is a comma-separated list split without trimming: FnA,FnB gives
            // FnA and FnB, while FnA, FnB keeps a leading space on the second name. When unset,
            // the option keeps its EdmxOptions.Default value.
            options.MandatoryFunctions = MandatoryFunctions != null ? MandatoryFunctions
                .Split(',')
                .ToList() : options.MandatoryFunctions;
            var engine = new EdmxUpdateEngine(options);
            // Each string the engine reports is forwarded to the Info log.
            engine.Output = s =>
            {
                Log.Info(s);
            };

            engine.Initialize(ProjectPath, EntitiesNamespace, ConnectionString, RelativePath);

            Log.Info("Successfully updated edmx.");

            // Returns null and leaves Result unset; only the log records success.
            return null;
        }

        public override void ReadConfiguration()
        {
            RelativePath = XmlHelper.GetInnerText(Configuration, "//RelativePath");

            ProjectPath = XmlHelper.GetInnerText(Configuration, "//ProjectPath");
            if (string.IsNullOrWhiteSpace(ProjectPath))
            {
                throw new ArgumentNullException("ProjectPath");
            }

            ConnectionString = XmlHelper.GetInnerText(Configuration, "//ConnectionString");
            if (string.IsNullOrWhiteSpace(ConnectionString))
            {
                throw new ArgumentNullException("ConnectionString");
            }

            EntitiesNamespace = XmlHelper.GetInnerText(Configuration,"//EntitiesNamespace");
            if (string.IsNullOrWhiteSpace(EntitiesNamespace))
            {
                throw new ArgumentNullException("EntitiesNamespace");
            }

            NamespacePrefix = XmlHelper.GetInnerText(Configuration, "//NamespacePrefix");
            // NamespacePrefix is required here, even though Execute does not check it again.
            if (string.IsNullOrWhiteSpace(NamespacePrefix))
            {
                throw new ArgumentNullException("NamespacePrefix");
            }
            NamesToReplace = XmlHelper.GetInnerText(Configuration, "//NamesToReplace");

            var addAllTables = XmlHelper.GetInnerText(Configuration, "//AddAllTables");
            if (!string.IsNullOrWhiteSpace(addAllTables))
            {
                // Convert.ToBoolean throws FormatException for text that is not a boolean literal.
                AddAllTables = Convert.ToBoolean(addAllTables);
            }

            MandatoryFunctions = XmlHelper.GetInnerText(Configuration, "//MandatoryFunctions");

            // Each task parameter replaces its [Key] placeholder in ProjectPath and
            // ConnectionString only. For example, a parameter Server with value db01 turns
            // [Server] into db01. This runs after the blank checks, so a value made only of a
            // placeholder still passes them.
            foreach (var param in Task.Parameters)
            {
                ProjectPath = ProjectPath.Replace("[" + param.Key + "]", param.Value.Value.ToString());
                ConnectionString = ConnectionString.Replace("[" + param.Key + "]", param.Value.Value.ToString());
            }
        }
    }
}
