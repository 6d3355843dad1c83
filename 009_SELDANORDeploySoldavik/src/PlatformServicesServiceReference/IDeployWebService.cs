/*
 * Declares the client contract for a remote deployment web service. Its Save operations push
 * deployment entities: sync data, client environments, their applications, installations, and
 * installation and component logs. Its Get operations pull back copy requests, contact and name
 * strings, a license string and a list of incomplete installations. Every operation comes as a
 * pair: a blocking method and a Task-returning Async method with identical Action and ReplyAction
 * strings, so both reach the same service operation. No operation is marked one-way, so even the
 * void methods wait for the service's reply and surface its faults as exceptions.
 */
namespace SELDANOR.Deploy.Soldavik.PlatformServicesServiceReference {
    
    
    /// <summary>
    /// ConfigurationName is the key that client endpoint configuration uses to find this contract.
    /// Renaming the interface leaves the key unchanged, but changing the key needs the same change
    /// in configuration.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(ConfigurationName="PlatformServicesServiceReference.IDeployWebService")]
    public interface IDeployWebService {
        
        /// <summary>
        /// SyncData, like every entity here, is referenced directly from the shared entities
        /// namespace rather than from separate proxy classes, so any change to those types changes
        /// what this contract sends.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/SaveSyncData", ReplyAction="http://tempuri.org/IDeployWebService/SaveSyncDataResponse")]
        void SaveSyncData(SELDANOR.Platform.Entities.Deployment.SyncData syncData);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/SaveSyncData", ReplyAction="http://tempuri.org/IDeployWebService/SaveSyncDataResponse")]
        System.Threading.Tasks.Task SaveSyncDataAsync(SELDANOR.Platform.Entities.Deployment.SyncData syncData);
        
        /// <summary>
        /// The whole list travels in one request message, so its size is bounded by the binding's
        /// message size limits in configuration.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/SaveClientEnvironments", ReplyAction="http://tempuri.org/IDeployWebService/SaveClientEnvironmentsResponse")]
        void SaveClientEnvironments(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.ClientEnvironment> clientEnvironments);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/SaveClientEnvironments", ReplyAction="http://tempuri.org/IDeployWebService/SaveClientEnvironmentsResponse")]
        System.Threading.Tasks.Task SaveClientEnvironmentsAsync(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.ClientEnvironment> clientEnvironments);
        
        /// <summary>
        /// Parameter names become the element names inside the request message, so renaming
        /// clientEnvironmentApplications, or any parameter in this contract, breaks the match with
        /// the service even though C# callers still compile.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/SaveClientEnvironmentApplications", ReplyAction="http://tempuri.org/IDeployWebService/SaveClientEnvironmentApplicationsResponse")]
        void SaveClientEnvironmentApplications(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.EnvironmentApplication> clientEnvironmentApplications);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/SaveClientEnvironmentApplications", ReplyAction="http://tempuri.org/IDeployWebService/SaveClientEnvironmentApplicationsResponse")]
        System.Threading.Tasks.Task SaveClientEnvironmentApplicationsAsync(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.EnvironmentApplication> clientEnvironmentApplications);
        
        /// <summary>
        /// This operation takes a single ClientEnvironmentApplicationInstallation rather than a
        /// list. The Action literal is split with + only for line length; WCF compares the joined
        /// constant against the service's action.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/SaveClientEnvironmentApplicationInstallation" +
            "s", ReplyAction="http://tempuri.org/IDeployWebService/SaveClientEnvironmentApplicationInstallationsResponse")]
        void SaveClientEnvironmentApplicationInstallations(SELDANOR.Platform.Entities.Deployment.ClientEnvironmentApplicationInstallation clientEnvironmentApplicationInstallation);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/SaveClientEnvironmentApplicationInstallation" +
            "s", ReplyAction="http://tempuri.org/IDeployWebService/SaveClientEnvironmentApplicationInstallationsResponse")]
        System.Threading.Tasks.Task SaveClientEnvironmentApplicationInstallationsAsync(SELDANOR.Platform.Entities.Deployment.ClientEnvironmentApplicationInstallation clientEnvironmentApplicationInstallation);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/SaveClientEnvironmentApplicationInstallation" +
            "Logs", ReplyAction="http://tempuri.org/IDeployWebService/SaveClientEnvironmentApplicationInstallationLogsResponse")]
        void SaveClientEnvironmentApplicationInstallationLogs(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.ClientEnvironmentApplicationInstallationLogs> clientEnvironmentApplicationInstallationLogs);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/SaveClientEnvironmentApplicationInstallation" +
            "Logs", ReplyAction="http://tempuri.org/IDeployWebService/SaveClientEnvironmentApplicationInstallationLogsResponse")]
        System.Threading.Tasks.Task SaveClientEnvironmentApplicationInstallationLogsAsync(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.ClientEnvironmentApplicationInstallationLogs> clientEnvironmentApplicationInstallationLogs);
        
        /// <summary>
        /// The element type is the entity
        /// SaveClientEnvironmentApplicationInstallationComponentLogs, whose own name begins with
        /// Save. The trailing empty string in ReplyAction adds nothing to the value.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/SaveClientEnvironmentApplicationInstallation" +
            "ComponentLogs", ReplyAction="http://tempuri.org/IDeployWebService/SaveClientEnvironmentApplicationInstallationComponentLogsResponse" +
            "")]
        void SaveClientEnvironmentApplicationInstallationComponentLogs(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.SaveClientEnvironmentApplicationInstallationComponentLogs> clientEnvironmentApplicationInstallationComponentLogs);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/SaveClientEnvironmentApplicationInstallation" +
            "ComponentLogs", ReplyAction="http://tempuri.org/IDeployWebService/SaveClientEnvironmentApplicationInstallationComponentLogsResponse" +
            "")]
        System.Threading.Tasks.Task SaveClientEnvironmentApplicationInstallationComponentLogsAsync(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.SaveClientEnvironmentApplicationInstallationComponentLogs> clientEnvironmentApplicationInstallationComponentLogs);
        
        /// <summary>
        /// The Dictionary from Guid to int is serialized as a sequence of key/value entries. Keys
        /// are therefore unique by construction, and an empty dictionary goes out as an empty
        /// sequence. The reply is a plain List of Guid.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/GetIncompleteInstallations", ReplyAction="http://tempuri.org/IDeployWebService/GetIncompleteInstallationsResponse")]
        System.Collections.Generic.List<System.Guid> GetIncompleteInstallations(System.Collections.Generic.Dictionary<System.Guid, int> installationsLogCounts);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/GetIncompleteInstallations", ReplyAction="http://tempuri.org/IDeployWebService/GetIncompleteInstallationsResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<System.Guid>> GetIncompleteInstallationsAsync(System.Collections.Generic.Dictionary<System.Guid, int> installationsLogCounts);
        
        /// <summary>
        /// Returns CopyAction.Action entities for a client and environment pair. This is the same
        /// type that DatabaseService.CopyDatabases in the processor contract accepts, so a fetched
        /// item can be passed there without conversion.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/GetClientCopyRequests", ReplyAction="http://tempuri.org/IDeployWebService/GetClientCopyRequestsResponse")]
        System.Collections.Generic.List<SELDANOR.Platform.Entities.CopyAction.Action> GetClientCopyRequests(System.Guid clientId, System.Guid environmentId);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/GetClientCopyRequests", ReplyAction="http://tempuri.org/IDeployWebService/GetClientCopyRequestsResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<SELDANOR.Platform.Entities.CopyAction.Action>> GetClientCopyRequestsAsync(System.Guid clientId, System.Guid environmentId);
        
        /// <summary>
        /// The result comes back as one string rather than a typed list, so any structure inside it
        /// is not described by this contract.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/GetClientContacts", ReplyAction="http://tempuri.org/IDeployWebService/GetClientContactsResponse")]
        string GetClientContacts(System.Guid clientId, System.Guid contactType);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/GetClientContacts", ReplyAction="http://tempuri.org/IDeployWebService/GetClientContactsResponse")]
        System.Threading.Tasks.Task<string> GetClientContactsAsync(System.Guid clientId, System.Guid contactType);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/GetClientName", ReplyAction="http://tempuri.org/IDeployWebService/GetClientNameResponse")]
        string GetClientName(System.Guid clientId);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/GetClientName", ReplyAction="http://tempuri.org/IDeployWebService/GetClientNameResponse")]
        System.Threading.Tasks.Task<string> GetClientNameAsync(System.Guid clientId);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/GetClientEnvironnmentApplicationLicense", ReplyAction="http://tempuri.org/IDeployWebService/GetClientEnvironnmentApplicationLicenseResponse" +
            "")]
        string GetClientEnvironnmentApplicationLicense(System.Guid clientEnvironmentId, System.Guid applicationId);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/GetClientEnvironnmentApplicationLicense", ReplyAction="http://tempuri.org/IDeployWebService/GetClientEnvironnmentApplicationLicenseResponse" +
            "")]
        System.Threading.Tasks.Task<string> GetClientEnvironnmentApplicationLicenseAsync(System.Guid clientEnvironmentId, System.Guid applicationId);
        
        /// <summary>
        /// CheckIsOnline carries no data in either direction. Because it is request-reply, a normal
        /// return shows that the service answered, and a communication failure surfaces as an
        /// exception.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/CheckIsOnline", ReplyAction="http://tempuri.org/IDeployWebService/CheckIsOnlineResponse")]
        void CheckIsOnline();
        
        /// <summary>
        /// The Task completes when the reply arrives, and faults on the same errors that the
        /// blocking form throws.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeployWebService/CheckIsOnline", ReplyAction="http://tempuri.org/IDeployWebService/CheckIsOnlineResponse")]
        System.Threading.Tasks.Task CheckIsOnlineAsync();
    }
}
