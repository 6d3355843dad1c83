/*
 * Join row linking an Export to the Parameter identified by OutputParameterId.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    
    public partial class ExportParameter
    {
        public System.Guid Id { get; set; }
        public System.Guid ExportId { get; set; }
        public System.Guid OutputParameterId { get; set; }
    
        public virtual Export Export { get; set; }
        public virtual Parameter Parameter { get; set; }
    }
}
