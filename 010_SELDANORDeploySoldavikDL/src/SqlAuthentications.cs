namespace SELDANOR.Deploy.Soldavik.DL
{
    /// <summary>Value stored in SQLInstances.AuthenticationType (same numbering as Platform.Entities.SQL.AuthenticationTypes).</summary>
    public enum SqlAuthentications
    {
        SQLAccount = (int)SELDANOR.Platform.Entities.SQL.AuthenticationTypes.Sql
    }
}
