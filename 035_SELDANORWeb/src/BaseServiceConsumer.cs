/*
 * Calls a REST service below a base URL and returns the response text. GET sends the parameters
 * as a query string; POST sends them as form fields (FormUrlEncoded) or the body as JSON.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using SELDANOR.Common.Extensions;

namespace SELDANOR.Web
{
    /// <summary>
    /// Sends one HTTP request per call through a new WebClient that carries a JSON Accept header
    /// and any custom headers, and returns the response text as UTF-8. GetResponse appends the
    /// resource to the base URL. POST then either uploads form fields or sends body serialized to
    /// JSON. Every other method downloads the address with the parameters added as a query string.
    /// </summary>
    public class BaseServiceConsumer
    {
        public BaseServiceConsumer(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }

        /// <summary>
        /// Headers sent with every request (tokens, application id).
        /// </summary>
        public Dictionary<string, string> CustomHeaders { get; set; }

        public string GetResponse(Dictionary<string, string> parameters, object body, string resource, RequestMethods method, RequestMethodContent content)
        {
            using (var client = CreateClient())
            {
                var address = BuildUrl(resource);
                // Only POST uploads; GET and GetByIdentifier both fall through to the download
                // below.
                if (method == RequestMethods.POST)
                {
                    // Form encoding needs parameters; with none, a FormUrlEncoded POST sends body
                    // as JSON instead ("null" when body is null).
                    if (content == RequestMethodContent.FormUrlEncoded && parameters != null)
                    {
                        var form = new NameValueCollection();
                        foreach (var parameter in parameters)
                            form.Add(parameter.Key, parameter.Value);
                        return Encoding.UTF8.GetString(client.UploadValues(address, "POST", form));
                    }
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    // On the JSON path any parameters still travel in the query string.
                    return client.UploadString(AddQuery(address, parameters), "POST", JsonConvert.SerializeObject(body));
                }
                return client.DownloadString(AddQuery(address, parameters));
            }
        }

        protected WebClient CreateClient()
        {
            var client = new WebClient { Encoding = Encoding.UTF8 };
            client.Headers[HttpRequestHeader.Accept] = "application/json";
            if (CustomHeaders != null)
            {
                foreach (var header in CustomHeaders)
                    client.Headers[header.Key] = header.Value;
            }
            return client;
        }

        protected string BuildUrl(string resource)
        {
            // Example: Url "x/api/" and resource "/users" give "x/api/users"; a null or empty
            // resource keeps Url as it is.
            return string.IsNullOrEmpty(resource) ? Url : Url.TrimEnd('/') + "/" + resource.TrimStart('/');
        }

        protected static string AddQuery(string address, Dictionary<string, string> parameters)
        {
            if (parameters == null || !parameters.Any())
                return address;
            // An address that already holds a query gets "&" rather than "?".
            return address + (address.Contains("?") ? "&" : "?") + parameters.ToQueryString();
        }
    }
}
