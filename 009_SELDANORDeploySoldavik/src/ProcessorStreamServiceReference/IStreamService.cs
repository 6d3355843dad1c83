/*
 * Declares the client contract for a processor's stream service, which hands back raw
 * System.IO.Stream objects. One stream is for a database package file identified by component and
 * stage Guids; the other is for a package identified by its creation task Guid. Each operation has
 * a blocking form and a Task-returning form sharing one Action. The caller owns every returned
 * Stream and should dispose it after reading, since an open stream can hold the underlying
 * channel.
 */
namespace SELDANOR.Deploy.Soldavik.ProcessorStreamServiceReference {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://vendor.example", ConfigurationName="ProcessorStreamServiceReference.IStreamService")]
    public interface IStreamService {
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/IStreamService/GetDatabasePackageFileStream", ReplyAction="http://vendor.example/IStreamService/GetDatabasePackageFileStreamResponse" +
            "")]
        System.IO.Stream GetDatabasePackageFileStream(System.Guid componentId, System.Guid stageId);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/IStreamService/GetDatabasePackageFileStream", ReplyAction="http://vendor.example/IStreamService/GetDatabasePackageFileStreamResponse" +
            "")]
        System.Threading.Tasks.Task<System.IO.Stream> GetDatabasePackageFileStreamAsync(System.Guid componentId, System.Guid stageId);
        
        /// <summary>
        /// packageCreationTaskId is the only key; no component or stage is passed.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/IStreamService/GetPackageStream", ReplyAction="http://vendor.example/IStreamService/GetPackageStreamResponse")]
        System.IO.Stream GetPackageStream(System.Guid packageCreationTaskId);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/IStreamService/GetPackageStream", ReplyAction="http://vendor.example/IStreamService/GetPackageStreamResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> GetPackageStreamAsync(System.Guid packageCreationTaskId);
    }
}
