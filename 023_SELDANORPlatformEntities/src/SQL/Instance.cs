namespace SELDANOR.Platform.Entities.SQL
{
    public class Instance
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
    }
}
