/*
 * Checks one profile setting at a time, reports each outcome through
 * ProfileSettingsHubCommunicator and returns whether it passed. VerifySetting picks a local check
 * by the setting's numeric type code. Everything else, including settings with no type, goes to a
 * remote service that returns its own list of messages. The local checks cover fixed values,
 * reachable HTTP endpoints, opening a SQL connection and evaluating a numeric expression.
 * CheckEmails separately sends a test mail through each configured SMTP account.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Mail;
using NCalc;
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikService;
using SELDANOR.Logger;
using SELDANOR.Platform.Entities.Deployment.Requests;
using SELDANOR.Platform.Entities.SettingsVerification;
using SELDANOR.Web;

namespace SELDANOR.Deploy.Web.BL.Verification
{
    public class SettingVerifier
    {
        /// <summary>
        /// Dispatches on setting.Type; a null type or a code matching none of the five cases falls
        /// through to CheckSettingOnAgents, and only then is the connection argument used.
        /// ManualConfig is accepted without any check or hub message.
        /// </summary>
        public bool VerifySetting(ProfileSetting setting, ConnectionData connection)
        {
            if (setting.Type != null)
            {
                switch (setting.Type)
                {
                    case (int)ProfileSettingType.Constant:
                        return CheckConstant(setting);
                    case (int)ProfileSettingType.HttpCall:
                        return CheckHttpCall(setting);
                    case (int)ProfileSettingType.SqlStatement:
                        return CheckSqlConnection(setting);
                    case (int)ProfileSettingType.ManualConfig:
                        return true;
                    case (int)ProfileSettingType.NumericVlaue:
                        return CheckNumeric(setting);
                }
            }
            return CheckSettingOnAgents(setting, connection);
        }

        /// <summary>
        /// Success means the connection string in setting.Value could be opened; the using block
        /// closes the connection at once. Any exception, including one from a malformed string,
        /// becomes the generic error message and a false result.
        /// </summary>
        public bool CheckSqlConnection(ProfileSetting setting)
        {
            var message = "Connection made successfully";
            var logEntryType = LogEntryTypes.Info;
            try
            {
                using (var sqlConn = new SqlConnection(setting.Value))
                {
                    sqlConn.Open();
                }
            }
            catch (Exception e)
            {
                ProfileSettingsHubCommunicator.Instance.SendMessage(setting.Name, "Sql Connection failed.", LogEntryTypes.Error);
                return false;
            }
            ProfileSettingsHubCommunicator.Instance.SendMessage(setting.Name, message, logEntryType);
            return true;
        }

        private bool CheckNumeric(ProfileSetting setting)
        {
            var message = "Success";
            var logEntryType = LogEntryTypes.Info;
                // No expression means nothing to test, so the setting passes with "Success".
                if (string.IsNullOrEmpty(setting.ValidationExpression))
                {
                    ProfileSettingsHubCommunicator.Instance.SendMessage(setting.Name, message, logEntryType);
                    return true;
                }
                var function = new NCalc.Expression(setting.ValidationExpression);
                // The expression sees the setting value as parameter X; for example "X > 0 and X <
                // 100" with Value "42" gives X = 42 and evaluates true.
                function.Parameters["X"] = DataConverter.ToInt32(setting.Value);

                var valid = true;
                // Evaluate must produce a bool, since the unboxing cast throws for any other
                // result type.
                if (!(bool)function.Evaluate())
                {
                    message = "Did not pass verification";
                    logEntryType = LogEntryTypes.Error;
                    valid = false;
                }

                ProfileSettingsHubCommunicator.Instance.SendMessage(setting.Name, message, logEntryType);
                return valid;

        }
        /// <summary>
        /// Copies the setting and its connection details into a request for
        /// DeployMasterServiceClient and relays every returned message to the hub under the
        /// setting's name. The result is false if any message has type Error. Warnings and infos
        /// leave it true, and an empty list also yields true.
        /// </summary>
        private bool CheckSettingOnAgents(ProfileSetting setting, ConnectionData connection)
        {
            var result = true;
            var soldavikSetting = new VerifySettingsRequest()
            {
                ValidationExpression = setting.ValidationExpression,
                Name = setting.Name,
                Value = setting.Value,
                ConnectionData = new ConnectionData()
                {
                    Database = connection.Database,
                    Instance = connection.Instance,
                    Password = connection.Password,
                    Username = connection.Username
                },
                Type = (ProfileSettingType)setting.Type.GetValueOrDefault(),
            };
            var messages = new List<VerificationMessage>();
            // UsingServiceClient.Do runs the call on the given client; messages stays an empty
            // list unless the callback assigns it.
            UsingServiceClient.Do<DeployMasterServiceClient>(new DeployMasterServiceClient(), client =>
            {
                messages = client.CheckSetting(soldavikSetting).ToList();
                
            }); 

            foreach (var verificationMessage in messages)
            {
                ProfileSettingsHubCommunicator.Instance.SendMessage(setting.Name, verificationMessage.Message,verificationMessage.Type);
                if (verificationMessage.Type == LogEntryTypes.Error) result = false;

            }
            return result;
        }

        private bool CheckConstant(ProfileSetting setting)
        {
            var valid = true;
            var message = "Success";
            var logEntryType = LogEntryTypes.Info;

            // A missing value is an error, while a value that differs from VerificationValue is
            // only a warning, yet both return false.
            if (setting.Value == null)
            {
                message = "Constant setting missing";
                logEntryType = LogEntryTypes.Error;
                valid = false;
            }
            else if (setting.Value != setting.VerificationValue)
            {
                message = "Constant setting is not the same as in the default database";
                logEntryType = LogEntryTypes.Warning;
                valid = false;
            }

            ProfileSettingsHubCommunicator.Instance.SendMessage(setting.Name, message, logEntryType);
            return valid;
        }

        private bool CheckHttpCall(ProfileSetting setting)
        {
            // An empty or missing URL returns false without sending any hub message, as does a URL
            // that is not absolute further down.
            if (setting == null || string.IsNullOrWhiteSpace(setting.Value))
            {
                return false;
            }
            var url = setting.Value;
            if (url.EndsWith("/"))
            {
                url = url.Substring(0, url.Length - 1);
            }
            if (url.EndsWith("/api"))
            {
                url = url.Substring(0, url.Length - 3);
            }

            Uri uri = null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return false;
            }

            var httpRequest = WebRequest.Create(url) as HttpWebRequest;
            httpRequest.Method = "GET";
            
            // A null from GetResponseWithoutException is reported as no response; any non-null
            // response is read for its status code.
            var httpResponse = httpRequest.GetResponseWithoutException() as HttpWebResponse; 
            if (httpResponse == null)
            {
                ProfileSettingsHubCommunicator.Instance.SendMessage(setting.Name, "Http call did not return",
                    LogEntryTypes.Error);
                return false;
            }
            // Only 200 OK counts as success; any other status is reported with its name, for
            // example "Http call returned with error NotFound".
            if (httpResponse.StatusCode == HttpStatusCode.OK)
            {
                ProfileSettingsHubCommunicator.Instance.SendMessage(setting.Name, "Success",
                    LogEntryTypes.Info);
                httpResponse.Close();
                return true;
            }
            httpResponse.Close();
            ProfileSettingsHubCommunicator.Instance.SendMessage(setting.Name, "Http call returned with error " + httpResponse.StatusCode, LogEntryTypes.Error);
            return false;
        }

        /// <summary>
        /// Sends a test mail through the EmailSender account, then the SaasHire account, each from
        /// its EmailFrom address to itself with subject "Test" and an empty body. A failure on the
        /// first account returns false before the second is tried, so true requires both sends to
        /// succeed.
        /// </summary>
        public bool CheckEmails()
        {
            var networkCredentialClient = new NetworkCredential(Constants.EmailSender.UserName, Constants.EmailSender.Password);
            var client = new SmtpClient(Constants.EmailSender.Server, Constants.EmailSender.Port);
            client.EnableSsl = Constants.EmailSender.SSL;

            // Default Windows credentials are turned off so the configured user name and password
            // are used for SMTP authentication.
            client.UseDefaultCredentials = false;
            client.Credentials = networkCredentialClient;

            try
            {
                client.Send(Constants.EmailSender.EmailFrom, Constants.EmailSender.EmailFrom, "Test", string.Empty);
            }

            catch (Exception ex)
            {
                ProfileSettingsHubCommunicator.Instance.SendMessage("EmailSender email test", "Email failed to send.", LogEntryTypes.Error);
                return false;
            }
            ProfileSettingsHubCommunicator.Instance.SendMessage("EmailSender email test", "Email sent successfully.", LogEntryTypes.Success);

            // A new credential and client are built from the SaasHire settings in the same way as
            // for the first account.
            networkCredentialClient = new NetworkCredential(Constants.SaasHire.UserName, Constants.SaasHire.Password);
            client = new SmtpClient(Constants.SaasHire.Server, Constants.SaasHire.Port);
            client.EnableSsl = Constants.SaasHire.SSL;

            client.UseDefaultCredentials = false;
            client.Credentials = networkCredentialClient;

            try
            {
                client.Send(Constants.SaasHire.EmailFrom, Constants.SaasHire.EmailFrom, "Test", string.Empty);
            }

            catch (Exception ex)
            {
                ProfileSettingsHubCommunicator.Instance.SendMessage("SaasHire email test", "Email failed to send.",
                    LogEntryTypes.Error);
                return false;
            }
            ProfileSettingsHubCommunicator.Instance.SendMessage("SaasHire email test", "Email sent successfully.",
                LogEntryTypes.Success);

            return true;
        }
    }
}
