/*
 * Saves table data as INSERT scripts and plays such scripts back, both over the one connection
 * given, which Open opens when it is not open and which nothing here closes. GenerateDML orders
 * the user tables so that tables referenced by foreign keys come first and writes one UTF-8 file
 * per table. WriteInserts reads the insertable columns, then the rows, turning each value into a
 * T-SQL literal with ToLiteral and putting a GO line after every RowsPerBatch rows. ApplyDML runs
 * the folder's .sql files in ordinal file-name order, which the numbered names make the order they
 * were written in, one GO-separated batch at a time.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SELDANOR.DacPac
{
    /// <summary>
    /// Writes the data of a database's tables as INSERT scripts into a DML folder (one file per table,
    /// numbered so that referenced tables come first) and runs such scripts against a database.
    /// </summary>
    public class Generator
    {
        /// <summary>
        /// A table of 1,200 rows gets GO after rows 500 and 1,000 and a last one at the end, so
        /// ApplyDML sends it as batches of 500, 500 and 200 rows.
        /// </summary>
        private const int RowsPerBatch = 500;
        private readonly SqlConnection connection;
        private readonly string dmlFolderPath;

        public Generator(SqlConnection connection, string dmlFolderPath)
        {
            this.connection = connection;
            this.dmlFolderPath = dmlFolderPath;
        }

        /// <summary>
        /// Scripts the rows of the given tables ("schema.table"), or of every user table when tables is null.
        /// </summary>
        public void GenerateDML(List<string> tables, Action<string> output)
        {
            Open();
            Directory.CreateDirectory(dmlFolderPath);

            var order = 0;
            // Names in tables are matched ignoring case, and any that match no user table are
            // skipped without a message; files follow the dependency order, not the order of the
            // list.
            foreach (var table in GetTablesInDependencyOrder().Where(t => tables == null || tables.Contains(t, StringComparer.OrdinalIgnoreCase)))
            {
                output?.Invoke("Scripting data of " + table);
                // The third table written, dbo.Orders, becomes "0003_dbo.Orders.sql"; the
                // four-digit padding keeps ordinal name order equal to numeric order up to 9999
                // files.
                var filePath = Path.Combine(dmlFolderPath, string.Format("{0:D4}_{1}.sql", ++order, table));
                // An existing file of the same name is overwritten, but other .sql files already
                // in the folder are left there and ApplyDML runs them as well.
                using (var writer = new StreamWriter(filePath, false, Encoding.UTF8))
                {
                    WriteInserts(table, writer);
                }
            }
        }

        /// <summary>
        /// Runs the scripts of the DML folder in file-name order, batch by batch ("GO" lines).
        /// </summary>
        public void ApplyDML(Action<string> output)
        {
            // A missing folder is only reported: nothing is thrown and the connection is not
            // opened.
            if (!Directory.Exists(dmlFolderPath))
            {
                output?.Invoke("No data scripts at " + dmlFolderPath);
                return;
            }

            Open();
            foreach (var filePath in Directory.GetFiles(dmlFolderPath, "*.sql").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal))
            {
                output?.Invoke("Applying " + Path.GetFileName(filePath));
                foreach (var batch in SplitBatches(File.ReadAllText(filePath)))
                {
                    // A timeout of 0 means no limit; there is no transaction, so if a batch
                    // throws, the batches already run stay applied and the rest are not run.
                    using (var command = new SqlCommand(batch, connection) { CommandTimeout = 0 })
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Splits at lines that are just GO after trimming, in any case; a line such as "GO 5"
        /// stays in the batch text. Blank batches are dropped, so "A\nGO\n\nGO\nB" gives two
        /// batches, "A" and "B", each ending in a new line.
        /// </summary>
        internal static IEnumerable<string> SplitBatches(string script)
        {
            var batch = new StringBuilder();
            foreach (var line in script.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                if (line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
                {
                    if (batch.ToString().Trim().Length > 0) yield return batch.ToString();
                    batch.Clear();
                }
                else
                {
                    batch.AppendLine(line);
                }
            }
            if (batch.ToString().Trim().Length > 0) yield return batch.ToString();
        }

        private void Open()
        {
            if (connection.State != System.Data.ConnectionState.Open) connection.Open();
        }

        /// <summary>
        /// User tables as "schema.table", each after the tables its foreign keys point to (cycles keep name order).
        /// </summary>
        private List<string> GetTablesInDependencyOrder()
        {
            var tables = new List<string>();
            var references = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            // The first result set lists every non-system table, sorted by name; the second gives
            // one referencing and referenced table pair per foreign key, leaving out keys from a
            // table to itself.
            using (var command = new SqlCommand(
@"SELECT s.name + '.' + t.name FROM sys.tables t JOIN sys.schemas s ON s.schema_id = t.schema_id WHERE t.is_ms_shipped = 0 ORDER BY 1;
SELECT ps.name + '.' + pt.name, rs.name + '.' + rt.name FROM sys.foreign_keys fk
JOIN sys.tables pt ON pt.object_id = fk.parent_object_id JOIN sys.schemas ps ON ps.schema_id = pt.schema_id
JOIN sys.tables rt ON rt.object_id = fk.referenced_object_id JOIN sys.schemas rs ON rs.schema_id = rt.schema_id
WHERE fk.parent_object_id <> fk.referenced_object_id", connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read()) tables.Add(reader.GetString(0));
                reader.NextResult();
                while (reader.Read())
                {
                    // references maps each referencing table to the set of tables it points to, so
                    // a table with two keys to the same parent stores it once.
                    if (!references.ContainsKey(reader.GetString(0))) references[reader.GetString(0)] = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    references[reader.GetString(0)].Add(reader.GetString(1));
                }
            }

            var ordered = new List<string>();
            var remaining = new List<string>(tables);
            while (remaining.Count > 0)
            {
                // Takes the first remaining table whose referenced tables are all ordered, not
                // among the remaining tables, or itself; when a cycle leaves none, the first
                // remaining by name is taken. With A→B, B→A and C, the order is C, A, B.
                var next = remaining.FirstOrDefault(t => !references.ContainsKey(t) || references[t].All(r => ordered.Contains(r, StringComparer.OrdinalIgnoreCase) || !remaining.Contains(r, StringComparer.OrdinalIgnoreCase) || r.Equals(t, StringComparison.OrdinalIgnoreCase)))
                           ?? remaining[0];
                ordered.Add(next);
                remaining.Remove(next);
            }
            return ordered;
        }

        private void WriteInserts(string table, StreamWriter writer)
        {
            // Splits at the first dot only, so "dbo.Order.Lines" gives schema [dbo] and table
            // [Order.Lines].
            var parts = table.Split(new[] { '.' }, 2);
            var name = Quote(parts[0]) + "." + Quote(parts[1]);

            // Computed, rowversion and generated-always columns cannot be inserted into.
            var columns = new List<string>();
            var hasIdentity = false;
            using (var command = new SqlCommand(
@"SELECT c.name, c.is_identity FROM sys.columns c JOIN sys.types ty ON ty.user_type_id = c.user_type_id
WHERE c.object_id = OBJECT_ID(@table) AND c.is_computed = 0 AND ty.name NOT IN ('timestamp', 'rowversion') AND COLUMNPROPERTY(c.object_id, c.name, 'GeneratedAlwaysType') = 0
ORDER BY c.column_id", connection))
            {
                // OBJECT_ID gets the bracket-quoted name, so table names holding dots or brackets
                // still resolve.
                command.Parameters.AddWithValue("@table", name);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        columns.Add(reader.GetString(0));
                        hasIdentity |= reader.GetBoolean(1);
                    }
                }
            }
            // A table without insertable columns leaves its file empty, without even a GO line.
            if (columns.Count == 0) return;

            var columnList = string.Join(", ", columns.Select(Quote));
            // With IDENTITY_INSERT on, the identity values read are inserted as they are rather
            // than newly generated; it is set again after each GO.
            if (hasIdentity) writer.WriteLine("SET IDENTITY_INSERT " + name + " ON;");

            var rows = 0;
            using (var command = new SqlCommand("SELECT " + columnList + " FROM " + name, connection) { CommandTimeout = 0 })
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var values = new string[reader.FieldCount];
                    // Values are read in the order of the SELECT list, which is columnList, so
                    // they line up with the INSERT's columns.
                    for (var i = 0; i < reader.FieldCount; i++) values[i] = ToLiteral(reader.GetValue(i));
                    writer.WriteLine("INSERT INTO " + name + " (" + columnList + ") VALUES (" + string.Join(", ", values) + ");");

                    if (++rows % RowsPerBatch == 0)
                    {
                        writer.WriteLine("GO");
                        if (hasIdentity) writer.WriteLine("SET IDENTITY_INSERT " + name + " ON;");
                    }
                }
            }

            // The closing GO ends the last batch, including a partial one such as the last 200
            // rows of 1,200.
            if (hasIdentity) writer.WriteLine("SET IDENTITY_INSERT " + name + " OFF;");
            writer.WriteLine("GO");
        }

        private static string Quote(string identifier)
        {
            // Closing brackets are doubled, so "a]b" becomes "[a]]b]".
            return "[" + identifier.Replace("]", "]]") + "]";
        }

        internal static string ToLiteral(object value)
        {
            // Cases are tried in order, so double and float are caught before the IFormattable
            // case and get round-trip "R" text; decimals and integers fall to invariant-culture
            // ToString, so 1234.5m gives 1234.5 in every culture.
            switch (value)
            {
                case null:
                case DBNull _:
                    return "NULL";
                case bool b:
                    return b ? "1" : "0";
                case byte[] bytes:
                    // Bytes become one hex literal: { 0x0A, 0xFF } gives 0x0AFF, and an empty
                    // array gives 0x.
                    return "0x" + BitConverter.ToString(bytes).Replace("-", string.Empty);
                case DateTime date:
                    // The fixed invariant pattern gives seven fraction digits, such as
                    // '2020-01-02T03:04:05.0000000', whatever the machine's culture.
                    return "'" + date.ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture) + "'";
                case DateTimeOffset offset:
                    return "'" + offset.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz", CultureInfo.InvariantCulture) + "'";
                case TimeSpan time:
                    return "'" + time.ToString("c", CultureInfo.InvariantCulture) + "'";
                case Guid guid:
                    return "'" + guid + "'";
                case string text:
                    // Quotes are doubled inside a Unicode literal, so O'Brien becomes N'O''Brien';
                    // the default case writes any other type's ToString text the same way.
                    return "N'" + text.Replace("'", "''") + "'";
                case double real:
                    return real.ToString("R", CultureInfo.InvariantCulture);
                case float single:
                    return single.ToString("R", CultureInfo.InvariantCulture);
                case IFormattable number:
                    return number.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return "N'" + value.ToString().Replace("'", "''") + "'";
            }
        }
    }
}
