/*
 * A database package built on a SQL instance into a named database, with string variables looked
 * up by name.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Build
{
    public class DatabaseComponent
    {
        public Guid Id { get; set; }

        public string PackageName { get; set; }

        public int BuildSQLInstanceId { get; set; }

        public string BuildDatabaseName { get; set; }

        public Dictionary<String, String> Variables { get; set; }
    }
}
