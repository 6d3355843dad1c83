/*
 * Reports an install outcome. Success means Exception is null or whitespace, and IsPartialSuccess
 * is set separately.
 */
namespace SELDANOR.Platform.Entities.Deployment
{
    public class InstallResult
    {
        public bool IsSuccess { get { return string.IsNullOrWhiteSpace(this.Exception); } }
        public bool IsPartialSuccess { get; set; }
        public string Exception { get; set; }
    }
}
