/*
 * Record of one database update attempt: version, time applied, success flag, error text and
 * whether a DacPac was used.
 */
using System;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public class DatabaseUpdate
    {
        public Guid Id { get; set; }
        public string Version { get; set; }
        public DateTime DateApplied { get; set; }
        public bool IsSuccess { get; set; }
        public string Error { get; set; }
        public bool UsedDacPac { get; set; }
    }
}
