/*
 * Lookup entity naming a kind of data source or target, which Export and Import rows refer to.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    using System.Collections.Generic;
    
    public partial class DataSourceTargetType
    {
        public DataSourceTargetType()
        {
            // Both navigation sets start empty rather than null.
            this.Exports = new HashSet<Export>();
            this.Imports = new HashSet<Import>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<Export> Exports { get; set; }
        public virtual ICollection<Import> Imports { get; set; }
    }
}
