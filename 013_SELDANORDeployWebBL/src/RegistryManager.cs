/*
 * Writes a client Guid as the string value ClientId under SOFTWARE\OrganizationName in the 32-bit
 * registry view of HKEY_LOCAL_MACHINE. It creates that subkey first when it is absent. Failures
 * inside the try are logged, not thrown, and both opened keys are disposed in finally.
 */
using Microsoft.Win32;
using SELDANOR.Logger;
using SELDANOR.Security;
using System;
using System.Linq;

namespace SELDANOR.Deploy.Web.BL
{
    public class RegistryManager
    {
        public const string OrganizationName = "Romanian Software";

        public void SetClientId(Guid clientId)
        {
            // The base key and SOFTWARE are opened before the try, so errors while opening them,
            // such as lacking write permission, reach the caller.
            var localmachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            var machineSoftware = localmachineKey.OpenSubKey("SOFTWARE", true);

            try
            {
                if (!machineSoftware.GetSubKeyNames().Any(el => el.Equals(OrganizationName)))
                {
                    machineSoftware.CreateSubKey(OrganizationName)?.Dispose();
                }

                var crypto = new CryptoService();
                using (var organizationKey = machineSoftware.OpenSubKey(OrganizationName, true))
                {
                    organizationKey.SetValue("ClientId", clientId, RegistryValueKind.String);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                machineSoftware?.Dispose();
                localmachineKey.Dispose();
            }
        }
    }
}
