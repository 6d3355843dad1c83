namespace SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.deploy-vendor.example", ConfigurationName="SoldavikService.IDeployMasterService")]
    public interface IDeployMasterService
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/DownloadComponentFile", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/DownloadComponentFileResponse")]
        System.IO.Stream DownloadComponentFile(System.Guid componentId, string version, string fileName, bool isDatabase, string stage, string componentName);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/DownloadComponentFile", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/DownloadComponentFileResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> DownloadComponentFileAsync(System.Guid componentId, string version, string fileName, bool isDatabase, string stage, string componentName);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/GetComponentFileSize", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/GetComponentFileSizeResponse")]
        long GetComponentFileSize(System.Guid componentId, string version, string fileName, bool isDatabase, string stage, string componentName);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/GetComponentFileSize", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/GetComponentFileSizeResponse")]
        System.Threading.Tasks.Task<long> GetComponentFileSizeAsync(System.Guid componentId, string version, string fileName, bool isDatabase, string stage, string componentName);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/SetComponentInstallationAsFinished", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/SetComponentInstallationAsFinishedResponse")]
        void SetComponentInstallationAsFinished(System.Guid agentInstallationComponentId, string version, bool success);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/SetComponentInstallationAsFinished", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/SetComponentInstallationAsFinishedResponse")]
        System.Threading.Tasks.Task SetComponentInstallationAsFinishedAsync(System.Guid agentInstallationComponentId, string version, bool success);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/SetComponentAsStarted", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/SetComponentAsStartedResponse")]
        void SetComponentAsStarted(System.Guid agentInstallationComponentId, bool succes);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/SetComponentAsStarted", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/SetComponentAsStartedResponse")]
        System.Threading.Tasks.Task SetComponentAsStartedAsync(System.Guid agentInstallationComponentId, bool succes);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/RegisterAgent", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/RegisterAgentResponse")]
        void RegisterAgent(string name, string ip);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/RegisterAgent", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/RegisterAgentResponse")]
        System.Threading.Tasks.Task RegisterAgentAsync(string name, string ip);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/QueueApplicationInstall", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/QueueApplicationInstallResponse")]
        System.Guid QueueApplicationInstall(SELDANOR.Platform.Entities.Deployment.Requests.ApplicationInstallRequest installRequest);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/QueueApplicationInstall", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/QueueApplicationInstallResponse")]
        System.Threading.Tasks.Task<System.Guid> QueueApplicationInstallAsync(SELDANOR.Platform.Entities.Deployment.Requests.ApplicationInstallRequest installRequest);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/QueueDatabaseUpdate", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/QueueDatabaseUpdateResponse")]
        void QueueDatabaseUpdate(SELDANOR.Platform.Entities.Deployment.Requests.ApplicationInstallRequest databaseUpdateRequest);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/QueueDatabaseUpdate", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/QueueDatabaseUpdateResponse")]
        System.Threading.Tasks.Task QueueDatabaseUpdateAsync(SELDANOR.Platform.Entities.Deployment.Requests.ApplicationInstallRequest databaseUpdateRequest);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/ApplicationInstallConfig", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/ApplicationInstallConfigResponse")]
        void ApplicationInstallConfig(SELDANOR.Platform.Entities.Deployment.Requests.ApplyConfigurationRequest installRequest);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/ApplicationInstallConfig", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/ApplicationInstallConfigResponse")]
        System.Threading.Tasks.Task ApplicationInstallConfigAsync(SELDANOR.Platform.Entities.Deployment.Requests.ApplyConfigurationRequest installRequest);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/GetApplicationInstallResult", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/GetApplicationInstallResultResponse")]
        SELDANOR.Platform.Entities.Deployment.InstallResult GetApplicationInstallResult(System.Guid installationId);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/GetApplicationInstallResult", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/GetApplicationInstallResultResponse")]
        System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Deployment.InstallResult> GetApplicationInstallResultAsync(System.Guid installationId);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/GetClientPackageInfo", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/GetClientPackageInfoResponse")]
        SELDANOR.Platform.Entities.Deployment.ClientPackage GetClientPackageInfo(SELDANOR.Platform.Entities.Deployment.Requests.ApplicationInstallRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/GetClientPackageInfo", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/GetClientPackageInfoResponse")]
        System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Deployment.ClientPackage> GetClientPackageInfoAsync(SELDANOR.Platform.Entities.Deployment.Requests.ApplicationInstallRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/SendCommand", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/SendCommandResponse")]
        void SendCommand(System.Guid environmentId, string command, object data);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/SendCommand", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/SendCommandResponse")]
        System.Threading.Tasks.Task SendCommandAsync(System.Guid environmentId, string command, object data);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/DownloadFile", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/DownloadFileResponse")]
        System.IO.Stream DownloadFile(string filename);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/DownloadFile", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/DownloadFileResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> DownloadFileAsync(string filename);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/GetFileSize", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/GetFileSizeResponse")]
        long GetFileSize(string filename);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/GetFileSize", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/GetFileSizeResponse")]
        System.Threading.Tasks.Task<long> GetFileSizeAsync(string filename);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/CheckSetting", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/CheckSettingResponse")]
        System.Collections.Generic.List<SELDANOR.Platform.Entities.SettingsVerification.VerificationMessage> CheckSetting(SELDANOR.Platform.Entities.Deployment.Requests.VerifySettingsRequest setting);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/CheckSetting", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/CheckSettingResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<SELDANOR.Platform.Entities.SettingsVerification.VerificationMessage>> CheckSettingAsync(SELDANOR.Platform.Entities.Deployment.Requests.VerifySettingsRequest setting);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/UpdateDatabases", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/UpdateDatabasesResponse")]
        void UpdateDatabases(SELDANOR.Data.ConnectionData connectionData, bool useInitialData);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/UpdateDatabases", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/UpdateDatabasesResponse")]
        System.Threading.Tasks.Task UpdateDatabasesAsync(SELDANOR.Data.ConnectionData connectionData, bool useInitialData);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/InitializeAdminData", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/InitializeAdminDataResponse")]
        void InitializeAdminData();

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/InitializeAdminData", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/InitializeAdminDataResponse")]
        System.Threading.Tasks.Task InitializeAdminDataAsync();

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/SetAdminConnectionData", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/SetAdminConnectionDataResponse")]
        void SetAdminConnectionData(SELDANOR.Data.ConnectionData connectionData, SELDANOR.Data.ConnectionData logConnectionData, System.Guid clientId, bool sync);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/SetAdminConnectionData", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/SetAdminConnectionDataResponse")]
        System.Threading.Tasks.Task SetAdminConnectionDataAsync(SELDANOR.Data.ConnectionData connectionData, SELDANOR.Data.ConnectionData logConnectionData, System.Guid clientId, bool sync);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/SendComponentInstalltionItemStatus", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/SendComponentInstalltionItemStatusResponse")]
        void SendComponentInstalltionItemStatus(System.Guid installationComponentItemId, int status, string identifier, string version);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/SendComponentInstalltionItemStatus", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/SendComponentInstalltionItemStatusResponse")]
        System.Threading.Tasks.Task SendComponentInstalltionItemStatusAsync(System.Guid installationComponentItemId, int status, string identifier, string version);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/DownloadScripts", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/DownloadScriptsResponse")]
        void DownloadScripts(System.Guid environmentId);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/DownloadScripts", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/DownloadScriptsResponse")]
        System.Threading.Tasks.Task DownloadScriptsAsync(System.Guid environmentId);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/GetDeployWebUrl", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/GetDeployWebUrlResponse")]
        string GetDeployWebUrl();

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/GetDeployWebUrl", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/GetDeployWebUrlResponse")]
        System.Threading.Tasks.Task<string> GetDeployWebUrlAsync();

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/AddInstallationLog", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/AddInstallationLogResponse")]
        void AddInstallationLog(System.Guid installationId, string message, int logType);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/AddInstallationLog", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/AddInstallationLogResponse")]
        System.Threading.Tasks.Task AddInstallationLogAsync(System.Guid installationId, string message, int logType);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/AddDatabaseUpdateLog", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/AddDatabaseUpdateLogResponse")]
        void AddDatabaseUpdateLog(string database, string version, string message, int logType);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/AddDatabaseUpdateLog", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/AddDatabaseUpdateLogResponse")]
        System.Threading.Tasks.Task AddDatabaseUpdateLogAsync(string database, string version, string message, int logType);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/SendSimpleMessage", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/SendSimpleMessageResponse")]
        void SendSimpleMessage(string message, int logType);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/SendSimpleMessage", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/SendSimpleMessageResponse")]
        System.Threading.Tasks.Task SendSimpleMessageAsync(string message, int logType);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/FinishReapplyConfiguration", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/FinishReapplyConfigurationResponse")]
        void FinishReapplyConfiguration();

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/FinishReapplyConfiguration", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/FinishReapplyConfigurationResponse")]
        System.Threading.Tasks.Task FinishReapplyConfigurationAsync();

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/CheckForScheduledInstallations", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/CheckForScheduledInstallationsResponse")]
        void CheckForScheduledInstallations();

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/CheckForScheduledInstallations", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/CheckForScheduledInstallationsResponse")]
        System.Threading.Tasks.Task CheckForScheduledInstallationsAsync();

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/RemoveScheduledInstallation", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/RemoveScheduledInstallationResponse")]
        void RemoveScheduledInstallation(System.Guid scheduledInstallationId);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/RemoveScheduledInstallation", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/RemoveScheduledInstallationResponse")]
        System.Threading.Tasks.Task RemoveScheduledInstallationAsync(System.Guid scheduledInstallationId);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/SendReapplyConfigMessage", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/SendReapplyConfigMessageResponse")]
        void SendReapplyConfigMessage(string message, int logType);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IDeployMasterService/SendReapplyConfigMessage", ReplyAction="http://www.deploy-vendor.example/IDeployMasterService/SendReapplyConfigMessageResponse")]
        System.Threading.Tasks.Task SendReapplyConfigMessageAsync(string message, int logType);
    }
}
