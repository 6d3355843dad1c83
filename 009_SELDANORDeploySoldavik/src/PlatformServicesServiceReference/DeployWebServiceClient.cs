namespace SELDANOR.Deploy.Soldavik.PlatformServicesServiceReference {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DeployWebServiceClient : System.ServiceModel.ClientBase<SELDANOR.Deploy.Soldavik.PlatformServicesServiceReference.IDeployWebService>, SELDANOR.Deploy.Soldavik.PlatformServicesServiceReference.IDeployWebService {
        public DeployWebServiceClient() {
        }
        public DeployWebServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        public DeployWebServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        public DeployWebServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        public DeployWebServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void SaveSyncData(SELDANOR.Platform.Entities.Deployment.SyncData syncData) {
            base.Channel.SaveSyncData(syncData);
        }
        
        public System.Threading.Tasks.Task SaveSyncDataAsync(SELDANOR.Platform.Entities.Deployment.SyncData syncData) {
            return base.Channel.SaveSyncDataAsync(syncData);
        }
        
        public void SaveClientEnvironments(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.ClientEnvironment> clientEnvironments) {
            base.Channel.SaveClientEnvironments(clientEnvironments);
        }
        
        public System.Threading.Tasks.Task SaveClientEnvironmentsAsync(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.ClientEnvironment> clientEnvironments) {
            return base.Channel.SaveClientEnvironmentsAsync(clientEnvironments);
        }
        
        public void SaveClientEnvironmentApplications(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.EnvironmentApplication> clientEnvironmentApplications) {
            base.Channel.SaveClientEnvironmentApplications(clientEnvironmentApplications);
        }
        
        public System.Threading.Tasks.Task SaveClientEnvironmentApplicationsAsync(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.EnvironmentApplication> clientEnvironmentApplications) {
            return base.Channel.SaveClientEnvironmentApplicationsAsync(clientEnvironmentApplications);
        }
        
        public void SaveClientEnvironmentApplicationInstallations(SELDANOR.Platform.Entities.Deployment.ClientEnvironmentApplicationInstallation clientEnvironmentApplicationInstallation) {
            base.Channel.SaveClientEnvironmentApplicationInstallations(clientEnvironmentApplicationInstallation);
        }
        
        public System.Threading.Tasks.Task SaveClientEnvironmentApplicationInstallationsAsync(SELDANOR.Platform.Entities.Deployment.ClientEnvironmentApplicationInstallation clientEnvironmentApplicationInstallation) {
            return base.Channel.SaveClientEnvironmentApplicationInstallationsAsync(clientEnvironmentApplicationInstallation);
        }
        
        public void SaveClientEnvironmentApplicationInstallationLogs(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.ClientEnvironmentApplicationInstallationLogs> clientEnvironmentApplicationInstallationLogs) {
            base.Channel.SaveClientEnvironmentApplicationInstallationLogs(clientEnvironmentApplicationInstallationLogs);
        }
        
        public System.Threading.Tasks.Task SaveClientEnvironmentApplicationInstallationLogsAsync(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.ClientEnvironmentApplicationInstallationLogs> clientEnvironmentApplicationInstallationLogs) {
            return base.Channel.SaveClientEnvironmentApplicationInstallationLogsAsync(clientEnvironmentApplicationInstallationLogs);
        }
        
        public void SaveClientEnvironmentApplicationInstallationComponentLogs(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.SaveClientEnvironmentApplicationInstallationComponentLogs> clientEnvironmentApplicationInstallationComponentLogs) {
            base.Channel.SaveClientEnvironmentApplicationInstallationComponentLogs(clientEnvironmentApplicationInstallationComponentLogs);
        }
        
        public System.Threading.Tasks.Task SaveClientEnvironmentApplicationInstallationComponentLogsAsync(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.SaveClientEnvironmentApplicationInstallationComponentLogs> clientEnvironmentApplicationInstallationComponentLogs) {
            return base.Channel.SaveClientEnvironmentApplicationInstallationComponentLogsAsync(clientEnvironmentApplicationInstallationComponentLogs);
        }
        
        public System.Collections.Generic.List<System.Guid> GetIncompleteInstallations(System.Collections.Generic.Dictionary<System.Guid, int> installationsLogCounts) {
            return base.Channel.GetIncompleteInstallations(installationsLogCounts);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<System.Guid>> GetIncompleteInstallationsAsync(System.Collections.Generic.Dictionary<System.Guid, int> installationsLogCounts) {
            return base.Channel.GetIncompleteInstallationsAsync(installationsLogCounts);
        }
        
        public System.Collections.Generic.List<SELDANOR.Platform.Entities.CopyAction.Action> GetClientCopyRequests(System.Guid clientId, System.Guid environmentId) {
            return base.Channel.GetClientCopyRequests(clientId, environmentId);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<SELDANOR.Platform.Entities.CopyAction.Action>> GetClientCopyRequestsAsync(System.Guid clientId, System.Guid environmentId) {
            return base.Channel.GetClientCopyRequestsAsync(clientId, environmentId);
        }
        
        public string GetClientContacts(System.Guid clientId, System.Guid contactType) {
            return base.Channel.GetClientContacts(clientId, contactType);
        }
        
        public System.Threading.Tasks.Task<string> GetClientContactsAsync(System.Guid clientId, System.Guid contactType) {
            return base.Channel.GetClientContactsAsync(clientId, contactType);
        }
        
        public string GetClientName(System.Guid clientId) {
            return base.Channel.GetClientName(clientId);
        }
        
        public System.Threading.Tasks.Task<string> GetClientNameAsync(System.Guid clientId) {
            return base.Channel.GetClientNameAsync(clientId);
        }
        
        public string GetClientEnvironnmentApplicationLicense(System.Guid clientEnvironmentId, System.Guid applicationId) {
            return base.Channel.GetClientEnvironnmentApplicationLicense(clientEnvironmentId, applicationId);
        }
        
        public System.Threading.Tasks.Task<string> GetClientEnvironnmentApplicationLicenseAsync(System.Guid clientEnvironmentId, System.Guid applicationId) {
            return base.Channel.GetClientEnvironnmentApplicationLicenseAsync(clientEnvironmentId, applicationId);
        }
        
        public void CheckIsOnline() {
            base.Channel.CheckIsOnline();
        }
        
        public System.Threading.Tasks.Task CheckIsOnlineAsync() {
            return base.Channel.CheckIsOnlineAsync();
        }
    }
}
