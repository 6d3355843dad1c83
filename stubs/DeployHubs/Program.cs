/*
 * Runs the stand-in hub server (HubServer.cs) for the Soldavik deploy master:
 *   mono DeployHubs.exe [videoFolder] [url ...]     (default urls http://127.0.0.1:8718/ http://127.0.0.1:8717/)
 * Typed commands: "send <clientId> <taskName>" sends sendCommand to that client; "q" stops.
 */
using System;
using System.Linq;

namespace SELDANOR.Deploy.Hubs.Stub
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var folder = args.Length > 0 ? args[0] : null;
            var urls = args.Length > 1 ? args.Skip(1).ToArray() : new[] { "http://127.0.0.1:8718/", "http://127.0.0.1:8717/" };
            using (new HubServer(folder, urls))
            {
                Console.WriteLine("Hubs listening on " + string.Join(" ", urls));
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "q")
                {
                    var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 3 && parts[0] == "send")
                        HubServer.SendCommand(parts[1], parts[2]);
                }
                if (line == null) System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
