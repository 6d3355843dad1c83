/*
 * Stand-in for the Deploy web site's SignalR endpoint (/signalr, the hubs in Hubs.cs), the tasks
 * service hub and the central tutorial video web API (APP:WebServiceUrl) that the Soldavik deploy
 * master (009) talks to, self-hosted with OWIN HttpListener on 127.0.0.1. The video API answers
 * from a folder: <folder>/videos.json lists the videos (the fields of 009 Video plus
 * VideoLocalization); each Source / Thumbnail names a file of the folder (the text after the last
 * '\' or '/'). Hashes are computed from the files' bytes (Base64 SHA-256, as 009 checks them):
 *   GET api/Video       -> the list of videos with VideoHash / ThumbnailHash
 *   GET api/Video?id=G  -> { Video, VideoLocalization, File, Thumbnail } of video G, or null
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Microsoft.Owin;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Owin;

namespace SELDANOR.Deploy.Hubs.Stub
{
    public class HubCall
    {
        public string Hub { get; set; }
        public string Method { get; set; }
        public object[] Arguments { get; set; }
    }

    public class HubServer : IDisposable
    {
        private static readonly List<HubCall> received = new List<HubCall>();
        private readonly IDisposable host;

        /// <summary>Folder of videos.json and the video files; null serves no video API.</summary>
        public string VideoFolder { get; }

        public HubServer(string videoFolder, params string[] urls)
        {
            VideoFolder = videoFolder;
            var options = new StartOptions();
            foreach (var url in urls) options.Urls.Add(url);
            host = WebApp.Start(options, app =>
            {
                app.Map("/api/Video", video => video.Run(ServeVideo));
                app.MapSignalR();
            });
        }

        /// <summary>Hub calls received so far, oldest first.</summary>
        public static List<HubCall> Received
        {
            get { lock (received) return received.ToList(); }
        }

        internal static void Record(string hub, string method, params object[] arguments)
        {
            lock (received) received.Add(new HubCall { Hub = hub, Method = method, Arguments = arguments });
            Console.WriteLine("{0}.{1}({2})", hub, method, string.Join(", ", arguments.Select(a => JsonConvert.SerializeObject(a))));
        }

        /// <summary>Sends sendCommand(taskName) to the clients connected with this ClientId header.</summary>
        public static void SendCommand(string clientId, string taskName)
        {
            GlobalHost.ConnectionManager.GetHubContext<ClientOperationsHub>().Clients.Group(clientId.ToLowerInvariant()).sendCommand(taskName);
        }

        private Task ServeVideo(IOwinContext context)
        {
            var catalogPath = VideoFolder == null ? null : Path.Combine(VideoFolder, "videos.json");
            if (catalogPath == null || !File.Exists(catalogPath))
            {
                context.Response.StatusCode = 404;
                return Task.FromResult(0);
            }
            var videos = JArray.Parse(File.ReadAllText(catalogPath)).Cast<JObject>().ToList();
            object answer;
            var id = context.Request.Query["id"];
            if (id == null)
            {
                answer = videos.Select(v => ToVideo(v)).ToList();
            }
            else
            {
                var video = videos.FirstOrDefault(v => string.Equals((string)v["Id"], id, StringComparison.OrdinalIgnoreCase));
                answer = video == null ? null : new
                {
                    Video = ToVideo(video),
                    VideoLocalization = video["VideoLocalization"],
                    File = System.IO.File.ReadAllBytes(FilePath((string)video["Source"])),
                    Thumbnail = System.IO.File.ReadAllBytes(FilePath((string)video["Thumbnail"]))
                };
            }
            context.Response.ContentType = "application/json; charset=utf-8";
            return context.Response.WriteAsync(JsonConvert.SerializeObject(answer));
        }

        private JObject ToVideo(JObject entry)
        {
            var video = (JObject)entry.DeepClone();
            video.Remove("VideoLocalization");
            video["VideoHash"] = Hash(FilePath((string)entry["Source"]));
            video["ThumbnailHash"] = Hash(FilePath((string)entry["Thumbnail"]));
            return video;
        }

        private string FilePath(string source)
        {
            return Path.Combine(VideoFolder, source.Substring(source.LastIndexOfAny(new[] { '\\', '/' }) + 1));
        }

        private static string Hash(string path)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(File.ReadAllBytes(path)));
        }

        public void Dispose()
        {
            host.Dispose();
        }
    }
}
