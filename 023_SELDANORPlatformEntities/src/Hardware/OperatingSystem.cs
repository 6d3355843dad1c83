namespace SELDANOR.Platform.Entities.Hardware
{
    public class OperatingSystem
    {
        public string Manufacturer { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
    }
}
