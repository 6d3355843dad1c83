/*
 * Builds a machine identifier from the motherboard serial number read through WMI. If the serial
 * is blank or "none", it falls back to the machine name plus the OS version. The single Generator
 * instance keeps the result in hardwareId, so only the first call queries WMI.
 */
using System;
using System.Management;

namespace SELDANOR.Licensing
{
    public class Generator
    {
        private static Generator instance;
        private string hardwareId;

        public static Generator Instance
        {
            get 
            {
                return instance ?? (instance = new Generator());
            }
        }

        private Generator()
        { }

        public string GetHardwareId()
        {
            // The fallback always contains "-", so after the first call this check always returns
            // the cached value.
            if (!string.IsNullOrWhiteSpace(hardwareId))
            {
                return hardwareId;
            }

            ManagementObjectSearcher mbs = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
            ManagementObjectCollection moc;
            try
            {
                moc = mbs.Get();
            }
            catch (NotImplementedException)
            {
                // WMI is Windows-only (Mono throws here): this machine's hardware id cannot be
                // read, so none is returned and no licence validates on it.
                return null;
            }

            string serialNo = string.Empty;
            foreach (ManagementObject mo in moc)
            {
                // Serials from every baseboard row are concatenated, and a null serial adds
                // nothing.
                serialNo += (string)mo["SerialNumber"];
            }

            hardwareId = serialNo;
            // ToLower makes "None" or "NONE" also trigger the fallback.
            if (string.IsNullOrWhiteSpace(hardwareId) || hardwareId.ToLower() == "none")
            {
                string machine = Environment.MachineName.ToString().Replace(" ", "");
                string osversion = Environment.OSVersion.ToString().Replace(" ", "");

                hardwareId = machine + "-" + osversion;
            }

            return hardwareId;
        }
    }
}
