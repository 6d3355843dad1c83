/*
 * The machine's own IPv4 address, as other hosts reach it.
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace SELDANOR.Security
{
    public static class Networking
    {
        /// <summary>
        /// With useHostName the IPv4 addresses the machine's host name resolves to, otherwise those of
        /// its operational network interfaces: the first one that is not loopback, else the first
        /// loopback one (a machine without network), else null.
        /// </summary>
        public static string GetLocalIPAddress(bool useHostName = false)
        {
            var addresses = useHostName
                ? Dns.GetHostEntry(Dns.GetHostName()).AddressList
                : NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address).ToArray();
            var ipv4 = addresses.Where(ip => ip.AddressFamily == AddressFamily.InterNetwork).ToList();
            return (ipv4.FirstOrDefault(ip => !IPAddress.IsLoopback(ip)) ?? ipv4.FirstOrDefault())?.ToString();
        }
    }
}
