/*
 * Central store of deployment values read by other code: archive and command names, database
 * connection-string templates, fixed application and component identifiers, and tables that sort
 * settings and components into web or service kinds. Most members are constants or read-only
 * statics, so they are fixed once the class is loaded.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Soldavik
{
    public class Constants
    {
        /// <summary>
        /// Kind of target a path or component belongs to, and the value type of
        /// DirectorySettingTypes.
        /// </summary>
        public enum PathType
        {
            Service,
            Web
        }

        public const string OfflineZipName = "app_offline.zip";

        public const string EDMXRelativePath = "UpdatedEdmx";
        public const string EDMXFileName = "SELDANOR.PM.DAL.Entities.dll";
        public const string EDMXCommand = "UpdateEdmxCommand";
        public const string ClearCacheCommand = "CLEAR_CACHE";

        /// <summary>
        /// The bracketed tokens are plain text placeholders, so each must be replaced with a real
        /// value before the string reaches a SQL client; any token left in place stays literal in
        /// the result.
        /// </summary>
        public const string HRPAdminConnectionStringTemplate = "data source=[DBINSTANCE];initial catalog=[DATABASE];persist security info=True;user id=[USER];password=[PASSWORD]";
        /// <summary>
        /// Carries the same four tokens as the template above, but uses the short keyword forms
        /// server, uid and pwd.
        /// </summary>
        public const string Log4netConnectionStringTemplate = "server=[DBINSTANCE]; uid=[USER]; pwd=[PASSWORD]; database=[DATABASE];Enlist=false";

        public static readonly Guid DefaultAgentId = Guid.Parse("EE527A67-1221-49CA-B355-542C2DFD81C1");
        /// <summary>
        /// 5000 milliseconds, which is a five-second interval.
        /// </summary>
        public static readonly int InstallationLogsSyncIntervalMilliSeconds = 5000;

        public static readonly Guid PeopleApplicationId = Guid.Parse("2106039C-37F4-4579-BB36-E1BF212CE90B");
        public static readonly Guid TmApplicationId = Guid.Parse("27CDC04D-2046-4B61-9268-4849C29DE2EE");
        public static readonly Guid AdminApplicationId = Guid.Parse("274C798A-FE3F-4AB2-8074-D344BDAA64B4");
        public static readonly Guid TmDbComponentId = Guid.Parse("D4E02FED-C426-4703-9157-CA305908101E");
        public static readonly Guid PmDbComponentId = Guid.Parse("181A4B1E-2611-43F0-855F-C48B1D9950D9");
        /// <summary>
        /// Guid.Parse ignores letter case, so this value equals the fifth entry of WebComponents.
        /// </summary>
        public static readonly Guid TMComponentId = Guid.Parse("76286efc-415c-4c4e-933d-04311f90b8fe");
        public static readonly Guid AdminDatabaseComponent = Guid.Parse("849660F9-AD75-421C-92AE-412B4FACCAC1");
        public static readonly Guid LogDatabaseComponent = Guid.Parse("8F71D98C-E32E-4A82-82BF-B7AF2BF2AB21");
        public static readonly Guid HRPPlatformApplicationId = Guid.Parse("9FB1D3A1-28DF-4D1F-B59E-09C4DAAC2AFC");

        public static readonly Guid ModelCompanyId = Guid.Parse("606E4709-B4A1-485C-A05A-C176A306B191");

        /// <summary>
        /// Keys use the default ordinal comparer, so lookups are case-sensitive. Reading a missing
        /// key through the indexer throws KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        public static readonly Dictionary<string, PathType> DirectorySettingTypes = new Dictionary<string, PathType>
        {
            {"Deploy.Services.RootPath", PathType.Service}
        };

        public static readonly List<Guid> WebComponents = new List<Guid>
        {
            Guid.Parse("BE43C30A-EA75-4E90-AD5A-1E8F279C4D3B"),
            Guid.Parse("FBF74D18-4455-4B2E-9912-27E135CA1D78"),
            Guid.Parse("AB9D85CF-D399-4914-9C94-376B64068BCE"),
            Guid.Parse("188426DB-06CE-4E43-82C7-83EC75507999"),
            Guid.Parse("76286EFC-415C-4C4E-933D-04311F90B8FE"),
            Guid.Parse("CB661C9B-1977-4FB8-A282-94CE1E4415FD"),
            Guid.Parse("021C8C7D-4273-488C-8333-BA58CC38A599"),
            Guid.Parse("BE3F000B-E922-47F5-9FA3-FF37D7924CA3")
        };

        public static readonly List<Guid> ServiceComponents = new List<Guid>
        {
            Guid.Parse("3AB5BF5A-8900-4F13-83CB-1CDBDE1918AC"),
            Guid.Parse("999D2025-81D4-40CB-A61B-6B5291070A91"),
            Guid.Parse("B6210AF8-E9DD-4378-8C21-9F1C80712ADF"),
            Guid.Parse("ECCC9474-D163-47BD-A5EF-A2C66F13CB51"),
            Guid.Parse("74F144CB-F6F2-43C3-9BFB-B86A519D446F"),
            Guid.Parse("6E725AAB-DD5C-4A20-AEDC-DD338FCA4BAE"),
            Guid.Parse("517F6D0F-8FD0-4701-B083-E0DB6F964827"),
            Guid.Parse("05166A7D-6223-47A0-810A-FFC63FEB5997")
        };

        /// <summary>
        /// Unlike most of the fields around them, this field and the next are not readonly, so any
        /// code can reassign them at run time.
        /// </summary>
        public static int DefaultRequestCheckIntervalMinutes = 30;
        public static Guid InstallNotificationContactTypeId = Guid.Parse("f6f71a1b-b004-4233-a38d-31b946f7c1a4");
        public static readonly string RSEmails = "@vendorhouse.example";
        public static readonly string AdminEmail = "admin@adminportal.example";
    }
}
