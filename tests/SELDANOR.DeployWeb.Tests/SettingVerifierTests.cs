/*
 * Verify builds a ProfileSetting, casting the type to int and passing an empty ConnectionData, and
 * returns the bool from VerifySetting. The cases are: HttpCall against the stub's URL;
 * NumericVlaue with an expression; Constant compared with a verification value; ManualConfig with
 * no value; and SqlStatement given a string that is not a connection string.
 */
using System.Collections.Generic;
using SELDANOR.Data;
using SELDANOR.Deploy.Web.BL.Verification;
using SELDANOR.Platform.Entities.SettingsVerification;
using Stubs.SaasConfigurationService;
using Xunit;

namespace SELDANOR.DeployWeb.Tests
{
    // Settings verification (013 SettingVerifier) of the setting types checked in the web app itself;
    // results also go to the ProfileSettingsHub, which is not running here (logged, not thrown).
    public class SettingVerifierTests
    {
        /// <summary>
        /// The expression and verification value default to null, so most calls pass only a type
        /// and a value.
        /// </summary>
        private static bool Verify(ProfileSettingType type, string value, string expression = null, string verificationValue = null)
        {
            return new SettingVerifier().VerifySetting(new ProfileSetting
            {
                Name = "Setting",
                Type = (int)type,
                Value = value,
                ValidationExpression = expression,
                VerificationValue = verificationValue
            }, new ConnectionData());
        }

        [Fact]
        public void VerifySetting_ChecksEachTypeInPlace()
        {
            using (var service = new SaasConfigurationServiceStub())
            {
                Assert.True(Verify(ProfileSettingType.HttpCall, service.ApiUrl));
                // X stands for the value, so "42" gives 42 > 10, which is true, and "3" gives
                // false.
                Assert.True(Verify(ProfileSettingType.NumericVlaue, "42", "X > 10"));
                Assert.False(Verify(ProfileSettingType.NumericVlaue, "3", "X > 10"));
                // The value "a" differs from the verification value "b", so the check fails.
                Assert.False(Verify(ProfileSettingType.Constant, "a", verificationValue: "b"));
                Assert.True(Verify(ProfileSettingType.ManualConfig, null));
            }
        }

        [Fact]
        public void VerifySetting_BadSqlConnectionString_IsInvalidNotThrown()
        {
            // The test expects a malformed connection string to give false, not an exception.
            Assert.False(Verify(ProfileSettingType.SqlStatement, "not a connection string"));
        }

        [Fact]
        public void VerifySetting_NumericWithoutExpression_IsValid()
        {
            // An empty expression string, rather than null, still counts as valid.
            Assert.True(Verify(ProfileSettingType.NumericVlaue, "7", ""));
        }
    }
}
