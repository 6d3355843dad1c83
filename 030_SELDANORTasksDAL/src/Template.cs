/*
 * Entity holding template content and a footer, keyed by a Guid. It reaches its records through
 * the TemplateRecord link collection.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.DAL
{
    public class Template
    {
        public Template()
        {
            // The link collection starts empty, so records can be attached to a new Template
            // without a null check.
            this.TemplateRecords = new HashSet<TemplateRecord>();
        }
    
        public System.Guid Id { get; set; }
        public string TemplateContent { get; set; }
        public string Footer { get; set; }
    
        public virtual ICollection<TemplateRecord> TemplateRecords { get; set; }
    }
}
