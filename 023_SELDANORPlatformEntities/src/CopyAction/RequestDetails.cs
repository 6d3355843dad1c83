/*
 * Groups the per-database copy requests with a ticket, a change request and a user action. These
 * are separate from the same-named properties on Request.
 */
using SELDANOR.Projects.DM;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.CopyAction
{
    public class RequestDetails
    {
        public List<DatabaseCopyRequest> Databases { get; set; }
        public Ticket Ticket { get; set; }
        public ClientChangeRequest ChangeRequest { get; set; }
        public CopyRequestUserAction UserAction { get; set; }
    }
}
