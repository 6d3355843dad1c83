/*
 * Full backups, restores and drops of SQL Server databases (T-SQL BACKUP/RESTORE run on master).
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace SELDANOR.Data
{
    public class BackupManager
    {
        readonly SqlConnector connector;

        /// <summary>
        /// Works on the instance of connectionData, connected to master.
        /// </summary>
        public BackupManager(ConnectionData connectionData)
        {
            var master = connectionData.Clone();
            master.Database = "master";
            connector = new SqlConnector(master);
        }

        public BackupManager(SqlConnector connector)
        {
            this.connector = connector;
        }

        /// <summary>
        /// Writes a full backup "fileName.bak" into the instance's default backup folder and returns
        /// its full path (a path on the SQL Server machine).
        /// </summary>
        public string Backup(string database, string fileName)
        {
            var folder = Run(
@"DECLARE @dir nvarchar(4000) = CAST(SERVERPROPERTY('InstanceDefaultBackupPath') AS nvarchar(4000));
IF @dir IS NULL EXEC master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer', N'BackupDirectory', @dir OUTPUT;
SELECT @dir", null);
            var path = folder.TrimEnd('\\') + "\\" + (fileName.EndsWith(".bak") ? fileName : fileName + ".bak");
            Run("DECLARE @sql nvarchar(max) = N'BACKUP DATABASE ' + QUOTENAME(@db) + N' TO DISK = @path WITH INIT, COPY_ONLY'; EXEC sp_executesql @sql, N'@path nvarchar(4000)', @path",
                new List<SqlParameter> { new SqlParameter("@db", database), new SqlParameter("@path", path) });
            return path;
        }

        /// <summary>
        /// Restores the backup file into database, moving its files into the instance's default data
        /// and log folders under the database's name. With overwrite an existing database is replaced
        /// (its connections are closed first); without it restoring over one fails.
        /// </summary>
        public void Restore(string database, string backupFilePath, bool overwrite)
        {
            Run(
@"DECLARE @files TABLE (LogicalName nvarchar(128), PhysicalName nvarchar(260), Type char(1), FileGroupName nvarchar(128), Size numeric(20,0), MaxSize numeric(20,0),
    FileId bigint, CreateLSN numeric(25,0), DropLSN numeric(25,0), UniqueId uniqueidentifier, ReadOnlyLSN numeric(25,0), ReadWriteLSN numeric(25,0), BackupSizeInBytes bigint,
    SourceBlockSize int, FileGroupId int, LogGroupGUID uniqueidentifier, DifferentialBaseLSN numeric(25,0), DifferentialBaseGUID uniqueidentifier, IsReadOnly bit, IsPresent bit,
    TDEThumbprint varbinary(32), SnapshotUrl nvarchar(360));
DECLARE @list nvarchar(max) = N'RESTORE FILELISTONLY FROM DISK = @path';
INSERT INTO @files EXEC sp_executesql @list, N'@path nvarchar(4000)', @path;
DECLARE @data nvarchar(4000) = CAST(SERVERPROPERTY('InstanceDefaultDataPath') AS nvarchar(4000)), @log nvarchar(4000) = CAST(SERVERPROPERTY('InstanceDefaultLogPath') AS nvarchar(4000));
DECLARE @move nvarchar(max) = N'';
SELECT @move = @move + N', MOVE N''' + REPLACE(LogicalName, '''', '''''') + N''' TO N''' + REPLACE(CASE WHEN Type = 'L' THEN @log ELSE @data END + @db
    + CASE WHEN FileId = 1 THEN N'' ELSE N'_' + CAST(FileId AS nvarchar(10)) END + CASE WHEN Type = 'L' THEN N'_log.ldf' WHEN Type = 'S' THEN N'' ELSE N'.mdf' END, '''', '''''') + N''''
FROM @files;
IF @overwrite = 1 AND DB_ID(@db) IS NOT NULL
BEGIN
    DECLARE @single nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@db) + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE';
    EXEC sp_executesql @single;
END
DECLARE @sql nvarchar(max) = N'RESTORE DATABASE ' + QUOTENAME(@db) + N' FROM DISK = @path WITH RECOVERY' + @move + CASE WHEN @overwrite = 1 THEN N', REPLACE' ELSE N'' END;
EXEC sp_executesql @sql, N'@path nvarchar(4000)', @path;
IF DATABASEPROPERTYEX(@db, 'UserAccess') = 'SINGLE_USER'
BEGIN
    DECLARE @multi nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@db) + N' SET MULTI_USER';
    EXEC sp_executesql @multi;
END",
                new List<SqlParameter> { new SqlParameter("@db", database), new SqlParameter("@path", backupFilePath), new SqlParameter("@overwrite", overwrite) });
        }

        public bool DatabaseExists(string database)
        {
            return Run("SELECT COUNT(*) FROM sys.databases WHERE name = @db", new List<SqlParameter> { new SqlParameter("@db", database) }) != "0";
        }

        /// <summary>
        /// Closes the database's connections and drops it.
        /// </summary>
        public void DeleteDatabase(string database)
        {
            Run("DECLARE @sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@db) + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE ' + QUOTENAME(@db); EXEC sp_executesql @sql",
                new List<SqlParameter> { new SqlParameter("@db", database) });
        }

        string Run(string sql, List<SqlParameter> parameters)
        {
            var procedure = connector.RunAsProcedure;
            var timeout = connector.CommandTimeout;
            connector.RunAsProcedure = false;
            connector.CommandTimeout = 0;
            try
            {
                return connector.RunQueryFirstValue(sql, parameters);
            }
            finally
            {
                connector.RunAsProcedure = procedure;
                connector.CommandTimeout = timeout;
            }
        }
    }
}
