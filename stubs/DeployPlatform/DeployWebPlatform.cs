/*
 * Stands in for the Deploy web platform the deploy master (009) calls over SOAP:
 *   IDeploy (DeployService.svc)               - 009 DeployServiceReference
 *   IDeployWebService (DeployWebService.svc)  - 009 PlatformServicesServiceReference
 *   IApplicationsService (ApplicationsService.svc) - 009 ApplicationsServiceReference
 * Only the operations 009 calls. Answers come from the platform's catalogue, a JSON file
 * (<data folder>/catalogue.json: FTP server, clients, application versions with their components,
 * copy requests), read on every call; package hashes are computed from the package files on the
 * FTP server. Every licence-server operation refuses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Newtonsoft.Json;
using SELDANOR.FTP;
using SELDANOR.Platform.Entities;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Security;
using Action = SELDANOR.Platform.Entities.CopyAction.Action;

namespace DeployPlatform
{
    /// <summary>What the platform knows: the catalogue file written by whoever runs the platform.</summary>
    public class Catalogue
    {
        public FTPServer Ftp { get; set; }
        public List<CatalogueClient> Clients { get; set; } = new List<CatalogueClient>();
        public List<CatalogueVersion> Versions { get; set; } = new List<CatalogueVersion>();
        public List<Action> CopyRequests { get; set; } = new List<Action>();

        public static string Folder { get; set; }

        public static Catalogue Read()
        {
            return JsonConvert.DeserializeObject<Catalogue>(File.ReadAllText(Path.Combine(Folder, "catalogue.json")));
        }
    }

    public class CatalogueClient
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        /// <summary>Contact e-mails by contact type.</summary>
        public Dictionary<Guid, string> Contacts { get; set; } = new Dictionary<Guid, string>();
    }

    /// <summary>One application version published on one stage (branch).</summary>
    public class CatalogueVersion
    {
        public int Id { get; set; }
        public Guid ApplicationId { get; set; }
        public string Name { get; set; }
        public Guid StageId { get; set; }
        public string Stage { get; set; }
        public string Branch { get; set; }
        public List<Component> Components { get; set; } = new List<Component>();
    }

    [ServiceContract(Name = "IDeploy")]
    public interface IDeploy
    {
        [OperationContract] DeployPackage GetPackagesToInstall(ClientPackage clientPackageInfo);
        [OperationContract] List<ComponentVersion> GetComponentVersionsToDownload(Guid componentId, string oldestScriptVersion, string newestScriptVersion, Guid stageId);
        [OperationContract] FTPServer GetFTPConnection();
        [OperationContract] string GetNewestComponentVersion(Guid componentId, int? applicationVersionId);
        [OperationContract] ApplicationVersion GetApplicationVersion(Guid applicationId, Guid stageId, string branch, int? applicationVersionId, Guid? clientId);
        [OperationContract] Dictionary<string, string> GetComponentSettings(Guid componentId, Guid? stageId);
    }

    [ServiceContract(Name = "IDeployWebService")]
    public interface IDeployWebService
    {
        [OperationContract] List<Action> GetClientCopyRequests(Guid clientId, Guid environmentId);
        [OperationContract] string GetClientContacts(Guid clientId, Guid contactType);
        [OperationContract] string GetClientName(Guid clientId);
        [OperationContract] string GetClientEnvironnmentApplicationLicense(Guid clientEnvironmentId, Guid applicationId);
        [OperationContract] void CheckIsOnline();
    }

    [ServiceContract(Name = "IApplicationsService")]
    public interface IApplicationsService
    {
        [OperationContract] SELDANOR.Platform.Entities.Build.ApplicationVersion[] GetNewerApplicationVersions(Guid clientId, Guid applicationId, Guid stageId, int? applicationVersionId, int count);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, IncludeExceptionDetailInFaults = true)]
    public class DeployWebPlatform : IDeploy, IDeployWebService, IApplicationsService
    {
        public DeployPackage GetPackagesToInstall(ClientPackage clientPackageInfo)
        {
            var catalogue = Catalogue.Read();
            var version = catalogue.Versions.FirstOrDefault(el => el.Id == clientPackageInfo.ApplicationVersionId && el.ApplicationId == clientPackageInfo.ApplicationId);
            if (version == null)
                throw new FaultException("Unknown application version " + clientPackageInfo.ApplicationVersionId);

            var ftp = ClientFactory.GetClient(new FtpConnectionInfo { Host = catalogue.Ftp.Host, Username = catalogue.Ftp.Username, Password = catalogue.Ftp.Password });
            var hashFolder = Path.Combine(Catalogue.Folder, "hash", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(hashFolder);
            try
            {
                foreach (var component in version.Components.Where(el => el.Type != ComponentTypes.Database && el.Versions != null))
                {
                    foreach (var componentVersion in component.Versions)
                    {
                        componentVersion.Branch = version.Branch;
                        var relative = string.Join("/", new[] { component.SourceRelativePath, version.Branch, componentVersion.Version + ".zip" }.Where(el => !string.IsNullOrWhiteSpace(el)));
                        using (var file = File.OpenRead(ftp.DownloadFile(relative, hashFolder)))
                            componentVersion.PackageHash = new HashService(HashServiceProviderEnum.SHA256).Encrypt(file);
                    }
                }
            }
            finally
            {
                Directory.Delete(hashFolder, true);
            }

            return new DeployPackage
            {
                ApplicationVersionId = version.Id,
                VersionName = version.Name,
                Components = version.Components,
                FTPConnection = catalogue.Ftp,
                StageId = version.StageId,
                Stage = version.Stage,
                Branch = version.Branch
            };
        }

        public List<ComponentVersion> GetComponentVersionsToDownload(Guid componentId, string oldestScriptVersion, string newestScriptVersion, Guid stageId)
        {
            // Every published version of the component on the stage after the oldest one, up to the newest.
            return Catalogue.Read().Versions.Where(el => el.StageId == stageId)
                .SelectMany(el => el.Components.Where(c => c.Id == componentId).SelectMany(c => c.Versions))
                .GroupBy(el => el.Version).Select(el => el.First())
                .Where(el => new Version(el.Version) > new Version(oldestScriptVersion) && new Version(el.Version) <= new Version(newestScriptVersion))
                .OrderBy(el => new Version(el.Version)).ToList();
        }

        public FTPServer GetFTPConnection()
        {
            return Catalogue.Read().Ftp;
        }

        public string GetNewestComponentVersion(Guid componentId, int? applicationVersionId)
        {
            return Catalogue.Read().Versions.Where(el => applicationVersionId == null || el.Id == applicationVersionId)
                .SelectMany(el => el.Components.Where(c => c.Id == componentId).SelectMany(c => c.Versions))
                .Select(el => el.Version).OrderBy(el => new Version(el)).LastOrDefault();
        }

        public ApplicationVersion GetApplicationVersion(Guid applicationId, Guid stageId, string branch, int? applicationVersionId, Guid? clientId)
        {
            // The newest version published on the environment's stage, or the one asked for.
            var version = Catalogue.Read().Versions
                .Where(el => el.ApplicationId == applicationId && (applicationVersionId.HasValue ? el.Id == applicationVersionId : el.StageId == stageId))
                .OrderBy(el => el.Id).LastOrDefault();
            return version == null ? null : new ApplicationVersion { Id = version.Id, Name = version.Name, StageId = version.StageId, Components = version.Components };
        }

        public Dictionary<string, string> GetComponentSettings(Guid componentId, Guid? stageId)
        {
            return Catalogue.Read().Versions.Where(el => stageId == null || el.StageId == stageId)
                .SelectMany(el => el.Components).Where(el => el.Id == componentId)
                .Select(el => el.Settings).LastOrDefault(el => el != null) ?? new Dictionary<string, string>();
        }

        public List<Action> GetClientCopyRequests(Guid clientId, Guid environmentId)
        {
            return Catalogue.Read().CopyRequests.Where(el => el.SourceClientId == clientId && el.SourceEnvironmentId == environmentId).ToList();
        }

        public string GetClientContacts(Guid clientId, Guid contactType)
        {
            string contacts = null;
            Catalogue.Read().Clients.FirstOrDefault(el => el.Id == clientId)?.Contacts.TryGetValue(contactType, out contacts);
            return contacts;
        }

        public string GetClientName(Guid clientId)
        {
            return Catalogue.Read().Clients.FirstOrDefault(el => el.Id == clientId)?.Name;
        }

        public string GetClientEnvironnmentApplicationLicense(Guid clientEnvironmentId, Guid applicationId)
        {
            // Licence server: always refuses.
            throw new FaultException("Licences are not issued by this platform.");
        }

        public void CheckIsOnline()
        {
        }

        public SELDANOR.Platform.Entities.Build.ApplicationVersion[] GetNewerApplicationVersions(Guid clientId, Guid applicationId, Guid stageId, int? applicationVersionId, int count)
        {
            return Catalogue.Read().Versions
                .Where(el => el.ApplicationId == applicationId && el.StageId == stageId && el.Id > applicationVersionId.GetValueOrDefault())
                .OrderByDescending(el => el.Id).Take(count)
                .Select(el => new SELDANOR.Platform.Entities.Build.ApplicationVersion { Id = el.Id, Version = el.Name, StageId = el.StageId }).ToArray();
        }
    }
}
