/*
 * A licensed domain: its id and name, the applications licensed in it (keyed by lower-cased
 * application id) and the domain-level limits such as noOfCompanies.
 */
using System.Collections.Generic;
using SELDANOR.Licensing.DM.Limits;

namespace SELDANOR.Licensing.DM
{
    /// <summary>
    /// Represents a domain to which licenses apply.
    /// </summary>
    public class Domain
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Applications licensed in this domain, keyed by lower-cased application id.
        /// </summary>
        public Dictionary<string, Application> Applications { get; set; }

        /// <summary>
        /// Domain-level limits, keyed by limit code.
        /// </summary>
        public LimitsRepository Limits { get; set; }

        public Domain(string id, string name)
        {
            Id = id;
            Name = name;
            Applications = new Dictionary<string, Application>();
            Limits = new LimitsRepository();
        }
    }
}
