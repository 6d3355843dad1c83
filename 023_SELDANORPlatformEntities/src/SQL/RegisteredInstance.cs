namespace SELDANOR.Platform.Entities.SQL
{
    public class RegisteredInstance
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public bool IsPrimary { get; set; }
        public string SqlServerVersion { get; set; }
    }
}
