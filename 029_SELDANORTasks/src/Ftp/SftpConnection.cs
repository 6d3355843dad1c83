/*
 * Builds an SSH.NET SftpClient from an FtpConnection. It splits an optional port off the host and
 * picks one authentication scheme. A password wins over a key file, and having neither throws a
 * HandledException. The client is only constructed here: connecting and disposing it are left to
 * the caller.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using SELDANOR.Common;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace SELDANOR.Tasks.Ftp
{
    public static class SftpConnection
    {
        public static SftpClient CreateClient(FtpConnection ftpConnection, out string host)
        {
            SftpClient sftp = null;

            var port = Constants.Defaults.SFTP_PORT;
            // Splits "host:port", e.g. "srv:2222" gives host "srv" and port 2222. Only the first
            // two parts are used, and the default SFTP port is handed to ToInt32 as its second
            // argument.
            if (ftpConnection.Host.Contains(":")) // port is define
            {
                var hostParts = ftpConnection.Host.Split(':');
                host = hostParts[0];
                port = DataConverter.ToInt32(hostParts[1], port);
            }
            else
            {
                host = ftpConnection.Host;
            }



            // When both a password and PrivateKeyPath are set, only the password path runs.
            if (!string.IsNullOrWhiteSpace(ftpConnection.Password))
            {
                var ftpPassword = ftpConnection.Password;
                var keybInteractiveMethod = new KeyboardInteractiveAuthenticationMethod(ftpConnection.Username);
                // Plain password auth and keyboard-interactive are both offered, so servers that
                // only ask through prompts still get the same password.
                keybInteractiveMethod.AuthenticationPrompt += (sender, e) => HandleKeyEvent(sender, e, ftpPassword);
                var authMethods = new AuthenticationMethod[]
                {
                    new PasswordAuthenticationMethod(ftpConnection.Username, ftpConnection.Password),
                    keybInteractiveMethod
                };

                var connectionInfo = new ConnectionInfo(host, port, ftpConnection.Username, authMethods);
                sftp = new SftpClient(connectionInfo);
            }
            else if (!string.IsNullOrWhiteSpace(ftpConnection.PrivateKeyPath))
            {
                var privateKeyText = System.IO.File.ReadAllText(ftpConnection.PrivateKeyPath);
                // Removes every "Subject:" line and its line break before SSH.NET parses the key
                // text.
                privateKeyText = new Regex(@"Subject:.*[\r\n]+", RegexOptions.IgnoreCase).Replace(privateKeyText, ""); // remove subject key that found in putty key
                var keyFile = new PrivateKeyFile(new MemoryStream(Encoding.UTF8.GetBytes(privateKeyText)));
                var connectionInfo = new ConnectionInfo(host, port, ftpConnection.Username, new PrivateKeyAuthenticationMethod(ftpConnection.Username, keyFile));

                sftp = new SftpClient(connectionInfo);
            }
            else
            {
                throw new HandledException("No sftp authentication method was provided!");
            }

            return sftp;
        }

        /// <summary>
        /// Answers each prompt whose text contains "Password:", ignoring case. Any other prompt is
        /// left without a response.
        /// </summary>
        private static void HandleKeyEvent(Object sender, AuthenticationPromptEventArgs e, string ftpPassword)
        {
            foreach (var prompt in e.Prompts)
            {
                if (prompt.Request.IndexOf("Password:", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    prompt.Response = ftpPassword;
                }
            }
        }
    }
}
