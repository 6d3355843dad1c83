namespace SELDANOR.Deploy.Soldavik.PlatformServicesAPMServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PlatformServicesAPMServiceReference.APMService")]
    public interface APMService {

        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/APMService/SaveInitialInfo", ReplyAction="http://tempuri.org/APMService/SaveInitialInfoResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SELDANOR.Platform.Entities.Infrastructure.MasterAgent))]
        SELDANOR.Platform.Entities.Infrastructure.SaveInitialInfoResult SaveInitialInfo(SELDANOR.Platform.Entities.Infrastructure.InitialInfo initialInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/APMService/SaveInitialInfo", ReplyAction="http://tempuri.org/APMService/SaveInitialInfoResponse")]
        System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Infrastructure.SaveInitialInfoResult> SaveInitialInfoAsync(SELDANOR.Platform.Entities.Infrastructure.InitialInfo initialInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/APMService/SaveMasterAgent", ReplyAction="http://tempuri.org/APMService/SaveMasterAgentResponse")]
        void SaveMasterAgent(SELDANOR.Platform.Entities.Infrastructure.MasterAgent masterAgent);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/APMService/SaveMasterAgent", ReplyAction="http://tempuri.org/APMService/SaveMasterAgentResponse")]
        System.Threading.Tasks.Task SaveMasterAgentAsync(SELDANOR.Platform.Entities.Infrastructure.MasterAgent masterAgent);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/APMService/GetNetworkSettings", ReplyAction="http://tempuri.org/APMService/GetNetworkSettingsResponse")]
        System.Collections.Generic.Dictionary<string, string> GetNetworkSettings(int networkId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/APMService/GetNetworkSettings", ReplyAction="http://tempuri.org/APMService/GetNetworkSettingsResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, string>> GetNetworkSettingsAsync(int networkId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/APMService/GetNetworkDescription", ReplyAction="http://tempuri.org/APMService/GetNetworkDescriptionResponse")]
        SELDANOR.Platform.Entities.Infrastructure.Network GetNetworkDescription(System.Guid masterAgentId, int networkId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/APMService/GetNetworkDescription", ReplyAction="http://tempuri.org/APMService/GetNetworkDescriptionResponse")]
        System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Infrastructure.Network> GetNetworkDescriptionAsync(System.Guid masterAgentId, int networkId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/APMService/SendServerMetrics", ReplyAction="http://tempuri.org/APMService/SendServerMetricsResponse")]
        void SendServerMetrics(int networkId, System.Collections.Generic.Dictionary<System.Guid, SELDANOR.Platform.Entities.APM.ServerMetrics> metrics);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/APMService/SendServerMetrics", ReplyAction="http://tempuri.org/APMService/SendServerMetricsResponse")]
        System.Threading.Tasks.Task SendServerMetricsAsync(int networkId, System.Collections.Generic.Dictionary<System.Guid, SELDANOR.Platform.Entities.APM.ServerMetrics> metrics);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/APMService/SendApplicationsNoErrors", ReplyAction="http://tempuri.org/APMService/SendApplicationsNoErrorsResponse")]
        void SendApplicationsNoErrors(int networkId, System.Collections.Generic.List<SELDANOR.Platform.Entities.ApplicationErrors> applicationsNoErrors);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/APMService/SendApplicationsNoErrors", ReplyAction="http://tempuri.org/APMService/SendApplicationsNoErrorsResponse")]
        System.Threading.Tasks.Task SendApplicationsNoErrorsAsync(int networkId, System.Collections.Generic.List<SELDANOR.Platform.Entities.ApplicationErrors> applicationsNoErrors);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/APMService/RegisterAgent", ReplyAction="http://tempuri.org/APMService/RegisterAgentResponse")]
        SELDANOR.Platform.Entities.Infrastructure.AgentRegistration RegisterAgent(System.Nullable<System.Guid> agentId, int networkId, string serverName, string ip, bool isMaster);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/APMService/RegisterAgent", ReplyAction="http://tempuri.org/APMService/RegisterAgentResponse")]
        System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Infrastructure.AgentRegistration> RegisterAgentAsync(System.Nullable<System.Guid> agentId, int networkId, string serverName, string ip, bool isMaster);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/APMService/GetClientIP", ReplyAction="http://tempuri.org/APMService/GetClientIPResponse")]
        string GetClientIP();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/APMService/GetClientIP", ReplyAction="http://tempuri.org/APMService/GetClientIPResponse")]
        System.Threading.Tasks.Task<string> GetClientIPAsync();
    }
}
