/*
 * Name and value pair for one PowerShell output parameter.
 */
namespace SELDANOR.Tasks.Entities
{
    public class OutputPowerShellParam
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
