/*
 * Lookup entity naming a file type; Files holds the File rows whose FileTypeId points to it.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    using System.Collections.Generic;
    
    public partial class FileType
    {
        public FileType()
        {
            this.Files = new HashSet<File>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<File> Files { get; set; }
    }
}
