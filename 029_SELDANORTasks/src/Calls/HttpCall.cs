/*
 * Plain data holder for one HTTP request: the address, method and parameters to send, plus what to
 * read back from the response and the assertion to check against it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using SELDANOR.Tasks.HttpCallEntities;
using SELDANOR.Web;

namespace SELDANOR.Tasks.Calls
{
    /// <summary>
    /// An HTTP call: address, method, form/query parameters and the expected output.
    /// </summary>
    public class HttpCall
    {
        public Uri Uri { get; set; }

        public RequestMethods Method { get; set; }

        public NameValueCollection Parameters { get; set; }

        public bool IsServiceCall { get; set; }

        public bool SendAsObject { get; set; }

        /// <summary>
        /// The values read back from the response, looked up by key.
        /// </summary>
        public Dictionary<string, OutputParameter> OutputParameters { get; set; }

        public RunOperation.Assert Assert { get; set; }
    }
}
