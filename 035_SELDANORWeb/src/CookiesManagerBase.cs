/*
 * Reads and writes cookies of the current HTTP request/response.
 */
using System;
using System.Web;
using Newtonsoft.Json;

namespace SELDANOR.Web
{
    public class CookiesManagerBase
    {
        /// <summary>
        /// Sends the cookie with the response (a session cookie when expires is null); later reads
        /// in the same request see the new value.
        /// </summary>
        public void SetValue(string key, string value, DateTime? expires)
        {
            var cookie = new HttpCookie(key, value);
            if (expires.HasValue)
                cookie.Expires = expires.Value;
            HttpContext.Current.Response.Cookies.Set(cookie);
            HttpContext.Current.Request.Cookies.Set(cookie);
        }

        /// <summary>
        /// The cookie's value from the request; null when there is none.
        /// </summary>
        public string GetValue(string key)
        {
            var cookie = HttpContext.Current.Request.Cookies.Get(key);
            return cookie == null ? null : cookie.Value;
        }

        /// <summary>
        /// The cookie's value read as JSON; default(T) when there is none.
        /// </summary>
        public T GetValueSerialized<T>(string key)
        {
            var value = GetValue(key);
            return string.IsNullOrEmpty(value) ? default(T) : JsonConvert.DeserializeObject<T>(value);
        }

        /// <summary>
        /// Tells the browser to drop the cookie (an expired copy) and forgets it for this request.
        /// </summary>
        public void Remove(string key)
        {
            HttpContext.Current.Response.Cookies.Set(new HttpCookie(key, "") { Expires = DateTime.Now.AddDays(-1) });
            HttpContext.Current.Request.Cookies.Remove(key);
        }
    }
}
