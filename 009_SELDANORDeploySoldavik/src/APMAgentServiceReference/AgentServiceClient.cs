namespace SELDANOR.Deploy.Soldavik.APMAgentServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.vendor.example", ConfigurationName="APMAgentServiceReference.IAgentService")]
    public interface IAgentService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IAgentService/GetServerHardware", ReplyAction="http://www.vendor.example/IAgentService/GetServerHardwareResponse")]
        SELDANOR.Platform.Entities.Hardware.ServerHardware GetServerHardware();
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AgentServiceClient : System.ServiceModel.ClientBase<IAgentService>, IAgentService {
        
        public AgentServiceClient() {
        }
        
        public SELDANOR.Platform.Entities.Hardware.ServerHardware GetServerHardware() {
            return base.Channel.GetServerHardware();
        }
    }
}
