/*
 * Builds an installation package from a JSON request file. CreatePackage reads the file as a
 * ClientPackage and asks the applications service for newer versions of the application. It lets
 * the user pick one on the console, then asks the deploy service which components to update for
 * that version. Finally it downloads the package and prints the first entry of the download
 * result. Read and download failures surface as HandledException, while a missing or invalid
 * version choice just returns after printing a message.
 */
namespace SELDANOR.Deploy.Soldavik
{
    using System;
    using System.IO;
    using Newtonsoft.Json;
    using Platform.Entities.Build;
    using ApplicationVersion = SELDANOR.Platform.Entities.Build.ApplicationVersion;
    using Platform.Entities.Deployment;
    using Platform.Entities.Deployment.Requests;
    using Common;
    using ApplicationsServiceReference;
    using Web;

    public class PackageCreator
    {
        /// <summary>
        /// Passed as the final argument to GetNewerApplicationVersions.
        /// </summary>
        public const int NoVersions = 5;

        public void CreatePackage(string requestFilePath)
        {
            var clientPackage = ReadClientPackageInfo(requestFilePath);

            if (clientPackage == null)
            {
                throw new HandledException("Unable to read request file.");
            }

            var versions = GetNewerVersions(clientPackage);

            int selectedVersionId = GetSelectedVersionId(versions);

            // A negative index means GetSelectedVersionId has already printed why; CreatePackage
            // then returns without downloading anything.
            if (selectedVersionId < 0)
            {
                return;
            }

            var selectedVersion = versions[selectedVersionId];

            SELDANOR.Logger.Log.Info("Downloading application version " + selectedVersion.Version);

            var installRequest = new ApplicationInstallRequest(clientPackage.ApplicationId, selectedVersion.Id);
            // The client package is moved to the chosen version before it is sent, together with
            // the install request, to GetComponentsToUpdate.
            clientPackage.ApplicationVersionId = selectedVersion.Id;

            var deployPackage = new DeployServiceConsumer().GetComponentsToUpdate(installRequest, clientPackage);

            var method = PackageDownloader.Instance.DownloadPackage(null, deployPackage, true, true);

            // A null or empty download result is reported as a failure; otherwise its first
            // element is printed as the created package.
            if (method == null || method.Count == 0)
            {
                throw new HandledException("Unable to create package.");
            }

            Console.WriteLine("Package created: " + method[0]);
        }

        /// <summary>
        /// Returns a zero-based index into newerVersions, or -1. A single version is chosen without
        /// prompting. With three versions, typing "2" gives 1, and "0", "4" or "abc" give -1.
        /// </summary>
        private int GetSelectedVersionId(ApplicationVersion[] newerVersions)
        {
            if (newerVersions == null || newerVersions.Length == 0)
            {
                Console.WriteLine("No newer versions exists.");

                return -1;
            }

            if (newerVersions.Length == 1)
            {
                return 0;
            }

            Console.WriteLine("Existing newer versions:");

            for (int i = 0; i < newerVersions.Length; i++)
            {
                var version = newerVersions[i];

                Console.WriteLine((i + 1).ToString() + ". Version " + version.Version);
            }

            Console.WriteLine("Select your version: ");
            int index;
            if (!Int32.TryParse(Console.ReadLine(), out index) || index <= 0 || index > newerVersions.Length)
            {
                Console.WriteLine("Please select a valid number.");

                return -1;
            }

            return index - 1;
        }

        private ApplicationVersion[] GetNewerVersions(ClientPackage clientPackage)
        {
            ApplicationVersion[] versions = null;

            // versions is set inside the callback and stays null if the service call does not
            // assign it; GetSelectedVersionId treats null as no newer versions.
            UsingServiceClient.Do(new ApplicationsServiceClient(), (ApplicationsServiceClient client) =>
            {
                versions = client.GetNewerApplicationVersions(clientPackage.ClientId, clientPackage.ApplicationId, clientPackage.StageId, clientPackage.ApplicationVersionId, NoVersions);
            });

            return versions;
        }

        /// <summary>
        /// A relative path is resolved against the current working directory, so "req.json" becomes
        /// that directory plus "req.json".
        /// </summary>
        private ClientPackage ReadClientPackageInfo(string requestFilePath)
        {
            if (string.IsNullOrWhiteSpace(requestFilePath))
            {
                throw new HandledException("Request path not set.");
            }

            // Adjust the path if it isnt rooted
            if (!Path.IsPathRooted(requestFilePath))
            {
                requestFilePath = Path.Combine(Directory.GetCurrentDirectory(), requestFilePath);
            }

            if (string.IsNullOrWhiteSpace(requestFilePath) || !File.Exists(requestFilePath))
            {
                throw new HandledException("Request file not found.");
            }

            try
            {
                var text = File.ReadAllText(requestFilePath);
                if (string.IsNullOrWhiteSpace(text))
                {
                    throw new HandledException("Request file is empty.");
                }

                // Json.NET returns null for the literal text "null", which CreatePackage reports
                // as an unreadable file.
                return JsonConvert.DeserializeObject<ClientPackage>(text);
            }
            catch (HandledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HandledException("Unable to read request file: " + ex.Message);
            }

            return null;
        }
    }
}
