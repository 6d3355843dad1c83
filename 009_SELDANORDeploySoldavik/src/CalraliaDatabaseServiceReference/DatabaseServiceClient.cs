namespace SELDANOR.Deploy.Soldavik.CalraliaDatabaseServiceReference {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class DatabaseServiceClient : System.ServiceModel.ClientBase<SELDANOR.Deploy.Soldavik.CalraliaDatabaseServiceReference.IDatabaseService>, SELDANOR.Deploy.Soldavik.CalraliaDatabaseServiceReference.IDatabaseService {
        
        public DatabaseServiceClient() {
        }
        
        public DatabaseServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public DatabaseServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DatabaseServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DatabaseServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Guid GenerateDatabasePackage(SELDANOR.Data.ConnectionData connectionData, SELDANOR.Automation.Sql.DatabaseDeploymentStrategy strategy) {
            return base.Channel.GenerateDatabasePackage(connectionData, strategy);
        }
        
        public System.Threading.Tasks.Task<System.Guid> GenerateDatabasePackageAsync(SELDANOR.Data.ConnectionData connectionData, SELDANOR.Automation.Sql.DatabaseDeploymentStrategy strategy) {
            return base.Channel.GenerateDatabasePackageAsync(connectionData, strategy);
        }
        
        public SELDANOR.Platform.Entities.Tasks.TaskProgress GetTaskStatus(System.Guid taskId, int logIndex) {
            return base.Channel.GetTaskStatus(taskId, logIndex);
        }
        
        public System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Tasks.TaskProgress> GetTaskStatusAsync(System.Guid taskId, int logIndex) {
            return base.Channel.GetTaskStatusAsync(taskId, logIndex);
        }
        
        public System.Guid InstallDatabasePackage(System.Guid packageGenerationTaskId, SELDANOR.Data.ConnectionData connectionData, string processorUrl, SELDANOR.Automation.Sql.DatabaseDeploymentStrategy strategy, bool overwrite) {
            return base.Channel.InstallDatabasePackage(packageGenerationTaskId, connectionData, processorUrl, strategy, overwrite);
        }
        
        public System.Threading.Tasks.Task<System.Guid> InstallDatabasePackageAsync(System.Guid packageGenerationTaskId, SELDANOR.Data.ConnectionData connectionData, string processorUrl, SELDANOR.Automation.Sql.DatabaseDeploymentStrategy strategy, bool overwrite) {
            return base.Channel.InstallDatabasePackageAsync(packageGenerationTaskId, connectionData, processorUrl, strategy, overwrite);
        }
        
        public void DeleteDatabasePackage(System.Guid packageGenerationTaskId) {
            base.Channel.DeleteDatabasePackage(packageGenerationTaskId);
        }
        
        public System.Threading.Tasks.Task DeleteDatabasePackageAsync(System.Guid packageGenerationTaskId) {
            return base.Channel.DeleteDatabasePackageAsync(packageGenerationTaskId);
        }
        
        public System.Guid UploadPackageToFtp(System.Guid packageGenerationTaskId, SELDANOR.Platform.Entities.CopyAction.ClientFTP connectionInfo) {
            return base.Channel.UploadPackageToFtp(packageGenerationTaskId, connectionInfo);
        }
        
        public System.Threading.Tasks.Task<System.Guid> UploadPackageToFtpAsync(System.Guid packageGenerationTaskId, SELDANOR.Platform.Entities.CopyAction.ClientFTP connectionInfo) {
            return base.Channel.UploadPackageToFtpAsync(packageGenerationTaskId, connectionInfo);
        }
        
        public System.Guid InstallFTPDatabasePackage(System.Guid packageGenerationTaskId, SELDANOR.Data.ConnectionData connectionData, string filePath, SELDANOR.Automation.Sql.DatabaseDeploymentStrategy strategy, bool overwrite) {
            return base.Channel.InstallFTPDatabasePackage(packageGenerationTaskId, connectionData, filePath, strategy, overwrite);
        }
        
        public System.Threading.Tasks.Task<System.Guid> InstallFTPDatabasePackageAsync(System.Guid packageGenerationTaskId, SELDANOR.Data.ConnectionData connectionData, string filePath, SELDANOR.Automation.Sql.DatabaseDeploymentStrategy strategy, bool overwrite) {
            return base.Channel.InstallFTPDatabasePackageAsync(packageGenerationTaskId, connectionData, filePath, strategy, overwrite);
        }
        
        public string GetFTPDatabaseRelativePath(System.Guid packageGenerationTaskId) {
            return base.Channel.GetFTPDatabaseRelativePath(packageGenerationTaskId);
        }
        
        public System.Threading.Tasks.Task<string> GetFTPDatabaseRelativePathAsync(System.Guid packageGenerationTaskId) {
            return base.Channel.GetFTPDatabaseRelativePathAsync(packageGenerationTaskId);
        }
        
        public bool HasFTPDatabasePackage(System.Guid packageGenerationTaskId) {
            return base.Channel.HasFTPDatabasePackage(packageGenerationTaskId);
        }
        
        public System.Threading.Tasks.Task<bool> HasFTPDatabasePackageAsync(System.Guid packageGenerationTaskId) {
            return base.Channel.HasFTPDatabasePackageAsync(packageGenerationTaskId);
        }
    }
}
