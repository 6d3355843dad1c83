namespace SELDANOR.Tasks.Import
{
    /// <summary>
    /// Where an import reads its rows from.
    /// </summary>
    public enum ImportTypes
    {
        Database,
        File
    }
}
