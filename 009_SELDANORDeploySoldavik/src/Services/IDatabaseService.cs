/*
 * Declares the service-side contract for database work. It covers building, installing, uploading
 * and deleting database packages; polling task status; reading and writing company info; queuing,
 * retrying and cancelling copy actions; anonymizing or deleting databases; and listing databases,
 * companies, domains and users. Package, task and agent lookups take an int sqlInstanceId.
 * Company, anonymization, deletion and listing operations take a Guid environmentId. Copy actions
 * are addressed by an Action entity or an int action id. WebInvoke applies only when the contract
 * is hosted on a web HTTP endpoint, where it names the verb; operations without it default to POST
 * there.
 */
using SELDANOR.Automation.Sql;
using SELDANOR.Platform.Entities.CopyAction;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.SSS;
using SELDANOR.Platform.Entities.Tasks;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace SELDANOR.Deploy.Soldavik.Services
{
    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IDatabaseService
    {
        /// <summary>
        /// Erase is the default only for C# callers compiled against this interface. Default
        /// parameter values are not carried in the service description, so remote callers see no
        /// default.
        /// </summary>
        [OperationContract]
        Guid GenerateDatabasePackage(int sqlInstanceId, string database, DatabaseDeploymentStrategy strategy = DatabaseDeploymentStrategy.Erase);

        /// <summary>
        /// taskId has the same type as the Guids returned by the generate, install and upload
        /// operations. logIndex falls back to 0 only for direct C# callers.
        /// </summary>
        [OperationContract]
        TaskProgress GetTaskStatus(int sqlInstanceId, Guid taskId, int logIndex = 0);

        [OperationContract]
        Guid InstallDatabasePackage(int sqlInstanceId, string database, string processorUrl, Guid packageGenerationTaskId, DatabaseDeploymentStrategy strategy = DatabaseDeploymentStrategy.Erase, bool overwrite = false);

        [OperationContract]
        void DeleteDatabasePackage(int sqlInstanceId, Guid packageGenerationTaskId);

        [OperationContract]
        Guid UploadPackageToFtp(int sqlInstanceId, Guid packageGenerationTaskId, ClientFTP clientFtp);

        [OperationContract]
        Guid InstallFTPDatabasePackage(int sqlInstanceId, string database, string filePath, ClientFTP clientFtp, Guid packageGenerationTaskId, DatabaseDeploymentStrategy strategy = DatabaseDeploymentStrategy.Erase, bool overwrite = false);

        [OperationContract]
        string GetFTPDatabaseRelativePath(int sqlInstanceId, Guid packageGenerationTaskId);

        [OperationContract]
        string GetCompanyInfoByProcedure(Guid environmentId, Guid companyId, string usersToLogin = null);

        [OperationContract]
        [WebInvoke(Method = "POST")]
        void SetCompanyInfoByProcedure(Guid environmentId, string companyInfo);

        [OperationContract]
        string GetAgentIPBySqlInstanceId(int sqlInstanceId);

        /// <summary>
        /// QueueAction takes the same CopyAction.Action entity that GetClientCopyRequests on the
        /// deploy web service returns.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST")]
        void QueueAction(SELDANOR.Platform.Entities.CopyAction.Action action);

        [OperationContract]
        [WebInvoke(Method = "POST")]
        void CancelAction(int actionId);

        [OperationContract]
        [WebInvoke(Method = "POST")]
        void RetryCopy(int actionId, int? requestId, string gdprEndpoint, bool force);

        [OperationContract]
        string GetCompanyInfoFromSolsaVo(Guid environmentId, string companyCode, string users);

        [OperationContract]
        [WebInvoke(Method = "POST")]
        void SetCompanyInfoInSolsaVo(Guid environmentId, string companyInfo);

        /// <summary>
        /// Declared as GET, so on a web endpoint all six arguments travel in the query string.
        /// withSal defaults to false only for direct C# callers.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET")]
        void AnonymizeDatabase(Guid environmentId, string databaseName, int level, bool deletefiles, string users, bool withSal = false);

        [OperationContract]
        void DeleteFiles(Guid environmentId, string databaseName);

        [OperationContract]
        void DeleteDatabase(Guid environmentId, string databaseName);

		[OperationContract]
		List<Database> GetDatabases(Guid environmentId, Guid companyId, string sct_cod);

		[OperationContract]
		List<Company> GetCompanies(Guid environmentId);

		[OperationContract]
		List<Domain> GetActiveDomainsForLicensing(Guid environmentId);

		[OperationContract]
		List<AdminUser> GetCompanyUsers(Guid environmentId, Guid companyId, string databases);

		[OperationContract]
		List<AdminUser> GetUsersToKeep(Guid environmentId, Guid companyId, string databases);
	}
}
