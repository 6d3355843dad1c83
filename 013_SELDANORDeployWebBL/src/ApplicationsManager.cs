/*
 * Business operations on installed applications. Each one builds a new repository on the base
 * connection string and delegates to it. Saving an installation file first validates it, then maps
 * its version's components to data-layer components and stores them together with the version and
 * the public key. ShouldInstallVersion compares the last installation and the stored component
 * versions with the latest available versions to decide whether to install again.
 */
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Deploy.Web.DAL;
using SELDANOR.Deploy.Web.DomainModel;
using System;
using System.Collections.Generic;
using System.Linq;
using ApplicationVersion = SELDANOR.Platform.Entities.Build.ApplicationVersion;
using Environment = SELDANOR.Deploy.Web.DomainModel.Environment;

namespace SELDANOR.Deploy.Web.BL
{
    using SELDANOR.Platform.Entities.Deployment;
    using Application = Web.DomainModel.Application;
    using Component = DAL.Component;
    using InstallationFile = Web.DomainModel.InstallationFile;
    using ApplicationVersion = SELDANOR.Platform.Entities.Build.ApplicationVersion;

    public class ApplicationsManager : BaseManager
    {
        #region Constructor

        public ApplicationsManager(ConnectionData connectionData) : base(connectionData)
        {
        }
        #endregion

        #region Applications

        public List<Application> GetInstalledApplications()
        {
            using (var applicationsRepository = new ApplicationsRepository(ConnectionString))
            {
                var applications = applicationsRepository.GetInstalledApplications();

                return applications;
            }
        }

        /// <summary>
        /// The new row gets a fresh Guid, while the caller's application Id is stored as
        /// ApplicationId. The id that the repository returns is passed back to the caller.
        /// </summary>
        public Guid AddApplication(Application application)
        {
            var dbApplication = new InstalledApplication()
            {
                Id = Guid.NewGuid(),
                Name = application.Name,
                ApplicationId = application.Id
            };

            using (var applicationsRepository = new ApplicationsRepository(ConnectionString))
            {
                var installedApplicationId = applicationsRepository.AddApplication(dbApplication);
                return installedApplicationId;
            }
        }

        /// <summary>
        /// The checks run in a fixed order: file, public key, then version. The first missing piece
        /// decides the message, and nothing reaches the repository if any check fails.
        /// </summary>
        public void SaveInstallationFileToDatabase(InstallationFile installationFile)
        {
            if (installationFile == null)
            {
                throw new HandledException("No installation file was provided.");
            }

            if (installationFile.PublicKey == null)
            {
                throw new HandledException("Source public key is not provided.");
            }

            if (installationFile.ApplicationVersion == null)
            {
                throw new HandledException("No application version was provided.");
            }

            // A null component list stays null rather than becoming empty. Only the five copied
            // properties reach the data layer.
            var components = installationFile.ApplicationVersion.Components != null
                ? installationFile.ApplicationVersion.Components.Select(el =>
                        new Component
                        {
                            DeployName = el.DeployName,
                            DeployRelativePath = el.DeployRelativePath,
                            Id = el.Id,
                            IsActive = el.IsActive,
                            Name = el.Name,
                            Type = (short)el.Type
                        }).ToList()
                : null;

            using (var applicationsRepository = new ApplicationsRepository(this.ConnectionString))
            {
                applicationsRepository.SaveInstallationFileToDatabase(installationFile.ApplicationId, installationFile.ApplicationName, installationFile.ApplicationVersion.Id,
                    installationFile.ApplicationVersion.Version, components, installationFile.PublicKey);
            }
        }

        public Application GetApplicationDetails(Guid applicationId)
        {
            using (var applicationsRepository = new ApplicationsRepository(this.ConnectionString))
            {
                var application = applicationsRepository.GetApplicationDetails(applicationId);

                return application;
            }
        }

        public void RemoveApplication(Guid installedApplicationId)
        {
            using (var applicationsRepository = new ApplicationsRepository(this.ConnectionString))
            {
                applicationsRepository.RemoveApplication(installedApplicationId);
            }
        }

        public void SaveApplicationSourcePublicKey(Guid applicationId, byte[] sourcePublicKey)
        {
            // Like the other methods, this one disposes its repository after the call.
            using (var applicationsRepository = new ApplicationsRepository(this.ConnectionString))
            {
                applicationsRepository.SaveApplicationSourcePublicKey(applicationId, sourcePublicKey);
            }
        }

        /// <summary>
        /// Returns true (install) when there is no earlier installation, when that installation did
        /// not complete, when some non-DNCAgent component has no version, or when latestVersions is
        /// null. Otherwise it returns true only when some latest version differs from the last
        /// installed version name.
        /// </summary>
        public bool ShouldInstallVersion(Platform.Entities.Deployment.Application application, List<ApplicationVersion> latestVersions)
        {
            var lastInstallation = new InstallationsRepository(this.ConnectionString).GetLastInstallation(application.Id);

            if (lastInstallation == null)
            {
                return true;
            }

            // Components of type DNCAgent are left out, so only the remaining components' versions
            // take part in the null-version check.
            var databaseAndDotNetComponents = new ComponentsRepository(ConnectionString).GetComponents(application.Id).Where(el => el.Type != Web.DomainModel.ComponentTypes.DNCAgent).ToList();

            if (lastInstallation.Status == Web.DomainModel.InstallationStatus.Completed)
            {
                if (!databaseAndDotNetComponents.Any(el => el.Version == null) && latestVersions != null)
                {
                    // Example: a last installation named "2.1" with latest versions ["2.1"] gives
                    // false, while ["2.1", "2.2"] gives true. An empty list gives false.
                    return latestVersions.Any(el => el.Version != lastInstallation.VersionName);
                }
            }

            return true;
        }
        #endregion
    }
}
