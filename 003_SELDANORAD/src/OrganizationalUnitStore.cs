/*
 * Holds a tree of organizational units, keyed by LDAP path, in which each unit may carry its own
 * nested store. GetByPath checks the current level's keys first and then searches each child store
 * depth-first.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.AD
{
    public class OrganizationalUnitStore : Dictionary<string, OrganizationalUnit>
    {
        /// <summary>
        /// Returns the first match found, or null for a blank or unknown path.
        /// </summary>
        public OrganizationalUnit GetByPath(string path)
        {
            if (String.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            if (this.ContainsKey(path))
            {
                return this[path];
            }
            else
            {
                foreach (var item in this.Values)
                {
                    var result = item.OrganizationalUnitStore != null ? item.OrganizationalUnitStore.GetByPath(path) : null;
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }
    }
}
