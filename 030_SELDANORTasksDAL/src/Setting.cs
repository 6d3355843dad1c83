/*
 * Entity for a named setting keyed by a Guid, linking to file settings and operation settings
 * through two navigation collections that start out empty.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.DAL
{
    public class Setting
    {
        public Setting()
        {
            // Both collections start empty rather than null, so code can add to a new Setting at
            // once.
            this.FileSettings = new HashSet<FileSetting>();
            this.OperationSettings = new HashSet<OperationSetting>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<FileSetting> FileSettings { get; set; }
        public virtual ICollection<OperationSetting> OperationSettings { get; set; }
    }
}
