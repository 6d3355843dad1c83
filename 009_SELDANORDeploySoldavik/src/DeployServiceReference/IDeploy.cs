namespace SELDANOR.Deploy.Soldavik.DeployServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="DeployServiceReference.IDeploy")]
    public interface IDeploy {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetPackagesToInstall", ReplyAction="http://tempuri.org/IDeploy/GetPackagesToInstallResponse")]
        SELDANOR.Platform.Entities.Deployment.DeployPackage GetPackagesToInstall(SELDANOR.Platform.Entities.Deployment.ClientPackage clientPackageInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetPackagesToInstall", ReplyAction="http://tempuri.org/IDeploy/GetPackagesToInstallResponse")]
        System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Deployment.DeployPackage> GetPackagesToInstallAsync(SELDANOR.Platform.Entities.Deployment.ClientPackage clientPackageInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetComponentVersionsToDownload", ReplyAction="http://tempuri.org/IDeploy/GetComponentVersionsToDownloadResponse")]
        System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.ComponentVersion> GetComponentVersionsToDownload(System.Guid componentId, string oldestScriptVersion, string newestScriptVersion, System.Guid stageId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetComponentVersionsToDownload", ReplyAction="http://tempuri.org/IDeploy/GetComponentVersionsToDownloadResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.ComponentVersion>> GetComponentVersionsToDownloadAsync(System.Guid componentId, string oldestScriptVersion, string newestScriptVersion, System.Guid stageId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetFTPConnection", ReplyAction="http://tempuri.org/IDeploy/GetFTPConnectionResponse")]
        SELDANOR.Platform.Entities.FTPServer GetFTPConnection();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetFTPConnection", ReplyAction="http://tempuri.org/IDeploy/GetFTPConnectionResponse")]
        System.Threading.Tasks.Task<SELDANOR.Platform.Entities.FTPServer> GetFTPConnectionAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetNewestComponentVersion", ReplyAction="http://tempuri.org/IDeploy/GetNewestComponentVersionResponse")]
        string GetNewestComponentVersion(System.Guid componentId, System.Nullable<int> applicationVersionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetNewestComponentVersion", ReplyAction="http://tempuri.org/IDeploy/GetNewestComponentVersionResponse")]
        System.Threading.Tasks.Task<string> GetNewestComponentVersionAsync(System.Guid componentId, System.Nullable<int> applicationVersionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetApplicationVersion", ReplyAction="http://tempuri.org/IDeploy/GetApplicationVersionResponse")]
        SELDANOR.Platform.Entities.Deployment.ApplicationVersion GetApplicationVersion(System.Guid applicationId, System.Guid stageId, string branch, System.Nullable<int> applicationVersionId, System.Nullable<System.Guid> clientId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetApplicationVersion", ReplyAction="http://tempuri.org/IDeploy/GetApplicationVersionResponse")]
        System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Deployment.ApplicationVersion> GetApplicationVersionAsync(System.Guid applicationId, System.Guid stageId, string branch, System.Nullable<int> applicationVersionId, System.Nullable<System.Guid> clientId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetMasterPublicKey", ReplyAction="http://tempuri.org/IDeploy/GetMasterPublicKeyResponse")]
        byte[] GetMasterPublicKey();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetMasterPublicKey", ReplyAction="http://tempuri.org/IDeploy/GetMasterPublicKeyResponse")]
        System.Threading.Tasks.Task<byte[]> GetMasterPublicKeyAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetComponentSettings", ReplyAction="http://tempuri.org/IDeploy/GetComponentSettingsResponse")]
        System.Collections.Generic.Dictionary<string, string> GetComponentSettings(System.Guid componentId, System.Nullable<System.Guid> stageId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetComponentSettings", ReplyAction="http://tempuri.org/IDeploy/GetComponentSettingsResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, string>> GetComponentSettingsAsync(System.Guid componentId, System.Nullable<System.Guid> stageId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetInitialData", ReplyAction="http://tempuri.org/IDeploy/GetInitialDataResponse")]
        SELDANOR.Platform.Entities.Deployment.Initialization.InitialData GetInitialData();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetInitialData", ReplyAction="http://tempuri.org/IDeploy/GetInitialDataResponse")]
        System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Deployment.Initialization.InitialData> GetInitialDataAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetStages", ReplyAction="http://tempuri.org/IDeploy/GetStagesResponse")]
        System.Collections.Generic.Dictionary<string, System.Guid> GetStages();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetStages", ReplyAction="http://tempuri.org/IDeploy/GetStagesResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, System.Guid>> GetStagesAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetRequiredIPs", ReplyAction="http://tempuri.org/IDeploy/GetRequiredIPsResponse")]
        System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.RequiredIP> GetRequiredIPs();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDeploy/GetRequiredIPs", ReplyAction="http://tempuri.org/IDeploy/GetRequiredIPsResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.RequiredIP>> GetRequiredIPsAsync();
    }
}
