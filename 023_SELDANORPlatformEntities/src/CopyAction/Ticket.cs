/*
 * Holds a ticket's id, name, status and requester contact as plain strings.
 */
namespace SELDANOR.Platform.Entities.CopyAction
{
    public class Ticket
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
        public string RequesterName { get; set; }
        public string RequesterEmail { get; set; }
    }
}
