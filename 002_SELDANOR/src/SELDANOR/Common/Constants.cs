/*
 * Holds connection string templates for string.Format: {0} is the data source, the user id and
 * password follow, and the templates that name a catalog put it at {1}.
 */
namespace SELDANOR.Common
{
    public static class Constants
    {
        public static string ConnectionStringNoDatabaseTemplate = "data source={0};persist security info=True;user id={1};password='{2}';MultipleActiveResultSets=True;App=EntityFramework";
        public static string ConnectionStringSimpleTemplate = "data source={0};initial catalog={1};persist security info=True;user id={2};password='{3}';MultipleActiveResultSets=True;";
        /// <summary>
        /// {4} is the model name, used three times to build the csdl, ssdl and msl resource paths;
        /// the password is wrapped in single quotes.
        /// </summary>
        public static string ConnectionStringTemplate = "metadata=res://*/{4}.csdl|res://*/{4}.ssdl|res://*/{4}.msl;provider=System.Data.SqlClient;provider connection string=\"data source={0};initial catalog={1};persist security info=True;user id={2};password='{3}';MultipleActiveResultSets=True;App=EntityFramework\"";
        public static string ConnectionStringOracleTemplate = "data Source={0};User ID={1};Password={2};";
    }
}
