/*
 * Reads and updates deployment installation data through DataContext. It projects database
 * entities into domain-model Installation and InstallationLog objects. GetInstallations builds a
 * recent-installations list from three queries: the latest installations that are not
 * database-only, the newest installation if it is still ordered or in progress, and pending
 * scheduled installations placed in front. The log methods combine application-level logs with
 * per-agent component logs, and several fall back to the most recently added installation of any
 * application when no id is given. Scheduled-installation methods list, add (at most one per
 * calendar day) and delete rows, and every write is committed with SaveChanges.
 */
using SELDANOR.Deploy.Web.DomainModel;
using SELDANOR.Platform.Entities.Deployment;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.SqlServer;
using System.Linq;
using System.Linq.Expressions;
using InstallationStatus = SELDANOR.Deploy.Web.DomainModel.InstallationStatus;
using ComponentTypes = SELDANOR.Deploy.Web.DomainModel.ComponentTypes;

namespace SELDANOR.Deploy.Web.DAL
{
    /// <summary>
    /// Class that is granting access to installations related information
    /// </summary>
    public class InstallationsRepository : BasicRepository
    {
        #region CONSTRUCTORS
        /// <summary>
        /// The connection string is passed unchanged to BasicRepository.
        /// </summary>
        public InstallationsRepository(String connectionString) : base(connectionString)
        {

        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Caps only the main history query in GetInstallations. The returned list can be longer,
        /// because the active latest installation and any scheduled entries are added after Take
        /// has been applied.
        /// </summary>
        const int noInstallationsToShow = 10;


        /// <summary>
        /// Gets last 10 installations for provided application
        /// </summary>
        /// <param name="applicationId"></param>
        /// <returns></returns>
        public List<DomainModel.Installation> GetInstallations(Guid applicationId)
        {
            // Sorting happens before Take, so the ten kept rows are those with the newest
            // DateAdded, with ties resolved by earlier EndDate. An installation is kept when it
            // has no components or at least one non-database component, so installations made only
            // of database components are left out.
            var installations = DataContext.Installations
                             .Include(t => t.InstallationLogs)
                             .OrderByDescending(el => el.DateAdded)
                             .ThenBy(el => el.EndDate)
                             .Where(el => el.ApplicationId == applicationId)
                             .Where(el => el.InstallationComponents.Count == 0 || el.InstallationComponents.Any(ic => ic.Component.Type != (short)ComponentTypes.Database))
                             .Select(el => new DomainModel.Installation()
                             {
                                 Id = el.Id,
                                 ApplicationId = el.ApplicationId,
                                 ApplicationVersionId = el.ApplicationVersionId,
                                 DateAdded = el.DateAdded,
                                 EndDate = el.EndDate,
                                 StartDate = el.StartDate,
                                 VersionName = el.VersionName,
                                 Status = (InstallationStatus)el.Status,
                                 User = new ConnectedUser()
                                 {
                                     UserName = el.UserName
                                 },
                                 IsVerified = el.IsVerified,
                                 Stage = el.Stage,
                                 Branch = el.Branch
                             })
                             .Take(noInstallationsToShow)
                             .ToList();

            // This query has no component filter, so it finds the newest installation of any kind,
            // including a database-only one that the first query excluded.
            var lastInstallation = DataContext.Installations
                            .OrderByDescending(el => el.DateAdded)
                            .Where(el => el.ApplicationId == applicationId)
                            .Select(el => new DomainModel.Installation()
                            {
                                Id = el.Id,
                                ApplicationId = el.ApplicationId,
                                ApplicationVersionId = el.ApplicationVersionId,
                                DateAdded = el.DateAdded,
                                EndDate = el.EndDate,
                                StartDate = el.StartDate,
                                VersionName = el.VersionName,
                                Status = (InstallationStatus)el.Status,
                                User = new ConnectedUser()
                                {
                                    UserName = el.UserName
                                },
                                IsVerified = el.IsVerified,
                                Stage = el.Stage,
                                Branch = el.Branch
                            })
                            .FirstOrDefault();
            
            // Only a latest installation that is Ordered or Inprogress is surfaced. A finished
            // installation that the first query filtered out stays hidden.
            if (lastInstallation != null && (lastInstallation.Status == InstallationStatus.Ordered || lastInstallation.Status == InstallationStatus.Inprogress))
            {
                // Skips the insert when the installation is already among the ten rows, so it
                // never appears twice.
                if (installations.Any(el => el.Id == lastInstallation.Id) == false)
                {
                    // Inserted at index 0 so the running or queued installation comes first among
                    // real installations.
                    installations.Insert(0, lastInstallation);
                }
            }

            // Picks schedules that have no InstallationId yet and are not expired. Id is null
            // because no installation row exists yet, and both DateAdded and StartDate take the
            // scheduled date so these entries can be shown alongside real installations.
            var scheduledInstallations = DataContext.ScheduledInstallations
                                        .Where(el => el.IsExpired == false && el.InstallationId == null && el.InstalledApplication.ApplicationId == applicationId)
                                        .Select(el => new DomainModel.Installation()
                                        {
                                            Id = null,
                                            ApplicationId = el.InstalledApplication.ApplicationId,
                                            DateAdded = el.ScheduledDate,
                                            EndDate = null,
                                            StartDate = el.ScheduledDate,
                                            Status = InstallationStatus.Scheduled
                                        })
                                        .ToList();

            if (scheduledInstallations.Any())
            {
                // Scheduled entries go before everything else. For example, 2 schedules, an
                // in-progress latest installation outside the top ten, and 10 history rows give 13
                // items in that order.
                installations = scheduledInstallations
                                .Concat(installations)
                                .ToList();
            }

            return installations;
        }

        /// <summary>
        /// Gets last installation for provided application
        /// </summary>
        /// <param name="applicationId"></param>
        /// <returns></returns>
        public DomainModel.Installation GetLastInstallation(Guid applicationId)
        {
            // The installation treated as current is whichever one the first matching
            // installed-application record points to through InstallationId. It is not necessarily
            // the newest one added.
            var installedApplication = DataContext.InstalledApplications.Where(el => el.ApplicationId == applicationId).FirstOrDefault();
            if (installedApplication == null)
            {
                // Returns null when the application was never installed. The query below also
                // yields null if InstallationId matches no installation.
                return null;
            }
            // Only Id, Status and VersionName are filled in; every other property keeps its
            // default value.
            return DataContext.Installations
                 .OrderByDescending(el => el.DateAdded)
                 .ThenBy(el => el.EndDate)
                 .Where(el => el.Id == installedApplication.InstallationId)
                 .Select(el => new DomainModel.Installation()
                 {
                     Id = el.Id,
                     Status = (InstallationStatus)el.Status,
                     VersionName = el.VersionName
                 })
                 .FirstOrDefault();
        }

        /// <summary>
        /// Gets latest completed installation for provided application
        /// </summary>
        /// <param name="applicationId"></param>
        /// <returns></returns>
        public DomainModel.Installation GetLatestCompletedInstallation(Guid applicationId, bool isSuccessfull = true)
        {
            // With isSuccessfull false, any status qualifies as long as EndDate is set. With true,
            // only CompletedSuccessfull or PartialSuccess qualify. At least one non-database
            // component is required, so unlike GetInstallations, installations with no components
            // are excluded. The newest is chosen by StartDate.
            return DataContext.Installations
                 .OrderByDescending(el => el.StartDate)
                 .Where(el => el.ApplicationId == applicationId
                        && ((isSuccessfull == false)
                            || (isSuccessfull && (el.Status == (int)InstallationStatus.CompletedSuccessfull || el.Status == (int)InstallationStatus.PartialSuccess)))
                        && el.EndDate.HasValue
                        && el.InstallationComponents.Any(ic => ic.Component.Type != (short)ComponentTypes.Database))
                 .Select(el => new DomainModel.Installation()
                 {
                     Id = el.Id,
                     ApplicationId = el.ApplicationId,
                     ApplicationVersionId = el.ApplicationVersionId,
                     DateAdded = el.DateAdded,
                     EndDate = el.EndDate,
                     StartDate = el.StartDate,
                     VersionName = el.VersionName,
                     Status = (InstallationStatus)el.Status,
                     User = new ConnectedUser()
                     {
                         UserName = el.UserName
                     },
                     IsVerified = el.IsVerified,
                     Stage = el.Stage,
                     Branch = el.Branch
                 })
                 .FirstOrDefault();
        }

        /// <summary>
        /// Gets <see cref="DomainModel.InstallationLog"/> objects merged one of application and one from agents
        /// Returned Installation Logs are ordered by date
        /// </summary>
        /// <param name="installationId">Id of installation</param>
        /// <param name="filter">
        /// Log type to filter by; 0 returns all
        /// </param>
        /// <returns></returns>
        public List<DomainModel.InstallationLog> GetMergedInstallationLogs(Guid? installationId, int filter = 0)
        {
            // A null or empty id falls back to the most recently added installation across all
            // applications. If the table is empty, this yields Guid.Empty and both log lists come
            // back empty.
            if (installationId == null || installationId == Guid.Empty)
            {
                installationId = DataContext.Installations.OrderByDescending(el => el.DateAdded).Select(el => el.Id).FirstOrDefault();
            }

            // A filter of 0 keeps every log type; any other value keeps only logs whose Type
            // equals it exactly.
            List<DomainModel.InstallationLog> applicationInstallationLogs = DataContext.InstallationLogs
                .OrderBy(el => el.Id)
                .Where(el => el.InstallationId == installationId)
                .Select(el => new DomainModel.InstallationLog()
                {
                    Id = el.Id,
                    InstallationId = el.InstallationId,
                    Message = el.Message,
                    Type = el.Type,
                    Date = el.Date
                })
                .Where(el => filter == 0 || el.Type == filter)
                .ToList();

            // ComponentVersionId is set only for agent logs and holds the InstallationComponentId,
            // which lets callers tell component entries apart from application entries.
            List<DomainModel.InstallationLog> agentInstallationComponentLogs = DataContext.AgentInstallationComponentsLogs
                .Where(el => el.AgentInstallationComponent.InstallationComponent.InstallationId == installationId)
                .Select(el => new DomainModel.InstallationLog()
                {
                    Id = el.Id,
                    InstallationId = el.AgentInstallationComponent.InstallationComponent.InstallationId,
                    Message = el.Message,
                    Type = el.Type,
                    Date = el.Date,
                    ComponentVersionId = el.AgentInstallationComponent.InstallationComponentId
                })
                .Where(el => filter == 0 || el.Type == filter)
                .ToList();


            // Union drops entries that compare equal under InstallationLog's equality. Sorting by
            // Date then interleaves application and agent entries chronologically, so the Id
            // ordering of the first list does not survive.
            return applicationInstallationLogs
                .Union(agentInstallationComponentLogs)
                .OrderBy(el => el.Date)
                .ToList();
        }

        /// <summary>
        /// Sets IsVerified field for provided installation
        /// </summary>
        /// <param name="installationId"></param>
        /// <param name="isVerified"></param>
        public void SetInstallationVerified(Guid installationId, bool isVerified)
        {
            // A missing installation is silently ignored. The scheduled-installation methods below
            // throw HandledException in the same situation.
            var installation = DataContext.Installations.Where(el => el.Id == installationId).FirstOrDefault();
            if (installation == null)
            {
                return;
            }
            installation.IsVerified = isVerified;
            DataContext.SaveChanges();
        }

        /// <summary>
        /// Count-only counterpart of GetMergedInstallationLogs, using the same type filter where 0
        /// means all types. The id is not nullable here, so only Guid.Empty triggers the fallback.
        /// </summary>
        public int GetInstallationLogsNumber(Guid installationId, int filter)
        {
            if (installationId == Guid.Empty)
            {
                // Falls back to the most recently added installation, as GetMergedInstallationLogs
                // does.
                installationId = DataContext.Installations.OrderByDescending(el => el.DateAdded).Select(el => el.Id).FirstOrDefault();
            }

            int applicationInstallationLogsNumber = DataContext.InstallationLogs
                .OrderBy(el => el.Id)
                .Where(el => el.InstallationId == installationId
                             && (filter == 0 || el.Type == filter))
                .Count();

            int agentInstallationLogsNumber = DataContext.AgentInstallationComponentsLogs
                .Where(el => el.AgentInstallationComponent.InstallationComponent.InstallationId == installationId
                             && (filter == 0 || el.Type == filter))
                .Count();

            // The two counts are added directly, with no removal of duplicates.
            return applicationInstallationLogsNumber + agentInstallationLogsNumber;
        }

        public int GetDatabaseLogsNumber(Guid installationComponentItemId, string tags, int filter)
        {
            // An unknown item makes FirstOrDefault return Guid.Empty, which leads to the early 0
            // below.
            var installationComponentId = DataContext.InstallationComponentItems.Where(el => el.Id == installationComponentItemId).Select(el => el.InstallationComponentId).FirstOrDefault();
            if (installationComponentId == Guid.Empty)
            {
                return 0;
            }

            // Counts the agent logs of that installation component whose Tags equal the given
            // string exactly, with filter 0 meaning all types.
            return DataContext.AgentInstallationComponentsLogs
                    .Where(el => el.AgentInstallationComponent.InstallationComponentId == installationComponentId && el.Tags == tags && (filter == 0 || el.Type == filter))
                    .Count();
        }
        #endregion

        #region SCHEDULED INSTALLATIONS
        /// <summary>
        /// Lists schedules not yet linked to an installation, including expired ones, unlike
        /// GetInstallations. Application id and name are flattened from InstalledApplication, and
        /// the latest scheduled date comes first.
        /// </summary>
        public List<Platform.Entities.Deployment.ScheduledInstallation> GetScheduledInstallations()
        {
            return DataContext.ScheduledInstallations
                            .Where(el => el.InstallationId == null)
                            .Select(el => new Platform.Entities.Deployment.ScheduledInstallation()
                            {
                                Id = el.Id,
                                EnvironmentId = el.EnvironmentId,
                                ApplicationId = el.InstalledApplication.ApplicationId,
                                ApplicationName = el.InstalledApplication.Name,
                                ScheduledDate = el.ScheduledDate,
                                IsExpired = el.IsExpired
                            })
                            .OrderByDescending(el => el.ScheduledDate)
                            .ToList();
        }

        public Guid AddScheduledInstallation(Platform.Entities.Deployment.ScheduledInstallation scheduledInstallation)
        {
            // The incoming ApplicationId must match an installed application; otherwise a
            // HandledException stops the add.
            var installedApplication = DataContext.InstalledApplications.Where(el => el.ApplicationId == scheduledInstallation.ApplicationId).FirstOrDefault();
            if (installedApplication == null)
            {
                throw new SELDANOR.Common.HandledException("Cannot find the installed application!");
            }

            // Seconds and sub-seconds are dropped, so an input of 14:35:47.250 is stored as
            // 14:35:00.
            DateTime scheduledDate = new DateTime(
                scheduledInstallation.InputDate.Year,
                scheduledInstallation.InputDate.Month,
                scheduledInstallation.InputDate.Day,
                scheduledInstallation.InputDate.Hour,
                scheduledInstallation.InputDate.Minute, 0);


            // DATEDIFF with "day" counts calendar-day boundaries, so 0 means the same date
            // regardless of time. The check spans every scheduled row, including other
            // applications, expired rows and rows already linked to an installation. For example,
            // an existing schedule at 23:50 and a new one at 00:10 the next day give 1, so the add
            // is allowed.
            if (DataContext.ScheduledInstallations.Any(el => SqlFunctions.DateDiff(
                "day",
                el.ScheduledDate,
                scheduledDate) == 0))
            {
                throw new SELDANOR.Common.HandledException("There is already an installation scheduled for the selected day!");
            }

            // The key is generated before saving so it can be returned to the caller.
            Guid scheduledInstallationId = Guid.NewGuid();
            // ApplicationId stores the installed-application record's Id, not the incoming
            // application id. The read queries reach the application id through
            // InstalledApplication.ApplicationId.
            DataContext.ScheduledInstallations.Add(new ScheduledInstallation()
            {
                Id = scheduledInstallationId,
                EnvironmentId = scheduledInstallation.EnvironmentId,
                ApplicationId = installedApplication.Id,
                ScheduledDate = scheduledDate,
                IsExpired = false
            });
            DataContext.SaveChanges();
            return scheduledInstallationId;
        }

        public void DeleteScheduledInstallation(Guid scheduledInstallationId)
        {
            // An unknown id throws HandledException; otherwise the row is removed and committed at
            // once.
            var scheduledInstallation = DataContext.ScheduledInstallations.Where(el => el.Id == scheduledInstallationId).FirstOrDefault();
            if (scheduledInstallation == null)
            {
                throw new SELDANOR.Common.HandledException("Cannot find scheduled installation!");
            }
            DataContext.ScheduledInstallations.Remove(scheduledInstallation);
            DataContext.SaveChanges();
        }
        #endregion

        #region INSTALLATION COMPONENTS
        /// <summary>
        /// Returns only agent component logs, optionally narrowed to one component and to the agent
        /// running on one server, with the same type filter as the other log methods.
        /// </summary>
        public List<DomainModel.InstallationLog> GetInstallationComponentLogs(Guid? installationId, Guid? componentId = null, int? serverId = null, int filter = 0)
        {
            // Same fallback to the most recently added installation when no id is supplied.
            if (installationId == null || installationId == Guid.Empty)
            {
                installationId = DataContext.Installations.OrderByDescending(el => el.DateAdded).Select(el => el.Id).FirstOrDefault();
            }

            Guid? agentId = null;
            // A serverId of 0 is treated like null, so no agent narrowing is applied.
            if (serverId != null && serverId != 0)
            {
                // A server is mapped to its agent by matching IP addresses, using the first agent
                // found with that IP.
                agentId = DataContext.Agents.Where(el => el.IP == DataContext.Servers.Where(s => s.Id == serverId).Select(s => s.IP).FirstOrDefault()).Select(el => el.Id).FirstOrDefault();
            }

            // Agent and component conditions are skipped when their values are null, so the query
            // filters by installation alone when neither is given.
            List<DomainModel.InstallationLog> agentInstallationComponentLogs = DataContext.AgentInstallationComponentsLogs
                .Where(el => el.AgentInstallationComponent.InstallationComponent.InstallationId == installationId
                        && (agentId == null || el.AgentInstallationComponent.AgentId == agentId.Value)
                        && (componentId == null || el.AgentInstallationComponent.InstallationComponent.ComponentId == componentId))
                .Select(el => new DomainModel.InstallationLog()
                {
                    Id = el.Id,
                    InstallationId = el.AgentInstallationComponent.InstallationComponent.InstallationId,
                    Message = el.Message,
                    Type = el.Type,
                    Date = el.Date,
                    ComponentVersionId = el.AgentInstallationComponent.InstallationComponentId
                })
                .Where(el => filter == 0 || el.Type == filter)
                .OrderBy(el => el.Date)
                .ToList();


            return agentInstallationComponentLogs
                .ToList();
        }
        #endregion
    }
}
