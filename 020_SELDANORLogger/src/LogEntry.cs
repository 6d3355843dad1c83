using System;

namespace SELDANOR.Logger
{
    /// <summary>
    /// A message paired with the kind of outcome it reports.
    /// </summary>
    public class LogEntry
    {
        public String Message { get; set; }
        public LogEntryTypes Type { get; set; }

        public LogEntry() { }
        
        public LogEntry(String message, LogEntryTypes type = LogEntryTypes.Info)
        {
            Message = message;
            Type = type;
        }
    }

    /// <summary>
    /// Success has no log4net level and is not used by Log.
    /// </summary>
    public enum LogEntryTypes
    {
        None,
        Info,
        Warning,
        Error,
        Success
    }
}
