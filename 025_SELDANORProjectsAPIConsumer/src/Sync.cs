/*
 * Forwards sync payloads to the service's Sync/SyncData route as a POST. It uses a consumer whose
 * token and application id headers are set once in the constructor.
 */
using SELDANOR.Projects.DM;
using SELDANOR.Web;
using System;
using System.Collections.Generic;

namespace SELDANOR.Projects.API.Consumer
{
    public class Sync
    {
        private ServiceConsumer apiConsumer;
        public string WebServiceUrl { get; private set; }
        public Guid ApplicationId { get; private set; }
        public string Token { get; private set; }

        public Sync(string url, Guid applicationId, string token)
        {


            this.WebServiceUrl = url;
            this.ApplicationId = applicationId;
            this.Token = token;
            this.apiConsumer = new ServiceConsumer(url);

            apiConsumer.CustomHeaders = new Dictionary<string, string>();
            apiConsumer.CustomHeaders.Add("Consumer-Token", token);
            apiConsumer.CustomHeaders.Add("ApplicationId", applicationId.ToString());
        }

        public void SyncData(SELDANOR.Projects.DM.SyncData syncData)
        {
            // A null payload returns quietly without sending any request.
            if (syncData == null)
                return;
            // The reply is read as a bool but then dropped, so this method tells the caller
            // nothing about the outcome.
            apiConsumer.SendPostCommand<bool>(syncData, "Sync/SyncData");
        }
    }
}
