using SELDANOR.Logger;
using System;
using System.Net;
using System.Text;

namespace SELDANOR.Deploy.Soldavik
{
    public static class RequestHelper
    {
        /// <summary>
        /// GET of the url; the response body, or null when the request fails.
        /// </summary>
        public static string Get(string url)
        {
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    return client.DownloadString(url);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return null;
            }
        }
    }
}
