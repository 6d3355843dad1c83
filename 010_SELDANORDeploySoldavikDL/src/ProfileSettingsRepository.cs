/*
 * Reads and writes named setting values on a profile and expands [Name] placeholders in what it
 * reads. A call without a profile id uses the base profile, the first one with no master, which is
 * cached on the instance once found. Writes update an existing row or add a new one, then save at
 * once.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public class ProfileSettingsRepository : BasicRepository
    {

        /// <summary>
        /// Cache behind BaseProfileId; Guid.Empty means not yet looked up.
        /// </summary>
        Guid baseProfileId { get; set; }

        Guid BaseProfileId { get { return GetBaseProfileId(); } }


        public ProfileSettingsRepository(string connectionString) : base(connectionString) { }


        Guid GetBaseProfileId()
        {
            // While no profile without a master exists, the result stays Guid.Empty, so the query
            // runs again on each call.
            if (this.baseProfileId == default(Guid))
                this.baseProfileId = DataContext.Profiles.Where(el => el.MasterProfileId == null).Select(el => el.Id).FirstOrDefault();

            return this.baseProfileId;
        }


        public void SetProfileSettingValue(string settingName, string value, Guid? profileId = null)
        {
            // Null and Guid.Empty both select the base profile.
            if (profileId == null || profileId == default(Guid))
                profileId = BaseProfileId;

            var settingValue = DataContext.ProfileSettings.Where(el => el.ProfileId == profileId).FirstOrDefault(el => el.Name == settingName);
            // A new row gets a fresh Id and is marked client specific and public; its other
            // columns keep their defaults.
            if (settingValue == null)
            {
                settingValue = new ProfileSetting
                {
                    Id = Guid.NewGuid(),
                    ProfileId = profileId.Value,
                    Name = settingName,
                    Value = value,
                    IsClientSpecific = true,
                    IsPublic = true
                };
                DataContext.ProfileSettings.Add(settingValue);
            }
            else
            {
                settingValue.Value = value;
            }

            DataContext.SaveChanges();
        }

        public string GetProfileSettingValue(string settingName, Guid? profileId = null)
        {
            if (profileId == null || profileId == default(Guid))
                profileId = BaseProfileId;

            var settingValue = DataContext.ProfileSettings.Where(el => el.ProfileId == profileId).FirstOrDefault(el => el.Name == settingName);
            // A missing row gives null, which SolveSetting returns unchanged.
            return SolveSetting(settingValue?.Value, profileId);
        }


        public string SolveSetting(string value, Guid? profileId)
        {
            if (string.IsNullOrWhiteSpace(value))
                return value;

            // If no profile has this id, the default profile's settings are used for substitution.
            var profile = DataContext.Profiles.Include("ProfileSettings").FirstOrDefault(el => el.Id == profileId);
            if (profile == null)
                profile = DataContext.Profiles.Include("ProfileSettings").FirstOrDefault(el => el.IsDefault);

            return SolveSetting(value, profile);
        }

        private string SolveSetting(string value, Profile profile)
        {
            if (string.IsNullOrWhiteSpace(value) || profile == null)
                return null;

            // The non-greedy match takes the shortest bracket pair, so "[A]-[B]" yields A and B,
            // not "A]-[B".
            foreach (Match match in Regex.Matches(value, @"\[(.*?)\]"))
            {
                if (!match.Success || string.IsNullOrWhiteSpace(match.Value))
                    continue;

                var settingName = match.Value.Replace("[", string.Empty).Replace("]", string.Empty);
                var settingValue = profile.ProfileSettings.FirstOrDefault(el => el.Name.Equals(settingName, StringComparison.InvariantCultureIgnoreCase));
                if (settingValue != null)
                {
                    // Lookup ignores case, but the text replaced is spelled as matched. Example:
                    // "x[Host]" with Host = "srv" becomes "xsrv". The inserted value is not
                    // expanded again.
                    value = value.Replace("[" + settingName + "]", settingValue.Value ?? string.Empty);
                }
                else if (profile.MasterProfile != null)
                {
                    // Asks the master chain for just this placeholder; if no profile in the chain
                    // has it, the call returns the placeholder text and the value stays as it was.
                    var settingValueFromMaster = SolveSetting("[" + settingName + "]", profile.MasterProfile);
                    value = value.Replace("[" + settingName + "]", settingValueFromMaster ?? string.Empty);
                }
            }

            return value;
        }

    }
}
