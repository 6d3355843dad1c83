/*
 * Reads and rewrites the client registration JSON file in the config folder, and mirrors its
 * client settings into the shared cache, keyed by client id. Saving replaces only the settings
 * part of the document, writes the whole document back, then clears the cache and refills it from
 * the file just written.
 */
using Newtonsoft.Json;
using SELDANOR.Deploy.Web.BL.Caching;
using SELDANOR.Deploy.Web.DomainModel;
using System.IO;
using SELDANOR.Data;

namespace SELDANOR.Deploy.Web.BL
{
    public class ClientSettingsManager : BaseManager
    {
        private static readonly object SyncRoot = new object();

        // Constructor

        public ClientSettingsManager(ConnectionData baseConnection) : base(baseConnection)
        {
        }

        public ClientRegistrationConfig LoadClientConfigJson()
        {
            using (StreamReader r = new StreamReader(ConfigurationFolderPath + "\\" + ClientConfigurationFileName))
            {
                string json = r.ReadToEnd();
                return JsonConvert.DeserializeObject<ClientRegistrationConfig>(json);
            }
        }

        public void AddSettingsToCache()
        {
            ClientRegistrationConfig clientRegistrationConfig = LoadClientConfigJson();

            // A client that is already cached keeps its entry, and null settings are never cached.
            // That is why saving clears the cache before refilling it.
            lock (SyncRoot)
            {
                if (!CacheAccessor.Instance.ClientSettings.ContainsKey(clientRegistrationConfig.ClientId) && clientRegistrationConfig.ClientSettings != null)
                {
                    CacheAccessor.Instance.ClientSettings.Add(clientRegistrationConfig.ClientId, clientRegistrationConfig.ClientSettings);
                }
            }
        }

        public ClientSettings SaveClientSettings(ClientSettings clientSettings)
        {
            ClientRegistrationConfig clientRegistrationConfig = LoadClientConfigJson();
            // The other fields read from the file, such as the client id and the connection data,
            // are written back as they were read.
            clientRegistrationConfig.ClientSettings = clientSettings;
            string json = JsonConvert.SerializeObject(clientRegistrationConfig);

            if (!Directory.Exists(ConfigurationFolderPath))
            {
                Directory.CreateDirectory(ConfigurationFolderPath);
            }
            StreamWriter sw = new StreamWriter(ConfigurationFolderPath + "\\" + ClientConfigurationFileName);
            sw.WriteLine(json);
            sw.Close();

            lock (SyncRoot)
            {
                CacheAccessor.Instance.ClientSettings.Clear();
                // This reads the file again, so the cache holds exactly what was written.
                this.AddSettingsToCache();
            }

            return clientSettings;
        }
    }
}
