namespace SELDANOR.Platform.Entities
{
    /// <summary>SQL instance authentication as stored in SQLInstances.AuthenticationType (same numbers as SQL.AuthenticationTypes).</summary>
    public enum AuthenticationType
    {
        SQL = 1
    }
}
