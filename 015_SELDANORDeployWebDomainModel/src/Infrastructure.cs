/*
 * Summary row for one server: its id, name, master flag and a count of components.
 */
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class Infrastructure {
        public Guid ServerId { get; set; }
        public string ServerName { get; set; }
        public bool IsMaster { get; set; }
        public int NoOfComponents { get; set; }
    }
}
