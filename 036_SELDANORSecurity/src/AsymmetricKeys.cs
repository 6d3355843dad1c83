namespace SELDANOR.Security
{
    /// <summary>
    /// The master, private and public keys stored for an installed application.
    /// </summary>
    public class AsymmetricKeys
    {
        public byte[] Master { get; set; }

        public byte[] Private { get; set; }

        public byte[] Public { get; set; }
    }
}
