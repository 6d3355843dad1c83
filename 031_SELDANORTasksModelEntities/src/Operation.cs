using System;

namespace SELDANOR.Tasks.Model.Entities
{
    public class Operation
    {
        /// <summary>
        /// Operation identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Operation name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Operation type identifier.
        /// </summary>
        public Guid TypeId { get; set; }

        /// <summary>
        /// Task identifier
        /// </summary>
        public Guid TaskId { get; set; }

        /// <summary>
        /// Operation type name.
        /// </summary>
        public string TypeName { get; set; }
    }
}
