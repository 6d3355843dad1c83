using SELDANOR.Logger;

namespace SELDANOR.Platform.Entities.SettingsVerification
{
    public class VerificationMessage
    {
        public string Message { get; set; }
        public LogEntryTypes Type { get; set; }
    }
}
