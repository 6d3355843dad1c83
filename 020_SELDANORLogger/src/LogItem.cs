using System;

namespace SELDANOR.Logger
{
    /// <summary>
    /// Severity of an entry passed to the BeforeAdd and AfterAdd hooks.
    /// </summary>
    public enum LogType
    {
        None,
        Info,
        Debug,
        Warn,
        Error,
        Success,
        Custom
    }

    /// <summary>
    /// The entry handed to the hooks; Exception or Message may be null depending on the overload
    /// that was used.
    /// </summary>
    public class LogItem
    {
        public Exception Exception { get; set; }
        public String Message { get; set; }
        public LogType Type { get; set; }

        public LogItem() { }

        public LogItem(Exception exception, LogType type = LogType.None)
        {
            Exception = exception;
            Type = type;
        }

        public LogItem(Exception exception, String message, LogType type = LogType.None)
        {
            Exception = exception;
            Message = message;
            Type = type;
        }

        public LogItem(String message, LogType type = LogType.None)
        {
            Message = message;
            Type = type;
        }
    }
}
