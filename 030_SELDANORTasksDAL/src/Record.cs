/*
 * Record entity: an Id and text Content, plus its template links, a collection the constructor
 * starts as an empty HashSet.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.DAL
{
    public class Record
    {
        public Record()
        {
            this.TemplateRecords = new HashSet<TemplateRecord>();
        }

        public System.Guid Id { get; set; }
        public string Content { get; set; }

        public virtual ICollection<TemplateRecord> TemplateRecords { get; set; }
    }
}
