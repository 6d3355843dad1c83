/*
 * Describes an installation file for one client and application: ids, name, a build application
 * version and a public key.
 */
using System;
using SELDANOR.Platform.Entities.Build;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class InstallationFile
    {
        public Guid ClientId { get; set; }
        public Guid ApplicationId { get; set; }
        public string ApplicationName { get; set; }
        /// <summary>
        /// Fully qualified, because the bare name would resolve to Deployment.ApplicationVersion in
        /// the enclosing namespace.
        /// </summary>
        public SELDANOR.Platform.Entities.Build.ApplicationVersion ApplicationVersion { get; set; }
        public byte[] PublicKey { get; set; }

        public InstallationFile()
        {

        }
        /// <summary>
        /// Stores the given publicKey array reference as is and leaves ApplicationVersion null.
        /// </summary>
        public InstallationFile(Guid clientId,Guid applicationId,string applicationName, byte[] publicKey)
        {
            this.ClientId = clientId;
            this.ApplicationId = applicationId;
            this.ApplicationName = applicationName;
            this.PublicKey = publicKey;
        }
    }
}
