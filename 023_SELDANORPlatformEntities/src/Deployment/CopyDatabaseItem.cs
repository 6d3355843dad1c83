/*
 * Maps one database on a source SQL instance to a database name on a destination instance.
 */
namespace SELDANOR.Platform.Entities.Deployment
{
    public class CopyDatabaseItem
    {
        public int SourceInstanceId { get; set; }
        public string SourceDatabaseName { get; set; }
        public int DestinationInstanceId { get; set; }
        public string DestinationDatabaseName { get; set; }
    }
}
