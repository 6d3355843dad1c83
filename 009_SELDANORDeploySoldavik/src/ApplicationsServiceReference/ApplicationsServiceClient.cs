namespace SELDANOR.Deploy.Soldavik.ApplicationsServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ApplicationsServiceReference.IApplicationsService")]
    public interface IApplicationsService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IApplicationsService/GetNewerApplicationVersions", ReplyAction="http://tempuri.org/IApplicationsService/GetNewerApplicationVersionsResponse")]
        SELDANOR.Platform.Entities.Build.ApplicationVersion[] GetNewerApplicationVersions(System.Guid clientId, System.Guid applicationId, System.Guid stageId, System.Nullable<int> applicationVersionId, int count);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ApplicationsServiceClient : System.ServiceModel.ClientBase<IApplicationsService>, IApplicationsService {
        
        public ApplicationsServiceClient() {
        }
        
        public ApplicationsServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SELDANOR.Platform.Entities.Build.ApplicationVersion[] GetNewerApplicationVersions(System.Guid clientId, System.Guid applicationId, System.Guid stageId, System.Nullable<int> applicationVersionId, int count) {
            return base.Channel.GetNewerApplicationVersions(clientId, applicationId, stageId, applicationVersionId, count);
        }
    }
}
