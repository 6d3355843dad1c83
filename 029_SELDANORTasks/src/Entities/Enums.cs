namespace SELDANOR.Tasks.Entities
{
    /// <summary>
    /// Database kinds the engine talks to (OLE DB provider SQLOLEDB or OraOLEDB.Oracle).
    /// </summary>
    public enum Providers
    {
        None,
        Microsoft,
        Oracle
    }

    /// <summary>
    /// Where the SaveResults operation stores the results.
    /// </summary>
    public enum SaveOperationType
    {
        None,
        Database
    }
}

namespace SELDANOR.Tasks.Entities.Recurrence
{
    public enum RecurrenceType
    {
        None,
        Hourly,
        Daily,
        Weekly,
        Monthly,
        Yearly
    }
}
