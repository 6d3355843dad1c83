using System;

namespace SELDANOR.Tasks.Model.Entities
{
    /// <summary>
    /// Call model
    /// </summary>
    public class PmApiCallModel
    {
        /// <summary>
        /// Company id.
        /// </summary>
        public Guid CompanyId { get; set; }

        /// <summary>
        /// Api key.
        /// </summary>
        public string ApiKey { get; set; }

        /// <summary>
        /// Secret key.
        /// </summary>
        public string SecretKey { get; set; }

        /// <summary>
        /// View id.
        /// </summary>
        public Guid ViewId { get; set; }

        /// <summary>
        /// Security URL
        /// </summary>
        public string WebServiceSecurityURL { get; set; }

        /// <summary>
        /// Run URL
        /// </summary>
        public string RunViewURL { get; set; }        
    }
}
