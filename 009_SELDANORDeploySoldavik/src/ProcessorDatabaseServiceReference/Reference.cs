namespace SELDANOR.Deploy.Soldavik.ProcessorDatabaseServiceReference {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/VALNERIO.Common")]
    [System.SerializableAttribute()]
    public partial class BusyException : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int BusyHandlingActionField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BusyHandlingAction {
            get {
                return this.BusyHandlingActionField;
            }
            set {
                this.BusyHandlingActionField = value;
                this.RaisePropertyChanged("BusyHandlingAction");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ProcessorDatabaseServiceReference.DatabaseService")]
    public interface DatabaseService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/DatabaseService/DownloadDatabasePackage", ReplyAction="http://tempuri.org/DatabaseService/DownloadDatabasePackageResponse")]
        System.Guid DownloadDatabasePackage(System.Guid componentId, System.Guid stageId, string fileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/DatabaseService/DownloadDatabasePackage", ReplyAction="http://tempuri.org/DatabaseService/DownloadDatabasePackageResponse")]
        System.Threading.Tasks.Task<System.Guid> DownloadDatabasePackageAsync(System.Guid componentId, System.Guid stageId, string fileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/DatabaseService/CopyDatabases", ReplyAction="http://tempuri.org/DatabaseService/CopyDatabasesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SELDANOR.Deploy.Soldavik.ProcessorDatabaseServiceReference.BusyException), Action="http://tempuri.org/DatabaseService/CopyDatabasesBusyExceptionFault", Name="BusyException", Namespace="http://schemas.datacontract.org/2004/07/VALNERIO.Common")]
        void CopyDatabases(SELDANOR.Platform.Entities.CopyAction.Action action, bool force);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/DatabaseService/CopyDatabases", ReplyAction="http://tempuri.org/DatabaseService/CopyDatabasesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SELDANOR.Deploy.Soldavik.ProcessorDatabaseServiceReference.BusyException), Action="http://tempuri.org/DatabaseService/CopyDatabasesBusyExceptionFault", Name="BusyException", Namespace="http://schemas.datacontract.org/2004/07/VALNERIO.Common")]
        System.Threading.Tasks.Task CopyDatabasesAsync(SELDANOR.Platform.Entities.CopyAction.Action action, bool force);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/DatabaseService/RetryCopy", ReplyAction="http://tempuri.org/DatabaseService/RetryCopyResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SELDANOR.Deploy.Soldavik.ProcessorDatabaseServiceReference.BusyException), Action="http://tempuri.org/DatabaseService/RetryCopyBusyExceptionFault", Name="BusyException", Namespace="http://schemas.datacontract.org/2004/07/VALNERIO.Common")]
        void RetryCopy(int actionId, System.Nullable<int> requestId, string gdprEndpoint, bool force);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/DatabaseService/RetryCopy", ReplyAction="http://tempuri.org/DatabaseService/RetryCopyResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SELDANOR.Deploy.Soldavik.ProcessorDatabaseServiceReference.BusyException), Action="http://tempuri.org/DatabaseService/RetryCopyBusyExceptionFault", Name="BusyException", Namespace="http://schemas.datacontract.org/2004/07/VALNERIO.Common")]
        System.Threading.Tasks.Task RetryCopyAsync(int actionId, System.Nullable<int> requestId, string gdprEndpoint, bool force);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/DatabaseService/CancelAction", ReplyAction="http://tempuri.org/DatabaseService/CancelActionResponse")]
        void CancelAction(int actionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/DatabaseService/CancelAction", ReplyAction="http://tempuri.org/DatabaseService/CancelActionResponse")]
        System.Threading.Tasks.Task CancelActionAsync(int actionId);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface DatabaseServiceChannel : SELDANOR.Deploy.Soldavik.ProcessorDatabaseServiceReference.DatabaseService, System.ServiceModel.IClientChannel {
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class DatabaseServiceClient : System.ServiceModel.ClientBase<SELDANOR.Deploy.Soldavik.ProcessorDatabaseServiceReference.DatabaseService>, SELDANOR.Deploy.Soldavik.ProcessorDatabaseServiceReference.DatabaseService {
        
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
        
        public System.Guid DownloadDatabasePackage(System.Guid componentId, System.Guid stageId, string fileName) {
            return base.Channel.DownloadDatabasePackage(componentId, stageId, fileName);
        }
        
        public System.Threading.Tasks.Task<System.Guid> DownloadDatabasePackageAsync(System.Guid componentId, System.Guid stageId, string fileName) {
            return base.Channel.DownloadDatabasePackageAsync(componentId, stageId, fileName);
        }
        
        public void CopyDatabases(SELDANOR.Platform.Entities.CopyAction.Action action, bool force) {
            base.Channel.CopyDatabases(action, force);
        }
        
        public System.Threading.Tasks.Task CopyDatabasesAsync(SELDANOR.Platform.Entities.CopyAction.Action action, bool force) {
            return base.Channel.CopyDatabasesAsync(action, force);
        }
        
        public void RetryCopy(int actionId, System.Nullable<int> requestId, string gdprEndpoint, bool force) {
            base.Channel.RetryCopy(actionId, requestId, gdprEndpoint, force);
        }
        
        public System.Threading.Tasks.Task RetryCopyAsync(int actionId, System.Nullable<int> requestId, string gdprEndpoint, bool force) {
            return base.Channel.RetryCopyAsync(actionId, requestId, gdprEndpoint, force);
        }
        
        public void CancelAction(int actionId) {
            base.Channel.CancelAction(actionId);
        }
        
        public System.Threading.Tasks.Task CancelActionAsync(int actionId) {
            return base.Channel.CancelActionAsync(actionId);
        }
    }
}
