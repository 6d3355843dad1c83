using System;

namespace SELDANOR.Mailer
{
    /// <summary>
    /// Settings of one e-mail: sender, recipients (To, and CC sent as BCC when UseBCC), subject
    /// and the SMTP server. Port null (or not above zero) keeps the SmtpClient default.
    /// IsEnabled is kept for the callers that switch mailing on and off.
    /// </summary>
    public class SmtpConfiguration : ICloneable
    {
        public string From { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public bool UseBCC { get; set; }
        public string Subject { get; set; }
        public string Host { get; set; }
        public int? Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool UseSsl { get; set; }
        public bool IsEnabled { get; set; }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
