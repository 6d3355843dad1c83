/*
 * Adds request and deployment context to each log entry when the logger fires its BeforeAdd hook,
 * once Initialize has been called on the shared Instance. SetData reads the user and company id
 * through optional delegates, falls back to the HTTP context or the machine for request details,
 * and reads deployment ids from configuration. Each value is written through Log.SetProperty, and
 * BeforeLog then gets the entry. Any exception while gathering is swallowed, so logging itself
 * goes on.
 */
using SELDANOR.Common;
using SELDANOR.Logger;
using SELDANOR.Web;
using System;
using System.Web;

namespace SELDANOR.SAAS.Common
{
    /// <summary>
    /// Attaches base application settings to the Logger - call Initialize to setup
    /// </summary>
    public class LogAppender
    {
        /// <summary>
        /// Delegate for obtaining username.
        /// </summary>
        /// <value>The get username.</value>
        public Func<String> GetUsername { get; set; }
        /// <summary>
        /// Gets or sets the get company id.
        /// </summary>
        /// <value>The get company id.</value>
        public Func<Guid?> GetCompanyId { get; set; }

        /// <summary>
        /// Gets or sets a function called with the new LogItem before it is logged.
        /// </summary>
        /// <value>The action.</value>
        public Action<LogItem> BeforeLog { get; set; }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static LogAppender Instance
        {
            // The static field is filled by its own initializer, so the getter returns that one
            // object and the null fallback only guards it.
            get { return LogAppender.instance ?? (LogAppender.instance = new LogAppender()); }
        }

        WebApplication webApplication = new WebApplication();

        private LogAppender()
        {

        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Setting BeforeAdd replaces any earlier hook, and returning true lets every entry
            // through.
            SELDANOR.Logger.Log.BeforeAdd = (l) =>
            {
                this.SetData(l);
                return true;
            };
        }

        public void SetData(LogItem item)
        {
            // This check sits outside the try, and when it is true no properties are set and
            // BeforeLog is not called.
            if (BaseConfigurationAccessor.Get<bool>("SELDANOR.Log:DisableAdditionalData", false))
                return;

            try
            {
                var username = GetUsername != null ? GetUsername() : null;
                var companyid = GetCompanyId != null ? GetCompanyId() : null;

                // SERVER_NAME is used only while a handler is running and the variable is
                // non-blank; otherwise the machine name is used.
                if (HttpContext.Current != null
                    && HttpContext.Current.Handler != null
                    && !string.IsNullOrWhiteSpace(HttpContext.Current.Request.ServerVariables["SERVER_NAME"]))
                {
                    SELDANOR.Logger.Log.SetProperty("server", HttpContext.Current.Request.ServerVariables["SERVER_NAME"]);
                }
                else
                {
                    SELDANOR.Logger.Log.SetProperty("server", System.Environment.MachineName);
                }

                SELDANOR.Logger.Log.SetProperty("application", webApplication.GetName());
                SELDANOR.Logger.Log.SetProperty("user", username);

                // A null id and Guid.Empty both count as missing here, so the companyId query
                // value replaces either one.
                if (companyid.GetValueOrDefault() == Guid.Empty && HttpContext.Current != null
                    && HttpContext.Current.Handler != null && HttpContext.Current.Request != null 
                    && !string.IsNullOrWhiteSpace(HttpContext.Current.Request.QueryString["companyId"]))
                {
                    // A value that is not a GUID leaves the id as it was.
                    Guid parsedCompanyId;
                    if (Guid.TryParse(HttpContext.Current.Request.QueryString["companyId"], out parsedCompanyId))
                        companyid = parsedCompanyId;
                }

                SELDANOR.Logger.Log.SetProperty("companyid", companyid.ToString());

                if (HttpContext.Current != null && HttpContext.Current.Handler != null && HttpContext.Current.Request != null)
                {
                    SELDANOR.Logger.Log.SetProperty("requesturl", HttpContext.Current.Request.Url.ToString());
                    SELDANOR.Logger.Log.SetProperty("ip", HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"]);
                }else
                {
                    // Outside a request both properties are set to null.
                    SELDANOR.Logger.Log.SetProperty("requesturl", null);
                    SELDANOR.Logger.Log.SetProperty("ip", null);
                }

                var deployAppId = BaseConfigurationAccessor.Get("DEPLOY:ApplicationId", Guid.Empty);
                // An unset id reads as Guid.Empty and is logged as null, and likewise a server id
                // of 0.
                SELDANOR.Logger.Log.SetProperty("applicationId", deployAppId == Guid.Empty ? (Guid?)null : deployAppId);
                var deployCompId = BaseConfigurationAccessor.Get("DEPLOY:ComponentId", Guid.Empty);
                SELDANOR.Logger.Log.SetProperty("componentId", deployCompId == Guid.Empty ? (Guid?)null : deployCompId);
                var deployServerId = BaseConfigurationAccessor.Get("DEPLOY:ServerId", 0);
                SELDANOR.Logger.Log.SetProperty("serverId", deployServerId == 0 ? (int?)null : deployServerId);

                // The hook runs last, after all properties are set, and it gets the entry itself.
                if (BeforeLog != null)
                    BeforeLog(item);
            }
            catch
            {
            }
        }

        private static LogAppender instance = new LogAppender();
    }
}
