namespace SELDANOR.Deploy.Soldavik.LicensingSlaveServiceReference {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RefreshLicenseRequest", Namespace="http://schemas.datacontract.org/2004/07/SELDANOR.Deploy.Calralia.Entities")]
    [System.SerializableAttribute()]
    public class RefreshLicenseRequest : SELDANOR.Deploy.Soldavik.LicensingSlaveServiceReference.AgentRequest {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid ApplicationIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<SELDANOR.Deploy.Soldavik.LicensingSlaveServiceReference.RefreshLicenseComponentScope> ComponentsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] ContentField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid EnvironmentIdField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid ApplicationId {
            get {
                return this.ApplicationIdField;
            }
            set {
                if ((this.ApplicationIdField.Equals(value) != true)) {
                    this.ApplicationIdField = value;
                    this.RaisePropertyChanged("ApplicationId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<SELDANOR.Deploy.Soldavik.LicensingSlaveServiceReference.RefreshLicenseComponentScope> Components {
            get {
                return this.ComponentsField;
            }
            set {
                if ((object.ReferenceEquals(this.ComponentsField, value) != true)) {
                    this.ComponentsField = value;
                    this.RaisePropertyChanged("Components");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] Content {
            get {
                return this.ContentField;
            }
            set {
                if ((object.ReferenceEquals(this.ContentField, value) != true)) {
                    this.ContentField = value;
                    this.RaisePropertyChanged("Content");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid EnvironmentId {
            get {
                return this.EnvironmentIdField;
            }
            set {
                if ((this.EnvironmentIdField.Equals(value) != true)) {
                    this.EnvironmentIdField = value;
                    this.RaisePropertyChanged("EnvironmentId");
                }
            }
        }
    }
}

namespace SELDANOR.Deploy.Soldavik.LicensingSlaveServiceReference {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LicensingSlaveServiceClient : System.ServiceModel.ClientBase<SELDANOR.Deploy.Soldavik.LicensingSlaveServiceReference.ILicensingSlaveService>, SELDANOR.Deploy.Soldavik.LicensingSlaveServiceReference.ILicensingSlaveService {
        public LicensingSlaveServiceClient() {
        }
        public LicensingSlaveServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        public LicensingSlaveServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        public LicensingSlaveServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        public LicensingSlaveServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void RefreshLicense(SELDANOR.Deploy.Soldavik.LicensingSlaveServiceReference.RefreshLicenseRequest request) {
            base.Channel.RefreshLicense(request);
        }
        
        public System.Threading.Tasks.Task RefreshLicenseAsync(SELDANOR.Deploy.Soldavik.LicensingSlaveServiceReference.RefreshLicenseRequest request) {
            return base.Channel.RefreshLicenseAsync(request);
        }
    }
}
