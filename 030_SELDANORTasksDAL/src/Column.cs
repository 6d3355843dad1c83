/*
 * Entity for one column definition, with its name, alias, type, position and validation flags,
 * linked to files through FileColumn join rows.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    using System.Collections.Generic;
    
    public partial class Column
    {
        public Column()
        {
            // The set starts empty, so callers can add file links without checking for null first.
            this.FileColumns = new HashSet<FileColumn>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
        public string Alias { get; set; }
        public string Type { get; set; }
        public Nullable<int> Index { get; set; }
        public Nullable<bool> Required { get; set; }
        public Nullable<int> Scale { get; set; }
        public Nullable<int> Precision { get; set; }
        public Nullable<bool> ValidateCnp { get; set; }
    
        public virtual ICollection<FileColumn> FileColumns { get; set; }
    }
}
