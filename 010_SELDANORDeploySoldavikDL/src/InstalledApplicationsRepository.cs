/*
 * Reads and registers installed-application rows through the inherited DataContext, always
 * matching on the external ApplicationId rather than the row's own Id. Key readers project only
 * the stored key columns of the first match; the add method inserts a row only when none exists
 * and returns that row's generated Id either way.
 */
namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Transactions;
    using SELDANOR.Logger;
    using SELDANOR.Data;
    using SELDANOR.Security;
    using SELDANOR.Platform.Entities.Deployment.Initialization;

    public class InstalledApplicationsRepository : BasicRepository
    {
        public InstalledApplicationsRepository(string connectionString) : base(connectionString)
        {
        }

        public byte[] GetMasterKey(Guid applicationId)
        {
            return DataContext.InstalledApplications.Where(el => el.ApplicationId == applicationId)
                                                    .Select(el => el.MasterKey)
                                                    .FirstOrDefault();
        }

        /// <summary>
        /// Returns null when no row matches, not an AsymmetricKeys with null fields.
        /// </summary>
        public AsymmetricKeys GetKeys(Guid applicationId)
        {
            return DataContext.InstalledApplications.Where(el => el.ApplicationId == applicationId)
                                                    .Select(el => new AsymmetricKeys { Master = el.MasterKey, Private = el.PrivateKey, Public = el.PublicKey})
                                                    .FirstOrDefault();
        }

        public List<InstalledApplicationComponent> GetInstalledApplicationComponents(Guid applicationId)
        {
            // Matches through the InstalledApplication navigation, so pass the external
            // application id; no match gives an empty list.
            return DataContext.InstalledApplicationComponents.Where(el => el.InstalledApplication.ApplicationId == applicationId)
                                                             .ToList();
        }

        public Guid AddInstalledApplication(DefaultApplication application, Guid? applicationStageId = null)
        {
            if (application == null)
            {
                // Null input yields Guid.Empty instead of an exception.
                return Guid.Empty;
            }

            InstalledApplication ap = DataContext.InstalledApplications.Where(el => el.ApplicationId == application.Id).FirstOrDefault();
            if (ap == null)
            {
                // The row Id is generated here, separate from ApplicationId, and is what callers
                // receive.
                Guid applicationUnionKey = Guid.NewGuid();
                DataContext.InstalledApplications.Add(new InstalledApplication() { ApplicationId = application.Id, Name = application.Name, Id = applicationUnionKey });
                DataContext.SaveChanges();
                return applicationUnionKey;
            }
            else
            {
                // An existing row is returned as is; its Name is not refreshed.
                return ap.Id;
            }
        }
    }
}
