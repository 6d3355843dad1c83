using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.Model.Entities
{
    public class HttpCall
    {
        /// <summary>
        /// Identifier.
        /// </summary>
        public Guid Id { get; set; }
        
        /// <summary>
        /// method type identifier.
        /// </summary>
        public Guid MethodTypeId { get; set; }

        /// <summary>
        /// method name.
        /// </summary>
        public string MethodName { get; set; }

        /// <summary>
        /// url http call
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// operation identifier.
        /// </summary>
        public Guid OperationId { get; set; }
        
        /// <summary>
        /// parameters.
        /// </summary>
        public List<Parameter> Parameters { get; set; }
    }
}
