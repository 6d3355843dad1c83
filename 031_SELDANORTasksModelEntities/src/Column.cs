using System;

namespace SELDANOR.Tasks.Model.Entities
{
    public class Column
    {
        /// <summary>
        /// Schema database column identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Schema database column name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Schema database column alias.
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// Schema database column name type.
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// Schema database column index.
        /// </summary>
        public Nullable<int> Index { get; set; }

        /// <summary>
        /// Schema database column is require.
        /// </summary>
        public Nullable<bool> Required { get; set; }

        /// <summary>
        /// Schema database column scale.
        /// </summary>
        public Nullable<int> Scale { get; set; }

        /// <summary>
        /// Schema database column precision.
        /// </summary>
        public Nullable<int> Precision { get; set; }

        /// <summary>
        /// Schema database column is cnp.
        /// </summary>
        public Nullable<bool> ValidateCnp { get; set; }

        /// <summary>
        /// Mathematical expression which converts the schema database column into another.
        /// </summary>
        public string Expression { get; set; }

        /// <summary>
        /// Schema database column date format.
        /// </summary>
        public string DateFormat { get; set; }

        /// <summary>
        /// Schema database column group separator.
        /// </summary>
        public string GroupSeparator { get; set; }

        /// <summary>
        /// Schema database column decimal separator.
        /// </summary>
        public string DecimalSeparator { get; set; }
    }
}
