using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.Model.Entities
{
    public class Task
    {
        /// <summary>
        /// Task identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Task operations.
        /// </summary>
        public List<Operation> Operations { get; set; }

        /// <summary>
        /// Task parameters.
        /// </summary>
        public List<Parameter> Parameters { get; set; }
    }
}
