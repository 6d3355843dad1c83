/*
 * Minimal user identity made of an int Id and a user name.
 */
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class ConnectedUser {
        public int Id { get; set; }
        public String UserName { get; set; }
    }
}
