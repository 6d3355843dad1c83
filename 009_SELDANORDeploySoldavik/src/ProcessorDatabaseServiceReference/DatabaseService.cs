/*
 * Declares the client contract for a processor's database service. DownloadDatabasePackage returns
 * a Guid for a component, stage and file name. CopyDatabases submits a CopyAction.Action with a
 * force flag, and RetryCopy and CancelAction address an existing action by its int id. Each
 * operation has a blocking form and a Task-returning form sharing one Action. The contract sits in
 * its own XML namespace, which prefixes every Action string.
 */
namespace SELDANOR.Deploy.Soldavik.ProcessorDatabaseServiceReference {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://vendor.example", ConfigurationName="ProcessorDatabaseServiceReference.DatabaseService")]
    public interface DatabaseService {
        
        /// <summary>
        /// GetDatabasePackageFileStream in the stream contract takes the same componentId and
        /// stageId pair as this operation.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/DatabaseService/DownloadDatabasePackage", ReplyAction="http://vendor.example/DatabaseService/DownloadDatabasePackageResponse")]
        System.Guid DownloadDatabasePackage(System.Guid componentId, System.Guid stageId, string fileName);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/DatabaseService/DownloadDatabasePackage", ReplyAction="http://vendor.example/DatabaseService/DownloadDatabasePackageResponse")]
        System.Threading.Tasks.Task<System.Guid> DownloadDatabasePackageAsync(System.Guid componentId, System.Guid stageId, string fileName);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/DatabaseService/CopyDatabases", ReplyAction="http://vendor.example/DatabaseService/CopyDatabasesResponse")]
        void CopyDatabases(SELDANOR.Platform.Entities.CopyAction.Action action, bool force);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/DatabaseService/CopyDatabases", ReplyAction="http://vendor.example/DatabaseService/CopyDatabasesResponse")]
        System.Threading.Tasks.Task CopyDatabasesAsync(SELDANOR.Platform.Entities.CopyAction.Action action, bool force);
        
        /// <summary>
        /// requestId is a Nullable&lt;int&gt;, so an absent value is sent as an explicit nil
        /// element rather than as zero; actionId, by contrast, is always a plain int.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/DatabaseService/RetryCopy", ReplyAction="http://vendor.example/DatabaseService/RetryCopyResponse")]
        void RetryCopy(int actionId, System.Nullable<int> requestId, string gdprEndpoint, bool force);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/DatabaseService/RetryCopy", ReplyAction="http://vendor.example/DatabaseService/RetryCopyResponse")]
        System.Threading.Tasks.Task RetryCopyAsync(int actionId, System.Nullable<int> requestId, string gdprEndpoint, bool force);
        
        /// <summary>
        /// CancelAction takes only the int action id, the same id type that RetryCopy uses.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/DatabaseService/CancelAction", ReplyAction="http://vendor.example/DatabaseService/CancelActionResponse")]
        void CancelAction(int actionId);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/DatabaseService/CancelAction", ReplyAction="http://vendor.example/DatabaseService/CancelActionResponse")]
        System.Threading.Tasks.Task CancelActionAsync(int actionId);
    }
}
