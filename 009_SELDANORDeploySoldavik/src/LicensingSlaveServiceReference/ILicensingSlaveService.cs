namespace SELDANOR.Deploy.Soldavik.LicensingSlaveServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.vendor.example", ConfigurationName="LicensingSlaveServiceReference.ILicensingSlaveService")]
    public interface ILicensingSlaveService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/ILicensingSlaveService/RefreshLicense", ReplyAction="http://www.vendor.example/ILicensingSlaveService/RefreshLicenseResponse")]
        void RefreshLicense(RefreshLicenseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/ILicensingSlaveService/RefreshLicense", ReplyAction="http://www.vendor.example/ILicensingSlaveService/RefreshLicenseResponse")]
        System.Threading.Tasks.Task RefreshLicenseAsync(RefreshLicenseRequest request);
    }
}
