/*
 * Stand-in for the vendor Projects REST API (the server side of 025 Client and Sync), self-hosted
 * with HttpListener on 127.0.0.1. It answers from the records it is given and keeps what is posted:
 *   GET  Clients                              -> all Clients
 *   GET  ClientChangeRequests/GetByCode?code= -> the ClientChangeRequests record whose Code matches
 *   GET  Bugs/GetByCode?code=                 -> the Bugs record whose Code matches
 *   GET  Bugs/GetAllBugs?userId=              -> the Bugs records whose UserId matches
 *   POST UserLicenses/GetInvoiceDates         (form field clientData) -> InvoiceDates records of the CIFs asked for
 *   POST UserLicensesSaving/SavePlatformData  (form field ulSavingData) -> kept in Received
 *   POST Sync/SyncData                        (JSON body) -> kept in Received, answers true
 * A request without the expected Consumer-Token header gets 401.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.ProjectsApi
{
    public class ProjectsApiStub : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public string Url { get; private set; }
        public string Token { get; set; }

        /// <summary>Records served, by kind: Clients, ClientChangeRequests, Bugs, InvoiceDates.</summary>
        public Dictionary<string, List<JObject>> Data = new Dictionary<string, List<JObject>>();

        /// <summary>Payloads received, by route.</summary>
        public Dictionary<string, List<JToken>> Received = new Dictionary<string, List<JToken>>();

        public ProjectsApiStub(string token)
        {
            Token = token;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private List<JObject> Records(string kind)
        {
            List<JObject> records;
            return Data.TryGetValue(kind, out records) ? records : new List<JObject>();
        }

        private void Keep(string route, JToken payload)
        {
            lock (Received)
            {
                if (!Received.ContainsKey(route)) Received[route] = new List<JToken>();
                Received[route].Add(payload);
            }
        }

        private JToken Answer(string route, HttpListenerRequest request)
        {
            var query = request.QueryString;
            var form = new System.Collections.Specialized.NameValueCollection();
            string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            if ((request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded"))
                foreach (var pair in text.Split('&').Select(p => p.Split('=')).Where(p => p.Length == 2))
                    form.Add(WebUtility.UrlDecode(pair[0]), WebUtility.UrlDecode(pair[1]));

            switch (route)
            {
                case "Clients":
                    return new JArray(Records("Clients"));
                case "ClientChangeRequests/GetByCode":
                    return Records("ClientChangeRequests").FirstOrDefault(r => (string)r["Code"] == query["code"]);
                case "Bugs/GetByCode":
                    return Records("Bugs").FirstOrDefault(r => (string)r["Code"] == query["code"]);
                case "Bugs/GetAllBugs":
                    return new JArray(Records("Bugs").Where(r => (string)r["UserId"] == query["userId"]));
                case "UserLicenses/GetInvoiceDates":
                    var cifs = JObject.Parse(form["clientData"])["CompanyCIFs"].Select(c => (string)c["CIF"]).ToList();
                    return new JArray(Records("InvoiceDates").Where(r => cifs.Contains((string)r["CIF"])));
                case "UserLicensesSaving/SavePlatformData":
                    Keep(route, JObject.Parse(form["ulSavingData"]));
                    return null;
                case "Sync/SyncData":
                    Keep(route, JToken.Parse(text));
                    return true;
            }
            throw new KeyNotFoundException(route);
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }

                string body = "";
                if (context.Request.Headers["Consumer-Token"] != Token)
                    context.Response.StatusCode = 401;
                else
                {
                    try
                    {
                        var answer = Answer(context.Request.Url.AbsolutePath.Trim('/'), context.Request);
                        body = answer == null ? "" : answer.ToString(Formatting.None);
                    }
                    catch (KeyNotFoundException) { context.Response.StatusCode = 404; }
                }

                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = "application/json";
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
