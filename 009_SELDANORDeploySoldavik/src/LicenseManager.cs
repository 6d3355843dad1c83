/*
 * Registry of the licence managers of this deploy master: one SELDANOR.Licensing.LicenseManager per
 * environment licence file "<environmentId>.lic" in the licence folder, keyed by the lower-cased file
 * name without extension (the environment id). LicenseStore passes the folder's file events here;
 * LicensingService and LicensingEngine read licensesManagers. A file that cannot be read is kept as a
 * manager without a licence file, whose licence is never valid. File events that arrive after Stop are ignored.
 */
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Logger;
using SELDANOR.Platform.Entities.Deployment;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using LM = SELDANOR.Licensing.LicenseManager;

namespace SELDANOR.Deploy.Soldavik
{
    public static class LicenseManager
    {
        public static Dictionary<string, LM> licensesManagers;

        private static readonly ConcurrentQueue<string> queue = new ConcurrentQueue<string>();
        private static int processingQueue;

        private static string LicensesPath => Path.Combine(Configuration.GetCurrentDirectoryPath(), Configuration.LicenseFolder);

        private static string GetKey(string fileName) => Path.GetFileNameWithoutExtension(fileName).ToLower();

        /// <summary>
        /// Loads every licence file of the licence folder (creating the folder when missing).
        /// </summary>
        public static void Start()
        {
            var managers = new Dictionary<string, LM>();
            Directory.CreateDirectory(LicensesPath);
            licensesManagers = managers;
            foreach (var file in Directory.GetFiles(LicensesPath, "*" + LicenseStore.LicenseExtension))
            {
                AddLicenseFile(Path.GetFileName(file));
            }
        }

        public static void Stop()
        {
            licensesManagers = null;
        }

        /// <summary>
        /// Gives every environment of the admin database a licence manager; an environment without a
        /// licence file gets one without licence, so its checks answer "Invalid license".
        /// </summary>
        public static void CreateLicenses()
        {
            var environments = new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetEnvironments();
            lock (licensesManagers)
            {
                foreach (var environment in environments)
                {
                    var key = environment.Id.ToString().ToLower();
                    if (!licensesManagers.ContainsKey(key))
                        licensesManagers[key] = new LM();
                }
            }
        }

        public static void AddLicenseFile(string fileName)
        {
            var key = GetKey(fileName);
            LM manager;
            try
            {
                manager = new LM(Path.Combine(LicensesPath, fileName));
            }
            catch (Exception e)
            {
                Log.Error(e);
                manager = new LM();
            }
            var managers = licensesManagers;
            if (managers == null)
                return;
            lock (managers)
            {
                managers[key] = manager;
            }
        }

        /// <summary>
        /// Queues a changed licence file for reloading; a file still being written is retried.
        /// </summary>
        public static void AddToQueue(string fileName, bool processNow)
        {
            queue.Enqueue(fileName);
            if (Interlocked.CompareExchange(ref processingQueue, 1, 0) != 0)
                return;
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    while (queue.TryDequeue(out var name))
                    {
                        for (int attempt = 0; attempt < 5; attempt++)
                        {
                            try
                            {
                                using (File.Open(Path.Combine(LicensesPath, name), FileMode.Open, FileAccess.Read, FileShare.Read)) { }
                                break;
                            }
                            catch (IOException)
                            {
                                Thread.Sleep(1000);
                            }
                        }
                        AddLicenseFile(name);
                    }
                }
                finally
                {
                    Interlocked.Exchange(ref processingQueue, 0);
                }
            });
        }

        public static void DeleteLicenseFile(string fileName)
        {
            var managers = licensesManagers;
            if (managers == null)
                return;
            lock (managers)
            {
                managers.Remove(GetKey(fileName));
            }
        }

        public static void RenameLicenseFile(string oldName, string newName)
        {
            DeleteLicenseFile(oldName);
            if (newName.EndsWith(LicenseStore.LicenseExtension, StringComparison.OrdinalIgnoreCase))
                AddLicenseFile(newName);
        }

        /// <summary>
        /// Writes the licence content received from the platform as "<licenseKey>.lic" and loads it.
        /// </summary>
        public static void AddLicenseFileInFolder(string content, string licenseKey)
        {
            Directory.CreateDirectory(LicensesPath);
            var fileName = licenseKey + LicenseStore.LicenseExtension;
            LicenseStore.Instance.DisableWatching();
            try
            {
                File.WriteAllText(Path.Combine(LicensesPath, fileName), content);
            }
            finally
            {
                LicenseStore.Instance.EnableWatching();
            }
            AddLicenseFile(fileName);
        }

        public static SELDANOR.Platform.Entities.Application GetApplicationById(Guid applicationId)
        {
            return new ApplicationsRepository(Configuration.GetAdminConnectionString()).GetApplicationById(applicationId);
        }

        /// <summary>
        /// The licence of an environment with its domains, applications and count limits (maximum and
        /// occupied seats); null when the environment has no valid licence.
        /// </summary>
        public static SyncLicenseData GetEnvironmentLicense(string environmentId)
        {
            if (licensesManagers == null || string.IsNullOrWhiteSpace(environmentId)
                || !licensesManagers.TryGetValue(environmentId.ToLower(), out var manager)
                || manager?.License == null || !manager.License.IsValid)
                return null;

            var license = manager.License;
            Guid.TryParse(license.ClientId, out var clientId);
            Guid.TryParse(license.EnvironmentId, out var envId);
            return new SyncLicenseData
            {
                ClientId = clientId,
                EnvironmentId = envId,
                HardwareId = license.HardwareId,
                DateGenerated = license.DateGenerated,
                Domains = (license.Domains ?? new Dictionary<string, SELDANOR.Licensing.DM.Domain>()).Select(domain => new SyncLicenseDomain
                {
                    Id = Guid.TryParse(domain.Key, out var domainId) ? domainId : Guid.Empty,
                    Name = domain.Value.Name,
                    Applications = (domain.Value.Applications ?? new Dictionary<string, SELDANOR.Licensing.DM.Application>()).Select(app => new SyncLicenseApplication
                    {
                        Id = Guid.TryParse(app.Key, out var appId) ? appId : Guid.Empty,
                        Name = app.Value.Name,
                        RoleLimits = app.Value.Limits == null ? new List<SyncLicenseRole>() : app.Value.Limits
                            .Where(limit => limit.Value is SELDANOR.Licensing.DM.Limits.CountLimit)
                            .Select(limit => new SyncLicenseRole
                            {
                                Code = limit.Key,
                                Name = limit.Value.Name,
                                MaxValue = ((SELDANOR.Licensing.DM.Limits.CountLimit)limit.Value).MaxValue,
                                NoTenants = ((SELDANOR.Licensing.DM.Limits.CountLimit)limit.Value).Tenants?.Count ?? 0
                            }).ToList()
                    }).ToList()
                }).ToList()
            };
        }
    }
}
