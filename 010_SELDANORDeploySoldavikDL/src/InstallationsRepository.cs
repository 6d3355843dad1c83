/*
 * Stores and updates deployment installation records through the shared DataContext inherited from
 * BasicRepository, and each method saves its own changes. An installation is created as Pending by
 * EnqueueInstallation, filled with components by SetInstallationComponents, moved to InProgress by
 * StartInstallation and closed by one of the FinishInstallation overloads. Per-agent progress is
 * tracked by Start/FinishAgentComponentInstallation, whose returned identifier links later log,
 * component and item lookups. Per-database items, log queries, recovery sweeps that mark
 * unfinished work as failed, and scheduled-installation bookkeeping work on the same entity graph.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SELDANOR.Common;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.Deployment.Requests;

namespace SELDANOR.Deploy.Soldavik.DL
{
    /// <summary>
    /// Installations default repository class
    /// </summary>
    public class InstallationsRepository : BasicRepository
    {
        /// <summary>
        /// Initializes a new instance of the InstallationsRepository class.
        /// </summary>
        /// <param name="connectionString">Database connection string</param>
        public InstallationsRepository(string connectionString) : base(connectionString)
        {

        }

        /// <summary>
        /// Enqueues an installation to the database
        /// </summary>
        /// <param name="applicationId">Application id</param>
        /// <param name="applicationVersionId">Application version id</param>
        /// <param name="versionName">Name of the version to install</param>
        /// <param name="userName">User name of user that initiated the update</param>
        /// <returns>Unique identifier of enqueued installation</returns>
        public Guid EnqueueInstallation(Guid applicationId, int applicationVersionId, string versionName, string userName = null)
        {
            // The identifier is generated here rather than by the database, so it can be returned
            // right after saving without reading the row back; status starts as Pending and
            // DateAdded uses local time.
            Installation installation = new Installation
            {
                Id = Guid.NewGuid(),
                DateAdded = DateTime.Now,
                ApplicationId = applicationId,
                ApplicationVersionId = applicationVersionId,
                VersionName = versionName,
                Status = (short)InstallationStatus.Pending,
                UserName = userName,
            };
            // Saving immediately means the returned id already exists in the store when callers
            // pass it to SetInstallationComponents or StartInstallation.
            DataContext.Installations.Add(installation);
            DataContext.SaveChanges();
            return installation.Id;
        }

        /// <summary>
        /// Sets components to be installed to database
        /// </summary>
        /// <param name="installationId">Identifier of installation to set components for</param>
        /// <param name="components">Objects that describe components that has to be install</param>
        public void SetInstallationComponents(Guid installationId, List<Platform.Entities.Deployment.Component> components)
        {
            // A null list or an unknown installation returns without saving anything, so the
            // caller gets no signal that nothing was stored.
            if (components == null)
            {
                return;
            }
            Installation installation = DataContext.Installations.FirstOrDefault(el => el.Id == installationId);
            if (installation == null)
            {
                return;
            }
            // Sorting by Order makes the installation's components get added in deployment order;
            // the sorted list replaces the argument only locally.
            components = components.OrderBy(el => el.Order).ToList();
            foreach (Platform.Entities.Deployment.Component component in components)
            {
                // Catalog rows in Components are shared across installations, so a component is
                // inserted only the first time its id is seen and existing rows are left
                // unchanged.
                if (!DataContext.Components.Any(el => el.Id == component.Id))
                {
                    DataContext.Components.Add(new Component
                    {
                        Id = component.Id,
                        DeployName = component.DeployName,
                        DeployRelativePath = component.DeployRelativePath,
                        Name = component.Name,
                        Type = (short)component.Type,

                    });
                }
                List<ComponentVersion> componentVersions = component.Versions;
                // For this type only the first entry of Versions is kept, so the caller's list
                // order decides which version is recorded; other types get one installation
                // component per version entry.
                if (component.Type == ComponentTypes.HarmonizedApplicationVersion)
                {
                    //Harmonized version always use the latest version of the component in order to achieve always up to date requirements, dependencies etc...
                    componentVersions = componentVersions.Take(1).ToList();
                }
                foreach (ComponentVersion version in componentVersions)
                {
                    // Reuses a saved installation component for this installation and component if
                    // one exists. Otherwise a new one is built, and its InstallationId is filled
                    // in when it is attached to the installation's collection at the end of the
                    // loop.
                    InstallationComponent installationComponent = DataContext.InstallationComponents.FirstOrDefault(el => el.InstallationId == installationId && el.ComponentId == component.Id);
                    if (installationComponent == null)
                    {
                        installationComponent = new InstallationComponent
                        {
                            Id = Guid.NewGuid(),
                            ComponentId = component.Id,
                            Version = version.Version,
                        };
                    }
                    // Configuration files, settings and platform applications are copied under
                    // every version entry of the component, each child getting its own new
                    // identifier.
                    if (component.ConfigurationFiles != null)
                    {
                        foreach (var item in component.ConfigurationFiles)
                        {
                            installationComponent.InstallationComponentConfigurationFiles.Add(new InstallationComponentConfigurationFile
                            {
                                Id = Guid.NewGuid(),
                                Name = item.Name,
                                RelativePath = item.RelativePath
                            });
                        }
                    }
                    if (component.Settings != null)
                    {
                        foreach (var item in component.Settings.Keys)
                        {
                            // Blank or whitespace-only setting values are not stored: with
                            // Settings {"a":"1","b":" "} only the "a" setting is written.
                            if (string.IsNullOrWhiteSpace(component.Settings[item]))
                            {
                                continue;
                            }
                            installationComponent.InstallationComponentSettings.Add(new InstallationComponentSetting
                            {
                                Code = item,
                                Id = Guid.NewGuid(),
                                Value = component.Settings[item]
                            });
                        }
                    }
                    if (component.PlatformApplications != null)
                    {
                        foreach (var item in component.PlatformApplications)
                        {
                            installationComponent.InstallationComponentPlatformApplications.Add(new InstallationComponentPlatformApplication
                            {
                                Id = Guid.NewGuid(),
                                PlatformApplicationId = item
                            });
                        }
                    }
                    // Adding through the navigation collection lets the context track the new rows
                    // and link them to this installation.
                    installation.InstallationComponents.Add(installationComponent);
                }
            }
            // One save at the end writes the components, catalog rows and child rows of the whole
            // call together.
            DataContext.SaveChanges();
        }

        /// <summary>
        /// Notifies the application installation report storage that the installation of the component has started
        /// </summary>
        /// <param name="installationId">Identifier of the installation</param>
        /// <param name="agentId">Identifier of the agent where the component is being installed</param>
        /// <param name="componentId">Identifier of the component</param>
        /// <param name="version">Version of the component</param>
        /// <returns>Identifier of the agent's installation component</returns>
        public Guid StartAgentComponentInstallation(Guid installationId, Guid agentId, Guid componentId, string version)
        {
            // Selecting only the Id makes FirstOrDefault yield Guid.Empty when no installation
            // component matches, and that value is returned to mean not found.
            Guid installationComponentId = DataContext.InstallationComponents.Where(el => el.InstallationId == installationId && el.ComponentId == componentId).Select(el => el.Id).FirstOrDefault();
            if (installationComponentId == Guid.Empty)
                return Guid.Empty;
            // Reads the version the agent has before the install starts, so the agent installation
            // record keeps what was replaced; it is null if the agent has no entry for the
            // component.
            string currentVersion = DataContext.AgentComponents.Where(el => el.AgentId == agentId && el.ComponentId == componentId).Select(el => el.Version).FirstOrDefault();
            // Repeated calls for the same agent and installation component return the existing
            // record unchanged, so StartDate and CurrentVersion reflect the first call only.
            AgentInstallationComponent installation = DataContext.AgentInstallationComponents.Where(el => el.InstallationComponentId == installationComponentId && el.AgentId == agentId).FirstOrDefault();
            if (installation == null)
            {
                installation = new AgentInstallationComponent
                {
                    Id = Guid.NewGuid(),
                    AgentId = agentId,
                    InstallationComponentId = installationComponentId,
                    CurrentVersion = currentVersion,
                    StartDate = DateTime.Now,
                    
                };
                DataContext.AgentInstallationComponents.Add(installation);
                DataContext.SaveChanges();
            }
            return installation.Id;
        }




        /// <summary>
        /// Closes an agent's component installation and updates the agent's recorded component
        /// version: on success it becomes the installation component's version, on failure it
        /// becomes null. If the agent has no component entry, only the end date and result are
        /// stored. An unknown id returns without changes.
        /// </summary>
        public void FinishAgentComponentInstallation(Guid agentComponentInstallationId, bool success)
        {
            AgentInstallationComponent agentComponentInstallation = DataContext.AgentInstallationComponents.FirstOrDefault(el => el.Id == agentComponentInstallationId);
            if (agentComponentInstallation == null)
            {
                return;
            }
            agentComponentInstallation.EndDate = DateTime.Now;
            agentComponentInstallation.Success = success;
            // The installation component is read through the navigation property to get the
            // component id and the target version.
            InstallationComponent installationComponent = agentComponentInstallation.InstallationComponent;
            AgentComponent agentComponent = DataContext.AgentComponents.FirstOrDefault(el => el.AgentId == agentComponentInstallation.AgentId && el.ComponentId == installationComponent.ComponentId);

            if (agentComponent != null)
            {
                agentComponent.Version = success ? installationComponent.Version : null;
            }
            DataContext.SaveChanges();
        }
        /// <summary>
        /// Starts the installation of the installation
        /// </summary>
        /// <param name="installationId">Identifier of an installation</param>
        /// <param name="stage">Stage name of the harmonized installation, otherwise NULL</param>
        /// <param name="branch">Branch name of the harmonized installation, otherwise NULL</param>
        public void StartInstallation(Guid installationId, string stage, string branch)
        {
            // Marks an unknown installation as nothing and returns; otherwise records the start
            // time, sets InProgress and stores stage and branch, which are null for installations
            // that are not harmonized.
            Installation installation = DataContext.Installations.FirstOrDefault(el => el.Id == installationId);
            if (installation == null)
            {
                return;
            }
            installation.StartDate = DateTime.Now;
            installation.Status = (short)InstallationStatus.InProgress;
            installation.Stage = stage;
            installation.Branch = branch;
            DataContext.SaveChanges();
        }

        /// <summary>
        /// Finishes the installation
        /// </summary>
        /// <param name="installationId">Installation id</param>
        /// <param name="success">Specify whether the installation was successful </param>
        public void FinishInstallation(Guid installationId, bool success)
        {
            // This overload only sets Successful or Failed and never SuccessfulWithWarnings, and
            // it does not touch the installed application record.
            var installation = DataContext.Installations.FirstOrDefault(el => el.Id == installationId);
            if (installation == null)
                return;
            installation.EndDate = DateTime.Now;
            installation.Status = success ? (short)InstallationStatus.Successful : (short)InstallationStatus.Failed;
            
            DataContext.SaveChanges();
        }

        /// <summary>
        /// Closes an installation from the request's error flags and, unless onlyDatabases is set,
        /// points the application's installed-application record at this installation.
        /// </summary>
        public void FinishInstallation(InstallRequest request, bool onlyDatabases = false)
        {
            Installation installation = DataContext.Installations.FirstOrDefault(el => el.Id == request.InstallationId);

            if (installation == null)
            {
                return;
            }
            installation.EndDate = DateTime.Now;
            // The local variable is true when either error flag is set. Status comes out as
            // Successful with no errors, Failed whenever HasCriticalError is set, and
            // SuccessfulWithWarnings with only HasNonCriticalError; for example, critical false
            // and non-critical true gives SuccessfulWithWarnings.
            bool success = request.HasCriticalError || request.HasNonCriticalError;
            installation.Status = success == false ? (short)InstallationStatus.Successful : request.HasCriticalError ? (short)InstallationStatus.Failed : (short)InstallationStatus.SuccessfulWithWarnings;


            // The installed-application record is matched by the installation's application id;
            // when onlyDatabases is true its InstallationId is left as it was, so a database-only
            // run does not become the application's current installation.
            var application = DataContext.InstalledApplications.FirstOrDefault(el => el.ApplicationId == installation.ApplicationId.Value);
            if (application != null && !onlyDatabases)
            {
                application.InstallationId = request.InstallationId;
            }
            DataContext.SaveChanges();
        }

        /// <summary>
        /// Returns the components that were set for installation
        /// </summary>
        /// <param name="installationId">Id of installation from which to fetch components</param>
        /// <returns>List of components to components</returns>
        public List<InstallationComponent> GetInstallationComponents(Guid installationId)
        {
            // Returns every installation component linked to the installation, or an empty list if
            // there are none.
            return DataContext.InstallationComponents.Where(el => el.InstallationId == installationId).ToList();
        }

        /// <summary>
        /// Returns the installation component, creating it when it does not exist yet
        /// </summary>
        /// <param name="installationId">Id of installation from which to fetch the component</param>
        /// <returns>Installation component, or null when no version is given</returns>
        public InstallationComponent GetInstallationComponent(Guid installationId, Guid componentId, string version)
        {
            // A blank version yields null with no lookup. An existing installation component is
            // returned as found, even if its stored version differs from the argument, and its
            // version is not updated.
            if (string.IsNullOrWhiteSpace(version))
            {
                return null;
            }
            InstallationComponent installationComponent = DataContext.InstallationComponents.Where(el => el.InstallationId == installationId && el.ComponentId == componentId).FirstOrDefault();
            if (installationComponent == null)
            {
                installationComponent = new InstallationComponent
                {
                    Id = Guid.NewGuid(),
                    InstallationId = installationId,
                    ComponentId = componentId,
                    Version = version
                };
                // A created installation component is saved at once, so its Id can be used
                // immediately as a foreign key, as AddComponentInstallationItem does.
                DataContext.InstallationComponents.Add(installationComponent);
                DataContext.SaveChanges();
            }
            return installationComponent;
        }

        /// <summary>
        /// Gets the component based on agent's installation component reference
        /// </summary>
        /// <param name="agentComponentInstallationId">Identifier of an agent's installation component</param>
        /// <returns>Model of a component</returns>
        public Component GetComponent(Guid agentComponentInstallationId)
        {
            // Follows agent installation component to installation component to component, and
            // yields null when the id matches nothing.
            return DataContext.AgentInstallationComponents.Where(el => el.Id == agentComponentInstallationId).Select(el => el.InstallationComponent.Component).FirstOrDefault();
        }

        /// <summary>
        /// Gets the identifier of an installation based on identifier of an agents component installation
        /// </summary>
        /// <param name="agentInstallationComponentId">Unique identifier of an agent's installation component</param>
        /// <returns>Id of an installation</returns>
        public Guid GetInstallationId(Guid agentInstallationComponentId)
        {
            // The Guid projection makes an unknown agent installation component id come back as
            // Guid.Empty rather than null.
            return DataContext.AgentInstallationComponents.Where(el => el.Id == agentInstallationComponentId).Select(el => el.InstallationComponent.InstallationId).FirstOrDefault();
        }

        /// <summary>
        /// Adds a log to an installation
        /// </summary>
        public void AddLog(Guid installationId, string message, int type, string tags = null)
        {
            // Logs for an unknown installation are dropped without saving; the integer type is
            // compared with InstallLogTypes values by AreLogsWithError and GetAllInstallationLogs.
            Installation installation = DataContext.Installations.FirstOrDefault(el => el.Id == installationId);
            if (installation == null)
            {
                return;
            }
            installation.InstallationLogs.Add(new InstallationLog
            {
                Date = DateTime.Now,
                Message = message,
                Type = type,
                Tags = tags
            });
            DataContext.SaveChanges();
        }




        /// <summary>
        /// Updates all unfinished installation to be finished as failed
        /// </summary>
        public void SetAllUnfinishedInstallationsAsFailed()
        {
            // Every installation with no EndDate is closed with the current time and Failed
            // status, whatever its current status; all changes are written by one save.
            DataContext.Installations.Where(el => el.EndDate == null).ToList().ForEach(el =>
            {
                el.EndDate = DateTime.Now;
                el.Status = (short)InstallationStatus.Failed;
            });
            DataContext.SaveChanges();
        }
        /// <summary>
        /// Gets an installation
        /// </summary>
        /// <param name="installationId">Unique identifier of an installation</param>
        /// <returns>Installation</returns>
        public ClientEnvironmentApplicationInstallation GetInstallation(Guid installationId)
        {
            // Returns null for an unknown id; otherwise copies the row into the client model,
            // casting the stored short status to the platform InstallationStatus enum.
            Installation installation = DataContext.Installations.FirstOrDefault(el => el.Id == installationId);
            if (installation == null)
            {
                return null;
            }
            return new ClientEnvironmentApplicationInstallation
            {
                Id = installation.Id,
                ApplicationId = installation.ApplicationId,
                ApplicationVersionId = installation.ApplicationVersionId,
                DateAdded = installation.DateAdded,
                DateStarted = installation.StartDate,
                DateEnded = installation.EndDate,
                Status = (Platform.Entities.Deployment.InstallationStatus)installation.Status,
                ApplicationVersion = installation.VersionName
            };
        }

        /// <summary>
        /// Gets installation logs
        /// </summary>
        /// <param name="installationId">Unique identifier of an installation</param>
        /// <param name="counter">Number of logs to skip</param>
        /// <returns>List of logs</returns>
        public List<SaveClientEnvironmentApplicationInstallationComponentLogs> GetInstallationComponentLogs(Guid installationId, int counter = 0)
        {
            // Pages only agent component logs, in 20-entry pages ordered by date; counter is the
            // number of entries to skip, so counter 40 returns the 41st to 60th logs.
            // ComponentVersionId is filled with the agent installation component id.
            return DataContext.AgentInstallationComponentsLogs.Where(el => el.AgentInstallationComponent.InstallationComponent.InstallationId == installationId).OrderBy(el => el.Date)
                .Skip(counter)
                .Take(20)
                .Select(el => new SaveClientEnvironmentApplicationInstallationComponentLogs
                {
                    Id = el.Id,
                    Message = el.Message,
                    Date = el.Date,
                    Type = el.Type,
                    ClientEnvironmentApplicationInstallationId = installationId,
                    ComponentVersionId = el.AgentInstallationComponentId,
                }).ToList();
        }

        /// <summary>
        /// Gets the last installation of application
        /// </summary>
        /// <param name="applicationId">Application id</param>
        /// <param name="isSuccessfull">Specify whether the last installation has to be successful</param>
        /// <returns>Last installation</returns>
        public Installation GetLastInstallation(Guid applicationId, bool isSuccessfull = true)
        {
            // Takes the most recently started installation that has ended and contains at least
            // one component whose type is not HarmonizedApplicationVersion, which leaves
            // harmonized-only installations out.
            var installation =
                DataContext.Installations.Where(
                    el =>
                       el.ApplicationId == applicationId

                        && el.EndDate != null
                        && el.InstallationComponents.Any(ic => ic.Component.Type != (short)ComponentTypes.HarmonizedApplicationVersion))
                    .OrderByDescending(el => el.StartDate).FirstOrDefault();
            if (installation == null)
            {
                return null;
            }
            // The success check runs after the latest installation is chosen: if that one failed,
            // null is returned even when an earlier installation succeeded. With isSuccessfull
            // false, the latest ended installation is returned whatever its status.
            if (!isSuccessfull || (isSuccessfull && (installation.Status == (short)InstallationStatus.Successful || installation.Status == (short)InstallationStatus.SuccessfulWithWarnings)))
                return installation;
            return null;
        }

        /// <summary>
        /// Gets the latest actually completed installation of application
        /// </summary>
        /// <param name="applicationId">Application id</param>
        /// <param name="isSuccessfull">Specify whether only successful installations are considered</param>
        /// <returns>Last installation</returns>
        public Installation GetLatestCompletedInstallation(Guid applicationId, bool isSuccessfull = true)
        {
            // Unlike GetLastInstallation, the status filter is part of the query, so a failed
            // latest installation is skipped. If the latest run failed and an earlier one
            // succeeded, this method returns the earlier one, while GetLastInstallation returns
            // null.
            return
                DataContext.Installations.Where(
                    el =>
                       el.ApplicationId == applicationId
                        && (!isSuccessfull || (isSuccessfull && ((InstallationStatus)el.Status == InstallationStatus.Successful || (InstallationStatus)el.Status == InstallationStatus.SuccessfulWithWarnings)))
                        && el.EndDate != null
                        && el.InstallationComponents.Any(ic => ic.Component.Type != (short)ComponentTypes.HarmonizedApplicationVersion))
                    .OrderByDescending(el => el.StartDate).FirstOrDefault();
            
        }
        /// <summary>
        /// Checks if installation has logs with errors
        /// </summary>
        /// <param name="installationId">Unique identifier of an installation</param>
        /// <returns>True if logs has errors, otherwise false</returns>
        public bool AreLogsWithError(Guid? installationId)
        {
            // A null id counts as having no errors. Installation-level logs are checked first, and
            // agent component logs are queried only when none of those is an error.
            if (installationId == null)
                return false;
            if (DataContext.InstallationLogs.FirstOrDefault(el => el.InstallationId == installationId && el.Type == (int)InstallLogTypes.Error) != null)
                return true;
            if (DataContext.AgentInstallationComponentsLogs.FirstOrDefault(el => el.AgentInstallationComponent.InstallationComponent.InstallationId == installationId && el.Type == (int)InstallLogTypes.Error) != null)
                return true;
            return false;
        }

        /// <summary>
        /// Gets all installations logs
        /// </summary>
        /// <param name="installationId">Unique identifier of an installation</param>
        /// <returns>List of logs</returns>
        public List<ClientEnvironmentApplicationInstallationLogs> GetAllInstallationLogs(Guid? installationId, int count = 0, int take = int.MaxValue, bool excludeInfo = false)
        {
            // A null id yields null rather than an empty list.
            if (installationId == null)
                return null;
            // Installation-level and agent component logs are projected to the same shape and
            // merged with Union, which has set semantics, so entries with equal Date, Message and
            // Type collapse into one. The merged list is then sorted by date before count entries
            // are skipped and take are returned; excludeInfo drops Info entries from both sources.
            return DataContext.InstallationLogs.Where(el => el.InstallationId == installationId).Where(el => excludeInfo ? (el.Type != (int)InstallLogTypes.Info) : true).Select(el => new ClientEnvironmentApplicationInstallationLogs
            {
                Date = el.Date,
                Message = el.Message,
                Type = el.Type
            }).Union(DataContext.AgentInstallationComponentsLogs.Where(el => el.AgentInstallationComponent.InstallationComponent.InstallationId == installationId).Where(el => excludeInfo ? (el.Type != (int)InstallLogTypes.Info) : true).Select(el => new ClientEnvironmentApplicationInstallationLogs
            {
                Date = el.Date,
                Message = el.Message,
                Type = el.Type
            })).OrderBy(el => el.Date).Skip(count).Take(take).ToList();
        }

        /// <summary>
        /// Adds an installation component item to the database
        /// </summary>
        /// <param name="status">Status of an installation</param>
        /// <param name="companyDatabaseId">Databse identifier</param>
        /// <param name="version">Version of the component</param>
        /// <param name="componentId">Identifier of a component</param>
        /// <param name="installationId">Identifier of an installation</param>
        /// <returns>Unique identifier of the installation component item</returns>
        public Guid AddComponentInstallationItem(InstallationStatus status, string companyDatabaseId, string version, Guid componentId, Guid installationId)
        {
            // A blank version returns Guid.Empty without saving, so the null result of
            // GetInstallationComponent is never reached from here.
            if (string.IsNullOrWhiteSpace(version))
            {
                return Guid.Empty;
            }
            Guid id = Guid.NewGuid();
            // The database identifier is stored in lower case, so "DB01" is saved as "db01". The
            // installation component is looked up or created, and saved, before this item is
            // added.
            var installationComponentItem = new InstallationComponentItem
            {
                Id = id,
                Date = DateTime.Now,
                Identifier = companyDatabaseId.ToLower(),
                InstallationComponentId = GetInstallationComponent(installationId, componentId, version).Id,
                Status = (int)status,
                Version = version
            };
            DataContext.InstallationComponentItems.Add(installationComponentItem);
            DataContext.SaveChanges();
            return id;
        }
        /// <summary>
        /// Updates installation component item database status
        /// </summary>
        /// <param name="installationComponentItemsId">Unique identifier of an installation component item</param>
        /// <param name="status">Status of the installation</param>
        public InstallationComponentItem UpdateComponentInstallationItem(Guid installationComponentItemsId, Guid agentInstallationComponentId, InstallationStatus status, string version)
        {
            // Returns null when the item is not found, and nothing is saved in that case.
            AgentInstallationComponent agentComponent = DataContext.AgentInstallationComponents.FirstOrDefault(el => el.Id == agentInstallationComponentId);
            InstallationComponentItem installationComponentItem = DataContext.InstallationComponentItems.FirstOrDefault(el => el.Id == installationComponentItemsId);
            if (installationComponentItem != null)
            {
                installationComponentItem.Status = (int)status;
                // Status is always written, while version and the fallback installation component
                // link, taken from the agent's installation component, are written only when the
                // status is not Failed.
                if (status != InstallationStatus.Failed)
                {
                    installationComponentItem.Version = version;
                    if (installationComponentItem.InstallationComponentId == default(Guid)) installationComponentItem.InstallationComponentId = agentComponent.InstallationComponentId;
                }
                DataContext.SaveChanges();
            }
            return installationComponentItem;
        }

        /// <summary>
        /// Sweeps work left unfinished: Pending or InProgress installations and component items
        /// become Failed, and agent component installations without an EndDate are closed as
        /// unsuccessful with the current time. Installations keep their EndDate as it was, unlike
        /// in SetAllUnfinishedInstallationsAsFailed, and one save writes all three sets.
        /// </summary>
        public void FailHangedInstallations()
        {
            List<Installation> installations = DataContext.Installations.Where(el => el.Status == (short)InstallationStatus.InProgress || el.Status == (short)InstallationStatus.Pending).ToList();
            foreach (var installation in installations)
            {
                installation.Status = (short)InstallationStatus.Failed;
            }
            List<InstallationComponentItem> componentItems = DataContext.InstallationComponentItems.Where(el => el.Status == (short)InstallationStatus.InProgress || el.Status == (short)InstallationStatus.Pending).ToList();
            foreach (var component in componentItems)
            {
                component.Status = (short)InstallationStatus.Failed;
            }
            List<AgentInstallationComponent> agentComponents = DataContext.AgentInstallationComponents.Where(el => el.EndDate == null).ToList();
            foreach (var component in agentComponents)
            {
                component.EndDate = DateTime.Now;
                component.Success = false;
            }
            DataContext.SaveChanges();
        }

        /// <summary>
        /// A scheduled installation is pending when it has no linked installation and is not
        /// expired.
        /// </summary>
        public List<ScheduledInstallation> GetEnvironmentScheduledInstallations()
        {
            return DataContext.ScheduledInstallations.Where(el => el.InstallationId == null && !el.IsExpired).ToList();
        }

        /// <summary>
        /// Linking the started installation removes the schedule from the pending list returned by
        /// GetEnvironmentScheduledInstallations. Unlike most methods here, an unknown schedule id
        /// throws HandledException instead of returning silently.
        /// </summary>
        public void StartScheduledInstallation(Guid installationId, Guid scheduledInstallationId)
        {
            ScheduledInstallation installation = DataContext.ScheduledInstallations.FirstOrDefault(el => el.Id == scheduledInstallationId);
            if (installation == null)
                throw new HandledException("Cannot find scheduled installation");
            installation.InstallationId = installationId;
            DataContext.SaveChanges();
        }

        /// <summary>
        /// An expired schedule is excluded from the pending list; an unknown id throws
        /// HandledException.
        /// </summary>
        public void SetScheduledInstallationExpired(Guid scheduledInstallationId)
        {
            ScheduledInstallation installation = DataContext.ScheduledInstallations.FirstOrDefault(el => el.Id == scheduledInstallationId);
            if (installation == null)
                throw new HandledException("Cannot find scheduled installation");
            installation.IsExpired = true;
            DataContext.SaveChanges();
        }
    }
}
