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
    /// <remarks>
    /// Default, Normal, Information and HandledException are aliases used by the deploy programs;
    /// the values cross WCF and SignalR and are mapped to InstallLogTypes by name, so aliases are
    /// ordered to keep Enum.GetName/ToString on the original names.
    /// </remarks>
    public enum LogEntryTypes
    {
        Default = 0,
        None = 0,
        Normal = 1,
        Information = 1,
        Info = 1,
        Warning,
        Error,
        HandledException = Error,
        Success
    }
}
