/*
 * Facts about one server: identifiers, name, IP, version strings, processor, and integer core and
 * RAM counts.
 */
namespace SELDANOR.Projects.DM
{
    public class ProductInstanceDetail
    {
        public string HardwareId { get; set; }
        public string ServerName { get; set; }
        public string IP { get; set; }
        public string WindowsVersion { get; set; }
        public string CalraliaVersion { get; set; }
        public string SQLVersion { get; set; }
        public string Processor { get; set; }
        public int NoCores { get; set; }
        public int RamCapacity { get; set; }
        /// <summary>
        /// HDDCapacity is a string, unlike the integer RamCapacity, so comparing it needs parsing.
        /// </summary>
        public string HDDCapacity { get; set; }
    }
}
