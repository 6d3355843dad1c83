namespace SELDANOR.Deploy.Soldavik.PlatformServicesActivityTrackerServiceReference {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ActivityTrackerServiceClient : System.ServiceModel.ClientBase<SELDANOR.Deploy.Soldavik.PlatformServicesActivityTrackerServiceReference.ActivityTrackerService>, SELDANOR.Deploy.Soldavik.PlatformServicesActivityTrackerServiceReference.ActivityTrackerService {
        public ActivityTrackerServiceClient() {
        }
        public ActivityTrackerServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        public ActivityTrackerServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        public ActivityTrackerServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        public ActivityTrackerServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void SaveActivityInterval(SELDANOR.Platform.Entities.ActivityTracker.ActivityInterval activityInterval) {
            base.Channel.SaveActivityInterval(activityInterval);
        }
        
        public System.Threading.Tasks.Task SaveActivityIntervalAsync(SELDANOR.Platform.Entities.ActivityTracker.ActivityInterval activityInterval) {
            return base.Channel.SaveActivityIntervalAsync(activityInterval);
        }
    }
}
