/*
 * Declares the service side of the deploy master's WCF interface. It covers streamed downloads of
 * component files and plain files, each with a size query. It also covers queueing of installs and
 * database updates, status and log reports from installations, admin database setup and
 * scheduled-installation handling. No operation sets IsOneWay, so even the void ones wait for a
 * reply and pass faults back to the caller. The two known types let the serializer accept those
 * classes where a parameter is typed object, as SendCommand's data is.
 */
using SELDANOR.Data;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.Deployment.Requests;
using SELDANOR.Platform.Entities.SettingsVerification;
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;

namespace SELDANOR.Deploy.Soldavik.Services
{
    /// <summary>
    /// Server contract of DeployMasterService; names, namespace and actions as the client copy in
    /// SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikService.IDeployMasterService.
    /// </summary>
    [ServiceContract(Namespace = "http://www.deploy-vendor.example")]
    [ServiceKnownType(typeof(ClearCacheData))]
    [ServiceKnownType(typeof(SELDANOR.FTP.FtpConnectionInfo))]
    public interface IDeployMasterService
    {
        /// <summary>
        /// Optional parameter values are a C# compile-time feature and are not carried in WCF
        /// metadata, so clients built from the contract, like the generated copy, must pass all six
        /// arguments.
        /// </summary>
        [OperationContract]
        Stream DownloadComponentFile(Guid componentId, string version, string fileName = null, bool isDatabase = false, string stage = null, string componentName = null);

        /// <summary>
        /// Takes the same six arguments as DownloadComponentFile, so a caller can learn the length
        /// of the stream it is about to read.
        /// </summary>
        [OperationContract]
        long GetComponentFileSize(Guid componentId, string version, string fileName = null, bool isDatabase = false, string stage = null, string componentName = null);

        [OperationContract]
        void SetComponentInstallationAsFinished(Guid agentInstallationComponentId, string version, bool success);

        [OperationContract]
        void SetComponentAsStarted(Guid agentInstallationComponentId, bool succes);

        [OperationContract]
        int GetServerId(string name, string ip, string calraliaVersion, SELDANOR.Platform.Entities.Hardware.OperatingSystem operatingSystem);

        [OperationContract]
        Guid QueueApplicationInstall(ApplicationInstallRequest installRequest);

        /// <summary>
        /// Returns nothing, unlike QueueApplicationInstall, so a database update gives the caller
        /// no id to poll with GetApplicationInstallResult.
        /// </summary>
        [OperationContract]
        void QueueDatabaseUpdate(ApplicationInstallRequest databaseUpdateRequest);

        [OperationContract]
        void ApplicationInstallConfig(ApplyConfigurationRequest installRequest);

        [OperationContract]
        InstallResult GetApplicationInstallResult(Guid installationId);

        [OperationContract]
        ClientPackage GetClientPackageInfo(ApplicationInstallRequest request);

        [OperationContract]
        void SendCommand(Guid environmentId, string command, object data);

        [OperationContract]
        Stream DownloadFile(string filename);

        [OperationContract]
        long GetFileSize(string filename);

        [OperationContract]
        List<VerificationMessage> CheckSetting(VerifySettingsRequest setting);

        [OperationContract]
        void UpdateDatabases(ConnectionData connectionData, bool useInitialData);

        [OperationContract]
        void InitializeAdminData();

        [OperationContract]
        void SetAdminConnectionData(ConnectionData connectionData, ConnectionData logConnectionData, Guid clientId, bool sync);

        /// <summary>
        /// Status here and logType in the log operations travel as plain ints, so their meaning is
        /// agreed between the two ends rather than fixed by the contract.
        /// </summary>
        [OperationContract]
        void SendComponentInstalltionItemStatus(Guid installationComponentItemId, int status, string identifier, string version);

        [OperationContract]
        void DownloadScripts(Guid environmentId);

        [OperationContract]
        string GetDeployWebUrl();

        [OperationContract]
        void AddInstallationLog(Guid installationId, string message, int logType);

        [OperationContract]
        void AddDatabaseUpdateLog(string database, string version, string message, int logType);

        [OperationContract]
        void SendSimpleMessage(string message, int logType);

        [OperationContract]
        void SendReapplyConfigMessage(string message, int logType);

        [OperationContract]
        void FinishReapplyConfiguration();

        [OperationContract]
        void CheckForScheduledInstallations();

        [OperationContract]
        void RemoveScheduledInstallation(Guid scheduledInstallationId);

        [OperationContract]
        void DeleteLocalFile(string filePath);
    }
}
