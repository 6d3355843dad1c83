/*
 * Reads the client connection data from the client JSON file. It returns null instead of failing
 * when the file is absent, blank or holds only a JSON null.
 */
using System.IO;
using Newtonsoft.Json;
using SELDANOR.Data;
using SELDANOR.Deploy.Web.DomainModel;

namespace SELDANOR.Deploy.Web.BL
{
    public class ConfigManager
    {
        /// <summary>
        /// Gets the client base connection string from [Client].json file
        /// </summary>
        /// <returns></returns>
        public ConnectionData GetBaseConnectionString()
        {
            // Uses BaseManager's static path members, so it runs before any connection data exists
            // to build a manager.
            string filePath = Path.Combine(BaseManager.ConfigurationFolderPath, BaseManager.ClientConfigurationFileName);

            if (!File.Exists(filePath))
            {
                return null;
            }

            var json = File.ReadAllText(filePath);

            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            var clientRegistrationConfig = JsonConvert.DeserializeObject<ClientRegistrationConfig>(json);

            return clientRegistrationConfig?.ConnectionData;
        }
    }
}
