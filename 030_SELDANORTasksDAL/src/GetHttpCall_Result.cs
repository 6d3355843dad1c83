/*
 * Flat HttpCall row that adds the method name next to its type key.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    
    public partial class GetHttpCall_Result
    {
        public System.Guid Id { get; set; }
        public System.Guid MethodTypeId { get; set; }
        public string Url { get; set; }
        public string MethodName { get; set; }
    }
}
