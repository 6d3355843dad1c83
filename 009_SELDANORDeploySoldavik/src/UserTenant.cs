/*
 * Plain data holder for a user's identity, tenant fields and an action; every property, Date
 * included, is an unvalidated string.
 */
using System;

namespace SELDANOR.Deploy.Soldavik
{
    public class UserTenant
    {
        public string Username { get; set; }
        public string UserId { get; set; }
        public string Action { get; set; }
        public string Application { get; set; }
        public string Company { get; set; }
        public string Domain { get; set; }
        public string Role { get; set; }
        public string Date { get; set; }
    }
}
