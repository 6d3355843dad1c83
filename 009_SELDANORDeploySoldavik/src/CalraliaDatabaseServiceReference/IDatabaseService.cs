namespace SELDANOR.Deploy.Soldavik.CalraliaDatabaseServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.vendor.example", ConfigurationName="CalraliaDatabaseServiceReference.IDatabaseService")]
    public interface IDatabaseService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDatabaseService/GenerateDatabasePackage", ReplyAction="http://www.vendor.example/IDatabaseService/GenerateDatabasePackageResponse")]
        System.Guid GenerateDatabasePackage(SELDANOR.Data.ConnectionData connectionData, SELDANOR.Automation.Sql.DatabaseDeploymentStrategy strategy);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDatabaseService/GenerateDatabasePackage", ReplyAction="http://www.vendor.example/IDatabaseService/GenerateDatabasePackageResponse")]
        System.Threading.Tasks.Task<System.Guid> GenerateDatabasePackageAsync(SELDANOR.Data.ConnectionData connectionData, SELDANOR.Automation.Sql.DatabaseDeploymentStrategy strategy);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDatabaseService/GetTaskStatus", ReplyAction="http://www.vendor.example/IDatabaseService/GetTaskStatusResponse")]
        SELDANOR.Platform.Entities.Tasks.TaskProgress GetTaskStatus(System.Guid taskId, int logIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDatabaseService/GetTaskStatus", ReplyAction="http://www.vendor.example/IDatabaseService/GetTaskStatusResponse")]
        System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Tasks.TaskProgress> GetTaskStatusAsync(System.Guid taskId, int logIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDatabaseService/InstallDatabasePackage", ReplyAction="http://www.vendor.example/IDatabaseService/InstallDatabasePackageResponse")]
        System.Guid InstallDatabasePackage(System.Guid packageGenerationTaskId, SELDANOR.Data.ConnectionData connectionData, string processorUrl, SELDANOR.Automation.Sql.DatabaseDeploymentStrategy strategy, bool overwrite);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDatabaseService/InstallDatabasePackage", ReplyAction="http://www.vendor.example/IDatabaseService/InstallDatabasePackageResponse")]
        System.Threading.Tasks.Task<System.Guid> InstallDatabasePackageAsync(System.Guid packageGenerationTaskId, SELDANOR.Data.ConnectionData connectionData, string processorUrl, SELDANOR.Automation.Sql.DatabaseDeploymentStrategy strategy, bool overwrite);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDatabaseService/DeleteDatabasePackage", ReplyAction="http://www.vendor.example/IDatabaseService/DeleteDatabasePackageResponse")]
        void DeleteDatabasePackage(System.Guid packageGenerationTaskId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDatabaseService/DeleteDatabasePackage", ReplyAction="http://www.vendor.example/IDatabaseService/DeleteDatabasePackageResponse")]
        System.Threading.Tasks.Task DeleteDatabasePackageAsync(System.Guid packageGenerationTaskId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDatabaseService/UploadPackageToFtp", ReplyAction="http://www.vendor.example/IDatabaseService/UploadPackageToFtpResponse")]
        System.Guid UploadPackageToFtp(System.Guid packageGenerationTaskId, SELDANOR.Platform.Entities.CopyAction.ClientFTP connectionInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDatabaseService/UploadPackageToFtp", ReplyAction="http://www.vendor.example/IDatabaseService/UploadPackageToFtpResponse")]
        System.Threading.Tasks.Task<System.Guid> UploadPackageToFtpAsync(System.Guid packageGenerationTaskId, SELDANOR.Platform.Entities.CopyAction.ClientFTP connectionInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDatabaseService/InstallFTPDatabasePackage", ReplyAction="http://www.vendor.example/IDatabaseService/InstallFTPDatabasePackageResponse")]
        System.Guid InstallFTPDatabasePackage(System.Guid packageGenerationTaskId, SELDANOR.Data.ConnectionData connectionData, string filePath, SELDANOR.Automation.Sql.DatabaseDeploymentStrategy strategy, bool overwrite);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDatabaseService/InstallFTPDatabasePackage", ReplyAction="http://www.vendor.example/IDatabaseService/InstallFTPDatabasePackageResponse")]
        System.Threading.Tasks.Task<System.Guid> InstallFTPDatabasePackageAsync(System.Guid packageGenerationTaskId, SELDANOR.Data.ConnectionData connectionData, string filePath, SELDANOR.Automation.Sql.DatabaseDeploymentStrategy strategy, bool overwrite);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDatabaseService/GetFTPDatabaseRelativePath", ReplyAction="http://www.vendor.example/IDatabaseService/GetFTPDatabaseRelativePathResponse")]
        string GetFTPDatabaseRelativePath(System.Guid packageGenerationTaskId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDatabaseService/GetFTPDatabaseRelativePath", ReplyAction="http://www.vendor.example/IDatabaseService/GetFTPDatabaseRelativePathResponse")]
        System.Threading.Tasks.Task<string> GetFTPDatabaseRelativePathAsync(System.Guid packageGenerationTaskId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDatabaseService/HasFTPDatabasePackage", ReplyAction="http://www.vendor.example/IDatabaseService/HasFTPDatabasePackageResponse")]
        bool HasFTPDatabasePackage(System.Guid packageGenerationTaskId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDatabaseService/HasFTPDatabasePackage", ReplyAction="http://www.vendor.example/IDatabaseService/HasFTPDatabasePackageResponse")]
        System.Threading.Tasks.Task<bool> HasFTPDatabasePackageAsync(System.Guid packageGenerationTaskId);
    }
}
