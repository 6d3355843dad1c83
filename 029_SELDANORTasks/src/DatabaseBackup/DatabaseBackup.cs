using System.Collections.Generic;
using System.Data.OleDb;

namespace SELDANOR.Tasks.DatabaseBackup
{
    public enum BackupTypes
    {
        None,
        Full,
        Differential,
        Log
    }

    /// <summary>
    /// Configuration of a backup: the backup procedure to call, the databases and the backup settings.
    /// </summary>
    public class DatabaseBackup
    {
        /// <summary>
        /// The backup stored procedure (run in master).
        /// </summary>
        public Calls.DatabaseCall DatabaseCall { get; set; }

        /// <summary>
        /// Query returning the names of the databases to back up.
        /// </summary>
        public Entities.Provisioning Provisioning { get; set; }

        public BackupSettings Settings { get; set; }
    }

    public class BackupSettings
    {
        public BackupTypes Type { get; set; }

        public string SavePath { get; set; }

        public string BackupFilePattern { get; set; }

        public bool Format { get; set; }

        public bool Compress { get; set; }

        public string DatabaseNamePattern { get; set; }

        public List<string> DatabaseNameList { get; set; }
    }

    public class BackupUtility
    {
        /// <summary>
        /// Parameters of the backup stored procedure for one database; the file name pattern may hold
        /// [DatabaseName] and [yyyyMMdd] / [yyyyMMddHHmmss].
        /// </summary>
        public List<OleDbParameter> BuildBackupStoredProcedureParameters(DatabaseBackup databaseBackup, string databaseName)
        {
            var settings = databaseBackup.Settings;
            var fileName = (settings.BackupFilePattern ?? string.Empty)
                .Replace("[DatabaseName]", databaseName)
                .Replace("[yyyyMMddHHmmss]", System.DateTime.Now.ToString("yyyyMMddHHmmss"))
                .Replace("[yyyyMMdd]", System.DateTime.Now.ToString("yyyyMMdd"));
            var filePath = string.IsNullOrWhiteSpace(settings.SavePath) ? fileName : settings.SavePath.TrimEnd('\\', '/') + "\\" + fileName;

            return new List<OleDbParameter>
            {
                new OleDbParameter("@DatabaseName", databaseName),
                new OleDbParameter("@BackupType", settings.Type.ToString()),
                new OleDbParameter("@BackupFile", filePath),
                new OleDbParameter("@Format", settings.Format),
                new OleDbParameter("@Compress", settings.Compress)
            };
        }
    }
}
