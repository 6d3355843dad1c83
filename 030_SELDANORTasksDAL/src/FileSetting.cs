/*
 * Join row that attaches a text Value for one Setting to one File, with both keys required.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    
    public partial class FileSetting
    {
        public System.Guid Id { get; set; }
        public System.Guid FileId { get; set; }
        public string Value { get; set; }
        public System.Guid SettingId { get; set; }
    
        public virtual File File { get; set; }
        public virtual Setting Setting { get; set; }
    }
}
