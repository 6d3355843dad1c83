/*
 * Lookup entity naming an HTTP method; HttpCalls holds the calls whose MethodTypeId points to it.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    using System.Collections.Generic;
    
    public partial class HttpMethodsType
    {
        public HttpMethodsType()
        {
            this.HttpCalls = new HashSet<HttpCall>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<HttpCall> HttpCalls { get; set; }
    }
}
