namespace SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikAPMService {
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using SELDANOR.Platform.Entities.Hardware;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class MasterAgentServiceClient : System.ServiceModel.ClientBase<IMasterAgentService>, IMasterAgentService {
        
        public MasterAgentServiceClient() {
        }
        
        public MasterAgentServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public MasterAgentServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MasterAgentServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MasterAgentServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Collections.Generic.List<SELDANOR.Platform.Entities.Hardware.ServerHardware> GetServerHardwares(System.Guid environmentId) {
            return base.Channel.GetServerHardwares(environmentId);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<SELDANOR.Platform.Entities.Hardware.ServerHardware>> GetServerHardwaresAsync(System.Guid environmentId) {
            return base.Channel.GetServerHardwaresAsync(environmentId);
        }
    }
}

namespace SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikAPMService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.deploy-vendor.example", ConfigurationName="SoldavikAPMService.IMasterAgentService")]
    public interface IMasterAgentService
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IMasterAgentService/GetServerHardwares", ReplyAction="http://www.deploy-vendor.example/IMasterAgentService/GetServerHardwaresResponse")]
        System.Collections.Generic.List<SELDANOR.Platform.Entities.Hardware.ServerHardware> GetServerHardwares(System.Guid environmentId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/IMasterAgentService/GetServerHardwares", ReplyAction="http://www.deploy-vendor.example/IMasterAgentService/GetServerHardwaresResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<SELDANOR.Platform.Entities.Hardware.ServerHardware>> GetServerHardwaresAsync(System.Guid environmentId);
    }
}
