/*
 * Reads the client id GUID from HKLM\SOFTWARE\OrganizationName and raises a HandledException when
 * the key or a valid id is absent.
 */
using Microsoft.Win32;
using SELDANOR.Common;
using SELDANOR.Logger;
using SELDANOR.WindowsServices;
using System;

namespace SELDANOR.Deploy.Soldavik
{
    public class RegistryManager
    {
        public const string OrganizationName = "Romanian Software";

        public static Guid GetClientId()
        {
            // Registry32 forces the 32-bit view, so on 64-bit Windows the value must sit under the
            // WOW6432Node branch.
            using (var localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var subKey = localMachineKey.OpenSubKey(string.Format(@"SOFTWARE\{0}", RegistryManager.OrganizationName)))
            {
                if (subKey == null)
                {
                    throw new HandledException(string.Format("Registry organization key not found. Expected {0} in HKLM\\SOFTWARE", RegistryManager.OrganizationName));
                }

                Guid clientId = Guid.Empty;
                // A missing ClientId becomes an empty string, which fails TryParse and throws, the
                // same as a malformed value.
                if (!Guid.TryParse(((subKey.GetValue("ClientId")) ?? string.Empty).ToString(), out clientId))
                {
                    throw new HandledException(string.Format("Client id not set."));
                }
                return clientId;
            }
        }
    }
}
