/*
 * Data holder for a deployment environment. It has a name, optional admin and log databases, each
 * given as an int id, ConnectionData and an IsNew flag. It also holds servers, server links,
 * installed applications and a stage.
 */
using SELDANOR.Data;
using System;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class Environment {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsBaseConnection { get; set; }
        public int? AdminDatabaseId { get; set; }
        public ConnectionData AdminDatabase { get; set; }
        public bool IsNewAdminDatabase { get; set; }
        public int? LogDatabaseId { get; set; }
        public ConnectionData LogDatabase { get; set; }
        public bool IsNewLogDatabase { get; set; }
        public List<Server> Servers { get; set; }
        /// <summary>
        /// Kept alongside Servers; each entry is a link record that also carries the date it was
        /// added.
        /// </summary>
        public List<ServerEnvironment> ServerEnvironment { get; set; }
        public List<Application> InstalledApplications { get; set; }
        public bool IsSSSEnabled { get; set; }
        public Stage Stage { get; set; }
    }
}
