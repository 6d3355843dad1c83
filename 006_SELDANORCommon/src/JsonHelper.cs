/*
 * Re-indents a JSON object string through Newtonsoft's JObject, returning an empty string for null
 * or blank input.
 */
using Newtonsoft.Json.Linq;
using SELDANOR.Common.Extensions;

namespace SELDANOR.Common
{
    /// <summary>
    /// http://stackoverflow.com/questions/4580397/json-formatter-in-c
    /// </summary>
    public static class JsonHelper
    {
        public static string PrettyPrintJson(this string json)
        {
            if (json.IsNullOrWhiteSpace())
            {
                return string.Empty;
            }

            // A top-level array or malformed text makes JObject.Parse throw.
            dynamic parsedJson = JObject.Parse(json);
            return parsedJson.ToString();
        }
    }
}
