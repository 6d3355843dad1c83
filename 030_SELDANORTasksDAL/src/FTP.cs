/*
 * Entity holding an FTP endpoint (host, relative path and credentials), classified by an
 * FtpHostType and referenced by exports.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    using System.Collections.Generic;
    
    public partial class Ftp
    {
        public Ftp()
        {
            this.Exports = new HashSet<Export>();
        }
    
        public System.Guid Id { get; set; }
        public System.Guid HostTypeId { get; set; }
        public string Host { get; set; }
        public string RelativePath { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    
        public virtual ICollection<Export> Exports { get; set; }
        public virtual FtpHostType FtpHostType { get; set; }
    }
}
