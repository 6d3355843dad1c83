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
            if (IsHosted)
                return (HostingEnvironment.SiteName + HostingEnvironment.ApplicationVirtualPath).TrimEnd('/');
            return AppDomain.CurrentDomain.FriendlyName;
        }

        /// <summary>
        /// Whether this runs in an ASP.NET host. ".appDomain" is set only in ASP.NET domains; it is tested first because
        /// under Mono touching HostingEnvironment outside a web host starts HttpRuntime, which replaces the
        /// configuration system and empties AppSettings for the rest of the process.
        /// </summary>
        internal static bool IsHosted => AppDomain.CurrentDomain.GetData(".appDomain") != null && HostingEnvironment.IsHosted;
    }
}
