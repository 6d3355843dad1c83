using System.Collections.Generic;

namespace SELDANOR.Tasks.Model.Entities
{
    public class DeleteFilesOperation
    {
        /// <summary>
        /// Targets.
        /// </summary>
        public List<string> Targets { get; set; }

        /// <summary>
        /// Older than hours setting.
        /// </summary>
        public Setting OlderThanHoursSetting { get; set; }
    }
}
