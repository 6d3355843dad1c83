/*
 * Flat row with an operation's id and name, plus its type key and type name.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    
    public partial class GetTaskOperations_Result
    {
        public System.Guid Id { get; set; }
        public string Name { get; set; }
        public System.Guid TypeId { get; set; }
        public string TypeName { get; set; }
    }
}
