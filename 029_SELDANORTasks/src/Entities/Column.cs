using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace SELDANOR.Tasks.Entities
{
    /// <summary>
    /// Implements a Column
    /// </summary>
    public class Column
    {
        /// <summary>
        /// Represents the name of the column
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Represents the alias of the column
        /// </summary>
        public string Alias { get; set; }
        /// <summary>
        /// Represents the type of the data from the defined column
        /// </summary>
        public DbType Type { get; set; }
        /// <summary>
        /// Represents whether the data in defined column is mandatory
        /// </summary>
        public bool IsRequired { get; set; }
        /// <summary>
        /// Represents what default value should be in defined column (empty in inexisted)
        /// </summary>
        public string DefaultValue { get; set; }
        /// <summary>
        /// Represents what values could be present in defined column
        /// </summary>
        public List<string> AllowedValues { get; set; }
        /// <summary>
        /// Represents the minimum value in defined column
        /// </summary>
        public decimal? Minimum { get; set; }
        /// <summary>
        /// Represents the maximum value in defined column
        /// </summary>
        public decimal? Maximum { get; set; }
        /// <summary>
        /// Represents the maximum lenght of data in defined column
        /// </summary>
        public int? MaxLength { get; set; }
        /// <summary>
        /// Represents the precision of data in defined column
        /// </summary>
        public int? Precision { get; set; }
        /// <summary>
        /// Represents the scale of data in defined column
        /// </summary>
        public int? Scale { get; set; }
        /// <summary>
        /// Represents Xml Path for external Xml
        /// </summary>
        public string XPath { get; set; }
        /// <summary>
        /// Represents checkig if CNP is the same as Birthdate and Sex if those are defined in the same dataset
        /// </summary>
        public bool ValidateCNP { get; set; }

        /// <summary>
        /// Contains the index from the specific xml node used and displayed for the column in the list
        /// </summary>
        public int? Index { get; set; }
    }

}
