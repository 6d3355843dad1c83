namespace SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikService {
    using SELDANOR.Data;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using SELDANOR.Platform.Entities.Deployment;
    using SELDANOR.Platform.Entities.Deployment.Requests;
    using SELDANOR.Platform.Entities.SettingsVerification;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DeployMasterServiceClient : System.ServiceModel.ClientBase<IDeployMasterService>, IDeployMasterService {
        
        public DeployMasterServiceClient() {
        }
        
        public DeployMasterServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public DeployMasterServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DeployMasterServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DeployMasterServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.IO.Stream DownloadComponentFile(System.Guid componentId, string version, string fileName, bool isDatabase, string stage, string componentName) {
            return base.Channel.DownloadComponentFile(componentId, version, fileName, isDatabase, stage, componentName);
        }
        
        public System.Threading.Tasks.Task<System.IO.Stream> DownloadComponentFileAsync(System.Guid componentId, string version, string fileName, bool isDatabase, string stage, string componentName) {
            return base.Channel.DownloadComponentFileAsync(componentId, version, fileName, isDatabase, stage, componentName);
        }
        
        public long GetComponentFileSize(System.Guid componentId, string version, string fileName, bool isDatabase, string stage, string componentName) {
            return base.Channel.GetComponentFileSize(componentId, version, fileName, isDatabase, stage, componentName);
        }
        
        public System.Threading.Tasks.Task<long> GetComponentFileSizeAsync(System.Guid componentId, string version, string fileName, bool isDatabase, string stage, string componentName) {
            return base.Channel.GetComponentFileSizeAsync(componentId, version, fileName, isDatabase, stage, componentName);
        }
        
        public void SetComponentInstallationAsFinished(System.Guid agentInstallationComponentId, string version, bool succes) {
            base.Channel.SetComponentInstallationAsFinished(agentInstallationComponentId, version, succes);
        }
        
        public System.Threading.Tasks.Task SetComponentInstallationAsFinishedAsync(System.Guid agentInstallationComponentId, string version, bool succes) {
            return base.Channel.SetComponentInstallationAsFinishedAsync(agentInstallationComponentId, version, succes);
        }
        
        public void SetComponentAsStarted(System.Guid agentInstallationComponentId, bool succes) {
            base.Channel.SetComponentAsStarted(agentInstallationComponentId, succes);
        }
        
        public System.Threading.Tasks.Task SetComponentAsStartedAsync(System.Guid agentInstallationComponentId, bool succes) {
            return base.Channel.SetComponentAsStartedAsync(agentInstallationComponentId, succes);
        }
        
        public void RegisterAgent(string name, string ip) {
            base.Channel.RegisterAgent(name, ip);
        }
        
        public System.Threading.Tasks.Task RegisterAgentAsync(string name, string ip) {
            return base.Channel.RegisterAgentAsync(name, ip);
        }
        
        public System.Guid QueueApplicationInstall(SELDANOR.Platform.Entities.Deployment.Requests.ApplicationInstallRequest installRequest) {
            return base.Channel.QueueApplicationInstall(installRequest);
        }
        
        public System.Threading.Tasks.Task<System.Guid> QueueApplicationInstallAsync(SELDANOR.Platform.Entities.Deployment.Requests.ApplicationInstallRequest installRequest) {
            return base.Channel.QueueApplicationInstallAsync(installRequest);
        }
        
        public void QueueDatabaseUpdate(SELDANOR.Platform.Entities.Deployment.Requests.ApplicationInstallRequest databaseUpdateRequest) {
            base.Channel.QueueDatabaseUpdate(databaseUpdateRequest);
        }
        
        public System.Threading.Tasks.Task QueueDatabaseUpdateAsync(SELDANOR.Platform.Entities.Deployment.Requests.ApplicationInstallRequest databaseUpdateRequest) {
            return base.Channel.QueueDatabaseUpdateAsync(databaseUpdateRequest);
        }
        
        public void ApplicationInstallConfig(SELDANOR.Platform.Entities.Deployment.Requests.ApplyConfigurationRequest installRequest) {
            base.Channel.ApplicationInstallConfig(installRequest);
        }
        
        public System.Threading.Tasks.Task ApplicationInstallConfigAsync(SELDANOR.Platform.Entities.Deployment.Requests.ApplyConfigurationRequest installRequest) {
            return base.Channel.ApplicationInstallConfigAsync(installRequest);
        }
        
        public SELDANOR.Platform.Entities.Deployment.InstallResult GetApplicationInstallResult(System.Guid installationId) {
            return base.Channel.GetApplicationInstallResult(installationId);
        }
        
        public System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Deployment.InstallResult> GetApplicationInstallResultAsync(System.Guid installationId) {
            return base.Channel.GetApplicationInstallResultAsync(installationId);
        }
        
        public SELDANOR.Platform.Entities.Deployment.ClientPackage GetClientPackageInfo(SELDANOR.Platform.Entities.Deployment.Requests.ApplicationInstallRequest request) {
            return base.Channel.GetClientPackageInfo(request);
        }
        
        public System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Deployment.ClientPackage> GetClientPackageInfoAsync(SELDANOR.Platform.Entities.Deployment.Requests.ApplicationInstallRequest request) {
            return base.Channel.GetClientPackageInfoAsync(request);
        }
        
        public void SendCommand(System.Guid environmentId, string command, object data) {
            base.Channel.SendCommand(environmentId, command, data);
        }
        
        public System.Threading.Tasks.Task SendCommandAsync(System.Guid environmentId, string command, object data) {
            return base.Channel.SendCommandAsync(environmentId, command, data);
        }
        
        public System.IO.Stream DownloadFile(string filename) {
            return base.Channel.DownloadFile(filename);
        }
        
        public System.Threading.Tasks.Task<System.IO.Stream> DownloadFileAsync(string filename) {
            return base.Channel.DownloadFileAsync(filename);
        }

        public long GetFileSize(string filename)
        {
            return base.Channel.GetFileSize(filename);
        }

        public System.Threading.Tasks.Task<long> GetFileSizeAsync(string filename)
        {
            return base.Channel.GetFileSizeAsync(filename);
        }

        public System.Collections.Generic.List<SELDANOR.Platform.Entities.SettingsVerification.VerificationMessage> CheckSetting(SELDANOR.Platform.Entities.Deployment.Requests.VerifySettingsRequest setting) {
            return base.Channel.CheckSetting(setting);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<SELDANOR.Platform.Entities.SettingsVerification.VerificationMessage>> CheckSettingAsync(SELDANOR.Platform.Entities.Deployment.Requests.VerifySettingsRequest setting) {
            return base.Channel.CheckSettingAsync(setting);
        }

        public void UpdateDatabases(SELDANOR.Data.ConnectionData connectionData, bool useInitialData)
        {
            base.Channel.UpdateDatabases(connectionData, useInitialData);
        }

        public System.Threading.Tasks.Task UpdateDatabasesAsync(SELDANOR.Data.ConnectionData connectionData, bool useInitialData)
        {
            return base.Channel.UpdateDatabasesAsync(connectionData, useInitialData);
        }

        public void InitializeAdminData()
        {
            base.Channel.InitializeAdminData();
        }

        public System.Threading.Tasks.Task InitializeAdminDataAsync()
        {
            return base.Channel.InitializeAdminDataAsync();
        }

        public void SetAdminConnectionData(SELDANOR.Data.ConnectionData connectionData, SELDANOR.Data.ConnectionData logConnectionData, System.Guid clientId, bool sync) {
            base.Channel.SetAdminConnectionData(connectionData, logConnectionData, clientId, sync);
        }
        
        public System.Threading.Tasks.Task SetAdminConnectionDataAsync(SELDANOR.Data.ConnectionData connectionData, SELDANOR.Data.ConnectionData logConnectionData, System.Guid clientId, bool sync)
        {
            return base.Channel.SetAdminConnectionDataAsync(connectionData, logConnectionData, clientId, sync);
        }
        
        public void SendComponentInstalltionItemStatus(System.Guid installationComponentItemId, int status, string identifier, string version) {
            base.Channel.SendComponentInstalltionItemStatus(installationComponentItemId, status, identifier, version);
        }
        
        public System.Threading.Tasks.Task SendComponentInstalltionItemStatusAsync(System.Guid installationComponentItemId, int status, string identifier, string version) {
            return base.Channel.SendComponentInstalltionItemStatusAsync(installationComponentItemId, status, identifier, version);
        }
        
        public void DownloadScripts(System.Guid stage) {
            base.Channel.DownloadScripts(stage);
        }
        
        public System.Threading.Tasks.Task DownloadScriptsAsync(System.Guid stage) {
            return base.Channel.DownloadScriptsAsync(stage);
        }
        
        public string GetDeployWebUrl()
        {
            return base.Channel.GetDeployWebUrl();
        }
        
        public System.Threading.Tasks.Task<string> GetDeployWebUrlAsync()
        {
            return base.Channel.GetDeployWebUrlAsync();
        }
        
        public void AddInstallationLog(System.Guid installationId, string message, int logType)
        {
            base.Channel.AddInstallationLog(installationId, message, logType);
        }
        
        public System.Threading.Tasks.Task AddInstallationLogAsync(System.Guid installationId, string message, int logType)
        {
            return base.Channel.AddInstallationLogAsync(installationId, message, logType);
        }
        
        public void AddDatabaseUpdateLog(string database, string version, string message, int logType)
        {
            base.Channel.AddDatabaseUpdateLog(database, version, message, logType);
        }
        
        public System.Threading.Tasks.Task AddDatabaseUpdateLogAsync(string database, string version, string message, int logType)
        {
            return base.Channel.AddDatabaseUpdateLogAsync(database, version, message, logType);
        }
        
        public void SendSimpleMessage(string message, int logType)
        {
            base.Channel.SendSimpleMessage(message, logType);
        }
        
        public System.Threading.Tasks.Task SendSimpleMessageAsync(string message, int logType)
        {
            return base.Channel.SendSimpleMessageAsync(message, logType);
        }
        
        public void FinishReapplyConfiguration()
        {
            base.Channel.FinishReapplyConfiguration();
        }
        
        public System.Threading.Tasks.Task FinishReapplyConfigurationAsync()
        {
            return base.Channel.FinishReapplyConfigurationAsync();
        }
        
        public void CheckForScheduledInstallations()
        {
            base.Channel.CheckForScheduledInstallations();
        }
        
        public System.Threading.Tasks.Task CheckForScheduledInstallationsAsync()
        {
            return base.Channel.CheckForScheduledInstallationsAsync();
        }
        
        public void RemoveScheduledInstallation(System.Guid scheduledInstallationId)
        {
            base.Channel.RemoveScheduledInstallation(scheduledInstallationId);
        }
        
        public System.Threading.Tasks.Task RemoveScheduledInstallationAsync(System.Guid scheduledInstallationId)
        {
            return base.Channel.RemoveScheduledInstallationAsync(scheduledInstallationId);
        }
        
        public void SendReapplyConfigMessage(string message, int logType)
        {
            base.Channel.SendReapplyConfigMessage(message, logType);
        }
        
        public System.Threading.Tasks.Task SendReapplyConfigMessageAsync(string message, int logType)
        {
            return base.Channel.SendReapplyConfigMessageAsync(message, logType);
        }
    }
}
