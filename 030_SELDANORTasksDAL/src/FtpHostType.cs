/*
 * Lookup entity naming an FTP host type; Ftps holds the Ftp rows whose HostTypeId points to it.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    using System.Collections.Generic;
    
    public partial class FtpHostType
    {
        public FtpHostType()
        {
            this.Ftps = new HashSet<Ftp>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<Ftp> Ftps { get; set; }
    }
}
