/*
 * Stores one dated log message for an installation, with an integer type, free-text tags and a
 * long identifier.
 */
namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public class InstallationLog
    {
        public long Id { get; set; }
        public System.Guid InstallationId { get; set; }
        public System.DateTime Date { get; set; }
        public string Message { get; set; }
        public int Type { get; set; }
        public string Tags { get; set; }
    
        public virtual Installation Installation { get; set; }
    }
}
