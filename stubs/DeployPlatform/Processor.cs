/*
 * Stands in for the Processor ("PP"), the copy/package service beside the deploy master:
 *   DatabaseService (http://<processor>:<port>/services/DatabaseService/)   - 009 ProcessorDatabaseServiceReference
 *   IStreamService (net.tcp://<processor>:<port>/services/StreamService/)  - 009 ProcessorStreamServiceReference
 * Only the operations 009 calls. Copy actions are queued as files (<data folder>/processor/actions/<id>.json,
 * renamed .cancelled when cancelled); a database package is a task that fetches the package file from the
 * platform's FTP server into processor/packages/<task id>/, and the stream service serves that file.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Newtonsoft.Json;
using SELDANOR.FTP;
using Action = SELDANOR.Platform.Entities.CopyAction.Action;

namespace DeployPlatform
{
    /// <summary>
    /// Keeps the processor's work as files under the catalogue folder. A copy action is a JSON file
    /// named by its id. Cancelling renames it to .cancelled, and RetryCopy rewrites it with force
    /// so it overwrites. A package download puts the FTP file in a folder named by a new task id,
    /// and the stream operation opens the first file in that folder.
    /// </summary>
    [ServiceContract(Name = "DatabaseService")]
    public interface IProcessorDatabaseService
    {
        [OperationContract] Guid DownloadDatabasePackage(Guid componentId, Guid stageId, string fileName);
        [OperationContract] void CopyDatabases(Action action, bool force);
        [OperationContract] void RetryCopy(int actionId, int? requestId, string gdprEndpoint, bool force);
        [OperationContract] void CancelAction(int actionId);
    }

    [ServiceContract(Name = "IStreamService")]
    public interface IProcessorStreamService
    {
        [OperationContract] Stream GetPackageStream(Guid packageCreationTaskId);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, IncludeExceptionDetailInFaults = true)]
    public class Processor : IProcessorDatabaseService, IProcessorStreamService
    {
        private static string Actions => Path.Combine(Catalogue.Folder, "processor", "actions");
        private static string Packages => Path.Combine(Catalogue.Folder, "processor", "packages");

        public Guid DownloadDatabasePackage(Guid componentId, Guid stageId, string fileName)
        {
            var ftpServer = Catalogue.Read().Ftp;
            var taskId = Guid.NewGuid();
            var folder = Path.Combine(Packages, taskId.ToString());
            Directory.CreateDirectory(folder);
            ClientFactory.GetClient(new FtpConnectionInfo { Host = ftpServer.Host, Username = ftpServer.Username, Password = ftpServer.Password }).DownloadFile(fileName, folder);
            return taskId;
        }

        public void CopyDatabases(Action action, bool force)
        {
            Directory.CreateDirectory(Actions);
            var file = Path.Combine(Actions, action.Id + ".json");
            if (File.Exists(file) && !force)
                throw new FaultException("Action " + action.Id + " is already queued.");
            File.WriteAllText(file, JsonConvert.SerializeObject(action));
        }

        public void RetryCopy(int actionId, int? requestId, string gdprEndpoint, bool force)
        {
            var cancelled = Path.Combine(Actions, actionId + ".cancelled");
            var file = Path.Combine(Actions, actionId + ".json");
            if (!File.Exists(cancelled) && !File.Exists(file))
                throw new FaultException("Unknown action " + actionId);
            var action = JsonConvert.DeserializeObject<Action>(File.ReadAllText(File.Exists(file) ? file : cancelled));
            action.CopyRequestId = requestId ?? action.CopyRequestId;
            action.GdprEndPoint = gdprEndpoint ?? action.GdprEndPoint;
            File.Delete(cancelled);
            CopyDatabases(action, true);
        }

        public void CancelAction(int actionId)
        {
            var file = Path.Combine(Actions, actionId + ".json");
            if (!File.Exists(file))
                throw new FaultException("Unknown action " + actionId);
            File.Move(file, Path.Combine(Actions, actionId + ".cancelled"));
        }

        public Stream GetPackageStream(Guid packageCreationTaskId)
        {
            var folder = Path.Combine(Packages, packageCreationTaskId.ToString());
            var file = Directory.Exists(folder) ? Directory.GetFiles(folder).FirstOrDefault() : null;
            if (file == null)
                throw new FaultException("No package for task " + packageCreationTaskId);
            return File.OpenRead(file);
        }
    }
}
