/*
 * Defines the client contract for sending one ActivityInterval to a remote activity tracker
 * service. SaveActivityInterval blocks until the reply arrives, and SaveActivityIntervalAsync
 * returns a Task for the same exchange. ConfigurationName must match the contract named on the
 * client endpoint in configuration, or no endpoint can be resolved for this interface.
 */
namespace SELDANOR.Deploy.Soldavik.PlatformServicesActivityTrackerServiceReference {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(ConfigurationName="PlatformServicesActivityTrackerServiceReference.ActivityTrackerService")]
    public interface ActivityTrackerService {
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ActivityTrackerService/SaveActivityInterval", ReplyAction="http://tempuri.org/ActivityTrackerService/SaveActivityIntervalResponse")]
        void SaveActivityInterval(SELDANOR.Platform.Entities.ActivityTracker.ActivityInterval activityInterval);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ActivityTrackerService/SaveActivityInterval", ReplyAction="http://tempuri.org/ActivityTrackerService/SaveActivityIntervalResponse")]
        System.Threading.Tasks.Task SaveActivityIntervalAsync(SELDANOR.Platform.Entities.ActivityTracker.ActivityInterval activityInterval);
    }
}
