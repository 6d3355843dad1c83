/*
 * Fetches Profile entities from the "Profiles" resource of a web service, passing each request
 * through the inherited SendCommand with a string-keyed context.
 */
using System;
using System.Collections.Generic;
using SELDANOR.Common;
using SELDANOR.SAAS.Configuration.Entities;
using SELDANOR.Web;

namespace SELDANOR.SAAS.Configuration.Client
    {
    public class Consumer : ServiceConsumer
        {
        public Consumer(string webServiceUrl) : base(webServiceUrl) { }

        public Response<Profile> GetProfile(Guid profileId)
            {
            Dictionary<string, string> ctx = new Dictionary<string, string>();
            // The identifier is sent as its default Guid text form (36 hyphenated characters)
            // under the "id" key.
            ctx.Add("id", profileId.ToString());

            return this.SendCommand<Profile>(ctx, "Profiles", RequestMethods.GetByIdentifier);
            }

        public Response<Profile> GetDefaultProfile()
            {
            // No "id" entry is added, so this request differs from GetProfile only by its empty
            // context.
            Dictionary<string, string> ctx = new Dictionary<string, string>();

            return this.SendCommand<Profile>(ctx, "Profiles", RequestMethods.GetByIdentifier);
            }
        }
    }
