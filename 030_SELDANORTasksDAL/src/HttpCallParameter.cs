/*
 * Join row linking one HttpCall to one Parameter, with both keys required.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    
    public partial class HttpCallParameter
    {
        public System.Guid Id { get; set; }
        public System.Guid HttpCallId { get; set; }
        public System.Guid ParameterId { get; set; }
    
        public virtual HttpCall HttpCall { get; set; }
        public virtual Parameter Parameter { get; set; }
    }
}
