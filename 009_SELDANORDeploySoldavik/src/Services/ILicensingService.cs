/*
 * Declares the service side of the licensing WCF interface: occupying and releasing tenant seats
 * under a limit code, checking what a licence grants, reading limit numbers, and fetching licence
 * content, the hardware id and online state. Most checks come back wrapped in Response<T>, while
 * the remaining operations return bare values or nothing.
 */
using SELDANOR.Common;
using SELDANOR.Platform.Entities.Deployment;
using System;
using System.ServiceModel;

namespace SELDANOR.Deploy.Soldavik.Services
{
    /// <summary>
    /// Server contract of LicensingService; names, namespace and actions as the client copy in
    /// SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikLicensingService.ILicensingService.
    /// </summary>
    [ServiceContract(Namespace = "http://www.deploy-vendor.example")]
    public interface ILicensingService
    {
        [OperationContract]
        Response<int> OccupyTenant(Guid domainId, Guid applicationId, Guid tenantId, string userName, string action, string company, string role, string limitCode, string licenseKey, bool updateDate);

        [OperationContract]
        Response<int> DeleteTenant(Guid domainId, Guid applicationId, Guid tenantId, string limitCode, string licenseKey);

        /// <summary>
        /// The null default of limitCode applies only to C# callers of this interface; WCF clients
        /// send the value explicitly.
        /// </summary>
        [OperationContract]
        Response<int> DeleteTenantsForApplication(Guid domainId, Guid applicationId, string licenseKey, string limitCode = null);

        [OperationContract]
        Response<bool> CheckApplicationInLicense(Guid domainId, Guid applicationId, string licenseKey);

        /// <summary>
        /// domainId is a string here, unlike the Guid domain ids of the other operations.
        /// </summary>
        [OperationContract]
        Response<string> GetLicenseForValidate(bool IsPlatformAdmin, string licenseKey, string domainId = null);

        [OperationContract]
        void AddLicenseToList(string licenseKey, string content);

        [OperationContract]
        string GenerateHardwareId();

        [OperationContract]
        string GetActiveLicenseContent(Guid environmentId);

        [OperationContract]
        bool IsOnline();

        [OperationContract]
        Response<bool> CheckApplicationHasNoOfUsersLimit(Guid domainId, Guid applicationId, string licenseKey);

        [OperationContract]
        SyncLicenseData GetEnvironmentLicense(Guid environmentId);

        [OperationContract]
        Response<int> GetLimitNumber(Guid domainId, Guid applicationId, string limitCode, string licenseKey);
    }
}
