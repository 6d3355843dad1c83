/*
 * Entity holding mail settings for an operation: addresses, server, port, credentials, subject and
 * an SSL flag. It belongs to one Operation and also appears in EmailOperation link rows.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    using System.Collections.Generic;
    
    public partial class Email
    {
        public Email()
        {
            this.EmailOperations = new HashSet<EmailOperation>();
        }
    
        public System.Guid Id { get; set; }
        public bool SendEmail { get; set; }
        public string FromAddress { get; set; }
        public string ToAddress { get; set; }
        public string Host { get; set; }
        /// <summary>
        /// Port is stored as text, so callers must parse it before using it as a number.
        /// </summary>
        public string Port { get; set; }
        public string Subject { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public System.Guid OperationId { get; set; }
        public Nullable<bool> UseSSL { get; set; }
    
        public virtual ICollection<EmailOperation> EmailOperations { get; set; }
        public virtual Operation Operation { get; set; }
    }
}
