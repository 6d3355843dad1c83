/*
 * Decrypts stored text with AES. The key comes from the password_encode_key setting, which is
 * reloaded from the database on every call.
 */
using SELDANOR.Common;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Security;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Soldavik
{
    public class SecurityManager
    {
        
        private string ConnectionString { get; set; }

        public SecurityManager(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        public string Decode(string text, string password = null)
        {
            Dictionary<string, string> setitings = new SettingsRepository(ConnectionString).GetSettings();
            // Without that setting, the input is returned unchanged rather than decrypted.
            if (setitings == null || !setitings.ContainsKey("password_encode_key"))
            {
                // backwards
                return text;
            }

            var key = setitings["password_encode_key"];
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new HandledException("password_encode_key is not defined.");
            }

            var cryptoService = new CryptoService(CryptoServiceProviderEnum.AesCryptoServiceProvider);
            // A non-blank password overrides the stored key, but the stored key must still exist
            // and be non-blank or the call throws above.
            cryptoService.Key = string.IsNullOrWhiteSpace(password) ? key : password;
            return cryptoService.Decrypt(text);
        }
    }
}
