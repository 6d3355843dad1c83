namespace SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikLicensingService {
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using SELDANOR.Common;
    using SELDANOR.Platform.Entities.Deployment;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LicensingServiceClient : System.ServiceModel.ClientBase<ILicensingService>, ILicensingService {
        
        public LicensingServiceClient() {
        }
        
        public LicensingServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LicensingServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LicensingServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LicensingServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public SELDANOR.Common.Response<int> OccupyTenant(System.Guid domainId, System.Guid applicationId, System.Guid tenantId, string userName, string action, string company, string role, string limitCode, string licenseKey, bool updateDate) {
            return base.Channel.OccupyTenant(domainId, applicationId, tenantId, userName, action, company, role, limitCode, licenseKey, updateDate);
        }
        
        public System.Threading.Tasks.Task<SELDANOR.Common.Response<int>> OccupyTenantAsync(System.Guid domainId, System.Guid applicationId, System.Guid tenantId, string userName, string action, string company, string role, string limitCode, string licenseKey, bool updateDate) {
            return base.Channel.OccupyTenantAsync(domainId, applicationId, tenantId, userName, action, company, role, limitCode, licenseKey, updateDate);
        }
        
        public SELDANOR.Common.Response<int> DeleteTenant(System.Guid domainId, System.Guid applicationId, System.Guid tenantId, string limitCode, string licenseKey) {
            return base.Channel.DeleteTenant(domainId, applicationId, tenantId, limitCode, licenseKey);
        }
        
        public System.Threading.Tasks.Task<SELDANOR.Common.Response<int>> DeleteTenantAsync(System.Guid domainId, System.Guid applicationId, System.Guid tenantId, string limitCode, string licenseKey) {
            return base.Channel.DeleteTenantAsync(domainId, applicationId, tenantId, limitCode, licenseKey);
        }
        
        public SELDANOR.Common.Response<int> DeleteTenantsForApplication(System.Guid domainId, System.Guid applicationId, string licenseKey, string limitCode) {
            return base.Channel.DeleteTenantsForApplication(domainId, applicationId, licenseKey, limitCode);
        }
        
        public System.Threading.Tasks.Task<SELDANOR.Common.Response<int>> DeleteTenantsForApplicationAsync(System.Guid domainId, System.Guid applicationId, string licenseKey, string limitCode) {
            return base.Channel.DeleteTenantsForApplicationAsync(domainId, applicationId, licenseKey, limitCode);
        }
        
        public SELDANOR.Common.Response<bool> CheckApplicationInLicense(System.Guid domainId, System.Guid applicationId, string licenseKey) {
            return base.Channel.CheckApplicationInLicense(domainId, applicationId, licenseKey);
        }
        
        public System.Threading.Tasks.Task<SELDANOR.Common.Response<bool>> CheckApplicationInLicenseAsync(System.Guid domainId, System.Guid applicationId, string licenseKey) {
            return base.Channel.CheckApplicationInLicenseAsync(domainId, applicationId, licenseKey);
        }
        
        public SELDANOR.Common.Response<string> GetLicenseForValidate(bool IsPlatformAdmin, string licenseKey, string domainId) {
            return base.Channel.GetLicenseForValidate(IsPlatformAdmin, licenseKey, domainId);
        }
        
        public System.Threading.Tasks.Task<SELDANOR.Common.Response<string>> GetLicenseForValidateAsync(bool IsPlatformAdmin, string licenseKey, string domainId) {
            return base.Channel.GetLicenseForValidateAsync(IsPlatformAdmin, licenseKey, domainId);
        }
        
        public void AddLicenseToList(string licenseKey, string content) {
            base.Channel.AddLicenseToList(licenseKey, content);
        }
        
        public System.Threading.Tasks.Task AddLicenseToListAsync(string licenseKey, string content) {
            return base.Channel.AddLicenseToListAsync(licenseKey, content);
        }
        
        public string GenerateHardwareId() {
            return base.Channel.GenerateHardwareId();
        }
        
        public System.Threading.Tasks.Task<string> GenerateHardwareIdAsync() {
            return base.Channel.GenerateHardwareIdAsync();
        }
        
        public string GetActiveLicenseContent(System.Guid environmentId) {
            return base.Channel.GetActiveLicenseContent(environmentId);
        }
        
        public System.Threading.Tasks.Task<string> GetActiveLicenseContentAsync(System.Guid environmentId) {
            return base.Channel.GetActiveLicenseContentAsync(environmentId);
        }
        
        public bool IsOnline() {
            return base.Channel.IsOnline();
        }
        
        public System.Threading.Tasks.Task<bool> IsOnlineAsync() {
            return base.Channel.IsOnlineAsync();
        }
        
        public SELDANOR.Common.Response<bool> CheckApplicationHasNoOfUsersLimit(System.Guid domainId, System.Guid applicationId, string licenseKey) {
            return base.Channel.CheckApplicationHasNoOfUsersLimit(domainId, applicationId, licenseKey);
        }
        
        public System.Threading.Tasks.Task<SELDANOR.Common.Response<bool>> CheckApplicationHasNoOfUsersLimitAsync(System.Guid domainId, System.Guid applicationId, string licenseKey) {
            return base.Channel.CheckApplicationHasNoOfUsersLimitAsync(domainId, applicationId, licenseKey);
        }
        
        public SELDANOR.Platform.Entities.Deployment.SyncLicenseData GetEnvironmentLicense(System.Guid environmentId) {
            return base.Channel.GetEnvironmentLicense(environmentId);
        }
        
        public System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Deployment.SyncLicenseData> GetEnvironmentLicenseAsync(System.Guid environmentId) {
            return base.Channel.GetEnvironmentLicenseAsync(environmentId);
        }
    }
}

namespace SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikLicensingService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.deploy-vendor.example", ConfigurationName="SoldavikLicensingService.ILicensingService")]
    public interface ILicensingService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/OccupyTenant", ReplyAction="http://www.deploy-vendor.example/ILicensingService/OccupyTenantResponse")]
        SELDANOR.Common.Response<int> OccupyTenant(System.Guid domainId, System.Guid applicationId, System.Guid tenantId, string userName, string action, string company, string role, string limitCode, string licenseKey, bool updateDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/OccupyTenant", ReplyAction="http://www.deploy-vendor.example/ILicensingService/OccupyTenantResponse")]
        System.Threading.Tasks.Task<SELDANOR.Common.Response<int>> OccupyTenantAsync(System.Guid domainId, System.Guid applicationId, System.Guid tenantId, string userName, string action, string company, string role, string limitCode, string licenseKey, bool updateDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/DeleteTenant", ReplyAction="http://www.deploy-vendor.example/ILicensingService/DeleteTenantResponse")]
        SELDANOR.Common.Response<int> DeleteTenant(System.Guid domainId, System.Guid applicationId, System.Guid tenantId, string limitCode, string licenseKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/DeleteTenant", ReplyAction="http://www.deploy-vendor.example/ILicensingService/DeleteTenantResponse")]
        System.Threading.Tasks.Task<SELDANOR.Common.Response<int>> DeleteTenantAsync(System.Guid domainId, System.Guid applicationId, System.Guid tenantId, string limitCode, string licenseKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/DeleteTenantsForApplication", ReplyAction="http://www.deploy-vendor.example/ILicensingService/DeleteTenantsForApplicationRes" +
            "ponse")]
        SELDANOR.Common.Response<int> DeleteTenantsForApplication(System.Guid domainId, System.Guid applicationId, string licenseKey, string limitCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/DeleteTenantsForApplication", ReplyAction="http://www.deploy-vendor.example/ILicensingService/DeleteTenantsForApplicationRes" +
            "ponse")]
        System.Threading.Tasks.Task<SELDANOR.Common.Response<int>> DeleteTenantsForApplicationAsync(System.Guid domainId, System.Guid applicationId, string licenseKey, string limitCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/CheckApplicationInLicense", ReplyAction="http://www.deploy-vendor.example/ILicensingService/CheckApplicationInLicenseResp" +
            "onse")]
        SELDANOR.Common.Response<bool> CheckApplicationInLicense(System.Guid domainId, System.Guid applicationId, string licenseKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/CheckApplicationInLicense", ReplyAction="http://www.deploy-vendor.example/ILicensingService/CheckApplicationInLicenseResp" +
            "onse")]
        System.Threading.Tasks.Task<SELDANOR.Common.Response<bool>> CheckApplicationInLicenseAsync(System.Guid domainId, System.Guid applicationId, string licenseKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/GetLicenseForValidate", ReplyAction="http://www.deploy-vendor.example/ILicensingService/GetLicenseForValidateResponse")]
        SELDANOR.Common.Response<string> GetLicenseForValidate(bool IsPlatformAdmin, string licenseKey, string domainId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/GetLicenseForValidate", ReplyAction="http://www.deploy-vendor.example/ILicensingService/GetLicenseForValidateResponse")]
        System.Threading.Tasks.Task<SELDANOR.Common.Response<string>> GetLicenseForValidateAsync(bool IsPlatformAdmin, string licenseKey, string domainId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/AddLicenseToList", ReplyAction="http://www.deploy-vendor.example/ILicensingService/AddLicenseToListResponse")]
        void AddLicenseToList(string licenseKey, string content);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/AddLicenseToList", ReplyAction="http://www.deploy-vendor.example/ILicensingService/AddLicenseToListResponse")]
        System.Threading.Tasks.Task AddLicenseToListAsync(string licenseKey, string content);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/GenerateHardwareId", ReplyAction="http://www.deploy-vendor.example/ILicensingService/GenerateHardwareIdResponse")]
        string GenerateHardwareId();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/GenerateHardwareId", ReplyAction="http://www.deploy-vendor.example/ILicensingService/GenerateHardwareIdResponse")]
        System.Threading.Tasks.Task<string> GenerateHardwareIdAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/GetActiveLicenseContent", ReplyAction="http://www.deploy-vendor.example/ILicensingService/GetActiveLicenseContentRespon" +
            "se")]
        string GetActiveLicenseContent(System.Guid environmentId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/GetActiveLicenseContent", ReplyAction="http://www.deploy-vendor.example/ILicensingService/GetActiveLicenseContentRespon" +
            "se")]
        System.Threading.Tasks.Task<string> GetActiveLicenseContentAsync(System.Guid environmentId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/IsOnline", ReplyAction="http://www.deploy-vendor.example/ILicensingService/IsOnlineResponse")]
        bool IsOnline();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/IsOnline", ReplyAction="http://www.deploy-vendor.example/ILicensingService/IsOnlineResponse")]
        System.Threading.Tasks.Task<bool> IsOnlineAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/CheckApplicationHasNoOfUsersLimit", ReplyAction="http://www.deploy-vendor.example/ILicensingService/CheckApplicationHasNoOfUsersL" +
            "imitResponse")]
        SELDANOR.Common.Response<bool> CheckApplicationHasNoOfUsersLimit(System.Guid domainId, System.Guid applicationId, string licenseKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/CheckApplicationHasNoOfUsersLimit", ReplyAction="http://www.deploy-vendor.example/ILicensingService/CheckApplicationHasNoOfUsersL" +
            "imitResponse")]
        System.Threading.Tasks.Task<SELDANOR.Common.Response<bool>> CheckApplicationHasNoOfUsersLimitAsync(System.Guid domainId, System.Guid applicationId, string licenseKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/GetEnvironmentLicense", ReplyAction="http://www.deploy-vendor.example/ILicensingService/GetEnvironmentLicenseRespons" +
            "e")]
        SELDANOR.Platform.Entities.Deployment.SyncLicenseData GetEnvironmentLicense(System.Guid environmentId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.deploy-vendor.example/ILicensingService/GetEnvironmentLicense", ReplyAction="http://www.deploy-vendor.example/ILicensingService/GetEnvironmentLicenseRespons" +
            "e")]
        System.Threading.Tasks.Task<SELDANOR.Platform.Entities.Deployment.SyncLicenseData> GetEnvironmentLicenseAsync(System.Guid environmentId);
    }
}
