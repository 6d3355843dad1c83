namespace SELDANOR.Tasks.Ftp
{
    /// <summary>
    /// Protocol of an FTP connection.
    /// </summary>
    public enum FtpType
    {
        None,
        Ftp,
        Ftps,
        Sftp
    }

    public static class FtpHostTypes
    {
        public const FtpType None = FtpType.None;
    }
}
