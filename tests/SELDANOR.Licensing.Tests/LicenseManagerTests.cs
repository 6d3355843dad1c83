/*
 * Checks that LicenseManager rejects a licence file whose hardware id does not match the machine.
 * The helper writes a licence bound to "HW-TEST"; each test loads it and expects validation to
 * have run with an invalid result, after which calls raise HandledException with code 123. The
 * second test sets the static generatedHardwareId directly, which stays set for the whole process.
 */
using System.IO;
using System.Xml;
using SELDANOR.Common;
using Xunit;

namespace SELDANOR.Licensing.Tests
{
    // One class: the tests share LicenseManager's static machine hardware id and must not run in parallel.
    public class LicenseManagerTests
    {
        private const string Domain = "D0A1B2C3-0000-0000-0000-000000000001";
        private const string App = "A0A1B2C3-0000-0000-0000-000000000002";

        // A licence for the machine "HW-TEST" with one application limited to 2 users, one held by U1.
        private static string WriteLicence()
        {
            // A GUID in the file name keeps each test's licence separate, and the file is not
            // deleted afterwards.
            var path = Path.Combine(Path.GetTempPath(), "seldanor-lic-" + System.Guid.NewGuid().ToString("N") + ".lic");
            File.WriteAllText(path,
$@"<License>
  <Data>
    <ClientId>client-1</ClientId><EnvironmentId>env-1</EnvironmentId><ProductId>prod-1</ProductId>
    <HardwareId>HW-TEST</HardwareId><DateGenerated>12/01/2026 10:00:00</DateGenerated><Name>Test</Name><IsPermissive>false</IsPermissive>
    <Domains><Domain Id=""{Domain}"">
      <Limits><Limit Code=""export"" Type=""2"">true</Limit></Limits>
      <Applications><Application Id=""{App}"" Name=""HR""><Limits><Limit Code=""noOfUsers"" Type=""1"">2</Limit></Limits></Application></Applications>
    </Domain></Domains>
  </Data>
  <LocalData>
    <Domains><Domain Id=""{Domain}"">
      <Limits><Limit Code=""export"" /></Limits>
      <Applications><Application Id=""{App}""><Limits><Limit Code=""noOfUsers""><Seats><Seat Id=""U1"" Username=""one"" /></Seats></Limit></Limits></Application></Applications>
    </Domain></Domains>
  </LocalData>
</License>");
            return path;
        }

        /// <summary>
        /// Runs the call, requires a HandledException and returns its Code, so tests compare error
        /// codes directly.
        /// </summary>
        private static int Code(System.Action call)
        {
            return Assert.Throws<HandledException>(call).Code;
        }

        [Fact]
        public void LicenceLoadedHere_IsInvalid_AndEveryCallAnswers123()
        {
            // WMI cannot be read under Mono: this machine has no hardware id, so no licence validates.
            var lm = new LicenseManager(WriteLicence());

            Assert.True(lm.License.HasBeenValidated);
            Assert.False(lm.License.IsValid);
            // A seat request and a limit lookup fail the same way, so an invalid licence blocks
            // reads as well as changes.
            Assert.Equal(123, Code(() => lm.OccupyTenant(Domain, App, "u2", "noOfUsers", true, "two")));
            Assert.Equal(123, Code(() => lm.GetLimitNumber(Domain, App, "noOfUsers")));
        }

        [Fact]
        public void LicenceOfAnotherMachine_IsInvalid()
        {
            var lm = new LicenseManager(WriteLicence());
            // The id is set after construction has loaded the file. The check below must still
            // fail with 123 and leave IsValid false.
            LicenseManager.generatedHardwareId = "HW-OTHER";

            Assert.Equal(123, Code(() => lm.CheckApplicationInLicense(Domain, App)));
            Assert.False(lm.License.IsValid);
        }
    }
}
