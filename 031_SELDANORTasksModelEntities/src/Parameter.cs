using System;

namespace SELDANOR.Tasks.Model.Entities
{
    public class Parameter
    {
        /// <summary>
        /// Parameter identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Parameter name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Parameter value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Parameter type identifier (static or provisioned).
        /// </summary>
        public Guid TypeId { get; set; }

        /// <summary>
        /// Parameter type name.
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// Database call that provides the parameter value.
        /// </summary>
        public DatabaseCall Provisioning { get; set; }
    }
}
