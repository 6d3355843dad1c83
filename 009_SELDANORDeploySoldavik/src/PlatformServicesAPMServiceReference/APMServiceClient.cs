namespace SELDANOR.Deploy.Soldavik.PlatformServicesAPMServiceReference {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class APMServiceClient : System.ServiceModel.ClientBase<SELDANOR.Deploy.Soldavik.PlatformServicesAPMServiceReference.APMService>, SELDANOR.Deploy.Soldavik.PlatformServicesAPMServiceReference.APMService {
        public APMServiceClient() {
        }
        public APMServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        public APMServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        public APMServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        public APMServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public SELDANOR.Platform.Entities.Infrastructure.SaveInitialInfoResult SaveInitialInfo(SELDANOR.Platform.Entities.Infrastructure.InitialInfo initialInfo) {
            return base.Channel.SaveInitialInfo(initialInfo);
        }
        
        public System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Infrastructure.SaveInitialInfoResult> SaveInitialInfoAsync(SELDANOR.Platform.Entities.Infrastructure.InitialInfo initialInfo) {
            return base.Channel.SaveInitialInfoAsync(initialInfo);
        }
        
        public void SaveMasterAgent(SELDANOR.Platform.Entities.Infrastructure.MasterAgent masterAgent) {
            base.Channel.SaveMasterAgent(masterAgent);
        }
        
        public System.Threading.Tasks.Task SaveMasterAgentAsync(SELDANOR.Platform.Entities.Infrastructure.MasterAgent masterAgent) {
            return base.Channel.SaveMasterAgentAsync(masterAgent);
        }
        
        public System.Collections.Generic.Dictionary<string, string> GetNetworkSettings(int networkId) {
            return base.Channel.GetNetworkSettings(networkId);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, string>> GetNetworkSettingsAsync(int networkId) {
            return base.Channel.GetNetworkSettingsAsync(networkId);
        }
        
        public SELDANOR.Platform.Entities.Infrastructure.Network GetNetworkDescription(System.Guid masterAgentId, int networkId) {
            return base.Channel.GetNetworkDescription(masterAgentId, networkId);
        }
        
        public System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Infrastructure.Network> GetNetworkDescriptionAsync(System.Guid masterAgentId, int networkId) {
            return base.Channel.GetNetworkDescriptionAsync(masterAgentId, networkId);
        }
        
        public void SendServerMetrics(int networkId, System.Collections.Generic.Dictionary<System.Guid, SELDANOR.Platform.Entities.APM.ServerMetrics> metrics) {
            base.Channel.SendServerMetrics(networkId, metrics);
        }
        
        public System.Threading.Tasks.Task SendServerMetricsAsync(int networkId, System.Collections.Generic.Dictionary<System.Guid, SELDANOR.Platform.Entities.APM.ServerMetrics> metrics) {
            return base.Channel.SendServerMetricsAsync(networkId, metrics);
        }
        
        public void SendApplicationsNoErrors(int networkId, System.Collections.Generic.List<SELDANOR.Platform.Entities.ApplicationErrors> applicationsNoErrors) {
            base.Channel.SendApplicationsNoErrors(networkId, applicationsNoErrors);
        }
        
        public System.Threading.Tasks.Task SendApplicationsNoErrorsAsync(int networkId, System.Collections.Generic.List<SELDANOR.Platform.Entities.ApplicationErrors> applicationsNoErrors) {
            return base.Channel.SendApplicationsNoErrorsAsync(networkId, applicationsNoErrors);
        }
        
        public SELDANOR.Platform.Entities.Infrastructure.AgentRegistration RegisterAgent(System.Nullable<System.Guid> agentId, int networkId, string serverName, string ip, bool isMaster) {
            return base.Channel.RegisterAgent(agentId, networkId, serverName, ip, isMaster);
        }
        
        public System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Infrastructure.AgentRegistration> RegisterAgentAsync(System.Nullable<System.Guid> agentId, int networkId, string serverName, string ip, bool isMaster) {
            return base.Channel.RegisterAgentAsync(agentId, networkId, serverName, ip, isMaster);
        }
        
        public string GetClientIP() {
            return base.Channel.GetClientIP();
        }
        
        public System.Threading.Tasks.Task<string> GetClientIPAsync() {
            return base.Channel.GetClientIPAsync();
        }
    }
}
