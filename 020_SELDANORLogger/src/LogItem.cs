using System;

namespace SELDANOR.Logger
{
    /// <summary>
    /// Severity of an entry passed to the BeforeAdd and AfterAdd hooks.
    /// </summary>
    /// <remarks>
    /// The upper-case and long names are aliases used by the task engine. Aliases sharing a value
    /// are ordered so that Enum.GetName/ToString still give the original names (it binary-searches
    /// the members sorted by value).
    /// </remarks>
    public enum LogType
    {
        None,
        INF = 1,
        INFO = 1,
        Info = 1,
        Information = 1,
        Debug,
        DBG = Debug,
        DEBUG = Debug,
        Warn,
        WAR = Warn,
        ERR = 4,
        ERROR = 4,
        Error = 4,
        SUCCESS = 5,
        Success = 5,
        Custom,
        TITLE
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
