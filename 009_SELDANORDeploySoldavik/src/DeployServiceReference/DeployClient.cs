using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.Threading.Tasks;
namespace SELDANOR.Deploy.Soldavik.DeployServiceReference {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DeployClient : System.ServiceModel.ClientBase<SELDANOR.Deploy.Soldavik.DeployServiceReference.IDeploy>, SELDANOR.Deploy.Soldavik.DeployServiceReference.IDeploy {
        public DeployClient() {
        }

        public DeployClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public DeployClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public DeployClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public DeployClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public SELDANOR.Platform.Entities.Deployment.DeployPackage GetPackagesToInstall(SELDANOR.Platform.Entities.Deployment.ClientPackage clientPackageInfo) {
            return base.Channel.GetPackagesToInstall(clientPackageInfo);
        }

        public System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Deployment.DeployPackage> GetPackagesToInstallAsync(SELDANOR.Platform.Entities.Deployment.ClientPackage clientPackageInfo) {
            return base.Channel.GetPackagesToInstallAsync(clientPackageInfo);
        }
        
        public System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.ComponentVersion> GetComponentVersionsToDownload(System.Guid componentId, string oldestScriptVersion, string newestScriptVersion, System.Guid stageId) {
            return base.Channel.GetComponentVersionsToDownload(componentId, oldestScriptVersion, newestScriptVersion, stageId);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.ComponentVersion>> GetComponentVersionsToDownloadAsync(System.Guid componentId, string oldestScriptVersion, string newestScriptVersion, System.Guid stageId) {
            return base.Channel.GetComponentVersionsToDownloadAsync(componentId, oldestScriptVersion, newestScriptVersion, stageId);
        }
        
        public SELDANOR.Platform.Entities.FTPServer GetFTPConnection() {
            return base.Channel.GetFTPConnection();
        }
        
        public System.Threading.Tasks.Task<SELDANOR.Platform.Entities.FTPServer> GetFTPConnectionAsync() {
            return base.Channel.GetFTPConnectionAsync();
        }
        
        public string GetNewestComponentVersion(System.Guid componentId, System.Nullable<int> applicationVersionId) {
            return base.Channel.GetNewestComponentVersion(componentId, applicationVersionId);
        }
        
        public System.Threading.Tasks.Task<string> GetNewestComponentVersionAsync(System.Guid componentId, System.Nullable<int> applicationVersionId) {
            return base.Channel.GetNewestComponentVersionAsync(componentId, applicationVersionId);
        }
        
        public SELDANOR.Platform.Entities.Deployment.ApplicationVersion GetApplicationVersion(System.Guid applicationId, System.Guid stageId, string branch, System.Nullable<int> applicationVersionId, System.Nullable<System.Guid> clientId) {
            return base.Channel.GetApplicationVersion(applicationId, stageId, branch, applicationVersionId, clientId);
        }
        
        public System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Deployment.ApplicationVersion> GetApplicationVersionAsync(System.Guid applicationId, System.Guid stageId, string branch, System.Nullable<int> applicationVersionId, System.Nullable<System.Guid> clientId) {
            return base.Channel.GetApplicationVersionAsync(applicationId, stageId, branch, applicationVersionId, clientId);
        }
        
        public byte[] GetMasterPublicKey() {
            return base.Channel.GetMasterPublicKey();
        }
        
        public System.Threading.Tasks.Task<byte[]> GetMasterPublicKeyAsync() {
            return base.Channel.GetMasterPublicKeyAsync();
        }
        
        public System.Collections.Generic.Dictionary<string, string> GetComponentSettings(System.Guid componentId, System.Nullable<System.Guid> stageId) {
            return base.Channel.GetComponentSettings(componentId, stageId);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, string>> GetComponentSettingsAsync(System.Guid componentId, System.Nullable<System.Guid> stageId) {
            return base.Channel.GetComponentSettingsAsync(componentId, stageId);
        }

        public SELDANOR.Platform.Entities.Deployment.Initialization.InitialData GetInitialData() {
            return base.Channel.GetInitialData();
        }
        
        public System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Deployment.Initialization.InitialData> GetInitialDataAsync() {
            return base.Channel.GetInitialDataAsync();
        }
        
        public System.Collections.Generic.Dictionary<string, System.Guid> GetStages() {
            return base.Channel.GetStages();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, System.Guid>> GetStagesAsync() {
            return base.Channel.GetStagesAsync();
        }
        
        public System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.RequiredIP> GetRequiredIPs() {
            return base.Channel.GetRequiredIPs();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.RequiredIP>> GetRequiredIPsAsync() {
            return base.Channel.GetRequiredIPsAsync();
        }
    }
}
