namespace SELDANOR.Deploy.Web.DomainModel {
    public enum ComponentTypes {
        None = 0,
        WebApplication = 1,
        WebService = 2,
        WindowsService = 3,
        Database = 4,
        // value unknown; 5 and 6 are left to Platform.Entities.Deployment.ComponentTypes (ApplicationSourceCode, HarmonizedApplicationVersion)
        DNCAgent = 7
    }
}
