/*
 * Holds one version record with an id, a version string, an update time, and sync values as text.
 */
using System;

namespace SELDANOR.Deploy.Web.DAL
{
    public class Version
    {
        public Guid Id { get; set; }

        public string Version1 { get; set; }

        public DateTime UpdateDate { get; set; }

        public string SyncVersion { get; set; }

        /// <summary>
        /// Stored as a string, unlike UpdateDate, so this class does no date parsing or checking.
        /// </summary>
        public string SyncUpdateDate { get; set; }
    }
}
