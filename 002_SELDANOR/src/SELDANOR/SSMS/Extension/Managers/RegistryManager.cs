/*
 * Stores the user's scripts folder as the ScriptsFolder value in a package subkey under the
 * package's user registry root. GetScripsFolderPath reads it and SetScriptsFolderPath writes it.
 */
using Microsoft.SqlServer.Management.SqlStudio.Explorer;

namespace SELDANOR.SSMS.Extension.Managers
{
    public class RegistryManager
    {
        const string ValueName = "ScriptsFolder";

        public static string GetScripsFolderPath(CustomScriptsPackage package)
        {
            if (package == null)
            {
                return null;
            }

            // CreateSubKey opens the key or creates it, so the first read returns null instead of
            // failing.
            object value;
            using (var root = package.UserRegistryRoot)
            using (var key = root.CreateSubKey("Packages\\{CD6A6535-4B80-4C8A-BF51-90767CC195F4}"))
            {
                value = key.GetValue(ValueName);
            }

            if (value == null)
            {
                return null;
            }

            return value.ToString();
        }

        public static void SetScriptsFolderPath(CustomScriptsPackage package, string path)
        {
            // Null or blank paths are ignored, so this method never replaces a stored folder with
            // an empty one.
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }

            using (var root = package.UserRegistryRoot)
            using (var key = root.CreateSubKey("Packages\\{CD6A6535-4B80-4C8A-BF51-90767CC195F4}"))
            {
                key.SetValue(ValueName, path);
            }
        }

    }
}
