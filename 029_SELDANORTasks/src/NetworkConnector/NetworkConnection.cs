/*
 * Attaches to a remote share through WNetAddConnection2 when constructed and detaches in Dispose,
 * so the object belongs in a using block around the share access. No local drive letter is mapped,
 * since LocalName stays null.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;

namespace SELDANOR.Tasks.NetworkConnector
{
    /// <summary>
    /// Connects to a Windows share with the given credentials for as long as the object lives (mpr.dll, Windows only).
    /// </summary>
    public class NetworkConnection : IDisposable
    {
        private readonly string networkName;

        public NetworkConnection(string networkName, NetworkCredential credentials)
        {
            this.networkName = networkName;

            var netResource = new NetResource
            {
                Scope = 2, // RESOURCE_GLOBALNET
                ResourceType = 1, // RESOURCETYPE_DISK
                DisplayType = 3, // RESOURCEDISPLAYTYPE_SHARE
                RemoteName = networkName
            };

            var userName = string.IsNullOrEmpty(credentials.Domain) ? credentials.UserName : credentials.Domain + "\\" + credentials.UserName;
            // Flags 0 means the connection is not remembered in the user profile; any nonzero
            // return is a Win32 error code.
            var result = WNetAddConnection2(netResource, credentials.Password, userName, 0);
            if (result != 0)
            {
                throw new Win32Exception(result, "Error connecting to remote share " + networkName);
            }
        }

        public void Dispose()
        {
            // force = true drops the connection even if files on it are still open; the return
            // code is not checked.
            WNetCancelConnection2(networkName, 0, true);
        }

        [DllImport("mpr.dll")]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string username, int flags);

        [DllImport("mpr.dll")]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        /// <summary>
        /// Sequential layout keeps the fields in the order of the Win32 NETRESOURCE structure,
        /// which marshaling relies on.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class NetResource
        {
            public int Scope;
            public int ResourceType;
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }
    }
}
