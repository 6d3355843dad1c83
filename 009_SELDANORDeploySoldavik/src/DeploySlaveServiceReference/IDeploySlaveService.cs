namespace SELDANOR.Deploy.Soldavik.DeploySlaveServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.vendor.example", ConfigurationName="DeploySlaveServiceReference.IDeploySlaveService")]
    public interface IDeploySlaveService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDeploySlaveService/InstallComponent", ReplyAction="http://www.vendor.example/IDeploySlaveService/InstallComponentResponse")]
        void InstallComponent(SELDANOR.Platform.Entities.Deployment.Requests.InstallRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.vendor.example/IDeploySlaveService/InstallComponent", ReplyAction="http://www.vendor.example/IDeploySlaveService/InstallComponentResponse")]
        System.IAsyncResult BeginInstallComponent(SELDANOR.Platform.Entities.Deployment.Requests.InstallRequest request, System.AsyncCallback callback, object asyncState);
        
        void EndInstallComponent(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDeploySlaveService/InstallConfig", ReplyAction="http://www.vendor.example/IDeploySlaveService/InstallConfigResponse")]
        void InstallConfig(SELDANOR.Platform.Entities.Deployment.Requests.InstallConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.vendor.example/IDeploySlaveService/InstallConfig", ReplyAction="http://www.vendor.example/IDeploySlaveService/InstallConfigResponse")]
        System.IAsyncResult BeginInstallConfig(SELDANOR.Platform.Entities.Deployment.Requests.InstallConfigurationRequest request, System.AsyncCallback callback, object asyncState);
        
        void EndInstallConfig(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDeploySlaveService/UninstallComponent", ReplyAction="http://www.vendor.example/IDeploySlaveService/UninstallComponentResponse")]
        void UninstallComponent(SELDANOR.Platform.Entities.Deployment.Requests.UninstallRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.vendor.example/IDeploySlaveService/UninstallComponent", ReplyAction="http://www.vendor.example/IDeploySlaveService/UninstallComponentResponse")]
        System.IAsyncResult BeginUninstallComponent(SELDANOR.Platform.Entities.Deployment.Requests.UninstallRequest request, System.AsyncCallback callback, object asyncState);
        
        void EndUninstallComponent(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDeploySlaveService/StartComponent", ReplyAction="http://www.vendor.example/IDeploySlaveService/StartComponentResponse")]
        void StartComponent(SELDANOR.Platform.Entities.Deployment.Requests.StartComponentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.vendor.example/IDeploySlaveService/StartComponent", ReplyAction="http://www.vendor.example/IDeploySlaveService/StartComponentResponse")]
        System.IAsyncResult BeginStartComponent(SELDANOR.Platform.Entities.Deployment.Requests.StartComponentRequest request, System.AsyncCallback callback, object asyncState);
        
        void EndStartComponent(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDeploySlaveService/SendCommand", ReplyAction="http://www.vendor.example/IDeploySlaveService/SendCommandResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SELDANOR.Platform.Entities.Deployment.Requests.InstallRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SELDANOR.Platform.Entities.Deployment.Requests.AgentRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SELDANOR.Platform.Entities.Deployment.Requests.InstallConfigurationRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SELDANOR.Platform.Entities.Deployment.Requests.UninstallRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SELDANOR.Platform.Entities.Deployment.Requests.StartComponentRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SELDANOR.Platform.Entities.Deployment.Requests.VerifySettingsRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SELDANOR.Data.ConnectionData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<string, string>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.Dictionary<string, string>>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<System.Guid>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SELDANOR.Platform.Entities.Deployment.ComponentVersion))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<SELDANOR.Platform.Entities.Deployment.ComponentVersion>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SELDANOR.Platform.Entities.SettingsVerification.ProfileSettingType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SELDANOR.Platform.Entities.SettingsVerification.VerificationMessage))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SELDANOR.Logger.LogEntryTypes))]
        void SendCommand(SELDANOR.Platform.Entities.Deployment.Requests.SendCommandRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.vendor.example/IDeploySlaveService/SendCommand", ReplyAction="http://www.vendor.example/IDeploySlaveService/SendCommandResponse")]
        System.IAsyncResult BeginSendCommand(SELDANOR.Platform.Entities.Deployment.Requests.SendCommandRequest request, System.AsyncCallback callback, object asyncState);
        
        void EndSendCommand(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDeploySlaveService/CheckSetting", ReplyAction="http://www.vendor.example/IDeploySlaveService/CheckSettingResponse")]
        SELDANOR.Platform.Entities.SettingsVerification.VerificationMessage CheckSetting(SELDANOR.Platform.Entities.Deployment.Requests.VerifySettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.vendor.example/IDeploySlaveService/CheckSetting", ReplyAction="http://www.vendor.example/IDeploySlaveService/CheckSettingResponse")]
        System.IAsyncResult BeginCheckSetting(SELDANOR.Platform.Entities.Deployment.Requests.VerifySettingsRequest request, System.AsyncCallback callback, object asyncState);
        
        SELDANOR.Platform.Entities.SettingsVerification.VerificationMessage EndCheckSetting(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDeploySlaveService/SetOfflineSite", ReplyAction="http://www.vendor.example/IDeploySlaveService/SetOfflineSiteResponse")]
        void SetOfflineSite(SELDANOR.Data.ConnectionData connectionData, System.Guid installationId, System.Collections.Generic.List<System.Guid> componentIds, bool toDelete);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.vendor.example/IDeploySlaveService/SetOfflineSite", ReplyAction="http://www.vendor.example/IDeploySlaveService/SetOfflineSiteResponse")]
        System.IAsyncResult BeginSetOfflineSite(SELDANOR.Data.ConnectionData connectionData, System.Guid installationId, System.Collections.Generic.List<System.Guid> componentIds, bool toDelete, System.AsyncCallback callback, object asyncState);
        
        void EndSetOfflineSite(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IDeploySlaveService/RestoreDatabase", ReplyAction="http://www.vendor.example/IDeploySlaveService/RestoreDatabaseResponse")]
        bool RestoreDatabase(SELDANOR.Data.ConnectionData connectionData, string databaseName, string fileName);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.vendor.example/IDeploySlaveService/RestoreDatabase", ReplyAction="http://www.vendor.example/IDeploySlaveService/RestoreDatabaseResponse")]
        System.IAsyncResult BeginRestoreDatabase(SELDANOR.Data.ConnectionData connectionData, string databaseName, string fileName, System.AsyncCallback callback, object asyncState);
        
        bool EndRestoreDatabase(System.IAsyncResult result);
    }
}
