/*
 * Query-string helpers for HTTP calls.
 */
using System;
using System.Collections.Specialized;
using System.Linq;

namespace SELDANOR.Web.Extensions
{
    public static class QueryStringExtensions
    {
        /// <summary>
        /// "a=1&b=x%20y": names and values URL-encoded, a name with several values repeated.
        /// </summary>
        public static string ToQueryString(this NameValueCollection parameters)
        {
            return string.Join("&", parameters.AllKeys.SelectMany(key => (parameters.GetValues(key) ?? new string[] { null })
                .Select(value => Uri.EscapeDataString(key ?? "") + "=" + Uri.EscapeDataString(value ?? ""))));
        }

        /// <summary>
        /// The URI with the query string appended to any query it already has.
        /// </summary>
        public static Uri AddQueryString(this Uri uri, string queryString)
        {
            if (string.IsNullOrEmpty(queryString))
                return uri;
            var builder = new UriBuilder(uri);
            var query = builder.Query.TrimStart('?');
            builder.Query = string.IsNullOrEmpty(query) ? queryString.TrimStart('?') : query + "&" + queryString.TrimStart('?');
            return builder.Uri;
        }
    }
}
