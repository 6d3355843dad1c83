/*
 * Provider entity: an Id and a Name, plus its database calls, a collection the constructor starts
 * as an empty HashSet.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.DAL
{
    public class Provider
    {
        public Provider()
        {
            this.DatabaseCalls = new HashSet<DatabaseCall>();
        }

        public System.Guid Id { get; set; }
        public string Name { get; set; }

        public virtual ICollection<DatabaseCall> DatabaseCalls { get; set; }
    }
}
