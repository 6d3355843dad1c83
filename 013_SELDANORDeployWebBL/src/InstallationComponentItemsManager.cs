/*
 * Fetches the logs of one installation component item through a new repository on the base
 * connection string.
 */
using SELDANOR.Data;
using SELDANOR.Deploy.Web.DAL;
using SELDANOR.Deploy.Web.DomainModel;
using System;
using System.Collections.Generic;
using InstallationLog = SELDANOR.Deploy.Web.DomainModel.InstallationLog;

namespace SELDANOR.Deploy.Web.BL
{
    public class InstallationComponentItemsManager : BaseManager
    {
        #region Constructor

        public InstallationComponentItemsManager(ConnectionData baseConnection) : base(baseConnection)
        {
        }
        #endregion

        #region Installation Component Items

        /// <summary>
        /// tags and filterType pass through unchanged. InstallationsManager.GetDatabaseLogsNumber
        /// takes the same three arguments, so a count can be paired with this list.
        /// </summary>
        public List<InstallationLog> GetInstallationComponentItemLogs(Guid installationComponentId, string tags, int filterType)
        {
            var repository = new InstallationComponentItemsRepository(ConnectionString);

            return repository.GetInstallationComponentItemLogs(installationComponentId, tags, filterType);
        }
        #endregion
    }
}
