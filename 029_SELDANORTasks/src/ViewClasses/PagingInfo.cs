/*
 * Holds paging numbers for a result: total item count, page size and current page.
 */
namespace SELDANOR.Tasks.ViewClasses
{
    #region PagingInfo

    public class PagingInfo
    {
        public int TotalItems { get; set; }

        public int ItemsPerPage { get; set; }

        public int CurrentPage { get; set; }
    }

    #endregion
}
