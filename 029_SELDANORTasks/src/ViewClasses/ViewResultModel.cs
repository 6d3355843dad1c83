/*
 * Result shapes for a view query: ViewResultModel pairs a header list with rows stored as object
 * arrays, and the paginated subclass adds request and view ids plus paging info.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.ViewClasses
{
    public class PaginatedViewResultModel : ViewResultModel
    {
        public Guid RequestId { get; set; }

        public Guid ViewId { get; set; }

        /// <summary>
        /// PagingInfo starts as an empty instance so callers can set its fields directly; Header
        /// and Data stay null until assigned.
        /// </summary>
        public PaginatedViewResultModel()
        {
            // set default value
            this.PagingInfo = new PagingInfo();
        }

        public PagingInfo PagingInfo { get; set; }
    }

    public class ViewResultModel
    {
        public ViewResultModel() {}

        public ViewResultHeaderInfo Header { get; set; }

        public List<object[]> Data { get; set; }
    }

    public class ViewResultModelHeader
    {
        public string ColumnName { get; set; }

        public string DataType { get; set; }

        public int? DecimalsNumber { get; set; }
    }
}
