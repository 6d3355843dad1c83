/*
 * Wraps a remote projects web service in typed calls: each method puts its inputs into a string
 * dictionary and sends it through the one consumer built in the constructor to a relative route.
 * Json.NET then turns the returned text into model objects. The token and application id travel as
 * custom headers set once at construction, so every request from one instance sends the same pair.
 * Read calls return null when the reply is empty or whitespace, and the save call ignores the
 * reply.
 */
using SELDANOR.Projects.DM;
using SELDANOR.Web;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace SELDANOR.Projects.API.Consumer
{
    public class Client
    {
        /// <summary>
        /// Shared by every call; its CustomHeaders are filled in the constructor and never changed
        /// afterwards.
        /// </summary>
        private BaseServiceConsumer apiConsumer;
        public string WebServiceUrl { get; private set; }
        public Guid ApplicationId { get; private set; }
        public string Token { get; private set; }

        public Client(string url, Guid applicationId, string token)
        {
            this.WebServiceUrl = url;
            this.ApplicationId = applicationId;
            this.Token = token;
            this.apiConsumer = new BaseServiceConsumer(url);

            // A new dictionary replaces any headers the consumer started with. The public Token
            // and ApplicationId properties only report these values, and changing them could not
            // alter what is sent.
            apiConsumer.CustomHeaders = new Dictionary<string, string>();
            apiConsumer.CustomHeaders.Add("Consumer-Token", token);
            apiConsumer.CustomHeaders.Add("ApplicationId", applicationId.ToString());
        }
        public List<SELDANOR.Projects.DM.Client> GetClients()
        {
            var response = apiConsumer.GetResponse(null, null, "Clients", RequestMethods.GET, RequestMethodContent.FormUrlEncoded);
            // An empty or whitespace reply gives null, not an empty list, so callers must check
            // for null.
            if(string.IsNullOrWhiteSpace(response))
                return null;

            return JsonConvert.DeserializeObject<List<SELDANOR.Projects.DM.Client>>(response);
        }
        public ClientChangeRequest GetChangeRequest(string code)
        {
            var parameters= new Dictionary<string, string>();
            parameters.Add("code", code);
            // The code is sent as a form-encoded parameter of a GET request, with no body object.
            var response = apiConsumer.GetResponse(parameters, null, "ClientChangeRequests/GetByCode", RequestMethods.GET, RequestMethodContent.FormUrlEncoded);
            if(string.IsNullOrWhiteSpace(response))
                return null;

            return JsonConvert.DeserializeObject<ClientChangeRequest>(response);
        }
        public BugsModel GetBug(string code)
        {
            var parameters= new Dictionary<string, string>();
            parameters.Add("code", code);
            var response = apiConsumer.GetResponse(parameters, null, "Bugs/GetByCode", RequestMethods.GET, RequestMethodContent.FormUrlEncoded);
            if (string.IsNullOrWhiteSpace(response))
                return null;

            return JsonConvert.DeserializeObject<BugsModel>(response);
        }

        public List<BugsModel> GetAllBugs(string userId)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add("userId", userId);
            var response = apiConsumer.GetResponse(parameters, null, "Bugs/GetAllBugs", RequestMethods.GET, RequestMethodContent.FormUrlEncoded);
            if (string.IsNullOrWhiteSpace(response))
                return null;

            return JsonConvert.DeserializeObject<List<BugsModel>>(response);
        }
        public List<UserLicensesInvoiceDates> GetInvoiceDates(ClientInvoiceDatesParams clientData)
        {
            var serializedData = JsonConvert.SerializeObject(clientData);
            var parameters  = new Dictionary<string, string> { { "clientData", serializedData } };
            
            // The same data goes twice: once serialized to JSON under the clientData parameter,
            // and once as the body object of the POST.
            var response = apiConsumer.GetResponse(parameters, clientData, "UserLicenses/GetInvoiceDates", RequestMethods.POST, RequestMethodContent.FormUrlEncoded);
            if (string.IsNullOrWhiteSpace(response))
                return null;

            return JsonConvert.DeserializeObject<List<UserLicensesInvoiceDates>>(response);
        }
        public void SavePlatformData(UserLicensesSavingData ulSavingData)
        {
            var serializedData = JsonConvert.SerializeObject(ulSavingData);
            var parameters = new Dictionary<string, string> { { "ulSavingData", serializedData } };
            // The returned text is not read, so nothing the service answers reaches the caller.
            apiConsumer.GetResponse(parameters, ulSavingData, "UserLicensesSaving/SavePlatformData", RequestMethods.POST, RequestMethodContent.FormUrlEncoded);
        }
    }
}
