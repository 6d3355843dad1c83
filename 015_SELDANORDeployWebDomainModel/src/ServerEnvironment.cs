/*
 * Link record joining one Server to one Environment, with an int id and the date it was added.
 */
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class ServerEnvironment {
        public int Id { get; set; }
        public DateTime DateAdded { get; set; }
        public Environment Environment { get; set; }
        public Server Server { get; set; }
    }
}
