/*
 * Groups licensed applications under a named domain.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class SyncLicenseDomain
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<SyncLicenseApplication> Applications { get; set; }
    }
}
