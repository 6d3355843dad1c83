/*
 * Joins pairs into name=value text separated by &, URL-encoding the values (WebUtility: under Mono
 * HttpUtility starts System.Web's runtime, which empties AppSettings) but not the names; the order
 * follows the dictionary's enumeration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace SELDANOR.Common.Extensions
{
    public static class DictionaryExtensions
    {
        public static string ToQueryString(this Dictionary<string, string> parameters)
        {
            return string.Join("&", parameters.Keys.Select(name => name + "=" + WebUtility.UrlEncode(parameters[name])).ToArray());
        }
    }
}
