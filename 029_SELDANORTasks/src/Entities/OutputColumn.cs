using System;

namespace SELDANOR.Tasks.Entities
{
    /// <summary>
    /// Implements the columns from the output
    /// </summary>
    public class OutputColumn
    {
        public string Name { get; set; }
        public string Expression { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// Represents the length of the output
        /// </summary>
        public int Length { get; set; }
        /// <summary>
        /// Represents the decimals of the output
        /// </summary>
        public int Decimals { get; set; }
        /// <summary>
        /// Represents the dbf type of the output
        /// </summary>
        public char DbfType { get; set; }
       
        public ColumnSettings ColumnSettings { get; set; }
    }
}
