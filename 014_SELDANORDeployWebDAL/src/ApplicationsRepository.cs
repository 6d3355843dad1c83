/*
 * Reads and writes installed-application rows through the inherited DataContext, which is an
 * Entity Framework context. Each row has two ids: Id is its own key, and ApplicationId is the
 * application it stands for. Most lookups go by ApplicationId, but RemoveApplication goes by Id.
 * AddApplication and SaveInstallationFileToDatabase update the row if it exists and insert it if
 * not. SaveInstallationFileToDatabase also attaches an Installation marked successful and stages
 * component links through SaveInstalledApplicationComponents, then saves everything with one
 * SaveChanges call.
 */
using SELDANOR.Deploy.Web.DomainModel;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace SELDANOR.Deploy.Web.DAL
{
    public class ApplicationsRepository : BasicRepository
    { 
        public ApplicationsRepository(string connectionString)
            : base(connectionString)
        { }


        /// <summary>
        /// Get list of minimal info about applications.  
        /// </summary>        
        public List<DomainModel.Application> GetInstalledApplications()
        {
            // The query runs in the database and returns rows sorted by name. When an application
            // has no Installation, its version id, version name and install date come back null.
            return DataContext.InstalledApplications
                .OrderBy(el => el.Name)
                .Select(el => new DomainModel.Application
                {
                    Id = el.ApplicationId,
                    InstalledApplicationId = el.Id,
                    Name = el.Name,
                    ApplicationVersionId = el.Installation != null ? el.Installation.ApplicationVersionId : null,
                    VersionName = el.Installation != null ? el.Installation.VersionName : null,
                    InstallDate = el.Installation != null ? el.Installation.EndDate : null
                })
                .ToList();
        }

        public Guid AddApplication(InstalledApplication application)
        {
            InstalledApplication app = null;
            // An empty ApplicationId skips the lookup, so such input always becomes a new row.
            if (application.ApplicationId != Guid.Empty)
            {
                app = DataContext.InstalledApplications.FirstOrDefault(el => el.ApplicationId == application.ApplicationId);
            }

            if (app == null)
            {
                // A new row always gets a fresh Id. For an existing row only Name is copied, and
                // every other field of the input is ignored.
                application.Id = Guid.NewGuid();
                DataContext.InstalledApplications.Add(application);
            }
            else
            {
                app.Name = application.Name;
            }
            DataContext.SaveChanges();
            // The result is the row key (Id), not ApplicationId. For an existing application it is
            // the stored row's Id, not anything set on the argument.
            return app != null ? app.Id : application.Id;
        }

        public void SaveApplicationSourcePublicKey(Guid applicationId, byte[] sourcePublicKey)
        {
            var installedApp = DataContext.InstalledApplications.FirstOrDefault(el => el.ApplicationId == applicationId);

            // An unknown application id is ignored silently, and nothing is saved.
            if (installedApp == null) return;

            installedApp.SourcePublicKey = sourcePublicKey;
            DataContext.SaveChanges();
        }

        public void SaveInstallationFileToDatabase(Guid applicationId, string name, int applicationVersionId, string versionName, List<Component> components, byte[] sourcePublicKey)
        {
            InstalledApplication application = DataContext.InstalledApplications.FirstOrDefault(el => el.ApplicationId == applicationId);

            // SourcePublicKey is set only on a new row. An existing row keeps its stored key and
            // gets only the new name.
            if (application == null)
            {
                application = new InstalledApplication
                {
                    Id = Guid.NewGuid(),
                    ApplicationId = applicationId,
                    Name = name,
                    SourcePublicKey = sourcePublicKey
                };

                DataContext.InstalledApplications.Add(application);
            }
            else
            {
                application.Name = name;
            }

            // An Installation that already exists is kept unchanged, so versionName and
            // applicationVersionId only take effect the first time. DateTime.Now is local time and
            // is read separately for each field.
            if (application.Installation == null)
            {
                application.Installation = new Installation()
                {
                    Id = Guid.NewGuid(),
                    ApplicationId = applicationId,
                    Status = (int)InstallationStatus.Success,
                    DateAdded = DateTime.Now,
                    StartDate = DateTime.Now,
                    EndDate = DateTime.Now,
                    VersionName = versionName,
                    ApplicationVersionId = applicationVersionId
                };
            }

            // Components are staged before the single SaveChanges, so the application, its
            // installation and its component links are written together.
            SaveInstalledApplicationComponents(application, components);
            DataContext.SaveChanges();
        }

        private void SaveInstalledApplicationComponents(InstalledApplication application, List<Component> components)
        {
            if (application == null || components == null)
                return;

            foreach (var component in components)
            {
                // Components are matched by Id. A known component is updated and reactivated, and
                // an unknown one is added as given.
                Component existComponent = DataContext.Components.FirstOrDefault(el => el.Id == component.Id);
                if (existComponent == null)
                {
                    DataContext.Components.Add(component);
                }
                else
                {
                    existComponent.Name = component.Name;
                    existComponent.DeployName = component.DeployName;
                    existComponent.Name = component.Name;
                    existComponent.IsActive = true;

                    // A stored DeployRelativePath is kept. The incoming path is used only when the
                    // stored one is null or empty.
                    if (string.IsNullOrEmpty(existComponent.DeployRelativePath)) existComponent.DeployRelativePath = component.DeployRelativePath;
                }

                // An application with an empty Id skips the lookup and always gets a new link.
                InstalledApplicationComponent installedComponent = (application.Id == Guid.Empty ? 
                    null : 
                    DataContext.InstalledApplicationComponents.FirstOrDefault(el => el.ComponentId == component.Id && el.InstalledApplicationId == application.Id));

                // A link is added only when none is stored for this component and application, so
                // repeated calls don't add a second saved link.
                if (installedComponent == null)
                {
                    var installApplicationComponent = new InstalledApplicationComponent()
                    {
                        Id = System.Guid.NewGuid(),
                        ComponentId = component.Id,
                        InstalledApplicationId = application.Id
                    };
                    DataContext.InstalledApplicationComponents.Add(installApplicationComponent);
                }
            }
        }
           

        public DomainModel.Application GetApplicationDetails(Guid applicationId)
        {            
            // Only applications that have an installation qualify. Otherwise the method returns
            // null.
            var installedApp = DataContext.InstalledApplications.FirstOrDefault(el => el.ApplicationId == applicationId && el.InstallationId != null);

            if (installedApp == null || !(installedApp.InstallationId != null)) return null;

            // The result combines the installation's version data with the installed application's
            // name. Id is the ApplicationId that was passed in, and Installation is a fresh object
            // with DatabasesOnly false.
            var application = DataContext.Installations.Where(el => el.Id == installedApp.InstallationId).Select(el => new SELDANOR.Deploy.Web.DomainModel.Application()
            { 
                ApplicationVersionId = el.ApplicationVersionId,
                Id = applicationId , 
                InstallDate = el.EndDate, 
                Name = installedApp.Name, 
                VersionName = el.VersionName, 
                Status = el != null ? (DomainModel.InstallationStatus)el.Status : DomainModel.InstallationStatus.Unknown,
                Installation = new DomainModel.Installation() { DatabasesOnly = false }
            }).FirstOrDefault();

            return application;
        }
      
        public void RemoveApplication(Guid installedApplicationId)
        {
            // Include loads the component links, so RemoveRange can delete them in the same
            // SaveChanges that deletes the application row.
            var application = DataContext.InstalledApplications.Include(t=> t.InstalledApplicationComponents).FirstOrDefault(el => el.Id == installedApplicationId);
            DataContext.InstalledApplicationComponents.RemoveRange(application.InstalledApplicationComponents);
            DataContext.InstalledApplications.Remove(application);
            DataContext.SaveChanges();
        }
    }
}
