namespace SELDANOR.Deploy.Soldavik.DL
{
    /// <summary>Value stored in InstanceServers.Status.</summary>
    public enum ServerStatus
    {
        Active = 1
    }
}
