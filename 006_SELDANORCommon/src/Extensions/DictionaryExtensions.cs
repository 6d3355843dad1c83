/*
 * Joins pairs into name=value text separated by &, URL-encoding the values with HttpUtility but
 * not the names; the order follows the dictionary's enumeration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELDANOR.Common.Extensions
{
    public static class DictionaryExtensions
    {
        public static string ToQueryString(this Dictionary<string, string> parameters)
        {
            return string.Join("&", parameters.Keys.Select(name => name + "=" + HttpUtility.UrlEncode(parameters[name])).ToArray());
        }
    }
}
