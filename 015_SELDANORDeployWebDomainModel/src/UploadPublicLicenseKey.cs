/*
 * Points by file path to a public license key for one application and environment.
 */
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class UploadPublicLicenseKey {
        public Guid ApplicationId { get; set; }
        public Guid EnvironmentId { get; set; }
        public string FilePath { get; set; }
    }
}
