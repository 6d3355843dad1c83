/*
 * Declares a contract for web HTTP hosting. SendCommand and GetCompanyDatabases are POST, and
 * every other operation is GET. All operations except SendCommand reply in JSON. The operations
 * resolve client, environment and instance ids; list companies, databases, domains and SQL
 * instances for an environment; check database names; report pending requests; and start and poll
 * an update by installation id.
 */
using SELDANOR.Platform.Entities.Deployment;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace SELDANOR.Deploy.Soldavik.Services
{
    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IDeployMasterRestService
    {
        /// <summary>
        /// SendCommand sets no format or body style, so the request body is the serialized string
        /// alone, in the default message format.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST")]
        void SendCommand(string request);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        List<Company> GetCompanies(Guid environmentId);

        /// <summary>
        /// WrappedRequest with a JSON request format means the body is one JSON object whose
        /// members are named environmentId, companyId and sct_cod. Renaming a parameter changes the
        /// member name the service expects.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json)]
        List<CompanyDatabase> GetCompanyDatabases(Guid environmentId, Guid companyId, string sct_cod);

        /// <summary>
        /// On a GET operation without a UriTemplate, each parameter is read from the query string
        /// under its own name. companyName defaults to null only for C# callers of this interface.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        bool DatabaseExists(Guid environmentId, string database, string companyName = null);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        List<Company> GetDomains(Guid environmentId);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        List<Company> GetSAASSQLInstances(Guid environmentId);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        bool DatabaseIsTaken(Guid environmentId, string database, Guid companyId);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json)]
        List<CompanyDatabase> GetDatabases(Guid environmentId);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        int CheckForRequests();

        /// <summary>
        /// GetUsersToKeep and GetUsersToLogin return one string rather than a typed list, so the
        /// JSON reply is a single string value. IDatabaseService.GetUsersToKeep takes the same
        /// parameters but returns List&lt;AdminUser&gt;.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string GetUsersToKeep(Guid environmentId, Guid companyId, string databases);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string GetUsersToLogin(Guid environmentId, Guid companyId, string databases);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        Guid GetClientId();

        /// <summary>
        /// GetEnvironmentId and GetInstanceId resolve Guids from a server string; the latter also
        /// needs the environment Guid.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        Guid GetEnvironmentId(string server);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        Guid GetInstanceId(Guid environmentId, string server);

        /// <summary>
        /// StartTMUpdate returns a Guid. GetTMUpdateStatus and GetTMUpdateLogs take an
        /// installationId Guid alongside the environmentId, and report status as an int and logs as
        /// a string.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        Guid StartTMUpdate(Guid environmentId, string databaseName, Guid instanceId);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        int GetTMUpdateStatus(Guid environmentId, Guid installationId);

        /// <summary>
        /// count and take are plain ints read from the query string like the other arguments.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        string GetTMUpdateLogs(Guid environmentId, Guid installationId, int count, int take);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        bool GetTMIsActive(Guid environmentId);

        [OperationContract]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        bool DatabaseHasUpdate(Guid environmentId, string server, string database);
    }
}
