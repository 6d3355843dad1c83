/*
 * Join row that attaches a text Value for one Setting to one Operation, with both keys required.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    
    public partial class OperationSetting
    {
        public System.Guid Id { get; set; }
        public System.Guid OperationId { get; set; }
        public System.Guid SettingId { get; set; }
        public string Value { get; set; }
    
        public virtual Operation Operation { get; set; }
        public virtual Setting Setting { get; set; }
    }
}
