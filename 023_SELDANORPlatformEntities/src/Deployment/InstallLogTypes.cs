namespace SELDANOR.Platform.Entities.Deployment
{
    /// <summary>
    /// 009 PackageDownloader maps SELDANOR.Logger.LogEntryTypes to these by name, so every LogEntryTypes name is here too.
    /// </summary>
    public enum InstallLogTypes
    {
        None = 0,
        Info = 1,
        Success = 2,
        Error = 3,
        Warning = 4,
        Soldavik = 5,
        Normal = Info,
        Information = Info,
        Default = None,
        HandledException = Error
    }
}
