/*
 * Carries one row's values, with arrays of their types and errors, plus a row-level error and
 * alias.
 */
namespace SELDANOR.Tasks.Entities
{
    public class DataRow
    {
        public string[] Values { get; set; }
        public string[] Types { get; set; }
        public string[] Errors { get; set; }
        public string Error { get; set; }
        public string Alias { get; set; }
    }
}
