using System.Collections.Generic;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Smtp;

namespace SELDANOR.Tasks.Operations
{
    /// <summary>
    /// Configuration of an Email operation.
    /// </summary>
    public class Email
    {
        public SmtpConfigurationAttrs Smtp { get; set; }

        /// <summary>
        /// The operations whose results are reported or whose rows are mailed.
        /// </summary>
        public List<EmailSource> Sources { get; set; }

        public bool SkipCertificate { get; set; }

        public List<string> CCAddresses { get; set; }

        public CcTypes CcType { get; set; }

        /// <summary>
        /// Addresses added when a source operation failed.
        /// </summary>
        public List<string> WhenErrors { get; set; }

        public bool AttachFiles { get; set; }

        public string TemplatePath { get; set; }
    }
}
