namespace SELDANOR.Projects.DM
{
    /// <summary>Client change request as returned by the Projects API (ClientChangeRequests/GetByCode).</summary>
    public class ClientChangeRequest
    {
    }
}
