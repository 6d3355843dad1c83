namespace SELDANOR.Platform.Entities
{
    /// <summary>FTP server the packages are downloaded from (returned by IDeploy.GetFTPConnection).</summary>
    public class FTPServer
    {
        public string Host { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool EnableSsl { get; set; }
    }
}
