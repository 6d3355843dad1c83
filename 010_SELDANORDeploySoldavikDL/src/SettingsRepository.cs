/*
 * Builds a name-to-value map of every setting visible to a profile, walking from the profile up
 * through its masters. A setting defined on a nearer profile wins, because names already in the
 * map are skipped when the masters are visited. Each value has its [Name] placeholders expanded
 * against the profile that defines it, falling back through that profile's masters. GetSetting
 * builds the whole map and picks one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public class SettingsRepository: BasicRepository
    {
        public SettingsRepository(string connectionString) : base(connectionString) { }



        public Dictionary<string, string> GetSettings(Guid? profileId = null, Dictionary<string, string> settings = null)
        {
            // A null or unknown id falls back to the first profile flagged IsDefault; if there is
            // none, the result is null.
            var profile = DataContext.Profiles.Include("ProfileSettings").FirstOrDefault(el => el.Id == profileId);
            if (profile == null)
                profile = DataContext.Profiles.Include("ProfileSettings").FirstOrDefault(el => el.IsDefault);

            return GetSettings(profile, settings);
        }

        public Dictionary<string, string> GetSettings(Profile profile, Dictionary<string, string> settings = null)
        {
            if (profile == null)
                return null;

            // The caller's dictionary is filled in place and returned, and the recursive call for
            // the master passes it along.
            settings = settings ?? new Dictionary<string, string>();
            foreach (var profileSetting in profile.ProfileSettings)
            {
                if (settings.ContainsKey(profileSetting.Name))
                    continue;

                // Example: the master has Port = "80" and the child has Url = "h:[Port]" and no
                // Port, so Url resolves to "h:80".
                var value = SolveSetting(profileSetting.Value, profile);
                if (!settings.ContainsKey(profileSetting.Name))
                    settings.Add(profileSetting.Name, value);
            }

            if (profile.MasterProfile != null)
                settings = GetSettings(profile.MasterProfile, settings);

            return settings;
        }
        private string SolveSetting(string value, Profile profile)
        {
            if (string.IsNullOrWhiteSpace(value) || profile == null)
                return null;

            foreach (Match match in Regex.Matches(value, @"\[(.*?)\]"))
            {
                if (!match.Success || string.IsNullOrWhiteSpace(match.Value))
                    continue;

                var settingName = match.Value.Replace("[", string.Empty).Replace("]", string.Empty);
                var settingValue = profile.ProfileSettings.FirstOrDefault(el => el.Name.Equals(settingName, StringComparison.InvariantCultureIgnoreCase));
                if (settingValue != null)
                {
                    value = value.Replace("[" + settingName + "]", settingValue.Value ?? string.Empty);
                }
                else if (profile.MasterProfile != null)
                {
                    var settingValueFromMaster = SolveSetting("[" + settingName + "]", profile.MasterProfile);
                    value = value.Replace("[" + settingName + "]", settingValueFromMaster ?? string.Empty);
                }
            }

            return value;
        }


        public string GetSetting(string name, Guid? profileId = null)
        {
            if (string.IsNullOrWhiteSpace(name))
                return null;

            // Runs the profile query and resolves every setting, even when only one name is
            // wanted.
            var settings = GetSettings(profileId);
            if (settings == null || !settings.ContainsKey(name))
                return null;

            return settings[name];
        }


        private static Guid defaultProfileId = Guid.Empty;

    }
}
