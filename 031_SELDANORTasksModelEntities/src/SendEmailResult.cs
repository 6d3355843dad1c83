/*
 * Holds the outcome for one email address: the address, a sent flag, and an optional exception.
 */
using System;

namespace SELDANOR.Tasks.Model.Entities
{
    public class SendEmailResult
    {

        /// <summary>
        /// Email
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Is sent.
        /// </summary>
        public bool IsSent { get; set; }

        public Exception Exception { get; set; }

        public SendEmailResult() { }

        /// <summary>
        /// If only an email is given, IsSent defaults to true and Exception to null.
        /// </summary>
        public SendEmailResult(string email, bool isSent = true, Exception exception = null)
        {
            Email = email;
            IsSent = isSent;
            Exception = exception;
        }
    }
}
