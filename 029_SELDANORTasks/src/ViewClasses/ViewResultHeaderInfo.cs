/*
 * A list of column headers that can also be looked up by column name.
 */
using System.Collections.Generic;
using System.Linq;

namespace SELDANOR.Tasks.ViewClasses
{
    public class ViewResultHeaderInfo : List<ViewResultModelHeader>
    {
        public ViewResultHeaderInfo() { }

        public ViewResultHeaderInfo(List<ViewResultModelHeader> initialList)
        {
            if (initialList != null)
            {
                AddRange(initialList);
            }
        }

        /// <summary>
        /// Returns the first header whose ColumnName equals the name exactly (case-sensitive), or
        /// null if none matches; later duplicates are never returned.
        /// </summary>
        public ViewResultModelHeader this[string columnName]
        {
            get
            {
                return this.FirstOrDefault(c => c.ColumnName == columnName);
            }
        }
    }
}
