/*
 * Typed REST calls on top of BaseServiceConsumer: responses are JSON read with Newtonsoft.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using SELDANOR.Common;

namespace SELDANOR.Web
{
    public class ServiceConsumer : BaseServiceConsumer
    {
        public ServiceConsumer(string baseUrl) : base(baseUrl)
        {
        }

        /// <summary>
        /// Calls the resource and reads the answer as a Response&lt;T&gt;. GetByIdentifier requests
        /// "resource/{context["id"]}" (just "resource" without an id), GET sends the context as a
        /// query string, POST as form fields. A failed call comes back as a Response carrying the error.
        /// </summary>
        public Response<T> SendCommand<T>(Dictionary<string, string> context, string resource, RequestMethods method)
        {
            try
            {
                string json;
                if (method == RequestMethods.GetByIdentifier)
                {
                    string id;
                    if (context != null && context.TryGetValue("id", out id) && !string.IsNullOrEmpty(id))
                        resource = resource.TrimEnd('/') + "/" + Uri.EscapeDataString(id);
                    json = GetResponse(null, null, resource, RequestMethods.GET, RequestMethodContent.FormUrlEncoded);
                }
                else
                {
                    json = GetResponse(context, null, resource, method, RequestMethodContent.FormUrlEncoded);
                }
                return JsonConvert.DeserializeObject<Response<T>>(json) ?? new Response<T>();
            }
            catch (WebException ex)
            {
                return new Response<T>(ex);
            }
        }

        /// <summary>
        /// POSTs body as JSON to the resource and reads the answer as T.
        /// </summary>
        public T SendPostCommand<T>(object body, string resource)
        {
            return JsonConvert.DeserializeObject<T>(GetResponse(null, body, resource, RequestMethods.POST, RequestMethodContent.Json));
        }

        /// <summary>
        /// GETs the resource (parameters as query string), or POSTs body as JSON when there is one, and
        /// reads the answer as T.
        /// </summary>
        public T GetResponse<T>(Dictionary<string, string> parameters, object body, string resource)
        {
            var json = body == null
                ? GetResponse(parameters, null, resource, RequestMethods.GET, RequestMethodContent.FormUrlEncoded)
                : GetResponse(parameters, body, resource, RequestMethods.POST, RequestMethodContent.Json);
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// GETs the resource and returns the raw response text (a JSON string keeps its quotes).
        /// </summary>
        public string GetResponse(Dictionary<string, string> parameters, string resource)
        {
            return GetResponse(parameters, null, resource, RequestMethods.GET, RequestMethodContent.FormUrlEncoded);
        }
    }
}
