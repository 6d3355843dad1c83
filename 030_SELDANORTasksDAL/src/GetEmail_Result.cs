/*
 * Flat row with Email's settings columns but without OperationId or navigation properties, so it
 * cannot lead back to an operation.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    
    public partial class GetEmail_Result
    {
        public System.Guid Id { get; set; }
        public bool SendEmail { get; set; }
        public string FromAddress { get; set; }
        public string ToAddress { get; set; }
        public string Host { get; set; }
        public string Port { get; set; }
        public string Subject { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public Nullable<bool> UseSSL { get; set; }
    }
}
