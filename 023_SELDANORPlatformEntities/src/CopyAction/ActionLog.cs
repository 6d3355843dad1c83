/*
 * A dated message logged for an Action, typed by ActionLogTypes, which ActionComponentLog also
 * uses.
 */
using System;

namespace SELDANOR.Platform.Entities.CopyAction
{
    /// <summary>
    /// None is 0, the default when Type is not set.
    /// </summary>
    public enum ActionLogTypes
    {
        None = 0,
        Info = 1,
        Success = 2,
        Error = 3,
        Warning = 4
    }

    public class ActionLog
    {
        public int Id { get; set; }
        public int ActionId { get; set; }
        public DateTime Date { get; set; }
        public ActionLogTypes Type { get; set; }
        public string Message { get; set; }
    }
}
