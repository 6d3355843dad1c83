/*
 * Holds one result table in a string-only tree: a header listing the column names and a body of
 * rows, each row a list of text fields.
 */
using System.Collections.Generic;

namespace SELDANOR.Tasks.Database
{
    /// <summary>
    /// The rows a database operation returned, kept for later operations (Email, ExecuteCondition).
    /// </summary>
    public class DataSetResponse
    {
        public DataSet DataSet { get; set; }
    }

    public class DataSet
    {
        public Header Header { get; set; }

        public Body Body { get; set; }
    }

    public class Header
    {
        public List<Column> Columns { get; set; }
    }

    public class Body
    {
        public List<Row> Rows { get; set; }
    }

    public class Column
    {
        public string Name { get; set; }
    }

    public class Row
    {
        /// <summary>
        /// Fields line up with Header.Columns by position, not by name.
        /// </summary>
        public List<Field> Fields { get; set; }
    }

    public class Field
    {
        public string Value { get; set; }
    }
}
