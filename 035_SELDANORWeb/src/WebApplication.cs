/*
 * The running web application (or, outside IIS, the program).
 */
using System;
using System.Web.Hosting;

namespace SELDANOR.Web
{
    public class WebApplication
    {
        /// <summary>
        /// The IIS site name plus virtual path ("Default Web Site/Deploy"); outside a web host the
        /// application domain's name.
        /// </summary>
        public string GetName()
        {
            if (HostingEnvironment.IsHosted)
                return (HostingEnvironment.SiteName + HostingEnvironment.ApplicationVirtualPath).TrimEnd('/');
            return AppDomain.CurrentDomain.FriendlyName;
        }
    }
}
