/*
 * Collects the per-database outcomes of a copy request in one list.
 */
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.CopyAction
{
    public class CopyRequestResults
    {
        public List<DatabaseResult> DatabaseResults { get; set; }

        /// <summary>
        /// Leaves DatabaseResults null, so callers must assign a list before adding to it.
        /// </summary>
        public CopyRequestResults()
        {
        }
    }
}
