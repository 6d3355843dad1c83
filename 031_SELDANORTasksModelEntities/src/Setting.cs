using System;

namespace SELDANOR.Tasks.Model.Entities
{
    public class Setting
    {
        /// <summary>
        /// Setting identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Setting name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Setting value.
        /// </summary>
        public string Value { get; set; }
    }
}
