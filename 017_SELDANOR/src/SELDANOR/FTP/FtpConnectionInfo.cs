using Newtonsoft.Json;

namespace SELDANOR.FTP
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class FtpConnectionInfo
    {
        public string Host { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool EnableSsl { get; set; }
        public bool? ValidateCertificate { get; set; }
        public string PrivateKeyPath { get; set; }
        public string PrivateKeyPassPhrase { get; set; }
        public string WorkingDirectory { get; set; }

        public FtpConnectionInfo()
        {
            this.WorkingDirectory = string.Empty;
        }

        /// <summary>
        /// Json.NET matches JSON property names to these parameters ignoring case;
        /// ValidateCertificate has no parameter and is left to the property setter.
        /// </summary>
        [JsonConstructor]
        public FtpConnectionInfo(string host, string username = null, string password = null, string workingDirectory = null, bool enableSSL = false, string privateKeyPath = null, string privateKeyPassPhrase = null)
        {
            this.Host = host;
            this.Username = username;
            this.Password = password;
            this.EnableSsl = enableSSL;
            this.PrivateKeyPath = privateKeyPath;
            this.PrivateKeyPassPhrase = privateKeyPassPhrase;
            if (string.IsNullOrEmpty(workingDirectory))
            {
                workingDirectory = string.Empty;
            }

            var sb = new System.Text.StringBuilder(workingDirectory);

            // "out" becomes "out/", while "/" and "" are kept as they are.
            if (workingDirectory.Length > 1 && !workingDirectory.EndsWith("/"))
            {
                sb.Append("/");
            }
            this.WorkingDirectory = sb.ToString();
        }

        public FtpConnectionInfo SetSSLValue(bool newValue)
        {
            this.EnableSsl = newValue;
            return this;
        }
        public FtpConnectionInfo SetValidateCertificateValue(bool newValue)
        {
            this.ValidateCertificate = newValue;
            return this;
        }
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
