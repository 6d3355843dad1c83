/*
 * Exposes SMTP settings for two mail accounts as static read-only properties, each read from the
 * configuration accessor by a fixed key on every access rather than cached once. The two nested
 * classes mirror each other property for property and differ only in their key prefix.
 * SettingVerifier.CheckEmails builds one SMTP client from each class. Because nothing is cached, a
 * configuration change is seen on the next property read.
 */
using SELDANOR.Common;
using SELDANOR.SAAS.Common.Configuration;

namespace SELDANOR.Deploy.Web.BL.Verification
{
    public class Constants
    {
        /// <summary>
        /// Settings for the default sender account; every key here shares the
        /// "SELDANOR.EmailSender.Default." prefix.
        /// </summary>
        public class EmailSender
        {
            /// <summary>
            /// Paired with Password into a NetworkCredential for the SMTP login in CheckEmails.
            /// </summary>
            public static string UserName
            {
                get
                {
                    return ConfigurationAccessorManager.GetConfiguration("SELDANOR.EmailSender.Default.EmailUsername");
                }
            }

            public static string Password
            {
                get
                {
                    return ConfigurationAccessorManager.GetConfiguration("SELDANOR.EmailSender.Default.EmailPassword");
                }
            }

            public static string Server
            {
                get
                {
                    return ConfigurationAccessorManager.GetConfiguration("SELDANOR.EmailSender.Default.SMTPServer");
                }
            }

            public static string EmailFrom
            {
                get
                {
                    return ConfigurationAccessorManager.GetConfiguration("SELDANOR.EmailSender.Default.EmailFrom");
                }
            }

            /// <summary>
            /// The stored text is converted with DataConverter, so what an absent or non-numeric
            /// value yields depends on that converter.
            /// </summary>
            public static int Port
            {
                get
                {
                    return DataConverter.ToInt32(ConfigurationAccessorManager.GetConfiguration("SELDANOR.EmailSender.Default.SMTPPort"));
                }
            }

            /// <summary>
            /// Converted from text the same way as Port; the result becomes SmtpClient.EnableSsl.
            /// </summary>
            public static bool SSL
            {
                get
                {
                    return DataConverter.ToBoolean(ConfigurationAccessorManager.GetConfiguration("SELDANOR.EmailSender.Default.UseSSL"));
                }
            }
        }

        /// <summary>
        /// Holds the same six properties as EmailSender, read from keys under the
        /// "SELDANOR.SAAS.Hire.Default." prefix; CheckEmails tests this account second.
        /// </summary>
        public class SaasHire
        {
            public static string UserName
            {
                get
                {
                    return ConfigurationAccessorManager.GetConfiguration("SELDANOR.SAAS.Hire.Default.EmailUsername");
                }
            }

            public static string Password
            {
                get
                {
                    return ConfigurationAccessorManager.GetConfiguration("SELDANOR.SAAS.Hire.Default.EmailPassword");
                }
            }

            public static string Server
            {
                get
                {
                    return ConfigurationAccessorManager.GetConfiguration("SELDANOR.SAAS.Hire.Default.SMTPServer");
                }
            }

            public static string EmailFrom
            {
                get
                {
                    return ConfigurationAccessorManager.GetConfiguration("SELDANOR.SAAS.Hire.Default.EmailFrom");
                }
            }

            public static int Port
            {
                get
                {
                    return DataConverter.ToInt32(ConfigurationAccessorManager.GetConfiguration("SELDANOR.SAAS.Hire.Default.SMTPPort"));
                }
            }

            public static bool SSL
            {
                get
                {
                    return DataConverter.ToBoolean(ConfigurationAccessorManager.GetConfiguration("SELDANOR.SAAS.Hire.Default.UseSSL"));
                }
            }
        }
    }
}
