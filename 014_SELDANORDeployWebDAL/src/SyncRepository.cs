/*
 * Builds synchronization snapshots from the deployment database and records synchronization
 * results. GetSyncData projects environments with their SQL instances and servers through one
 * query, then connects to each listed SQL instance to read its product version and machine name,
 * and copies the version onto the environment server with that name. GetApplicationsToSync
 * projects installed applications with their most recent installation, then adds to each
 * installation's components the agent components it does not already list. SaveSynchronization
 * stores one record and saves it at once. All three read and write through the DataContext from
 * the base class.
 */
using SELDANOR.Data;
using SELDANOR.Platform.Entities.Deployment;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;

namespace SELDANOR.Deploy.Web.DAL
{
    /// <summary>
    /// Every query here goes through the DataContext from the base repository, which is built from
    /// the connection string passed to the constructor.
    /// </summary>
    public class SyncRepository : BasicRepository
    {
        public SyncRepository(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Only environments with at least one environment instance are returned. SQL Server
        /// versions and stage names are filled in after the query, because they need live
        /// connections or separate lookups.
        /// </summary>
        public SyncData GetSyncData()
        {
            // CalraliaVersion comes from the first agent whose IP equals the server's IP, or null
            // when no agent has that IP.
            var syncData = new SyncData
            {
                Environments =
                    DataContext.Environments.Where(
                    el => el.EnvironmentInstances.Any()).
                    Include(i => i.EnvironmentInstances).Include(s => s.ServerEnvironments).
                    Select(el => new ClientEnvironment()
                             {
                                 Id = el.Id,
                                 Name = el.Name,
                                 StageId = el.StageId,
                                 IsSSSEnabled = el.IsSSSEnabled,
                                 SQLInstances = el.EnvironmentInstances.Select(ei =>
                                            new SELDANOR.Platform.Entities.SQL.RegisteredInstance
                                            {
                                                Name = ei.SQLInstance.Name,
                                                User = ei.SQLInstance.Username,
                                                Password = ei.SQLInstance.Password,
                                                Id = ei.SQLInstance.Id,
                                                IsPrimary = ei.IsPrimary,
                                            }).ToList(),
                                 EnvironmentsServers = el.ServerEnvironments.Select(item =>
                                              new ClientEnvironmentServer
                                              {
                                                  Id = item.Id,
                                                  DateAdded = item.DateAdded,
                                                  Server = new ClientServer()
                                                               {
                                                                   Id = item.Server.Id,
                                                                   IP = item.Server.IP,
                                                                   Name = item.Server.Name,
                                                                   WindowsVersion = item.Server.WindowsVersion,
                                                                   CalraliaVersion = DataContext.Agents.Any(a => a.IP == item.Server.IP) ? (DataContext.Agents.FirstOrDefault(a => a.IP == item.Server.IP).CalraliaVersion)  : (null),
                                                               }
                                              }).ToList()
                             }).ToList()
            };

            // update sql server version info
            if (syncData.Environments.Any())
            {
                // Each SQL instance is contacted twice, once for its version and once for its
                // machine name, so this loop does network work that grows with the number of
                // instances.
                foreach (var env in syncData.Environments)
                {
                    foreach (var ei in env.SQLInstances)
                    {
                        ei.SqlServerVersion = GetSqlServerVersion(ei);
                        var machineName = GetSQLServerMachineName(ei);
                        // The match uses C# string equality, which is case-sensitive: a machine
                        // name "DB01" will not match a server named "db01". When several instances
                        // run on the same machine, the version of the last one processed is kept.
                        var srv = env.EnvironmentsServers.FirstOrDefault(el => el.Server.Name == machineName);
                        if (srv != null)
                        {
                            srv.SQLServerVersion = ei.SqlServerVersion;
                        }
                    }

                    // update stage info
                    var stage = DataContext.Stages.FirstOrDefault(el => el.Id == env.StageId);
                    // Each environment gets its own stage lookup. An environment whose StageId
                    // matches no stage keeps a null StageName.
                    if (stage != null)
                    {
                        // The branch is preferred, and the stage name is used only when Branch is
                        // null.
                        env.StageName = stage.Branch ?? stage.Name;
                    }
                }
            }

            return syncData;
        }

        /// <summary>
        /// clientId does not filter anything. It is only stamped on each result. For each installed
        /// application, only the single installation with the latest DateAdded among installations
        /// of the same ApplicationId is kept. A component's Order is the Id of the server whose IP
        /// matches the agent's IP, or 0 when none matches.
        /// </summary>
        public List<EnvironmentApplication> GetApplicationsToSync(Guid clientId)
        {
            // Because of the null-conditional operator, d is null when InstalledApplications is
            // null, and the method then returns null.
            var d = DataContext.InstalledApplications?
                .Select(el => new EnvironmentApplication
                {
                    Id = el.Id,
                    ApplicationName = el.Name,
                    DateAdded = el.Installation != null ? el.Installation.EndDate : default(DateTime?),
                    ApplicationId = el.ApplicationId,
                    ApplicationVersionId = el.Installation != null ? el.Installation.ApplicationVersionId : default(int?),
                    ClientEnvironmentApplicationInstallations = DataContext.Installations.Where(i => i.ApplicationId == el.ApplicationId)
                        .Select(i => new ClientEnvironmentApplicationInstallation
                        {
                            Id = i.Id,
                            ApplicationId = i.ApplicationId,
                            ApplicationVersion = i.VersionName,
                            ApplicationVersionId = i.ApplicationVersionId,
                            Status = (InstallationStatus)(i.Status),
                            DateAdded = i.DateAdded,
                            DateStarted = i.StartDate,
                            DateEnded = i.EndDate,
                            Components = DataContext.InstallationComponents.Where(ic => ic.InstallationId == i.Id)
                            .SelectMany(ic => ic.AgentInstallationComponents)
                            .Select(aic => new SELDANOR.Platform.Entities.Deployment.Component()
                            {
                                Id = aic.InstallationComponent.ComponentId,
                                CurrentVersion = aic.InstallationComponent.Version,
                                InstallationDate = aic.StartDate,
                                Name = aic.InstallationComponent.Component.Name,
                                Order = (int?)DataContext.Servers.FirstOrDefault(s => s.IP == aic.Agent.IP).Id ?? 0,
                            }).ToList()
                        }).OrderByDescending(i => i.DateAdded).Take(1).ToList(),
                    ClientId = clientId
                }).ToList();

            if (d != null && d.Any(el => el.ClientEnvironmentApplicationInstallations != null))
            {
                foreach (var item in d)
                {
                    if (item.ClientEnvironmentApplicationInstallations != null)
                    {
                        foreach (var inst in item.ClientEnvironmentApplicationInstallations)
                        {
                            // Every row in AgentComponents is checked against every installation,
                            // whatever its application, and the table is reloaded each time this
                            // loop starts.
                            foreach (var agentComponent in DataContext.AgentComponents.ToList())
                            {
                                // A component counts as present when its Id matches and its
                                // version matches without regard to case. For example, an existing
                                // component 5 with version "1.0.A" covers an agent component 5
                                // with version "1.0.a", but an agent component 5 with version
                                // "1.1" is added. Components added here become part of
                                // inst.Components, so a repeated Id and version pair is added only
                                // once.
                                if (
                                    !inst.Components.Any(
                                        el => el.Id == agentComponent.ComponentId && string.Equals(el.CurrentVersion, agentComponent.Version, StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    // Added components take the installation's start date as their
                                    // installation date. Order falls back to 0, the default for
                                    // int, when no server matches the agent's IP.
                                    inst.Components.Add(new SELDANOR.Platform.Entities.Deployment.Component()
                                    {
                                        Id = agentComponent.ComponentId,
                                        CurrentVersion = agentComponent.Version,
                                        InstallationDate = inst.DateStarted,
                                        Name = agentComponent.Component.Name,
                                        Order = DataContext.Servers.Where(s => s.IP == agentComponent.Agent.IP).Select(s => s.Id).FirstOrDefault(),
                                    });
                                }
                            }
                        }
                    }
                }
            }

            return d;
        }

        /// <summary>
        /// Only Id, Date and Error are copied. The Id is taken from the caller and not generated
        /// here, and the record is saved immediately.
        /// </summary>
        public void SaveSynchronization(Deploy.Web.DomainModel.SynchronizationStatus synchronization)
        {
            var ent = new Synchronization()
            {
                Id = synchronization.Id,
                Date = synchronization.Date,
                Error = synchronization.Error,
            };

            DataContext.Synchronizations.Add(ent);
            DataContext.SaveChanges();
        }

        private string GetSqlServerVersion(SELDANOR.Platform.Entities.SQL.RegisteredInstance instance)
        {
            // Connects to the master database of the instance with its stored user and password,
            // and returns the first value of the query result as the product version string.
            var sqlConnector = new SqlConnector(new ConnectionData(instance.Name, "master", instance.User, instance.Password));
            string version = sqlConnector.RunQueryFirstValue("select SERVERPROPERTY ('productversion')");
            return version;
        }

        private string GetSQLServerMachineName(SELDANOR.Platform.Entities.SQL.RegisteredInstance instance)
        {
            // Opens a separate connection, using the same credentials as for the version query.
            // The machine name returned here is what GetSyncData compares with server names.
            var sqlConnector = new SqlConnector(new ConnectionData(instance.Name, "master", instance.User, instance.Password));
            string machineName = sqlConnector.RunQueryFirstValue("SELECT SERVERPROPERTY('MachineName')");

            return machineName;
        }
    }
}
