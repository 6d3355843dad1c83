/*
 * Stand-in for the SAAS Configuration REST service (the server side of 001 Consumer and 027
 * ConfigurationAccessorManager), self-hosted with HttpListener on 127.0.0.1 at
 * <BaseUrl>Services/SELDANOR.SAAS.Configuration/api/. It serves the profiles it is given:
 *   GET Profiles/{id}  -> Response<Profile> {"Data":{"Id","IsDefault","Settings":{name:value}}} (Data null if unknown)
 *   GET Profiles       -> the default profile
 * Any other GET answers 200 with a short text (the site is up). Requests are counted.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace Stubs.SaasConfigurationService
{
    public class SaasConfigurationServiceStub : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<Guid, object> profiles = new Dictionary<Guid, object>();
        private Guid defaultProfileId;
        private int requests;

        public const string ApiPath = "Services/SELDANOR.SAAS.Configuration/api/";

        /// <summary>Site root, ending in "/" (what the Deploy DB keeps as profile setting BaseUrl).</summary>
        public string BaseUrl { get; private set; }

        /// <summary>URL of the REST API (ConfigurationServiceUrl).</summary>
        public string ApiUrl { get { return BaseUrl + ApiPath; } }

        public int ProfileRequests { get { return requests; } }

        public SaasConfigurationServiceStub()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void AddProfile(Guid id, bool isDefault, IDictionary<string, string> settings)
        {
            lock (profiles)
            {
                profiles[id] = new { Id = id, IsDefault = isDefault, Settings = settings };
                if (isDefault) defaultProfileId = id;
            }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }

                var path = context.Request.Url.AbsolutePath.TrimStart('/');
                string body;
                if (path.StartsWith(ApiPath + "Profiles", StringComparison.OrdinalIgnoreCase))
                {
                    Interlocked.Increment(ref requests);
                    var id = path.Substring((ApiPath + "Profiles").Length).Trim('/');
                    object profile;
                    lock (profiles)
                        profiles.TryGetValue(id.Length == 0 ? defaultProfileId : Guid.Parse(id), out profile);
                    body = JsonConvert.SerializeObject(new { Data = profile });
                    context.Response.ContentType = "application/json";
                }
                else
                {
                    body = "SAAS Configuration stand-in";
                }

                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
