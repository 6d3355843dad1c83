/*
 * Reads and writes profiles and profile settings through ProfileSettingsRepository, creating a new
 * repository on the inherited ConnectionString for every call. GetProfiles maps the repository
 * rows to Profile objects. It then rebuilds the parent-child structure from MasterProfileId and
 * returns it flattened, parents before children. VerifySettings points the static
 * ConfigurationAccessorManager at a configuration agent found in the database. It then checks
 * every setting to verify against the value that service returns.
 */
using SELDANOR.Data;
using SELDANOR.Deploy.Web.BL.Verification;
using SELDANOR.Deploy.Web.DAL;
using SELDANOR.Deploy.Web.DomainModel;
using SELDANOR.Platform.Entities.SettingsVerification;
using SELDANOR.Common;
using SELDANOR.SAAS.Common.Configuration;
using SELDANOR.SAAS.Configuration.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using Profile = SELDANOR.Deploy.Web.DomainModel.Profile;
using ProfileSetting = SELDANOR.Deploy.Web.DomainModel.ProfileSetting;

namespace SELDANOR.Deploy.Web.BL
{
    public class ProfileSettingsManager : BaseManager
    {
        public ProfileSettingsManager(ConnectionData baseConnection) : base(baseConnection) { }

        public List<Profile> GetProfiles()
        {
            // Parent comes from Profile1's name and Profiles from Profiles1. BuildProfilesTree
            // below rebuilds every entry from Id, Name, IsDefault, MasterProfileId and, for
            // non-roots, Parent only, so the Profiles filled here never reach the caller.
            var profiles = new ProfileSettingsRepository(ConnectionString).GetProfiles()
                                           .Select(el => new Profile
                                           {
                                               Id = el.Id,
                                               Name = el.Name,
                                               IsDefault = el.IsDefault,
                                               Parent = el.Profile1 != null ? el.Profile1.Name : null,
                                               MasterProfileId = el.MasterProfileId,
                                               Profiles = el.Profiles1.Count > 0 ?
                                                            el.Profiles1.Select(item => new Profile
                                                            {
                                                                Id = item.Id,
                                                                Name = item.Name,
                                                                IsDefault = item.IsDefault,
                                                                MasterProfileId = el.MasterProfileId,
                                                                Parent = el.Profile1 != null ? el.Profile1.Name : null,
                                                             }).ToList()
                                                          : null
                                           }).ToList();

            profiles = BuildProfilesTree(profiles);
            return profiles;
        }

        public List<ProfileSetting> GetProfileSettings(Guid? profileId = null)
        {
            var dbSettings = new ProfileSettingsRepository(ConnectionString).GetProfileSettings(profileId, true);
            return dbSettings;
        }

        public List<ProfileSetting> GetNullRequiredProfileSettings()
        {
            var dbSettings = new ProfileSettingsRepository(ConnectionString).GetNullRequiredProfileSettings();
            return dbSettings;
        }

        public void SaveProfileSettings(List<ProfileSetting> profileSettings)
        {
            new ProfileSettingsRepository(ConnectionString).SaveProfileSettings(profileSettings);
        }

        public Guid AddProfileSetting(ProfileSetting profileSetting)
        {
            // A blank or whitespace-only Description is stored as null, and the other fields are
            // copied as they are. The Guid the repository returns is handed back to the caller.
            var setting = new DAL.ProfileSetting
            {
                ProfileId = profileSetting.ProfileId,
                Name = profileSetting.Name,
                Value = profileSetting.Value,
                Description = (String.IsNullOrWhiteSpace(profileSetting.Description)) ? null : profileSetting.Description,
                IsClientSpecific = profileSetting.IsClientSpecific,
                IsRequired = profileSetting.IsRequired,
                IsPublic = profileSetting.IsPublic
            };
            return new ProfileSettingsRepository(ConnectionString).AddProfileSetting(setting);
        }

        /// <summary>
        /// Roots are the profiles with no MasterProfileId and carry no Parent; each root gets its
        /// subtree from GetChildren, and HierarchyWalk flattens the result. Example: A (root), B
        /// (master A), C (master B) and D (root) give [A, B, C, D], with A.Profiles = [B] and
        /// B.Profiles = [C]. A profile whose MasterProfileId matches no reachable Id is never
        /// visited, so it is left out.
        /// </summary>
        private List<Profile> BuildProfilesTree(List<Profile> allProfiles)
        {
            List<Profile> hierarchy = new List<Profile>();
            List<Profile> finalHierarchy = new List<Profile>();
            hierarchy = allProfiles.Where(el => el.MasterProfileId == null)
                                   .Select(el => new Profile
                                   {
                                       Id = el.Id,
                                       Name = el.Name,
                                       IsDefault = el.IsDefault,
                                       MasterProfileId = el.MasterProfileId,
                                       Profiles = GetChildren(allProfiles, el.Id)
                                   }).ToList();

            finalHierarchy.AddRange(HierarchyWalk(hierarchy));
            return finalHierarchy;
        }

        /// <summary>
        /// Recursively copies every profile whose MasterProfileId equals parentId and gives each
        /// copy its own children. A leaf gets an empty list, not null, and the whole input list is
        /// scanned at every level.
        /// </summary>
        private static List<Profile> GetChildren(List<Profile> profiles, Guid parentId)
        {
            return profiles.Where(el => el.MasterProfileId == parentId)
                                   .Select(el => new Profile
                                   {
                                       Id = el.Id,
                                       Name = el.Name,
                                       IsDefault = el.IsDefault,
                                       MasterProfileId = el.MasterProfileId,
                                       Parent = el.Parent,
                                       Profiles = GetChildren(profiles, el.Id)
                                   }).ToList();
        }

        /// <summary>
        /// The walk is pre-order: each profile is added before its descendants. A null list yields
        /// an empty result, and the entries returned are the tree's own objects.
        /// </summary>
        private static List<Profile> HierarchyWalk(List<Profile> hierarchy)
        {
            List<Profile> hierarchyList = new List<Profile>();
            if (hierarchy != null)
                foreach (Profile item in hierarchy)
                {
                    hierarchyList.Add(item);
                    hierarchyList.AddRange(HierarchyWalk(item.Profiles));
                }
            return hierarchyList;
        }

        /// <summary>
        /// Returns true only when every setting passes SettingVerifier. All settings are checked
        /// even after a failure, and an empty list gives true. Throws HandledException when no
        /// configuration agent is found for the given component id.
        /// </summary>
        public bool VerifySettings(string verificationConnectionString, Guid rSSAASConfigurationComponent)
        {
            var repository = new ProfileSettingsRepository(ConnectionString);
            List<SELDANOR.Platform.Entities.SettingsVerification.ProfileSetting> settings = repository
                                                       .GetSettingsToVerify(verificationConnectionString);
            string agentIP = repository.GetSaasConfigurationAgent(rSSAASConfigurationComponent);
            if (agentIP == null)
            {
                throw new HandledException("SaasConfiguration not found");
            }
            else
            {
                string agentUrl = agentIP + "Services/SELDANOR.SAAS.Configuration/api/";
                // These are static members, so the consumer and URL set here stay in effect for
                // any later user of ConfigurationAccessorManager.
                ConfigurationAccessorManager.ConfigurationConsumer = new Consumer(agentUrl);
                ConfigurationAccessorManager.ConfigurationServiceUrl = agentUrl;
            }
            bool result = true;
            foreach (var setting in settings)
            {
                // The value loaded from the database is replaced by the one the configuration
                // service returns for the setting's name, and only then verified against
                // BaseConnection.
                setting.Value = ConfigurationAccessorManager.GetConfiguration(setting.Name);
                bool valid = new SettingVerifier().VerifySetting(setting, BaseConnection);
                if (!valid)
                {
                    result = false;
                }
            }

            return result;
        }
    }
}
