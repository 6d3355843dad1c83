namespace SELDANOR.Tasks.Model.Entities
{
    public class Ftp
    {
        /// <summary>
        /// Ftp identifier.
        /// </summary>
        public System.Guid Id { get; set; }

        /// <summary>
        /// Host type identifier.
        /// </summary>
        public System.Guid HostTypeId { get; set; }

        /// <summary>
        /// Host type name.
        /// </summary>
        public string HostTypeName { get; set; }

        /// <summary>
        /// Host.
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// Relative path.
        /// </summary>
        public string RelativePath { get; set; }

        /// <summary>
        /// Username.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Upload.
        /// </summary>
        public bool Upload { get; set; }
    }
}
