/*
 * Holds one database update's id, version, time applied, success flag, error text and UsedDacPac
 * flag. The type has no behaviour.
 */
using System;

namespace SELDANOR.Deploy.Web.DAL
{
    public class DatabaseUpdate
    {
        public Guid Id { get; set; }
        public string Version { get; set; }
        public System.DateTime DateApplied { get; set; }
        public bool IsSuccess { get; set; }
        public string Error { get; set; }
        public bool UsedDacPac { get; set; }
    }
}
