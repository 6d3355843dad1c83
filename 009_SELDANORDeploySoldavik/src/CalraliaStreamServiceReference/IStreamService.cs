namespace SELDANOR.Deploy.Soldavik.CalraliaStreamServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.vendor.example", ConfigurationName="CalraliaStreamServiceReference.IStreamService")]
    public interface IStreamService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IStreamService/DownloadDatabasePackage", ReplyAction="http://www.vendor.example/IStreamService/DownloadDatabasePackageResponse")]
        System.IO.Stream DownloadDatabasePackage(System.Guid taskId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/IStreamService/DownloadDatabasePackage", ReplyAction="http://www.vendor.example/IStreamService/DownloadDatabasePackageResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> DownloadDatabasePackageAsync(System.Guid taskId);
    }
}
