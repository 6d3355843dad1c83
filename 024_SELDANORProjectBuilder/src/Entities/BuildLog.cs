/*
 * A single timestamped log message with a BuildLogTypes level and a long Id; the two-argument
 * constructor leaves Type at None.
 */
using System;

namespace SELDANOR.ProjectBuilder.Entities
{

    public class BuildLog
    {
        public BuildLog()
        {
            
        }

        public BuildLog(DateTime date, string message)
        {
            Date = date;
            Message = message;
        }

        public BuildLog(DateTime date, string message, BuildLogTypes type)
        {
            Date = date;
            Message = message;
            Type = type;
        }

        public long Id { get; set; }
        public DateTime Date { get; set; }
        public string Message { get; set; }
        public BuildLogTypes Type { get; set; }
    }
}
