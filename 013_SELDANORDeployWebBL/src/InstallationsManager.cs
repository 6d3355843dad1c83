/*
 * Business operations on an application's installations, their logs and the scheduled
 * installations. Every method builds a new installations repository on the base connection string
 * and returns its result unchanged, so all filtering, merging and counting happens in the
 * repository. Log lists and log counts take matching filter arguments, so a page can show a list
 * with its total.
 */
using SELDANOR.Data;
using SELDANOR.Deploy.Web.DAL;
using SELDANOR.Deploy.Web.DomainModel;
using System;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Web.BL
{
    using SELDANOR.Platform.Entities.Deployment;
    using Installation = Web.DomainModel.Installation;
    using InstallationLog = Web.DomainModel.InstallationLog;

    public class InstallationsManager : BaseManager
    {
        #region Constructor

        public InstallationsManager(ConnectionData baseConnection) : base(baseConnection)
        {
        }
        #endregion

        #region Installations
        public List<Installation> GetInstallations(Guid applicationId)
        {
            var installationsRepository = new InstallationsRepository(ConnectionString);

            var installations = installationsRepository.GetInstallations(applicationId);

            return installations;
        }

        /// <summary>
        /// isSuccessfull is passed to the repository as it is, with a default of true.
        /// </summary>
        public Installation GetLatestCompletedInstallation(Guid applicationId, bool isSuccessfull = true)
        {
            var installationsRepository = new InstallationsRepository(ConnectionString);

            var installation = installationsRepository.GetLatestCompletedInstallation(applicationId, isSuccessfull);

            return installation;
        }

        /// <summary>
        /// installationId may be null and filter defaults to 0; both go to the repository
        /// unchanged.
        /// </summary>
        public List<InstallationLog> GetMergedInstallationsLog(Guid? installationId, int filter = 0)
        {
            var installationsRepository = new InstallationsRepository(ConnectionString);

            return installationsRepository.GetMergedInstallationLogs(installationId, filter);
        }

        public void SetInstallationVerified(Guid installationId, bool isVerified)
        {
            var repository = new InstallationsRepository(ConnectionString);

            repository.SetInstallationVerified(installationId, isVerified);
        }

        /// <summary>
        /// Takes the same installationId and filterType pair as the merged log list, so the count
        /// can match that list.
        /// </summary>
        public int GetInstallationLogsNumber(Guid installationId, int filterType)
        {
            var repository = new InstallationsRepository(ConnectionString);

            return repository.GetInstallationLogsNumber(installationId, filterType);
        }

        /// <summary>
        /// Takes the same arguments as
        /// InstallationComponentItemsManager.GetInstallationComponentItemLogs, so the count can be
        /// paired with that log list.
        /// </summary>
        public int GetDatabaseLogsNumber(Guid installationComponentItemId, string tags, int filterType)
        {
            var repository = new InstallationsRepository(ConnectionString);

            return repository.GetDatabaseLogsNumber(installationComponentItemId, tags, filterType);
        }

        public List<ScheduledInstallation> GetScheduledInstallations()
        {
            var repository = new InstallationsRepository(ConnectionString);
            var scheduledInstallations = repository.GetScheduledInstallations();

            return scheduledInstallations;
        }

        /// <summary>
        /// The id returned here comes from the repository, not from this manager.
        /// </summary>
        public Guid AddScheduledInstallation(ScheduledInstallation scheduledInstallation)
        {
            var repository = new InstallationsRepository(ConnectionString);
            var scheduledInstallationId = repository.AddScheduledInstallation(scheduledInstallation);

            return scheduledInstallationId;
        }

        public void DeleteScheduledInstallation(Guid scheduledInstallationId)
        {
            var repository = new InstallationsRepository(ConnectionString);

            repository.DeleteScheduledInstallation(scheduledInstallationId);
        }

        /// <summary>
        /// All three filters are optional: installationId, componentId and serverId may be null,
        /// and filter defaults to 0. Each is passed through unchanged.
        /// </summary>
        public List<InstallationLog> GetInstallationComponentLogs(Guid? installationId, Guid? componentId = null, int? serverId = null, int filter = 0)
        {
            var installationsRepository = new InstallationsRepository(ConnectionString);

            return installationsRepository.GetInstallationComponentLogs(installationId, componentId, serverId, filter);
        }
        #endregion

    }
}
