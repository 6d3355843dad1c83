/*
 * One update with its publish timestamp, a comment and its per-component detail entries.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Projects.DM
{
    public class ProductUpdate
    {
        public DateTime PublishDate { get; set; }
        public string Comment { get; set; }
        public List<ProductUpdateDetail> ProductUpdateDetails { get; set; }
    }
}
