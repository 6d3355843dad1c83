namespace SELDANOR.Deploy.Soldavik.CalraliaStreamServiceReference {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class StreamServiceClient : System.ServiceModel.ClientBase<SELDANOR.Deploy.Soldavik.CalraliaStreamServiceReference.IStreamService>, SELDANOR.Deploy.Soldavik.CalraliaStreamServiceReference.IStreamService {
        
        public StreamServiceClient() {
        }
        
        public StreamServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public StreamServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public StreamServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public StreamServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.IO.Stream DownloadDatabasePackage(System.Guid taskId) {
            return base.Channel.DownloadDatabasePackage(taskId);
        }
        
        public System.Threading.Tasks.Task<System.IO.Stream> DownloadDatabasePackageAsync(System.Guid taskId) {
            return base.Channel.DownloadDatabasePackageAsync(taskId);
        }
    }
}
