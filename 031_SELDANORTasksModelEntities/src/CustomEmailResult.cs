using System.Collections.Generic;

namespace SELDANOR.Tasks.Model.Entities
{
    /// <summary>
    /// Class define CustomEmailResult custom object.
    /// </summary>
    public class CustomEmailResult
    {
        /// <summary>
        /// Set s/g email results.
        /// </summary>
        public List<SendEmailResult> Emails { get; set; }
    }
}
