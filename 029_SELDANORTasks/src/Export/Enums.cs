namespace SELDANOR.Tasks.Export
{
    /// <summary>
    /// Kinds of export source and target.
    /// </summary>
    public enum ExportTypes
    {
        None,
        Unknown,
        Database,
        View,
        File,
        DirectToDatabase
    }

    /// <summary>
    /// Output file formats; the lower-cased name is the file extension.
    /// </summary>
    public enum FileTypes
    {
        None,
        Txt,
        Csv,
        Xml,
        Xls,
        Xlsx,
        Dbf
    }

    public enum EncryptionType
    {
        None,
        PGP,
        Pgp = PGP
    }
}
