/*
 * Stand-in for the Calralia updater REST service of a server (what 013 reaches at
 * http://<server IP>/<CALRALIA:RelativeUpdateService>), self-hosted with HttpListener on 127.0.0.1.
 * The last path segment names the operation:
 *   IsWorking           -> JSON true/false (IsWorking)
 *   GetInstalledVersion -> JSON string of InstalledVersion
 *   Update              -> installs AvailableVersion (InstalledVersion = AvailableVersion), answers "Updated"
 * Use HostAndPort as the server's IP.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.CalraliaUpdater
{
    public class CalraliaUpdaterStub : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public bool IsWorking { get; set; }
        public string InstalledVersion { get; set; }
        public string AvailableVersion { get; set; }
        public int Updates { get; private set; }

        /// <summary>"127.0.0.1:port", what the Deploy DB keeps as the server IP.</summary>
        public string HostAndPort { get; private set; }

        public CalraliaUpdaterStub()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            HostAndPort = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://" + HostAndPort + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }

                var segments = context.Request.Url.AbsolutePath.TrimEnd('/').Split('/');
                string body;
                switch (segments[segments.Length - 1])
                {
                    case "IsWorking":
                        body = IsWorking ? "true" : "false";
                        break;
                    case "GetInstalledVersion":
                        body = "\"" + InstalledVersion + "\"";
                        break;
                    case "Update":
                        InstalledVersion = AvailableVersion;
                        Updates++;
                        body = "\"Updated\"";
                        break;
                    default:
                        context.Response.StatusCode = 404;
                        body = "";
                        break;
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
