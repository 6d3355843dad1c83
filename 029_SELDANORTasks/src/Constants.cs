/*
 * Collects the shared constants: a default culture, the operation types the configuration reader
 * drops, the OLE DB provider names matched by DatabaseReader, a database lookup query template,
 * accepted file extensions, and assorted defaults. It also holds application settings read from
 * appSettings when first used, sample configuration strings, and the type name lists used in
 * column definitions.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;

namespace SELDANOR.Tasks
{
    public class Constants
    {
        #region defaults
        /// <summary>
        /// A fixed en-US culture, independent of the machine's regional settings.
        /// </summary>
        public static readonly CultureInfo DefaultCulture = new CultureInfo("en-US");
        /// <summary>
        /// ConfigurationReader.Read skips any operation whose Type attribute equals one of these
        /// entries, using exact, case-sensitive equality.
        /// </summary>
        public static readonly List<string> OperationTypesToExclude = new List<string>() { "SaveToTaskLog" };
        #endregion

        #region certain classes
        #region providers
        public class Providers
        {
            /// <summary>
            /// These strings are compared exactly against the Provider keyword in
            /// DatabaseReader.GetProvider. Any other value, including different casing, is treated
            /// as Microsoft.
            /// </summary>
            public const string ORACLE = "OraOLEDB.Oracle";
            public const string MICROSOFT = "SQLOLEDB";
        }
        #endregion

        #region queries
        public class Queries
        {
            /// <summary>
            /// string.Format places {0} inside a LIKE '%...%' pattern, so the result lists
            /// databases whose name contains the given text.
            /// </summary>
            public const string GET_DATABASES_BY_NAME_PATTERN = "select name from master.dbo.sysdatabases where name like '%{0}%'";
        }
        #endregion

        #region Acceptable EXTENSIONS
        public class FileExtensions
        {
            /// <summary>
            /// Extensions include the leading dot, the same form that Path.GetExtension returns.
            /// </summary>
            public const string XLSX = ".xlsx";
            public const string CSV = ".csv";
            public const string TXT = ".txt";
            public const string XML = ".xml";
            public const string DBF = ".dbf";
        }
        #endregion

        #region defaults
        public class Defaults
        {
            public const string DATA_SHEET_NAME = "Data";
            public const int BYTES_TO_READ = 8;
            /// <summary>
            /// 22 is the standard SSH port that SFTP runs over.
            /// </summary>
            public const int SFTP_PORT = 22;
            public const string BASE_ASSEMBLY_NAMESPACE = "SELDANOR.Tasks";
            /// <summary>
            /// Wildcard file pattern matching DLL names that start with SELDANOR.
            /// </summary>
            public const string DLL_SEARCH_PATTERN = "SELDANOR*.dll";
        }
        #endregion

        #region setting keys
        public class Config
        {
            #region tester settings
            /// <summary>
            /// Each value is read from appSettings once, when Config is first accessed. A missing
            /// key leaves the field null.
            /// </summary>
            public static readonly string GetTestResultByIdEndpoint = ConfigurationManager.AppSettings["TESTER:GetTestResultByIdEndpoint"];
            public static readonly string GetBuildLogsEndpoint = ConfigurationManager.AppSettings["TESTER:BuildLogsEndPoint"];
            public static readonly string MSBuildPath = ConfigurationManager.AppSettings["TESTER:MSBuildPath"];
            public static readonly string BuildConfiguration = ConfigurationManager.AppSettings["TESTER:BuildConfiguration"];
            public static readonly string MSTestPath = ConfigurationManager.AppSettings["TESTER:MSTestPath"];
            public static readonly string MSTestNamespace = ConfigurationManager.AppSettings["TESTER:MSTestNamespace"];
            #endregion
        }


        #endregion


        #region ExamplesStrings

        public class ExamplesStrings
        {
            #region columns configuration
            /// <summary>
            /// Sample column markup. Name and ColumnType are among the attributes
            /// Configurations.GetColumns reads, and it uses ColumnType when Type is absent.
            /// </summary>
            public const string ColumnsConfiguration = "<Columns><Column Name=\"Id\" Expression=\"'[Id]'\" ColumnType=\"Guid\" /><Column Name=\"LastName\" Expression=\"'[LastName]'\" ColumnType=\"String\" ColumnLength=\"250\" /><Column Name=\"FirstName\" Expression=\"'[FirstName]'\" ColumnType=\"String\" ColumnLength=\"250\" /><Column Name=\"Age\" Expression=\"[Age]\" ColumnType=\"int\" ColumnLength=\"3\" ColumnDecimals=\"0\" /></Columns>";
            /// <summary>
            /// Uses Name, Alias, Type and XPath, all of which Configurations.GetColumns reads.
            /// Guid, String and Integer match its case-insensitive type names.
            /// </summary>
            public const string ColumnsConfigurationImport = "<Columns><Column Name=\"Id\" Alias=\"Id\" Type=\"Guid\" XPath=\"Id\" /><Column Name=\"LastName\" Alias=\"LastName\" Type=\"String\" XPath=\"LastName\" /><Column Name=\"FirstName\" Alias=\"FirstName\" Type=\"String\" XPath=\"FirstName\" /><Column Name=\"Age\" Alias=\"Age\" Type=\"Integer\" XPath=\"Age\" /></Columns>";
            /// <summary>
            /// Sample where XPath attributes navigate to an ancestor or parent node relative to the
            /// row being read.
            /// </summary>
            public const string ColumnsConfigurationConvertFile = "<Columns><Column Name=\"Luna Curenta\" XPath=\"ancestor::declaratieUnica/@luna_r\" Type=\"Decimal\"  /><Column Name=\"CNP\" XPath=\"parent::asigurat/@cnpAsig\" Type=\"String\"  /></Columns>";
            #endregion

            #region output parameters configuration
            /// <summary>
            /// Sample markup with one named output parameter and its value.
            /// </summary>
            public const string OutputParametersConfiguration = "<OutputParameters><OutputParameter Name=\"P1\" Value=\"1\" /></OutputParameters>";
            #endregion

            #region template configuration
            /// <summary>
            /// Sample output template in which double-brace placeholders name record fields and
            /// [COUNT] appears in the footer.
            /// </summary>
            public const string Template = "<Template><body><record>{{INDEX}} {{FirstName}} {{LastName}}</record></body><footer>Numarul de inregistrari: [COUNT]</footer></Template>";
            #endregion

            #region configuration file example
            /// <summary>
            /// Example path to a task configuration file, kept as a sample value.
            /// </summary>
            public const string File = @"C:\Projects\Git\SELDANOR\Internal\SELDANOR.Tasks\SELDANOR.Tasks.Runner\Tasks\DbCall.xml";
            #endregion

            #region date format example
            /// <summary>
            /// Sample date formats separated by commas, ending with etc as a hint.
            /// </summary>
            public const string DateFormat = "dd/MM/yyyy,MM/dd/yyyy,etc";
            #endregion

            #region sheet name
            public const string SheetNameTemplate = "abc[FirstName]xyz";
            #endregion

            #region xpath example
            public const string XPath = "//Worksheet/Row/Cell";
            #endregion

            #region row alias
            public const string RowAlias = "[FirstName], [LastName]";
            #endregion

            #region files order
            /// <summary>
            /// Sample file order given as names separated by semicolons.
            /// </summary>
            public const string FilesOrder = "File5;File1;File3;File2";
            #endregion

            #region query
            public const string QueryExample = @"
Export:
	select * from dbo.Person 
or 
	CREATE PROCEDURE [dbo].[GetAllPersons] AS
	BEGIN 
		select * from dbo.Person;
	END 
or
	CREATE PROCEDURE [dbo].[ImportPerson](
		@parameter xml = null,
		@rowAlias nvarchar = null)
	AS
	BEGIN
	...
	END
Import:
	ALTER PROCEDURE [dbo].[ImportPerson](
		@parameter xml = null,
		@rowAlias nvarchar = null)
	AS
	BEGIN
	...
	END
";
            #endregion
        }

        #endregion

        #region Enumerations
        public class Enumerations
        {
            #region specified strings
            /// <summary>
            /// Comma-separated SQL Server type names, without spaces.
            /// </summary>
            public const string SqlServerTypesString =  "string,nvarchar,int,numeric,decimal,datetime,bit,guid,bigint,smallint,smallmoney,float,money,date,datetime2,smalldatetime,char,nchar,ntext,text,uniqueidentifier,varchar,xml";
            /// <summary>
            /// Exactly the type names accepted by the switch in Configurations.GetColumns, so the
            /// two must change together.
            /// </summary>
            public const string SqlServerTypesStringForImport = "string,int,integer,numeric,decimal,datetime,bit,boolean,guid,time,time(0)";

            #endregion
        }

        #endregion
        #endregion
    }
}
