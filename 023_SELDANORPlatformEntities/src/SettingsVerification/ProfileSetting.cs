namespace SELDANOR.Platform.Entities.SettingsVerification
{
    public class ProfileSetting
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string ValidationExpression { get; set; }
        public string VerificationValue { get; set; }
        public int? Type { get; set; }
        public bool IsClientSpecific { get; set; }
        public bool NeedsVerification { get; set; }
    }
}
