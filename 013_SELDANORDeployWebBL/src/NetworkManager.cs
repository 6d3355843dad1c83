/*
 * Finds a local IP address of this machine as text: IPv4 by default, or IPv6 when v4 is false.
 * Interfaces are scanned in the order the OS lists them. Only Ethernet or Wi-Fi interfaces with at
 * least one gateway count, and the first unicast address of the requested family wins. The method
 * returns null when no network is available or nothing matches. It also returns null when an
 * exception is thrown, after logging it.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Linq;

namespace SELDANOR.Deploy.Web.BL
{
    public class NetworkManager
    {
        public static String GetLocalIP(bool v4 = true)
        {
            try
            {
                if (!NetworkInterface.GetIsNetworkAvailable())
                    return null;

                foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (item.GetIPProperties().GatewayAddresses.FirstOrDefault() != null)
                    {
                        if (item.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                            || item.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                        {
                            foreach (UnicastIPAddressInformation ip in item.GetIPProperties().UnicastAddresses)
                            {
                                if (ip.Address.AddressFamily == (v4 ? AddressFamily.InterNetwork : AddressFamily.InterNetworkV6))
                                {
                                    return ip.Address.ToString();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SELDANOR.Logger.Log.Error(ex);
            }
            return null;
        }
    }
}
