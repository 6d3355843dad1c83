/*
 * Base for importers: each subclass builds ImportDataRequest lists in GetData. The shared helpers
 * raise Message and MessagePercentage to any subscribers and raise nothing when no handler is
 * attached. rowPercentage holds running progress that persists across calls on the same instance.
 */
using SELDANOR.Logger;
using SELDANOR.Messager;
using SELDANOR.Tasks.Entities;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;


namespace SELDANOR.Tasks.Import
{
    public abstract class DataImporter
    {
        public delegate void MessageHandler(object source, Message e);

        public event MessageHandler Message;

        public event MessageHandler MessagePercentage;

        public Task Task { get; private set; }

        public DataImporter(Task task)
        {
            Task = task;

        }
        public abstract List<ImportDataRequest> GetData(Import import, Entities.File file = null, Dictionary<string, SqlParameter> parameters = null, Dictionary<string, Stream> fileStream = null);

        internal float rowPercentage = 0;
        /// <summary>
        /// Each call adds 100/rowsNo, so with 4 rows the values go 25, 50, 75, 100. Nothing here
        /// resets the total, and both branches give the same sum.
        /// </summary>
        internal void GetRowPercentage(int rowsNo)
        {
            float proc = 100f / rowsNo;
            if (rowPercentage == 0)
            {
                rowPercentage = proc;
            }
            else
            {
                rowPercentage += proc;
            }
        }
        internal void SendPercentage(float percentage)
        {
            if (MessagePercentage != null)
            {
                MessagePercentage(this, new SELDANOR.Messager.Message() { Percentage = percentage });
            }
        }
        /// <summary>
        /// Blank or whitespace messages are dropped before any handler sees them.
        /// </summary>
        internal void SendMessage(string message, LogType type = LogType.INFO, string fileName = null, bool isLast = false)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }
            if (Message != null)
            {
                this.Message(this, new SELDANOR.Messager.Message() { LogMessage = message, LogType = type, FileName = fileName, IsLast = isLast });
            }
        }
        /// <summary>
        /// Its signature matches MessageHandler, so it can be attached to another source's Message
        /// event to re-raise those messages from this importer.
        /// </summary>
        internal void CallSendMessageFromAnotherHandler(object source, Message message)
        {
            SendMessage(message.LogMessage, message.LogType, message.FileName, message.IsLast);
        }
    }
}
