/*
 * Builds and sends one email over SMTP using the settings held in an SmtpConfiguration. Send fills
 * a MailMessage with the configured addresses and subject, sets up an SmtpClient with port, SSL
 * and credentials, adds any files, then sends and disposes the message. When certificate checking
 * is to be skipped, it installs a process-wide validation callback for the duration of the send
 * and then puts the previous one back. Clone returns a copy that holds its own cloned
 * configuration.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;

namespace SELDANOR.Mailer
{
    public class EmailSender : ICloneable
    {
        public EmailSender(SmtpConfiguration configuration)
        {
            this.Configuration = configuration;
        }

        public SmtpConfiguration Configuration { get; private set; }

        public object Clone()
        {
            EmailSender es = (EmailSender)this.MemberwiseClone();
            // MemberwiseClone alone would leave both objects pointing at the same configuration,
            // so it is replaced with a clone.
            es.Configuration = (SmtpConfiguration)this.Configuration.Clone();

            return es;
        }

        #region Methods

        public void Send(string body, bool isHtml = false, List<string> filesToAttach = null, bool skipCertificate = false)
        {
            // A null, empty or whitespace-only body sends nothing and returns without an
            // exception.
            if (String.IsNullOrWhiteSpace(body))
                return;

            MailMessage MailMsg = null;

            // With no To address, the message gets only a sender, so CC is then its sole recipient
            // source.
            if (!string.IsNullOrWhiteSpace(this.Configuration.To))
            {
                MailMsg = new MailMessage(this.Configuration.From, this.Configuration.To);
            } else
            {
                MailMsg = new MailMessage();
                MailMsg.From = new MailAddress(this.Configuration.From);
            }

            MailMsg.Subject = this.Configuration.Subject;
            MailMsg.Body = body;
            MailMsg.IsBodyHtml = isHtml;

            if (!String.IsNullOrWhiteSpace(this.Configuration.CC))
            {
                // UseBCC puts the CC addresses into Bcc, so other recipients do not see them.
                if (this.Configuration.UseBCC)
                {
                    MailMsg.Bcc.Add(this.Configuration.CC);
                }
                else
                {
                    MailMsg.CC.Add(this.Configuration.CC);
                }
            }

            SmtpClient smtp = new SmtpClient();

            // A missing, zero or negative port keeps the client's default port.
            if (this.Configuration.Port.HasValue && this.Configuration.Port.Value > 0)
            {
                smtp.Port = this.Configuration.Port.Value;
            }

            smtp.DeliveryMethod = SmtpDeliveryMethod.Network;

            // Starts as false, so it stays false if setting it to true below throws on Mono.
            smtp.UseDefaultCredentials = false;
            smtp.Host = this.Configuration.Host;
            smtp.EnableSsl = Configuration.UseSsl;
            if (String.IsNullOrEmpty(Configuration.Username))
            {
                // Mono has no default (Windows) credentials and throws; the mail then goes unauthenticated.
                try { smtp.UseDefaultCredentials = true; } catch (NotImplementedException) { }
            } else
            {
                smtp.UseDefaultCredentials = false;
                smtp.Credentials = new NetworkCredential(Configuration.Username, Configuration.Password);
            }
            
            if (filesToAttach != null)
            {
                foreach(string file in filesToAttach)
                {
                    // Each path must point to a readable file. The content type is octet-stream
                    // whatever the extension.
                    Attachment attachment = new Attachment(file, MediaTypeNames.Application.Octet);

                    // Get a ContentDisposition instance of the attachment Part
                    ContentDisposition disposition = attachment.ContentDisposition;

                    disposition.CreationDate = File.GetCreationTime(file);
                    disposition.ModificationDate = File.GetLastWriteTime(file);
                    disposition.ReadDate = File.GetLastAccessTime(file);

                    // Only the bare file name is sent, not the local directory.
                    disposition.FileName = Path.GetFileName(file);

                    disposition.Size = new FileInfo(file).Length;
                    disposition.DispositionType = DispositionTypeNames.Attachment;
                    MailMsg.Attachments.Add(attachment);
                }
            }
                
            RemoteCertificateValidationCallback previousCallback = ServicePointManager.ServerCertificateValidationCallback;
            RemoteCertificateValidationCallback skipCallback = null;

            if (skipCertificate)
            {
                // The callback is global, so it accepts any certificate only for this client's
                // connection. Other connections fall back to the previous callback, or are
                // accepted only when there are no policy errors.
                skipCallback = (sender, cert, chain, error) =>
                {
                    if (ReferenceEquals(sender, smtp))
                        return true;
                    return previousCallback != null ? previousCallback(sender, cert, chain, error) : error == SslPolicyErrors.None;
                };
                ServicePointManager.ServerCertificateValidationCallback = skipCallback;
            }

            try
            {
                smtp.Send(MailMsg);
            }
            finally
            {
                // The old callback is restored only if ours is still installed, so a callback set
                // meanwhile by other code is not overwritten.
                if (skipCallback != null && ServicePointManager.ServerCertificateValidationCallback == skipCallback)
                    ServicePointManager.ServerCertificateValidationCallback = previousCallback;

                // Runs even when sending throws, releasing the message and its attachments.
                MailMsg.Dispose();
            }
        }

        #endregion
    }
}
