/*
 * A WebClient that keeps the cookies the server sets across its calls (form logins, sessions).
 */
using System;
using System.Net;

namespace SELDANOR.Web
{
    public class WebClientEx : WebClient
    {
        public CookieContainer CookieContainer { get; private set; } = new CookieContainer();

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            var http = request as HttpWebRequest;
            if (http != null)
                http.CookieContainer = CookieContainer;
            return request;
        }
    }
}
