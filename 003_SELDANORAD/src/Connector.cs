using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Text;

namespace SELDANOR.AD
{
    public class Connector
    {
        public const string Prefix = "LDAP://";

        public string Domain { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// GetEntry applies this only when both a username and a password are available; otherwise
        /// it binds with the path alone.
        /// </summary>
        public AuthenticationTypes AuthenticationType { get; set; }

        /// <summary>
        /// Username and password default to null, so binds carry no explicit credentials unless a
        /// call supplies them.
        /// </summary>
        public Connector(string domain, string username = null, string password = null, AuthenticationTypes authenticationType = AuthenticationTypes.Secure)
        {
            Domain = domain;
            Username = username;
            Password = password;
            AuthenticationType = authenticationType;
        }

        /// <summary>
        /// Returns null when no user matches by cn or sAMAccountName. propertiesToLoad is added to
        /// the searcher only, and the returned entry is a fresh bind to the match's path.
        /// </summary>
        public DirectoryEntry GetUserEntry(string username, List<string> propertiesToLoad = null)
        {
            if (String.IsNullOrWhiteSpace(username))
            {
                throw new ArgumentNullException("username");
            }


            var objectEntry = GetObjectDistinguishedName(ObjectClass.User, username, propertiesToLoad);

            return objectEntry;
        }

        public void ChangeState(string username, bool enable)
        {
            var entry = GetUserEntry(username);
            if (entry == null)
            {
                throw new KeyNotFoundException(Static.Error_UserNotFound);
            }

            // If the attribute is unset, Convert.ToInt32 gives 0, so only the 0x2 bit can end up
            // set.
            var userAccountControl = Convert.ToInt32(entry.Properties["userAccountControl"].Value);

            // Bit 0x2 of userAccountControl marks the account disabled, and the other bits are
            // kept. For example, 514 (0x202) & ~0x2 gives 512 and enables the account, while 512 |
            // 0x2 gives 514 and disables it.
            if (enable)
            {
                entry.Properties["userAccountControl"].Value = (userAccountControl & ~0x2).ToString();
            }
            else
            {
                entry.Properties["userAccountControl"].Value = (userAccountControl | 0x2).ToString();
            }

            // Nothing reaches the directory until CommitChanges; Close then releases the bind.
            entry.CommitChanges();
            entry.Close();
        }

        public Dictionary<string, object> GetUserAttributes(string username, List<string> propertiesToLoad)
        {
            if (String.IsNullOrWhiteSpace(username))
            {
                throw new ArgumentNullException("username");
            }
            if (propertiesToLoad == null || !propertiesToLoad.Any())
            {
                throw new ArgumentException("propertiesToLoad must have at least one item.");
            }

            var entry = GetUserEntry(username, propertiesToLoad);
            if (entry == null)
            {
                throw new KeyNotFoundException(Static.Error_UserNotFound);
            }


            Dictionary<string, object> propertyValues = new Dictionary<string, object>();
            // Distinct keeps requested names unique. Properties with a null value are skipped, so
            // the result can hold fewer keys than were requested. Multi-valued attributes come
            // back as object[].
            foreach (string propertyName in propertiesToLoad.Distinct())
            {
                var pValue = entry.Properties[propertyName].Value;
                if (pValue != null)
                {
                    if (propertyValues.ContainsKey(propertyName))
                    {
                        propertyValues[propertyName] = pValue;
                    }
                    else
                    {
                        propertyValues.Add(propertyName, pValue);
                    }
                }
            }

            return propertyValues;
        }

        public void SetUserAttributes(string username, Dictionary<string, object> attributes)
        {
            if (String.IsNullOrWhiteSpace(username))
            {
                throw new ArgumentNullException("username");
            }

            // This returns before the user lookup, so an empty dictionary never reports a missing
            // user.
            if (attributes == null || !attributes.Any())
            {
                // nothing to do if the attributes collection is not specified
                return;
            }

            var entry = GetUserEntry(username, null);
            if (entry == null)
            {
                throw new KeyNotFoundException(Static.Error_UserNotFound);
            }


            foreach (var key in attributes.Keys)
            {
                // Clearing first replaces existing values instead of appending to them. A null
                // value therefore leaves the attribute removed.
                entry.Properties[key].Clear();
                var attributeValue = attributes[key];
                if (attributeValue != null)
                {
                    entry.Properties[key].Add(attributeValue);
                }
            }

            entry.CommitChanges();
            entry.Close();
        }

        public bool Authenticate(string username, string password)
        {
            if (String.IsNullOrWhiteSpace(username))
            {
                throw new ArgumentNullException("username");
            }
            // This early return matters because GetEntry would replace a blank password with the
            // stored Password and test the wrong credentials.
            if (String.IsNullOrWhiteSpace(password))
            {
                return false;
            }

            var result = false;

            try
            {
                var entry = GetEntry(null, username, password);
                if (entry == null)
                {
                    return false;
                }

                // Building a DirectoryEntry does not contact the server. RefreshCache forces the
                // bind, so bad credentials throw here and the empty catch turns that into false.
                entry.RefreshCache();
                result = true;
            }
            catch
            {
                ;
            }


            return result;
        }

        public void CreateUserAccount(string username, string password)
        {
            DirectoryEntry defaultOu = GetEntry(null, null, null);
            // The account is created directly under the domain root, with the relative name "CN="
            // plus the username.
            DirectoryEntry user = defaultOu.Children.Add("CN=" + username, "user");
            user.Properties["samAccountName"].Value = username;
            // The object must be committed before SetPassword can be invoked on it, and the second
            // commit saves the state after the password call.
            user.CommitChanges();
            user.Invoke("SetPassword", new object[] { password });
            user.CommitChanges();
            defaultOu.Close();
            user.Close();
        }

        public void DeleteUser(string username)
        {
            var u = GetUserEntry(username, null);

            if (u == null)
            {
                throw new KeyNotFoundException(Static.Error_UserNotFound);
            }

            var directoryEntry = u.Parent;
            // Removal is done through the parent container, and the parent's commit applies it.
            directoryEntry.Children.Remove(u);
            directoryEntry.CommitChanges();
            directoryEntry.Close();
        }

        public bool IsMemberOfGroup(string username, string groupName)
        {
            var entry = GetObjectDistinguishedName(ObjectClass.User, username, null);
            if (entry == null)
            {
                return false;
            }

            var prop = entry.Properties["memberOf"];
            if (prop.Value == null)
            {
                return false;
            }

            // A single memberOf value is a plain object and several values form an object[]. The
            // ?? operator turns both shapes into an array.
            var membersOf = prop.Value as object[] ?? new object[] { prop.Value };
            if (membersOf == null || !membersOf.Any())
            {
                return false;
            }

            // The check is a case-insensitive substring test on each group DN. For example,
            // "CN=Sales,OU=Groups,DC=x" matches groupName "Sales" because it contains "CN=Sales,".
            return membersOf.Any(el => el.ToString().IndexOf("CN=" + groupName + ",", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public OrganizationalUnitStore GetOrganizationalUnits()
        {
            var entry = GetEntry(null, null, null);
            DirectorySearcher mySearcher = null;

            OrganizationalUnitStore currStore = new OrganizationalUnitStore();

            try
            {
                mySearcher = new DirectorySearcher(entry);
                mySearcher.Filter = "(objectCategory=organizationalUnit)";
                SearchResultCollection syncResultsCollection = mySearcher.FindAll();
                if (syncResultsCollection == null || syncResultsCollection.Count == 0)
                {
                    // An empty search gives null rather than an empty store.
                    return null;
                }

                foreach (SearchResult result in syncResultsCollection)
                {
                    string displayName = result.Properties["name"][0].ToString();
                    string ouPath = result.GetDirectoryEntry().Path;
                    string parentPath = result.GetDirectoryEntry().Parent.Path;

                    // Each OU goes into its parent's nested store, which is created on first use.
                    // If the parent has not been added yet, for example because the search
                    // returned the child first, the OU lands at the top level.
                    var parentOu = currStore.GetByPath(parentPath);
                    if (parentOu != null && parentOu.OrganizationalUnitStore == null)
                    {
                        parentOu.OrganizationalUnitStore = new OrganizationalUnitStore();
                    }
                    var store = parentOu != null ? parentOu.OrganizationalUnitStore : currStore;

                    var newOu = new OrganizationalUnit(displayName);
                    store.Add(ouPath, newOu);
                }
            }
            finally
            {
                if (mySearcher != null)
                {
                    mySearcher.Dispose();
                }

                entry.Close();
                entry.Dispose();
            }

            return currStore;
        }

        public List<User> GetUsers()
        {
            List<string> properties = new List<string> { "sAMAccountName", "description", "mail" };

            var results = this.GetAllUsersEntries(properties);
            if (results == null)
            {
                return null;
            }

            // The list is created lazily, so the method returns null when the search has no
            // results.
            List<User> users = null;
            foreach (var r in results)
            {
                // Each result is bound again by its path, which is one extra directory bind per
                // user.
                var entry = GetEntry(((SearchResult)r).Path);

                var user = new User
                {
                    SamAccountName = entry.Properties["sAMAccountName"].Value?.ToString(),
                    Description = entry.Properties["description"].Value?.ToString(),
                    Email = entry.Properties["mail"].Value?.ToString()
                };
                if (users == null)
                {
                    users = new List<User>();
                }
                users.Add(user);
            }

            return users;
        }

        public SearchResultCollection GetAllUsersEntries(List<string> propertiesToLoad = null)
        {
            DirectoryEntry domain = GetEntry(null, null, null);

            using (DirectorySearcher ds = new DirectorySearcher(domain))
            {
                // Computer objects also carry objectClass=user, so they must be excluded
                // explicitly.
                ds.Filter = "(&(objectClass=user)(!(objectClass=computer)))";

                if (propertiesToLoad != null && propertiesToLoad.Any())
                {
                    foreach (var prop in propertiesToLoad)
                    {
                        ds.PropertiesToLoad.Add(prop);
                    }
                }

                return ds.FindAll();
            }
        }

        private DirectoryEntry GetEntry(string path = null, string username = null, string password = null)
        {
            // Each blank argument falls back to the instance's value; for example, a null password
            // becomes this.Password.
            if (String.IsNullOrWhiteSpace(path))
            {
                path = Prefix + this.Domain;
            }
            if (String.IsNullOrWhiteSpace(username))
            {
                username = this.Username;
            }
            if (String.IsNullOrWhiteSpace(password))
            {
                password = this.Password;
            }

            DirectoryEntry dirEntry = null;
            // Explicit credentials are used only when both values end up non-blank; otherwise the
            // path-only constructor uses the caller's own security context.
            if (!String.IsNullOrWhiteSpace(username) && !String.IsNullOrWhiteSpace(password))
            {
                dirEntry = new DirectoryEntry(path, username, password, this.AuthenticationType);
            }
            else
            {
                dirEntry = new DirectoryEntry(path);
            }


            return dirEntry;
        }

        /// <summary>
        /// Returns the matching object's DirectoryEntry, not a name, or null when nothing matches.
        /// The root entry is closed in finally on both paths.
        /// </summary>
        private DirectoryEntry GetObjectDistinguishedName(ObjectClass objectClass, string objectName, List<string> propertiesToLoad = null)
        {
            DirectoryEntry objectEntry = null;
            DirectoryEntry entry = GetEntry(null, null, null);

            try
            {
                using (DirectorySearcher objSearcher = new DirectorySearcher(entry))
                {
                    // Escaping stops characters in the name from changing the filter. For example,
                    // "a*b" becomes "a\2ab" and is matched literally instead of as a wildcard.
                    var escapedName = EscapeFilterValue(objectName);

                    // There is no default case, so any other value leaves the searcher's default
                    // filter in place.
                    switch (objectClass)
                    {
                        case ObjectClass.User:
                            objSearcher.Filter = "(&(objectClass=user)(!(objectClass=computer))(|(cn=" + escapedName + ")(sAMAccountName=" + escapedName + ")))";
                            break;
                        case ObjectClass.Group:
                            objSearcher.Filter = "(&(objectClass=group)(|(cn=" + escapedName + ")(distinguishedName=" + escapedName + ")))";
                            break;
                        case ObjectClass.Computer:
                            objSearcher.Filter = "(&(objectClass=computer)(|(cn=" + escapedName + ")(distinguishedName=" + escapedName + ")))";
                            break;
                    }

                    if (propertiesToLoad != null && propertiesToLoad.Any())
                    {
                        foreach (var prop in propertiesToLoad)
                        {
                            objSearcher.PropertiesToLoad.Add(prop);
                        }
                    }

                    // FindOne takes only the first match, so a name that matches several objects
                    // resolves to one of them.
                    var searchResults = objSearcher.FindOne();
                    if (searchResults == null)
                    {
                        return null;
                    }


                    objectEntry = GetEntry(searchResults.Path);
                }
            }
            finally
            {
                if (entry != null)
                {
                    entry.Close();
                    entry.Dispose();
                }
            }

            

            return objectEntry;
        }

        /// <summary>
        /// Replaces each of the five filter-special characters with a backslash and its two-digit
        /// hex code; null passes through. For example, "J(ohn)" becomes "J\28ohn\29".
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (value == null)
            {
                return null;
            }

            var builder = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\':
                        builder.Append("\\5c");
                        break;
                    case '*':
                        builder.Append("\\2a");
                        break;
                    case '(':
                        builder.Append("\\28");
                        break;
                    case ')':
                        builder.Append("\\29");
                        break;
                    case '\0':
                        builder.Append("\\00");
                        break;
                    default:
                        builder.Append(c);
                        break;
                }
            }

            return builder.ToString();
        }
    }
}
