/*
 * A client identified by a Guid, with a name and a list of Network entries. Networks is never
 * initialized here.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class Client {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<Network> Networks { get; set; }
    }
}
