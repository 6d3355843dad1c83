namespace SELDANOR.Platform.Entities.Deployment
{
    public enum InstallLogTypes
    {
        None = 0,
        Info = 1,
        Success = 2,
        Error = 3,
        Warning = 4,
        Soldavik = 5,
        Normal = Info
    }
}
