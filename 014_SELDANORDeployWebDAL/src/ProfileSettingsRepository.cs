/*
 * Reads and writes profile settings through the DataContext inherited from BasicRepository and
 * maps the rows to domain ProfileSetting objects. Most queries target the base profile, found
 * either as the profile with no master or as the one named Base; these are separate lookups.
 * GetSettingsToVerify joins two sources by setting name: rows read with plain ADO.NET from a
 * second database, and Base settings from this context. Each write method calls SaveChanges
 * itself, so each save is its own unit of work.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using SELDANOR.Common;
using SELDANOR.Data;
using SettingsVerification = SELDANOR.Platform.Entities.SettingsVerification.ProfileSetting;
using DSettings = SELDANOR.Deploy.Web.DomainModel.ProfileSetting;

namespace SELDANOR.Deploy.Web.DAL
{
    public class ProfileSettingsRepository : BasicRepository
    {
        public ProfileSettingsRepository(string connectionString)
            : base(connectionString)
        { }

        public List<Profile> GetProfiles()
        {
            // Include loads each profile's children in the same query. Ordering by MasterProfileId
            // puts the root profile first, because SQL Server sorts nulls before values in
            // ascending order.
            var profiles = DataContext.Profiles.Include(t => t.Profiles1).OrderBy(el => el.MasterProfileId);
            return profiles.ToList();
        }

        public Guid GetBaseProfileId()
        {
            // Returns Guid.Empty when every profile has a master. With several root profiles, the
            // one picked is whichever the database returns first, since the query has no ordering.
            var baseProfileId = DataContext.Profiles.Where(el => el.MasterProfileId == null).Select(el => el.Id).FirstOrDefault();
            return baseProfileId;
        }

        /// <summary>
        /// Returns only the client-specific settings of one profile, sorted by name. A null
        /// profileId falls back to the base profile.
        /// </summary>
        public List<DSettings> GetProfileSettings(Guid? profileId = null, bool isRequired = true)
        {
            if (!profileId.HasValue)
            {
                profileId = GetBaseProfileId();
            }
            // The projection runs in the database, so only Id, Name, Value and IsClientSpecific
            // are filled on the returned objects.
            var results = DataContext.ProfileSettings.Where(el=> el.ProfileId == profileId && el.IsClientSpecific == true).OrderBy(el => el.Name).Select(el=> new DSettings()
            {
                Id = el.Id,
                Name = el.Name,
                Value = el.Value,
                IsClientSpecific = el.IsClientSpecific
            }).ToList();

            return results;
        }

        /// <summary>
        /// Matches each incoming item to a stored setting by Id and copies only Value across,
        /// turning null into an empty string. For a list of three items this runs three lookups and
        /// then a single SaveChanges after the loop.
        /// </summary>
        public void SaveProfileSettings(List<DSettings> profileSettings)
        {
            foreach (var item in profileSettings)
            {
                var setting = DataContext.ProfileSettings.Where(el => el.Id == item.Id).FirstOrDefault();
                setting.Value = item.Value ?? "";
            }
            DataContext.SaveChanges();
        }

        /// <summary>
        /// A fresh Guid overwrites any Id the caller set, and that Guid is returned once the row is
        /// saved.
        /// </summary>
        public Guid AddProfileSetting(ProfileSetting profileSetting)
        {
            profileSetting.Id = Guid.NewGuid();
            DataContext.ProfileSettings.Add(profileSetting);
            DataContext.SaveChanges();
            return profileSetting.Id;
        }

        /// <summary>
        /// Lists Base-profile settings that are marked required and whose Value is still null; only
        /// Id and Name are filled. An empty string does not count as missing, so a setting saved
        /// through SaveProfileSettings no longer appears here, even when it was saved empty.
        /// </summary>
        public List<DSettings> GetNullRequiredProfileSettings()
        {
            var profileSettings = DataContext.ProfileSettings.Where(el => el.Profile.Name == "Base" && el.IsRequired == true && el.Value == null).OrderBy(el => el.Name).Select(el => new DSettings()
            {
                Id = el.Id,
                Name = el.Name
            }).ToList();

            return profileSettings;
        }


        /// <summary>
        /// Builds the list of Base settings to verify by joining the verification database's rows
        /// with local settings on Name.
        /// </summary>
        public List<SettingsVerification> GetSettingsToVerify(string verificationConnectionString)
        {
            
            List<SettingsVerification> verifications = new List<SettingsVerification>();
            using (SqlConnection conn = new SqlConnection(verificationConnectionString))
            {
                // Opens the connection only when it is not already open; the using block closes it
                // once the reader is drained.
                if(conn.State != System.Data.ConnectionState.Open)
                {
                    conn.Open();
                }
                SqlCommand command = conn.CreateCommand();
                // Selects Base settings that are flagged for verification and have a non-null
                // Type. The loop below reads columns by position, so the order of this select list
                // matters.
                command.CommandText = @"Select ps.Name, Value, ps.IsClientSpecific, ps.Type, ps.ValidationExpression from ProfileSettings  ps
                                         join Profiles p on p.Id = ps.ProfileId
		                                 where p.Name = 'Base' and 
                                         ps.NeedsVerification = 1
                                        and ps.Type is not null";

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        SettingsVerification result = new SettingsVerification();
                        // Name and Value use ToString, so a database null becomes an empty string
                        // rather than null.
                        result.Name = reader[0].ToString();
                        result.Value = reader[1].ToString();
                        // Index 3 is Type and index 2 is IsClientSpecific, matching the positions
                        // in the select list.
                        result.Type = DataConverter.ToNullableInt32(reader[3]);
                        result.IsClientSpecific = DataConverter.ToBoolean(reader[2], false);
                        result.ValidationExpression = DataConverter.ToString(reader[4], "");
                        verifications.Add(result);
                    }
                }
            }


            // Loads every local Base setting with a null NeedsVerification read as false, so the
            // join below can test the local flag and take the local Value.
            var dbSettings = DataContext.ProfileSettings.Where(el => el.Profile.Name == "Base").OrderBy(el => el.Name).Select(e => new SettingsVerification
            {
                Name = e.Name,
                Type = e.Type,
                ValidationExpression = e.ValidationExpression,
                NeedsVerification = e.NeedsVerification ?? false,
                Value = e.Value
            }).ToList();
            // Group-joins each remote row to the local settings with the same name. A row is kept
            // only when the first local match exists and needs verification. The result carries
            // the local Value, with the remote value as VerificationValue. Example: remote row
            // Url, flagged true locally, yields one entry; if Url is absent or flagged false
            // locally, it is dropped. Duplicate local names yield one entry per match.
            return
            (from verify in verifications
             join setting in dbSettings
             on verify.Name equals setting.Name into settingsVerifications
             where (settingsVerifications.FirstOrDefault() != null && settingsVerifications.FirstOrDefault().NeedsVerification == true)
             from s in (settingsVerifications).DefaultIfEmpty()
             select new SettingsVerification
             {
                 Name = verify.Name,
                 Type = verify.Type,
                 ValidationExpression = verify.ValidationExpression,
                 Value = s != null ? s.Value : null,
                 VerificationValue = verify.Value,
                 IsClientSpecific = verify.IsClientSpecific
             }).ToList();
        }

        /// <summary>
        /// Returns the Value of the Base profile's BaseUrl setting, or null when there is no such
        /// setting.
        /// </summary>
        public string GetSaasConfigurationAgent(Guid rSSAASConfigurationComponent)
        {
            return DataContext.ProfileSettings.Where(e => e.Profile.Name == "Base" && e.Name == "BaseUrl").Select(e => e.Value).FirstOrDefault();
        }

    }
}
