namespace SELDANOR.Deploy.Soldavik.ProcessorStreamServiceReference {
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
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ProcessorStreamServiceReference.IStreamService")]
    public interface IStreamService {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IStreamService/GetDatabasePackageFileStream", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(SELDANOR.Deploy.Soldavik.ProcessorStreamServiceReference.BusyException), Action="http://tempuri.org/IStreamService/GetDatabasePackageFileStreamBusyExceptionFau" +
            "lt", Name="BusyException", Namespace="http://schemas.datacontract.org/2004/07/VALNERIO.Common")]
        System.IO.Stream GetDatabasePackageFileStream(System.Guid componentId, System.Guid stageId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IStreamService/GetDatabasePackageFileStream", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(SELDANOR.Deploy.Soldavik.ProcessorStreamServiceReference.BusyException), Action="http://tempuri.org/IStreamService/GetDatabasePackageFileStreamBusyExceptionFau" +
            "lt", Name="BusyException", Namespace="http://schemas.datacontract.org/2004/07/VALNERIO.Common")]
        System.Threading.Tasks.Task<System.IO.Stream> GetDatabasePackageFileStreamAsync(System.Guid componentId, System.Guid stageId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IStreamService/GetPackageStream", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(SELDANOR.Deploy.Soldavik.ProcessorStreamServiceReference.BusyException), Action="http://tempuri.org/IStreamService/GetPackageStreamBusyExceptionFault", Name="BusyException", Namespace="http://schemas.datacontract.org/2004/07/VALNERIO.Common")]
        System.IO.Stream GetPackageStream(System.Guid packageCreationTaskId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IStreamService/GetPackageStream", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(SELDANOR.Deploy.Soldavik.ProcessorStreamServiceReference.BusyException), Action="http://tempuri.org/IStreamService/GetPackageStreamBusyExceptionFault", Name="BusyException", Namespace="http://schemas.datacontract.org/2004/07/VALNERIO.Common")]
        System.Threading.Tasks.Task<System.IO.Stream> GetPackageStreamAsync(System.Guid packageCreationTaskId);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IStreamServiceChannel : SELDANOR.Deploy.Soldavik.ProcessorStreamServiceReference.IStreamService, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class StreamServiceClient : System.ServiceModel.ClientBase<SELDANOR.Deploy.Soldavik.ProcessorStreamServiceReference.IStreamService>, SELDANOR.Deploy.Soldavik.ProcessorStreamServiceReference.IStreamService {
        
        public StreamServiceClient() {
        }
        
        public StreamServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public StreamServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public StreamServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public StreamServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.IO.Stream GetDatabasePackageFileStream(System.Guid componentId, System.Guid stageId) {
            return base.Channel.GetDatabasePackageFileStream(componentId, stageId);
        }
        
        public System.Threading.Tasks.Task<System.IO.Stream> GetDatabasePackageFileStreamAsync(System.Guid componentId, System.Guid stageId) {
            return base.Channel.GetDatabasePackageFileStreamAsync(componentId, stageId);
        }
        
        public System.IO.Stream GetPackageStream(System.Guid packageCreationTaskId) {
            return base.Channel.GetPackageStream(packageCreationTaskId);
        }
        
        public System.Threading.Tasks.Task<System.IO.Stream> GetPackageStreamAsync(System.Guid packageCreationTaskId) {
            return base.Channel.GetPackageStreamAsync(packageCreationTaskId);
        }
    }
}
