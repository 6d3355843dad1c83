namespace SELDANOR.Deploy.Soldavik.LicensingSlaveServiceReference {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AgentRequest", Namespace="http://schemas.datacontract.org/2004/07/SELDANOR.Deploy.Calralia.Entities")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(SELDANOR.Deploy.Soldavik.LicensingSlaveServiceReference.RefreshLicenseRequest))]
    public partial class AgentRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RefreshLicenseComponentScope", Namespace="http://schemas.datacontract.org/2004/07/SELDANOR.Deploy.Calralia.Entities")]
    [System.SerializableAttribute()]
    public partial class RefreshLicenseComponentScope : object {
    }
}
