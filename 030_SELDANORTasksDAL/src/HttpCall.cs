/*
 * Entity for an HTTP request that belongs to one operation, with a URL, a method type, and
 * parameters linked through HttpCallParameter rows.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    using System.Collections.Generic;
    
    public partial class HttpCall
    {
        public HttpCall()
        {
            this.HttpCallParameters = new HashSet<HttpCallParameter>();
        }
    
        public System.Guid Id { get; set; }
        /// <summary>
        /// MethodTypeId and OperationId are non-nullable Guids, so every call needs a method type
        /// and an operation.
        /// </summary>
        public System.Guid MethodTypeId { get; set; }
        public string Url { get; set; }
        public System.Guid OperationId { get; set; }
    
        public virtual HttpMethodsType HttpMethodsType { get; set; }
        public virtual Operation Operation { get; set; }
        public virtual ICollection<HttpCallParameter> HttpCallParameters { get; set; }
    }
}
