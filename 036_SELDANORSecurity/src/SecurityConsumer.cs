/*
 * Client of the security-token REST service: trades an API key for a consumer token.
 */
using System;
using System.Collections.Generic;
using SELDANOR.Common;
using SELDANOR.Web;

namespace SELDANOR.Security
{
    public class SecurityConsumer : ServiceConsumer
    {
        public SecurityConsumer(string url, string secretKey) : base(url)
        {
            CustomHeaders = new Dictionary<string, string> { { "Secret-Key", secretKey } };
        }

        /// <summary>
        /// POSTs apiKey, companyId and methodExecutionId to "GenerateConsumerToken"; the token is the
        /// response's Data.
        /// </summary>
        public Response<string> GenerateConsumerToken(string apiKey, Guid companyId, Guid methodExecutionId)
        {
            var context = new Dictionary<string, string>
            {
                { "apiKey", apiKey },
                { "companyId", companyId.ToString() },
                { "methodExecutionId", methodExecutionId.ToString() }
            };
            return SendCommand<string>(context, "GenerateConsumerToken", RequestMethods.POST);
        }
    }
}
