/*
 * Carries a request for one page of a view: view id, page index and size, parameter values keyed
 * by Guid, and application id.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.ViewClasses
{
    #region ViewRequest

    public class ViewRequest
    {
        public Guid ViewId { get; set; }

        public int PageIndex { get; set; }

        public int PageSize { get; set; }

        public Dictionary<Guid, object> Parameters { get; set; }

        public Guid ApplicationId { get; set; }
    }

    #endregion
}
