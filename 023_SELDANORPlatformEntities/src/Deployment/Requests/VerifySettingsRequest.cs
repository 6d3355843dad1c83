/*
 * Asks an agent to verify one setting: its name, value and type, a validation expression, a value
 * to check against and a client-specific flag.
 */
using SELDANOR.Platform.Entities.SettingsVerification;
using System;

namespace SELDANOR.Platform.Entities.Deployment.Requests
{
    public class VerifySettingsRequest : AgentRequest
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public ProfileSettingType Type { get; set; }
        public string ValidationExpression { get; set; }
        public string VerificationValue { get; set; }
        public bool IsClientSpecific { get; set; }
    }
}
