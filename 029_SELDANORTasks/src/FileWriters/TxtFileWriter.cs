using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SELDANOR.Tasks.Export;

namespace SELDANOR.Tasks.FileWriters
{
    /// <summary>
    /// One line of a text file, as column values.
    /// </summary>
    public class FileRow : List<string>
    {
    }

    /// <summary>
    /// Writes rows to a text/CSV file: delimited, or padded to the fixed lengths of the output.
    /// </summary>
    public class TxtFileWriter
    {
        private readonly FileRequestOutput output;
        private readonly int[] lengths;
        private StreamWriter writer;

        public TxtFileWriter(string path, FileRequestOutput output)
        {
            this.output = output;
            if (output.FixedLength && !string.IsNullOrWhiteSpace(output.Lengths))
            {
                lengths = output.Lengths.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(l => int.Parse(l.Trim())).ToArray();
            }

            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            writer = new StreamWriter(path, false, new UTF8Encoding(false));
        }

        /// <summary>
        /// Writes a row; unformatted rows (template lines) are written as they are.
        /// </summary>
        public void WriteRow(FileRow row, bool format)
        {
            if (!format)
            {
                writer.WriteLine(string.Concat(row));
                return;
            }

            var values = row.Select(v => v ?? string.Empty).ToList();
            if (lengths != null)
            {
                for (int i = 0; i < values.Count && i < lengths.Length; i++)
                {
                    values[i] = values[i].Length > lengths[i] ? values[i].Substring(0, lengths[i]) : values[i].PadRight(lengths[i]);
                }
                writer.WriteLine(string.Join(output.ColumnDelimiter ?? string.Empty, values));
            }
            else
            {
                writer.WriteLine(string.Join(output.ColumnDelimiter ?? ",", values));
            }
        }

        public void Close()
        {
            if (writer != null)
            {
                writer.Dispose();
                writer = null;
            }
        }
    }
}
