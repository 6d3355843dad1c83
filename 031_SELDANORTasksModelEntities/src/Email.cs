using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.Model.Entities
{
    public class Email
    {
        /// <summary>
        /// Email identifier.
        /// </summary>
        public Guid Id { get; set; }

        public bool SendEmail { get; set; }

        public string From { get; set; }

        public string To { get; set; }

        public string Host { get; set; }

        public string Port { get; set; }

        public string Subject { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public bool UseSSL { get; set; }

        /// <summary>
        /// Operations whose results are sent.
        /// </summary>
        public List<Operation> Operations { get; set; }

        /// <summary>
        /// Addresses notified when errors occur.
        /// </summary>
        public List<string> WhenErrors { get; set; }
    }
}
