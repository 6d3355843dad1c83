/*
 * A dated, typed message logged for one ActionComponent, named by ComponentId.
 */
using System;

namespace SELDANOR.Platform.Entities.CopyAction
{
    public class ActionComponentLog
    {
        public int Id { get; set; }
        public int ComponentId { get; set; }
        public DateTime Date { get; set; }
        public ActionLogTypes Type { get; set; }
        public string Message { get; set; }
    }
}
