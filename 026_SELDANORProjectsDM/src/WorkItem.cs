/*
 * A named work item with its own Guid and a ClientChangeRequestId Guid.
 */
using System;

namespace SELDANOR.Projects.DM
{
    public class WorkItem
    {
        public Guid Id { get; set; }
        public Guid ClientChangeRequestId { get; set; }
        public string Name { get; set; }
    }
}
