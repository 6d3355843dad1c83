/*
 * A licence as LicenseManager reads it from a .lic file (License/Data): the client, product and
 * environment it was issued for, the machine (hardware id) it is bound to, when it was generated,
 * whether it is permissive, and its domains with their applications, limits and occupied seats
 * (License/LocalData). Validate decides whether the licence may be used on this machine; nothing
 * here creates or signs licences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SELDANOR.Licensing.DM;
using SELDANOR.Licensing.DM.Limits;

namespace SELDANOR.Licensing
{
    public class License
    {
        // Guards the licence file while LicenseManager rewrites its LocalData.
        private readonly ReaderWriterLockSlim fileLock = new ReaderWriterLockSlim();

        public string ClientId { get; private set; }
        public string ProductId { get; private set; }
        public string EnvironmentId { get; private set; }
        public string HardwareId { get; private set; }
        public string Name { get; private set; }
        public bool IsPermissive { get; private set; }
        public string FilePath { get; private set; }
        public DateTime DateGenerated { get; set; }

        public bool IsValid { get; set; }
        public bool HasBeenValidated { get; set; }

        /// <summary>
        /// Licensed domains, keyed by lower-cased domain id.
        /// </summary>
        public Dictionary<string, Domain> Domains { get; private set; }

        public License()
        {
            Domains = new Dictionary<string, Domain>();
        }

        public License(string clientId, string productId, string environmentId, string hardwareId, string name, bool isPermissive, string filePath) : this()
        {
            ClientId = clientId;
            ProductId = productId;
            EnvironmentId = environmentId;
            HardwareId = hardwareId;
            Name = name;
            IsPermissive = isPermissive;
            FilePath = filePath;
        }

        /// <summary>
        /// Checks the licence against this machine's hardware id and its own content: it must name
        /// its client, product, environment and licence name, carry the date it was generated, be
        /// bound to this machine's (non-empty) hardware id, and every domain and application must
        /// have an id. Anything else, or any error while checking, leaves the licence invalid.
        /// </summary>
        public void Validate(string machineHardwareId)
        {
            bool valid = false;
            try
            {
                valid = !string.IsNullOrWhiteSpace(machineHardwareId)
                    && !string.IsNullOrWhiteSpace(HardwareId)
                    && string.Equals(HardwareId.Trim(), machineHardwareId.Trim(), StringComparison.Ordinal)
                    && !string.IsNullOrWhiteSpace(ClientId)
                    && !string.IsNullOrWhiteSpace(ProductId)
                    && !string.IsNullOrWhiteSpace(EnvironmentId)
                    && !string.IsNullOrWhiteSpace(Name)
                    && DateGenerated != default(DateTime)
                    && Domains != null
                    && Domains.All(d => !string.IsNullOrWhiteSpace(d.Key) && d.Value != null
                        && d.Value.Applications.Keys.All(a => !string.IsNullOrWhiteSpace(a)));
            }
            catch (Exception)
            {
                valid = false;
            }
            IsValid = valid;
            HasBeenValidated = true;
        }

        public void EnterWriteLock()
        {
            fileLock.EnterWriteLock();
        }

        public void ExitWriteLock()
        {
            fileLock.ExitWriteLock();
        }

        public void AddDomain(string domainId, string name, List<Limit> limits)
        {
            var domain = new Domain(domainId, name);
            if (limits != null)
            {
                foreach (var limit in limits)
                {
                    domain.Limits.Add(limit.Id, limit);
                }
            }
            Domains.Add((domainId ?? "").ToLower(), domain);
        }

        public void AddApplication(string appId, string name, string domainId)
        {
            Domains[(domainId ?? "").ToLower()].Applications.Add((appId ?? "").ToLower(),
                new DM.Application(appId, name) { Limits = new LimitsRepository() });
        }

        public void AddLimit(string appId, Limit limit, string domainId)
        {
            Domains[(domainId ?? "").ToLower()].Applications[(appId ?? "").ToLower()].Limits.Add(limit.Id, limit);
        }

        /// <summary>
        /// Records an occupied seat (appId null or empty: a domain-level limit). A seat already
        /// held gets the new name, and the new last login date when wasUpdated. Seats of limits
        /// the licence does not hold as count limits are not recorded.
        /// </summary>
        public void AddTenant(string domainId, string appId, string limitCode, string tenantId, string lastLoginDate, bool wasAdded, bool wasUpdated, string tenantName)
        {
            var limit = FindCountLimit(domainId, appId, limitCode);
            if (limit == null || string.IsNullOrWhiteSpace(tenantId))
                return;

            var tenant = limit.Tenants.FirstOrDefault(t => string.Equals(t.Id, tenantId, StringComparison.OrdinalIgnoreCase));
            if (tenant == null)
            {
                tenant = new LimitTenant { Id = tenantId, LastLoginDate = lastLoginDate };
                limit.Tenants.Add(tenant);
            }
            else if (wasUpdated)
            {
                tenant.LastLoginDate = lastLoginDate;
            }
            tenant.Name = tenantName;
        }

        public void RemoveTenant(string domainId, string appId, string limitCode, string tenantId)
        {
            var limit = FindCountLimit(domainId, appId, limitCode);
            if (limit != null)
                limit.Tenants.RemoveAll(t => string.Equals(t.Id, tenantId, StringComparison.OrdinalIgnoreCase));
        }

        private CountLimit FindCountLimit(string domainId, string appId, string limitCode)
        {
            Domain domain;
            DM.Application app;
            Limit limit = null;
            if (limitCode == null || !Domains.TryGetValue((domainId ?? "").ToLower(), out domain))
                return null;
            if (string.IsNullOrWhiteSpace(appId))
                domain.Limits.TryGetValue(limitCode, out limit);
            else if (domain.Applications.TryGetValue(appId.ToLower(), out app))
                app.Limits.TryGetValue(limitCode, out limit);
            return limit as CountLimit;
        }
    }
}
