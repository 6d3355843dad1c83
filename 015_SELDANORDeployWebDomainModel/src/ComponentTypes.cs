namespace SELDANOR.Deploy.Web.DomainModel {
    public enum ComponentTypes {
        None = 0,
        WebApplication = 1,
        WebService = 2,
        WindowsService = 3,
        Database = 4
    }
}
